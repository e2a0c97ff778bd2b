/*
 * Builds the bulk price editor's grid with one entry per SKU and price list. It first fills each
 * SKU's VAT rate and category values from two batched queries. Then, for every list, it walks up
 * the chain of base lists, taking each SKU's price from the nearest list that has one. SKUs with
 * no price anywhere in the chain get an empty entry.
 */
using System;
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
        /// <summary>
        /// The price of each SKU in each list: the list's own, else the first one up its base chain (marked EsHeredado),
        /// else 0 with no stored price (the bulk price editor shows one cell per SKU and list).
        /// </summary>
        public List<SKUPrecioEdit> GetPreciosSKU(List<SKUEmpresaSelectionData> skus, List<EntityID<ListaPrecio>> listas, QueryHelper qh = null)
            => Run(qh, q =>
            {
                // Rows are added list by list, in the order the distinct list IDs first appear.
                var res = new List<SKUPrecioEdit>();
                // The SKU rows get their VAT rate and category values for the bulk price editor.
                var ids = skus.Select(x => x.ID).ToArray();
                // A SKU with no product VAT tax is missing from this map and gets a rate of 0
                // below.
                var tasas = Store.Rows(q, "SELECT se.\"IDSKUEmpresa\", i.\"Tasa\" FROM \"SKUEmpresa\" se JOIN \"ProductoEmpresa\" pe ON pe.\"IDProductoEmpresa\" = se.\"IDProductoEmpresa\" " +
                    "JOIN \"Impuesto\" i ON i.\"IDImpuesto\" = pe.\"IDImpuestoIVA\" WHERE se.\"IDSKUEmpresa\" = ANY(@p0)", ids)
                    .ToDictionary(r => (long)r["IDSKUEmpresa"], r => Convert.ToDouble(r["Tasa"]));
                // These rows are keyed by IDSKU, not IDSKUEmpresa. The lookup returns an empty
                // sequence for SKUs that have no values.
                var valores = Store.Rows(q, "SELECT sv.\"IDSKU\", v.\"IDCategoria\", v.\"IDValorCategoria\", v.\"Codigo\", v.\"Valor\" FROM \"SKUValorCategoria\" sv " +
                    "JOIN \"ValorCategoria\" v ON v.\"IDValorCategoria\" = sv.\"IDValorCategoria\" WHERE sv.\"IDSKU\" = ANY(@p0)", skus.Select(x => x.IDSKU).ToArray())
                    .ToLookup(r => (long)r["IDSKU"]);
                foreach (var s in skus)
                {
                    s.ImpuestoTasa = tasas.TryGetValue(s.ID, out var t) ? t : 0;
                    // The list is cleared first so that calling the method again on the same
                    // objects does not duplicate values.
                    s.ValoresCategoria.Clear();
                    s.ValoresCategoria.AddRange(valores[s.IDSKU].Select(r => new TuplaCategoriaValor
                        { IDCategoria = (long)r["IDCategoria"], IDValor = (long)r["IDValorCategoria"], Codigo = r["Codigo"] as string, Valor = r["Valor"] as string }));
                }
                // Null entries are dropped, and a list given twice is processed only once.
                foreach (var idLista in listas.Where(x => x != null).Select(x => x.ID).Distinct())
                {
                    var lista = GetObjectByID<ListaPrecio>(idLista, q, false, x => x.Moneda, x => x.ListaBase.ListaPrecio);
                    // A list that cannot be found produces no rows at all, not even empty ones.
                    if (lista == null) continue;
                    // Holds the SKUs still without a price. Once a SKU is priced it is removed, so
                    // a base list never overrides a price found nearer.
                    var pendientes = new HashSet<long>(skus.Select(x => x.ID));
                    // The Add call fails when a list comes up again, which stops a cyclic base
                    // chain.
                    var vistas = new HashSet<long>();
                    // The walk stops at the end of the chain, when every SKU is priced, or on a
                    // cycle. For example, with list A based on B, where SKU 1 is priced in A and
                    // SKU 2 only in B: SKU 1 comes from A with EsHeredado false, SKU 2 comes from
                    // B with EsHeredado true, and a SKU 3 priced in neither gets an empty entry.
                    for (var actual = lista; actual != null && pendientes.Count > 0 && vistas.Add(actual.ID);
                         actual = actual.ListaBase?.ListaPrecio == null ? null : GetObjectByID<ListaPrecio>(actual.ListaBase.ListaPrecio.ID, q, false, x => x.ListaBase.ListaPrecio))
                        foreach (var p in Store.GetAll<PrecioSKU>(q, false, false, null, "\"IDListaPrecio\" = @p0 AND \"IDSKUEmpresa\" = ANY(@p1)", actual.ID, pendientes.ToArray()))
                        {
                            pendientes.Remove(p.IDSKUEmpresa.Value);
                            // Even an inherited row reports the requested list's ID, type and
                            // currency symbol. IDPrecioSKU and Precio, however, come from the
                            // ancestor list that holds the price.
                            res.Add(new SKUPrecioEdit
                            {
                                IDPrecioSKU = p.ID, IDListaPrecio = idLista, IDSKUEmpresa = p.IDSKUEmpresa.Value, Precio = p.Precio,
                                EsHeredado = actual != lista, TipoListaPrecio = lista.TipoListaPrecios, SimboloMoneda = lista.Moneda?.Simbolo,
                                SKU = skus.First(x => x.ID == p.IDSKUEmpresa.Value)
                            });
                        }
                    // These leftovers have no IDPrecioSKU and use Precio's default value.
                    foreach (var id in pendientes)
                        res.Add(new SKUPrecioEdit { IDListaPrecio = idLista, IDSKUEmpresa = id, TipoListaPrecio = lista.TipoListaPrecios, SimboloMoneda = lista.Moneda?.Simbolo, SKU = skus.First(x => x.ID == id) });
                }
                return res;
            });
    }
}
