using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.ParamObjects;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The price of each SKU in each list: the list's own, else the first one up its base chain (marked EsHeredado).</summary>
        public List<SKUPrecioEdit> GetPreciosSKU(List<SKUEmpresaSelectionData> skus, List<EntityID<ListaPrecio>> listas, QueryHelper qh = null)
            => Run(qh, q =>
            {
                var res = new List<SKUPrecioEdit>();
                foreach (var idLista in listas.Where(x => x != null).Select(x => x.ID).Distinct())
                {
                    var lista = GetObjectByID<ListaPrecio>(idLista, q, false, x => x.Moneda, x => x.ListaBase.ListaPrecio);
                    if (lista == null) continue;
                    var pendientes = new HashSet<long>(skus.Select(x => x.ID));
                    var vistas = new HashSet<long>();
                    for (var actual = lista; actual != null && pendientes.Count > 0 && vistas.Add(actual.ID);
                         actual = actual.ListaBase?.ListaPrecio == null ? null : GetObjectByID<ListaPrecio>(actual.ListaBase.ListaPrecio.ID, q, false, x => x.ListaBase.ListaPrecio))
                        foreach (var p in Store.GetAll<PrecioSKU>(q, false, false, null, "\"IDListaPrecio\" = @p0 AND \"IDSKUEmpresa\" = ANY(@p1)", actual.ID, pendientes.ToArray()))
                        {
                            pendientes.Remove(p.IDSKUEmpresa.Value);
                            res.Add(new SKUPrecioEdit
                            {
                                IDPrecioSKU = p.ID, IDListaPrecio = idLista, IDSKUEmpresa = p.IDSKUEmpresa.Value, Precio = p.Precio,
                                EsHeredado = actual != lista, TipoListaPrecio = lista.TipoListaPrecios, SimboloMoneda = lista.Moneda?.Simbolo
                            });
                        }
                }
                return res;
            });
    }
}
