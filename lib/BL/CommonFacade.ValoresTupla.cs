/*
 * Fills the category values of a list of SKU selection rows with two queries in total, one on the
 * SKU value table and one on the product value table, instead of one query per row. Each result is
 * turned into a lookup keyed by the owning ID, and every row then takes its entries from both
 * lookups.
 */
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        // Each SKU row gets the category values of its SKU and of its product.
        static void CargarValoresTupla(QueryHelper q, List<SKUEmpresaSelectionData> skus)
        {
            // An empty list returns before any query runs.
            if (skus.Count == 0) return;
            // The table and key names are spliced into the SQL, so only the fixed names used below
            // are passed. The rows are grouped by the owning ID, aliased "ID".
            ILookup<long, TuplaCategoriaValor> Leer(string tabla, string clave, long[] ids)
                => Store.Rows(q, "SELECT t.\"" + clave + "\" AS \"ID\", v.\"IDCategoria\", v.\"IDValorCategoria\", v.\"Codigo\", v.\"Valor\" FROM \"" + tabla + "\" t " +
                    "JOIN \"ValorCategoria\" v ON v.\"IDValorCategoria\" = t.\"IDValorCategoria\" WHERE t.\"" + clave + "\" = ANY(@p0)", ids)
                    .ToLookup(r => (long)r["ID"], r => new TuplaCategoriaValor
                        { IDCategoria = (long)r["IDCategoria"], IDValor = (long)r["IDValorCategoria"], Codigo = r["Codigo"] as string, Valor = r["Valor"] as string });
            // Distinct IDs keep the ANY array short when several rows share a SKU or product.
            var deSKU = Leer("SKUValorCategoria", "IDSKU", skus.Select(x => x.IDSKU).Distinct().ToArray());
            var deProducto = Leer("ProductoValorCategoria", "IDProducto", skus.Select(x => x.IDProducto).Distinct().ToArray());
            foreach (var s in skus)
            {
                // A lookup gives an empty sequence for a missing key, so a SKU or product without
                // values gets an empty list, not null.
                s.ValoresSKUTupla = deSKU[s.IDSKU].ToList();
                s.ValoresProdcutoTupla = deProducto[s.IDProducto].ToList();
            }
        }
    }
}
