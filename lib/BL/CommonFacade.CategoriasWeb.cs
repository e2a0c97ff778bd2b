/*
 * Reads and writes per-web product data: attribute definitions and their allowed values, the list
 * of webs, and one CategoriaWebProducto row per product and web. GetCategoriasProductosWeb builds
 * a query whose column aliases are the grid's names, then adds the category name columns through
 * AddNombresCategorias. SaveCategoriasProductosWeb inserts or updates the row for a product and
 * web.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;

namespace IPoint.Common.BL
{
    // Web categories of products (CategoriasProductoWeb, ProductoEdit, AddProductWizzard).
    public partial class CommonFacade
    {
        /// <summary>The product attributes of a web: (Atributo, Nombre, TipoDato, Query), by attribute.</summary>
        public List<Tuple<string, string, string, string>> GetCategoriasWeb(string web, QueryHelper qh = null)
            => Run(qh, q => Store.Rows(q, "SELECT * FROM \"CategoriaWeb\" WHERE \"Web\" = @p0 AND NOT \"EsSKU\" ORDER BY \"Atributo\"", web))
                .Select(r => Tuple.Create(r["Atributo"] as string, r["Nombre"] as string, r["TipoDato"] as string, r["Query"] as string)).ToList();

        /// <summary>The values a product's web category number n may take.</summary>
        public List<string> GetValoresCategoriaWeb(int numero, QueryHelper qh = null)
            => Run(qh, q => Store.Rows(q, "SELECT \"Valor\" FROM \"ValorCategoriaWeb\" WHERE \"NumeroCategoria\" = @p0 AND NOT \"EsSKU\" ORDER BY \"Valor\"", numero))
                .Select(r => (string)r["Valor"]).ToList();

        /// <summary>Every web that has web categories, by name.</summary>
        public List<string> GetWebsFromCategoriasWeb(QueryHelper qh = null)
            => Run(qh, q => Store.Rows(q, "SELECT DISTINCT \"Web\" FROM \"CategoriaWeb\" ORDER BY \"Web\""))
                .Select(r => (string)r["Web"]).ToList();

        /// <summary>The products' web rows, optionally of one product code and/or one web, in the grid's column names, with the product's category values (NOM_CAT_n).</summary>
        public DataTable GetCategoriasProductosWeb(string codigoInterno, string web, QueryHelper qh = null)
        {
            // The ten columns Valor1 to Valor10 are generated and aliased VAL_CAT_1 to VAL_CAT_10.
            // WHERE true lets each optional filter be appended with AND.
            var sql = "SELECT c.\"IDProducto\" AS \"ID_PRODUCTO\", p.\"Codigo\" AS \"Codigo_Interno\", c.\"Web\" AS \"WEB\", c.\"Habilitado\" AS \"HABILITADO\", c.\"NombreProducto\" AS \"NOMBRE_PRODUCTO\", " +
                "c.\"PrioridadHome\" AS \"Prioridad_HOME\", c.\"PrioridadCategoria\" AS \"Prioridad_CATEGORIA\", c.\"StockSeguridad\" AS \"Stock_Seguridad\", " +
                "c.\"CodeECommerce\", " + string.Join(", ", Enumerable.Range(1, 10).Select(i => "c.\"Valor" + i + "\" AS \"VAL_CAT_" + i + "\"")) +
                " FROM \"CategoriaWebProducto\" c JOIN \"Producto\" p ON p.\"IDProducto\" = c.\"IDProducto\" WHERE true";
            var args = new List<object>();
            // Placeholder numbers come from args.Count before each add. With both filters the code
            // is @p0 and the web @p1; with only a web, the web is @p0. Only null skips a filter,
            // so an empty string is still applied.
            if (codigoInterno != null) { sql += " AND upper(p.\"Codigo\") = upper(@p" + args.Count + ")"; args.Add(codigoInterno); }
            if (web != null) { sql += " AND c.\"Web\" = @p" + args.Count; args.Add(web); }
            return Run(qh, q =>
            {
                var dt = Store.Table(q, sql + " ORDER BY p.\"Codigo\", c.\"Web\"", args.ToArray());
                // ID_PRODUCTO is the alias of the product key, so category values are looked up
                // per product.
                AddNombresCategorias(q, dt, "ID_PRODUCTO", false);
                return dt;
            });
        }

        /// <summary>Adds or replaces the product's row for the web; true when a row was written.</summary>
        public bool SaveCategoriasProductosWeb(string idProducto, string web, bool habilitado, string nombreProducto, int prioridadHome, int prioridadCategoria,
            int stockSeguridad, string codeECommerce, string cat1, string cat2, string cat3, string cat4, string cat5, string cat6, string cat7,
            string cat8, string cat9, string cat10, QueryHelper qh = null)
        {
            // cols lists 18 columns, in the same order as the 18 arguments passed to Execute
            // below.
            var cols = "\"IDProducto\", \"Web\", \"Habilitado\", \"NombreProducto\", \"PrioridadHome\", \"PrioridadCategoria\", \"StockSeguridad\", \"CodeECommerce\", " +
                string.Join(", ", Enumerable.Range(1, 10).Select(i => "\"Valor" + i + "\""));
            // On an existing (IDProducto, Web) pair the row is updated instead. The SET list is
            // cols from Habilitado onward, the last 16 columns, paired with @p2 to @p17, so the
            // two key columns never change.
            var sql = "INSERT INTO \"CategoriaWebProducto\" (" + cols + ") VALUES (" + string.Join(", ", Enumerable.Range(0, 18).Select(i => "@p" + i)) +
                ") ON CONFLICT (\"IDProducto\", \"Web\") DO UPDATE SET (" + cols.Substring(cols.IndexOf("\"Habilitado\"")) + ") = (" +
                string.Join(", ", Enumerable.Range(2, 16).Select(i => "@p" + i)) + ")";
            // idProducto must parse as a long, or long.Parse throws before any SQL runs. The
            // result is true when Execute reports at least one affected row, whether inserted or
            // updated.
            return Run(qh, q => Store.Execute(q, sql, long.Parse(idProducto), web, habilitado, nombreProducto, prioridadHome, prioridadCategoria, stockSeguridad,
                codeECommerce, cat1, cat2, cat3, cat4, cat5, cat6, cat7, cat8, cat9, cat10)) > 0;
        }
    }
}
