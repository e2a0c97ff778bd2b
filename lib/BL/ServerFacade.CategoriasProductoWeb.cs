/*
 * Reads and writes the web-channel rows of products and SKUs: attribute definitions, allowed
 * values, a single-SKU upsert, a grid query with stock figures, and two bulk imports. Both imports
 * first resolve every code through IDsPorCodigo, which throws before anything is written when any
 * code is unknown. They then upsert row by row through MergeCategoriaWeb, inside one
 * Store.InTransaction call. Codes are normalised with Clave both when building the ID map and when
 * reading from it, so the keys always agree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    // Web categories of SKUs and the bulk imports of CategoriasProductoWeb (the product rows are in CommonFacade.CategoriasWeb.cs).
    public partial class ServerFacade
    {
        /// <summary>
        /// Gives "Valor1", "Valor2", … "Valor10" in order. It is used as the tail of the column
        /// list of the single-SKU upsert.
        /// </summary>
        static readonly string ValoresCols = string.Join(", ", Enumerable.Range(1, 10).Select(i => "\"Valor" + i + "\""));

        /// <summary>The attributes of a web, of products (esProducto) or of SKUs: (Atributo, Nombre, TipoDato, Query).</summary>
        public List<Tuple<string, string, string, string>> GetCategoriasWebProdSKU(string web, bool esProducto, QueryHelper qh = null)
            => Run(qh, q => Store.Rows(q, "SELECT * FROM \"CategoriaWeb\" WHERE \"Web\" = @p0 AND \"EsSKU\" = @p1 ORDER BY \"Atributo\"", web, !esProducto))
                .Select(r => Tuple.Create(r["Atributo"] as string, r["Nombre"] as string, r["TipoDato"] as string, r["Query"] as string)).ToList();

        /// <summary>The values a SKU's web category number n may take.</summary>
        public List<string> GetValoresCategoriaWebSKU(int numero, QueryHelper qh = null)
            => Run(qh, q => Store.Rows(q, "SELECT \"Valor\" FROM \"ValorCategoriaWeb\" WHERE \"NumeroCategoria\" = @p0 AND \"EsSKU\" ORDER BY \"Valor\"", numero))
                .Select(r => (string)r["Valor"]).ToList();

        /// <summary>
        /// The SELECT returns no row, and so a null scalar, when the SKU has no row for that web.
        /// </summary>
        public bool ExistsSKUinCategoriasWebSKU(EntityID<SKU> sku, string web, QueryHelper qh = null)
            => Run(qh, q => Store.Scalar(q, "SELECT 1 FROM \"CategoriaWebSKU\" WHERE \"IDSKU\" = @p0 AND \"Web\" = @p1", sku.ID, web) != null);

        /// <summary>Adds or replaces the SKU's row for the web; true when a row was written.</summary>
        public bool SaveCategoriasSKUWeb(string idSKU, string web, bool habilitado, string nombreSKU, int prioridad1, int prioridad2,
            int stockSeguridad, string codeECommerceVariante, string cat1, string cat2, string cat3, string cat4, string cat5, string cat6, string cat7,
            string cat8, string cat9, string cat10, QueryHelper qh = null)
        {
            // 8 fixed columns plus the 10 value columns make 18, bound in this order to @p0..@p17.
            var cols = "\"IDSKU\", \"Web\", \"Habilitado\", \"NombreSKU\", \"Prioridad1\", \"Prioridad2\", \"StockSeguridad\", \"CodeECommerceVariante\", " + ValoresCols;
            // The update list starts at "Habilitado", which drops IDSKU and Web, the conflict key.
            // The 16 columns left take @p2..@p17. Example: the SKU's row for a web that already
            // has one is overwritten in place instead of duplicated.
            var sql = "INSERT INTO \"CategoriaWebSKU\" (" + cols + ") VALUES (" + string.Join(", ", Enumerable.Range(0, 18).Select(i => "@p" + i)) +
                ") ON CONFLICT (\"IDSKU\", \"Web\") DO UPDATE SET (" + cols.Substring(cols.IndexOf("\"Habilitado\"")) + ") = (" +
                string.Join(", ", Enumerable.Range(2, 16).Select(i => "@p" + i)) + ")";
            // long.Parse throws on a non-numeric idSKU. An insert and an update each affect one
            // row, so a written row gives true.
            return Run(qh, q => Store.Execute(q, sql, long.Parse(idSKU), web, habilitado, nombreSKU, prioridad1, prioridad2, stockSeguridad,
                codeECommerceVariante, cat1, cat2, cat3, cat4, cat5, cat6, cat7, cat8, cat9, cat10)) > 0;
        }

        /// <summary>
        /// The SKUs' web rows (optionally of one SKU code and/or web) in the grid's column names, with the SKU's internal code and its stock
        /// in the company (all companies when null): in web deposits, in transit to branches with a web deposit, held, in pending orders, total;
        /// and the SKU's category values (NOM_CAT_n).
        /// </summary>
        public DataTable GetCategoriasSKUWeb(string codigoSKU, string web, long? idEmpresa, QueryHelper qh = null)
        {
            // The CTE se holds the SKU-company pairs of the company in @p0, or of all companies
            // when it is null. Every stock subquery runs through se. CodigoSKU is the first
            // internal barcode, by lowest IDSKUEmpresa, or '' when there is none. Transit counts
            // lines of non-cancelled orders between different branches whose destination has a web
            // deposit. The lateral join sums stock movements into total, web deposits, and
            // unaudited holds. @p1 matches the SKU code or any barcode, ignoring case. ORDER BY 2
            // sorts by CodigoSKU, then by web.
            var sql = "WITH se AS (SELECT se.\"IDSKUEmpresa\", se.\"IDSKU\" FROM \"SKUEmpresa\" se JOIN \"ProductoEmpresa\" pe ON pe.\"IDProductoEmpresa\" = se.\"IDProductoEmpresa\" " +
                "WHERE @p0::bigint IS NULL OR pe.\"IDEmpresa\" = @p0) " +
                "SELECT c.\"IDSKU\" AS \"ID_SKU\", coalesce((SELECT b.\"CodigoBarras\" FROM se JOIN \"CodigoBarra\" b ON b.\"IDSKUEmpresa\" = se.\"IDSKUEmpresa\" AND b.\"EsInterno\" " +
                "WHERE se.\"IDSKU\" = c.\"IDSKU\" ORDER BY se.\"IDSKUEmpresa\" LIMIT 1), '') AS \"CodigoSKU\", c.\"Web\" AS \"WEB\", c.\"Habilitado\" AS \"HABILITADO\", " +
                "c.\"NombreSKU\" AS \"NOMBRE_SKU\", c.\"Prioridad1\" AS \"Prioridad_SKU_1\", c.\"Prioridad2\" AS \"Prioridad_SKU_2\", c.\"StockSeguridad\" AS \"Stock_Seguridad\", " +
                "c.\"CodeECommerceVariante\" AS \"CodeECommerce_Variante\", " + string.Join(", ", Enumerable.Range(1, 10).Select(i => "c.\"Valor" + i + "\" AS \"VAL_CAT_" + i + "\"")) + ", " +
                "coalesce(st.web, 0)::float8 AS \"StkDepositosWeb\", " +
                "coalesce((SELECT sum(l.\"Cantidad\") FROM se JOIN \"PedidoLinea\" l ON l.\"IDSKUEmpresa\" = se.\"IDSKUEmpresa\" JOIN \"Pedido\" p ON p.\"IDPedido\" = l.\"IDPedido\" " +
                "WHERE se.\"IDSKU\" = c.\"IDSKU\" AND p.\"EstadoPedido\" <> @p3 AND p.\"IDSucursalOrigen\" IS DISTINCT FROM p.\"IDSucursalDestino\" " +
                "AND EXISTS (SELECT 1 FROM \"Deposito\" d WHERE d.\"IDSucursal\" = p.\"IDSucursalDestino\" AND d.\"EnvioWeb\")), 0)::float8 AS \"StkTranWeb\", " +
                // held movements not yet audited, as a quantity
                "abs(coalesce(st.hold, 0))::float8 AS \"StkReservados\", " +
                "coalesce((SELECT sum(o.\"CantEstimada\" - o.\"CantEntregada\") FROM se JOIN \"OrdenEntregaParcialSKU\" o ON o.\"IDSKUEmpresa\" = se.\"IDSKUEmpresa\" " +
                "JOIN \"OrdenEntregaParcial\" e ON e.\"IDOrdenEntregaParcial\" = o.\"IDOrdenEntregaParcial\" WHERE se.\"IDSKU\" = c.\"IDSKU\" AND NOT e.\"Recibida\"), 0)::float8 AS \"StkEnOrdenes\", " +
                "coalesce(st.total, 0)::float8 AS \"StkTotalEmpresa\" " +
                "FROM \"CategoriaWebSKU\" c JOIN \"SKU\" s ON s.\"IDSKU\" = c.\"IDSKU\" " +
                "LEFT JOIN LATERAL (SELECT sum(m.\"Cantidad\") AS total, sum(m.\"Cantidad\") FILTER (WHERE d.\"EnvioWeb\") AS web, " +
                "sum(m.\"Cantidad\") FILTER (WHERE m.\"EsHold\" AND NOT m.\"Auditado\") AS hold FROM se JOIN \"MovimientoStock\" m ON m.\"IDSKUEmpresa\" = se.\"IDSKUEmpresa\" " +
                "JOIN \"DepositoUbicacion\" u ON u.\"IDDepositoUbicacion\" = m.\"IDDepositoUbicacion\" JOIN \"Deposito\" d ON d.\"IDDeposito\" = u.\"IDDeposito\" " +
                "WHERE se.\"IDSKU\" = c.\"IDSKU\") st ON true " +
                "WHERE (@p0::bigint IS NULL OR EXISTS (SELECT 1 FROM se WHERE se.\"IDSKU\" = c.\"IDSKU\")) AND (@p2::text IS NULL OR c.\"Web\" = @p2) " +
                "AND (@p1::text IS NULL OR upper(s.\"Codigo\") = upper(@p1) OR EXISTS (SELECT 1 FROM se JOIN \"CodigoBarra\" b ON b.\"IDSKUEmpresa\" = se.\"IDSKUEmpresa\" " +
                "WHERE se.\"IDSKU\" = c.\"IDSKU\" AND upper(b.\"CodigoBarras\") = upper(@p1))) ORDER BY 2, c.\"Web\"";
            return Run(qh, q =>
            {
                // The argument order must follow the placeholders: @p0 company, @p1 code, @p2 web,
                // @p3 the cancelled state excluded from transit.
                var dt = Store.Table(q, sql, idEmpresa, codigoSKU, web, (int)EstadoPedido.Cancelado);
                // Runs on the same QueryHelper after the table is filled, keyed on the ID_SKU
                // column.
                AddNombresCategorias(q, dt, "ID_SKU", true);
                return dt;
            });
        }

        /// <summary>
        /// Writes each product's row of its web, found by product code; cells the file leaves empty keep the stored value (new rows take
        /// the defaults). All or nothing: unknown codes are reported together and nothing is written.
        /// </summary>
        public void MassiveImportProductWeb(List<CategoriaWebProductoDTO> filas, QueryHelper qh = null)
            => Run(qh, q => Store.InTransaction(q, () =>
            {
                // Every product code in the file is resolved in one query before any row is
                // written.
                var ids = IDsPorCodigo(q, filas.Select(x => x.CodigoInterno), "SELECT upper(\"Codigo\") AS c, \"IDProducto\" AS id FROM \"Producto\" WHERE upper(\"Codigo\") = ANY(@p0)",
                    "No se encontraron los productos: ");
                // The lookup cannot miss, because IDsPorCodigo threw for any unknown code. Two
                // rows for the same product and web are applied in file order, so the later one
                // overwrites the earlier one's non-empty cells.
                foreach (var f in filas)
                    MergeCategoriaWeb(q, "CategoriaWebProducto", "IDProducto", ids[Clave(f.CodigoInterno)], f.Web, new[] { "NombreProducto", "PrioridadHome", "PrioridadCategoria", "CodeECommerce" },
                        f.Habilitado, f.NombreProducto, f.PrioridadHome, f.PrioridadCategoria, f.StockSeguridad, f.CodeECommerce, f.Categorias);
            }));

        /// <summary>As MassiveImportProductWeb, for SKUs found by any of their bar codes.</summary>
        public void MassiveImportSKUWeb(List<CategoriaWebSKUDTO> filas, QueryHelper qh = null)
            => Run(qh, q => Store.InTransaction(q, () =>
            {
                // DISTINCT ON keeps one row per barcode, so a barcode present in several companies
                // maps to a single SKU.
                var ids = IDsPorCodigo(q, filas.Select(x => x.CodigoBarras), "SELECT DISTINCT ON (upper(b.\"CodigoBarras\")) upper(b.\"CodigoBarras\") AS c, se.\"IDSKU\" AS id " +
                    "FROM \"CodigoBarra\" b JOIN \"SKUEmpresa\" se ON se.\"IDSKUEmpresa\" = b.\"IDSKUEmpresa\" WHERE upper(b.\"CodigoBarras\") = ANY(@p0)", "No se encontraron los SKUs: ");
                // Same flow as the product import, with the SKU's column names.
                foreach (var f in filas)
                    MergeCategoriaWeb(q, "CategoriaWebSKU", "IDSKU", ids[Clave(f.CodigoBarras)], f.Web, new[] { "NombreSKU", "Prioridad1", "Prioridad2", "CodeECommerceVariante" },
                        f.Habilitado, f.NombreSKU, f.Prioridad1, f.Prioridad2, f.StockSeguridad, f.CodeECommerceVariante, f.Categorias);
            }));

        /// <summary>
        /// Example: " ab1 " becomes "AB1", and null becomes "".
        /// </summary>
        static string Clave(string codigo) => (codigo ?? "").Trim().ToUpperInvariant();

        static Dictionary<string, long> IDsPorCodigo(QueryHelper q, IEnumerable<string> codigos, string sql, string mensaje)
        {
            // Duplicate codes in the file are queried once.
            var claves = codigos.Select(Clave).Distinct().ToArray();
            // The cast to object passes the array as the single @p0 instead of spreading it over
            // the params. If the query returns a key twice, the first ID is kept.
            var ids = Store.Rows(q, sql, (object)claves).GroupBy(r => (string)r["c"]).ToDictionary(g => g.Key, g => (long)g.First()["id"]);
            var faltan = claves.Where(c => !ids.ContainsKey(c)).ToList();
            // Every missing code is listed in one message. A blank code shows as "(vacío)".
            if (faltan.Any())
                throw new BusinessException(mensaje + string.Join(", ", faltan.Select(c => c == "" ? "(vacío)" : c)), ExceptionType.Validation);
            return ids;
        }

        // Upsert of one web row; a null value keeps the stored one (or takes the column's default on insert).
        static void MergeCategoriaWeb(QueryHelper q, string tabla, string clave, long id, string web, string[] nombres, bool? habilitado, string nombre,
            int? prioridad1, int? prioridad2, int? stockSeguridad, string codeECommerce, string[] categorias)
        {
            // Checked per row inside the caller's transaction, so one row without a web stops the
            // whole import.
            if (string.IsNullOrWhiteSpace(web))
                throw new BusinessException("Falta la web en una fila a importar", ExceptionType.Validation);
            // Each entry is (column, SQL type, value used on insert when the cell is empty):
            // Habilitado defaults to true, the priorities and the safety stock to 0, the texts to
            // null.
            var cols = new List<Tuple<string, string, string>>
            {
                Tuple.Create("Habilitado", "boolean", "true"), Tuple.Create(nombres[0], "text", "null"), Tuple.Create(nombres[1], "int", "0"),
                Tuple.Create(nombres[2], "int", "0"), Tuple.Create("StockSeguridad", "int", "0"), Tuple.Create(nombres[3], "text", "null")
            };
            // The ten category values are text with a null default.
            cols.AddRange(Enumerable.Range(1, 10).Select(i => Tuple.Create("Valor" + i, "text", "null")));
            // Each parameter is cast to its column type so a null argument still has a type.
            // Insert takes coalesce(param, default), and update takes coalesce(param, stored
            // value). Example: an empty Prioridad1 cell gives 0 on a new row and keeps, say, 5 on
            // an existing one.
            var sql = "INSERT INTO \"" + tabla + "\" AS t (\"" + clave + "\", \"Web\", " + string.Join(", ", cols.Select(c => "\"" + c.Item1 + "\"")) + ") VALUES (@p0, @p1, " +
                string.Join(", ", cols.Select((c, i) => "coalesce(@p" + (i + 2) + "::" + c.Item2 + ", " + c.Item3 + ")")) + ") ON CONFLICT (\"" + clave + "\", \"Web\") DO UPDATE SET " +
                string.Join(", ", cols.Select((c, i) => "\"" + c.Item1 + "\" = coalesce(@p" + (i + 2) + "::" + c.Item2 + ", t.\"" + c.Item1 + "\")"));
            // Order must match cols: @p0 ID, @p1 the trimmed web, @p2..@p7 the fixed fields.
            // categorias fills @p8 onward, one entry per ValorN.
            var args = new List<object> { id, web.Trim(), habilitado, nombre, prioridad1, prioridad2, stockSeguridad, codeECommerce };
            args.AddRange(categorias);
            Store.Execute(q, sql, args.ToArray());
        }
    }
}
