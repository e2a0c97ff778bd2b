/*
 * Adds product category values as extra text columns to a DataTable the caller has already read.
 * All values for the table's keys are fetched in one query.
 */
using System.Data;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>
        /// Adds a NOM_CAT_&lt;IDCategoriaProducto&gt; column per product category with the row's value in it (joined by ", " when several):
        /// the product's (columnaID holds IDProducto) or the SKU's (columnaID holds IDSKU: its own value, else its product's).
        /// </summary>
        internal static void AddNombresCategorias(QueryHelper q, DataTable dt, string columnaID, bool esSKU)
        {
            // Keys are collected once and deduplicated; the cast requires the key column to hold
            // long values.
            var ids = dt.Rows.Cast<DataRow>().Select(r => (long)r[columnaID]).Distinct().ToArray();
            var sql = esSKU
                ? "SELECT sv.\"IDSKU\" AS id, v.\"IDCategoria\" AS cat, v.\"Valor\" AS valor FROM \"SKUValorCategoria\" sv JOIN \"ValorCategoria\" v ON v.\"IDValorCategoria\" = sv.\"IDValorCategoria\" " +
                  "WHERE sv.\"IDSKU\" = ANY(@p0) UNION ALL SELECT s.\"IDSKU\", v.\"IDCategoria\", v.\"Valor\" FROM \"SKU\" s JOIN \"ProductoValorCategoria\" pv ON pv.\"IDProducto\" = s.\"IDProducto\" " +
                  "JOIN \"ValorCategoria\" v ON v.\"IDValorCategoria\" = pv.\"IDValorCategoria\" WHERE s.\"IDSKU\" = ANY(@p0) AND NOT EXISTS (SELECT 1 FROM \"SKUValorCategoria\" x " +
                  "JOIN \"ValorCategoria\" w ON w.\"IDValorCategoria\" = x.\"IDValorCategoria\" WHERE x.\"IDSKU\" = s.\"IDSKU\" AND w.\"IDCategoria\" = v.\"IDCategoria\")"
                : "SELECT pv.\"IDProducto\" AS id, v.\"IDCategoria\" AS cat, v.\"Valor\" AS valor FROM \"ProductoValorCategoria\" pv " +
                  "JOIN \"ValorCategoria\" v ON v.\"IDValorCategoria\" = pv.\"IDValorCategoria\" WHERE pv.\"IDProducto\" = ANY(@p0)";
            // ORDER BY 3 sorts by value, so joined texts come out alphabetical. For SKUs, the
            // second part of the UNION adds a product value only for categories where the SKU has
            // none of its own. The lookup is keyed by (key, category), and a missing pair yields
            // an empty sequence.
            var valores = Store.Rows(q, sql + " ORDER BY 3", (object)ids).ToLookup(r => ((long)r["id"], (long)r["cat"]), r => r["valor"] as string);
            // A column is added for every non-deleted category, even when no row has a value, in
            // which case its cells stay DBNull. Example: values Rojo and Azul in category 5 give
            // NOM_CAT_5 = "Azul, Rojo".
            foreach (var cat in Store.Rows(q, "SELECT \"IDCategoriaProducto\" AS id FROM \"CategoriaProducto\" WHERE NOT \"Borrado\"").Select(r => (long)r["id"]))
            {
                var col = dt.Columns.Add("NOM_CAT_" + cat, typeof(string));
                foreach (DataRow r in dt.Rows)
                {
                    var v = valores[((long)r[columnaID], cat)].ToList();
                    if (v.Any()) r[col] = string.Join(", ", v);
                }
            }
        }
    }
}
