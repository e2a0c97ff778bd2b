using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.ParamObjects;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>
        /// The prices of the SKUs in each list (own or inherited from its base chain), SKUs without a price in a list left out.
        /// The SKU rows get their VAT rate and category values for the bulk price editor.
        /// </summary>
        public List<SKUPrecioEdit> GetPreciosSKU(List<SKUEmpresaSelectionData> skus, List<EntityID<ListaPrecio>> listas, QueryHelper qh = null)
        {
            var res = new List<SKUPrecioEdit>();
            if (skus == null || skus.Count == 0 || listas == null) return res;
            Run(qh, q =>
            {
                var ids = skus.Select(x => x.ID).ToArray();
                var tasas = Store.Rows(q, "SELECT se.\"IDSKUEmpresa\", i.\"Tasa\" FROM \"SKUEmpresa\" se JOIN \"ProductoEmpresa\" pe ON pe.\"IDProductoEmpresa\" = se.\"IDProductoEmpresa\" " +
                    "JOIN \"Impuesto\" i ON i.\"IDImpuesto\" = pe.\"IDImpuestoIVA\" WHERE se.\"IDSKUEmpresa\" = ANY(@p0)", ids)
                    .ToDictionary(r => (long)r["IDSKUEmpresa"], r => Convert.ToDouble(r["Tasa"]));
                var valores = Store.Rows(q, "SELECT sv.\"IDSKU\", v.\"IDCategoria\", v.\"IDValorCategoria\", v.\"Codigo\", v.\"Valor\" FROM \"SKUValorCategoria\" sv " +
                    "JOIN \"ValorCategoria\" v ON v.\"IDValorCategoria\" = sv.\"IDValorCategoria\" WHERE sv.\"IDSKU\" = ANY(@p0)", skus.Select(x => x.IDSKU).ToArray())
                    .ToLookup(r => (long)r["IDSKU"]);
                foreach (var s in skus)
                {
                    s.ImpuestoTasa = tasas.TryGetValue(s.ID, out var t) ? t : 0;
                    s.ValoresCategoria.Clear();
                    s.ValoresCategoria.AddRange(valores[s.IDSKU].Select(r => new TuplaCategoriaValor
                        { IDCategoria = (long)r["IDCategoria"], IDValor = (long)r["IDValorCategoria"], Codigo = r["Codigo"] as string, Valor = r["Valor"] as string }));
                }
                foreach (var l in listas)
                {
                    var lista = GetListaPreciosWithAllSKUsLoaded(l.ID, false, q);
                    if (lista == null) continue;
                    foreach (var s in skus)
                        if (lista.Precios.TryGetValue(s.ID, out var p))
                            res.Add(new SKUPrecioEdit
                            {
                                IDPrecioSKU = p.ID, IDListaPrecio = l.ID, IDSKUEmpresa = s.ID, Precio = p.Precio, EsHeredado = p.EsHeredado,
                                TipoListaPrecio = lista.TipoListaPrecios, SimboloMoneda = lista.MonedaSimbolo, SKU = s
                            });
                }
                return 0;
            });
            return res;
        }
    }
}
