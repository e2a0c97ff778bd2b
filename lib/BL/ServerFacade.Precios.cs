using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.ParamObjects;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>The price list to edit, with its currency and its base list.</summary>
        public ListaPrecio GetListaPreciosByID(long id, QueryHelper qh = null)
            => GetObjectByID<ListaPrecio>(id, qh, true, x => x.ListaBase.ListaPrecio);

        /// <summary>
        /// The list with a price for every SKU it prices or inherits: its own prices, then those of
        /// its base chain for the other SKUs (marked EsHeredado). cargarListaBase also hands back
        /// the base list loaded the same way.
        /// </summary>
        public ListaPrecioSelectionData GetListaPreciosWithAllSKUsLoaded(long id, bool cargarListaBase, QueryHelper qh = null)
            => Run(qh, q => CargarTasasIVA(q, LoadListaPrecios(q, id, cargarListaBase, new HashSet<long>())));

        ListaPrecioSelectionData LoadListaPrecios(QueryHelper q, long id, bool cargarListaBase, HashSet<long> vistas)
        {
            if (!vistas.Add(id)) throw new BusinessException(Messages.ListaPrecio_BaseCircular);
            var lista = GetObjectByID<ListaPrecio>(id, q, false, x => x.ListaBase.ListaPrecio);
            if (lista == null) return null;
            var data = new ListaPrecioSelectionData
            {
                ID = lista.ID, Codigo = lista.Codigo, Nombre = lista.Nombre, Descripcion = lista.Descripcion,
                TipoListaPrecios = lista.TipoListaPrecios, TipoPreciosLista = lista.TipoPreciosLista,
                Moneda = lista.Moneda?.Nombre, MonedaSimbolo = lista.Moneda?.Simbolo, ListaPrecioBaseNombre = lista.ListaBase?.ListaPrecio?.Nombre,
                TipoRedondeo = lista.TipoRedondeo, MediaColorFuente = lista.MediaColorFuente, MediaColorFondo = lista.MediaColorFondo,
                Temporada = lista.IDTemporada == 0 ? null : GetObjectByID<Temporada>(lista.IDTemporada, q)?.Nombre
            };
            foreach (var p in Filter<PrecioSKU>(q, false, "\"IDListaPrecio\" = @p0", id))
                data.Precios[p.IDSKUEmpresa.Value] = new PrecioSKUSelectionData
                {
                    ID = p.ID, IDListaPrecio = id, IDSKUEmpresa = p.IDSKUEmpresa.Value, ListaPrecio = data,
                    Precio = p.Precio, OriginalPrecio = p.Precio, Porcentaje = p.Porcentaje, OriginalPorcentaje = p.Porcentaje
                };
            var idBase = lista.ListaBase?.ListaPrecio?.ID;
            if (idBase == null) return data;
            var listaBase = LoadListaPrecios(q, idBase.Value, true, vistas);
            foreach (var bp in listaBase.Precios.Values.Where(x => !data.Precios.ContainsKey(x.IDSKUEmpresa)))
                data.Precios[bp.IDSKUEmpresa] = new PrecioSKUSelectionData
                {
                    ID = bp.ID, IDListaPrecio = id, IDSKUEmpresa = bp.IDSKUEmpresa, ListaPrecio = data,
                    Precio = bp.Precio, OriginalPrecio = bp.Precio, EsHeredado = true
                };
            if (cargarListaBase) data.ListaPrecioBase = listaBase;
            return data;
        }

        /// <summary>
        /// The SKU's price in the list: its own, else the real price in its base list; null when none prices it.
        /// A surcharge list (CostoRecargo) with its base loaded prices its SKUs as the base's real price plus the SKU's percentage, rounded as the list says.
        /// </summary>
        public decimal? GetPrecioRealSKUEmpresa(ListaPrecioSelectionData lista, long idSKUEmpresa)
        {
            if (lista == null) return null;
            var tiene = lista.Precios.TryGetValue(idSKUEmpresa, out var p);
            if (tiene && lista.TipoPreciosLista == TipoPreciosLista.CostoRecargo && lista.ListaPrecioBase != null)
            {
                var b = GetPrecioRealSKUEmpresa(lista.ListaPrecioBase, idSKUEmpresa);
                return b == null ? (decimal?)null : lista.Redondear(b.Value * (1 + (decimal)p.Porcentaje / 100));
            }
            if (tiene && !p.EsHeredado) return p.Precio;
            return GetPrecioRealSKUEmpresa(lista.ListaPrecioBase, idSKUEmpresa) ?? p?.Precio;
        }

        /// <summary>Stores the edited prices: the list's own row is updated, an inherited price becomes the list's own.</summary>
        public void SaveEdicionPrecios(List<SKUPrecioEdit> precios)
            => Run(null, q => Store.InTransaction(q, () =>
            {
                foreach (var e in precios)
                    if (Store.Execute(q, "UPDATE \"PrecioSKU\" SET \"Precio\" = @p0 WHERE \"IDListaPrecio\" = @p1 AND \"IDSKUEmpresa\" = @p2",
                                      e.Precio, e.IDListaPrecio, e.IDSKUEmpresa) == 0)
                        Store.Save(q, new PrecioSKU { Precio = e.Precio, IDListaPrecio = e.IDListaPrecio, IDSKUEmpresa = e.IDSKUEmpresa });
            }));
    }
}
