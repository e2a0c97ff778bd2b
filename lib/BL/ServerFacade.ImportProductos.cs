/*
 * Runs the product and price import pipeline. Callers take a process number, stage lines with the
 * CopyToEntryTable variants, then call ImporProductosExcecute or UpdatePreciosExcecute. Both go
 * through Procesar, which handles each staged line in its own savepoint with a per-line function
 * that returns a summary or throws. Code lookups through IdPorCodigo ignore case and surrounding
 * spaces, and both imports share SkuEmpresas and Precios. Results are written back to the staging
 * table after the transaction ends, so GetImportProductosLog shows them even when a check run
 * rolled back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        // The program's queries quote names as T-SQL does ([Name]); unquoted, PostgreSQL reads them case-insensitively as SQL Server does.
        protected static string SinCorchetes(string sql) => Regex.Replace(sql, @"\[([A-Za-z_]\w*)\]", "$1");
    }
}

namespace IPoint.Server.BL
{
    /// <summary>
    /// Product and price imports: lines are staged in __load_productos_entry under a process
    /// number, then applied (or, as a check, tried and rolled back); each line keeps its result.
    /// </summary>
    public partial class ServerFacade
    {
        /// <summary>
        /// Returns the highest process number staged so far, or 0 when the table is empty.
        /// </summary>
        public long GetImportProductosLastProcessID()
            => Run(null, q => Convert.ToInt64(Store.Scalar(q, "SELECT coalesce(max(process_id), 0) FROM __load_productos_entry")));

        /// <summary>
        /// The three staging entry points share one row layout, so all of them stage through
        /// CopyToEntryTable.
        /// </summary>
        public void ImportProductos_CopyToEntryTable(List<ImportProductoSelectionData> lineas, int processID) => CopyToEntryTable(lineas, processID);
        public void UpdatePrecios_CopyToEntryTable(List<ImportProductoSelectionData> lineas, int processID) => CopyToEntryTable(lineas, processID);
        public void UpdatePreciosPorSKU_CopyToEntryTable(List<ImportProductoSelectionData> lineas, int processID) => CopyToEntryTable(lineas, processID);

        /// <summary>
        /// All lines are inserted inside one Store.InTransaction call.
        /// </summary>
        static void CopyToEntryTable(List<ImportProductoSelectionData> lineas, int processID) => Run(null, q => Store.InTransaction(q, () =>
        {
            int n = Convert.ToInt32(Store.Scalar(q, "SELECT coalesce(max(linea), 0) FROM __load_productos_entry WHERE process_id = @p0", processID));
            foreach (var l in lineas)
            {
                // Category values are packed into one text field, one value per line, with
                // category ID, code and value separated by tabs. ImporProductosExcecute splits
                // them back the same way. When there are no values, null is stored.
                var valores = string.Join("\n", l.SkuEmpresa.ValoresCategoria.Select(x => x.IDCategoria + "\t" + x.Codigo + "\t" + x.Valor));
                // Precios is read by index 0 to 5 for the six price-list columns.
                var p = l.Precios;
                Store.Execute(q, "INSERT INTO __load_productos_entry (process_id, linea, codigo_producto, descripcion, codigo_unidadgestion, codigo_proveedor, " +
                    "codigo_temporada, temporalidad, codigo_calidad, es_saldo, codigo_talle, costo, precio_lista1, precio_lista2, precio_lista3, precio_lista4, " +
                    "precio_lista5, precio_lista6, valores_categoria) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17, @p18)",
                    processID, ++n, l.SkuEmpresa.ProductoCodigo, l.Descripcion, l.CodigoUnidadGestion, l.CodigoProveedor, l.CodigoTemporada, l.Temporalidad,
                    l.SkuEmpresa.CalidadCod, l.EsSaldo, l.SkuEmpresa.TalleCod, l.Costo, p[0], p[1], p[2], p[3], p[4], p[5], valores == "" ? null : valores);
            }
        }));

        /// <summary>The staged lines of the process with the result of each.</summary>
        public DataTable GetImportProductosLog(int processID)
            => Run(null, q => Store.Table(q, "SELECT linea AS \"Linea\", codigo_producto AS \"Producto\", codigo_talle AS \"Talle\", codigo_calidad AS \"Calidad\", " +
                                             "resultado AS \"Resultado\" FROM __load_productos_entry WHERE process_id = @p0 ORDER BY linea", processID));

        /// <summary>Whether another price list takes this one as its base.</summary>
        public bool ExistsListasPreciosHeredanDe(EntityID<ListaPrecio> lista)
            => Run(null, q => (bool)Store.Scalar(q, "SELECT EXISTS (SELECT 1 FROM \"ListaPrecio\" l JOIN \"ListaPrecioBase\" b ON b.\"IDListaPrecioBase\" = l.\"IDListaBase\" " +
                                                   "WHERE b.\"IDListaPrecio\" = @p0)", lista.ID));

        /// <summary>
        /// Creates the products, company products, SKUs and company SKUs the lines name (SKUs of
        /// products that exist only when bloquearSKUs is off), sets category values (those of the
        /// category codCategoria on the SKU, the rest on the product; missing values are created
        /// with crearValores), and with soloCrear leaves existing products' data as they are.
        /// Then costs and prices as UpdatePreciosExcecute. Without esActualizacion nothing stays.
        /// </summary>
        public void ImporProductosExcecute(int processID, long idEmpresa, bool precioIva, bool bloquearSKUs, bool esActualizacion, string codCategoria,
            bool ignorarActualizacionPrecio, bool soloCrear, bool crearValores, bool procesarCeros, params long?[] listas)
            => Procesar(processID, esActualizacion, (q, l) =>
            {
                var msg = new List<string>(); // empty while the product existed before
                // Lookups by code return null for a null code, so a line without a season leaves
                // idTemporada null.
                var prod = IdPorCodigo(q, "Producto", l["codigo_producto"]);
                var idTemporada = IdPorCodigo(q, "Temporada", l["codigo_temporada"]);
                // A new product needs an existing management unit, or the line fails. With
                // soloCrear an existing product is left untouched. Otherwise coalesce keeps the
                // stored description and season wherever the line has none.
                if (prod == null)
                {
                    var ug = IdPorCodigo(q, "UnidadGestion", l["codigo_unidadgestion"]) ?? throw new FormatException("no existe la unidad de gestión " + l["codigo_unidadgestion"]);
                    // Name and description both come from the line's description, or from the code
                    // when it is empty. RequiereTalle is true exactly when a size code is given,
                    // and IDTalleria takes the lowest size chart containing that size.
                    // Temporalidad is Temporal only when the staged text equals that enum's
                    // number.
                    prod = Id(q, "INSERT INTO \"Producto\" (\"Codigo\", \"Nombre\", \"Descripcion\", \"IDUnidadGestion\", \"IDTemporada\", \"Temporalidad\", \"FechaCreacion\", \"RequiereTalle\", \"IDTalleria\") " +
                                 "VALUES (@p0, @p1, @p1, @p2, @p3, @p4, now(), @p5::text IS NOT NULL, (SELECT min(tt.\"IDTalleriaProducto\") FROM \"TalleriaProductoTalle\" tt JOIN \"Talle\" t USING (\"IDTalle\") " +
                                 "WHERE upper(trim(t.\"Codigo\")) = upper(trim(@p5)))) RETURNING \"IDProducto\"", l["codigo_producto"], l["descripcion"] ?? l["codigo_producto"], ug, idTemporada,
                                 (l["temporalidad"] as string) == ((int)TemporalidadProducto.Temporal).ToString() ? TemporalidadProducto.Temporal : TemporalidadProducto.NORMAL, l["codigo_talle"]);
                    // A non-empty msg marks a product created by this line, which lets SKUs be
                    // created for it even when bloquearSKUs is set.
                    msg.Add("producto creado");
                }
                else if (!soloCrear)
                    Store.Execute(q, "UPDATE \"Producto\" SET \"Descripcion\" = coalesce(@p1, \"Descripcion\"), \"IDTemporada\" = coalesce(@p2, \"IDTemporada\"), " +
                                     "\"FechaModificacion\" = now() WHERE \"IDProducto\" = @p0", prod, l["descripcion"], idTemporada);
                // Reuses the product's row for this company, or creates one that takes the
                // company's tax as its VAT tax.
                var pe = Id(q, "SELECT \"IDProductoEmpresa\" FROM \"ProductoEmpresa\" WHERE \"IDProducto\" = @p0 AND \"IDEmpresa\" = @p1", prod, idEmpresa)
                      ?? Id(q, "INSERT INTO \"ProductoEmpresa\" (\"IDProducto\", \"IDEmpresa\", \"IDImpuestoIVA\") SELECT @p0, @p1, \"IDImpuesto\" FROM \"Empresa\" WHERE \"IDEmpresa\" = @p1 " +
                             "RETURNING \"IDProductoEmpresa\"", prod, idEmpresa);
                // A given size code must exist. With no size code the SKU has a null size, and IS
                // NOT DISTINCT FROM then matches null to null.
                var idTalle = IdPorCodigo(q, "Talle", l["codigo_talle"]);
                if (l["codigo_talle"] != null && idTalle == null) throw new FormatException("no existe el talle " + l["codigo_talle"]);
                var sku = Id(q, "SELECT \"IDSKU\" FROM \"SKU\" WHERE \"IDProducto\" = @p0 AND \"IDTalle\" IS NOT DISTINCT FROM @p1::bigint", prod, idTalle);
                // bloquearSKUs forbids new SKUs only for products that existed before this line.
                // Otherwise a missing SKU is created, coded as the product code plus '-' and the
                // size code: A1 with size M gives A1-M, and without a size just A1.
                if (sku == null && bloquearSKUs && msg.Count == 0) throw new FormatException("el SKU no existe");
                // named as ProductoEdit names it: the stored product's code and the stored size's
                sku = sku ?? Id(q, "INSERT INTO \"SKU\" (\"Codigo\", \"IDProducto\", \"IDTalle\", \"IDTemporada\") SELECT p.\"Codigo\" || coalesce('-' || t.\"Codigo\", ''), @p0, @p1, @p2::bigint " +
                             "FROM \"Producto\" p LEFT JOIN \"Talle\" t ON t.\"IDTalle\" = @p1 WHERE p.\"IDProducto\" = @p0 RETURNING \"IDSKU\"", prod, idTalle, idTemporada);
                // A given quality code must exist. With no quality code the company SKU has a null
                // quality.
                var idCalidad = IdPorCodigo(q, "Calidad", l["codigo_calidad"]);
                if (l["codigo_calidad"] != null && idCalidad == null) throw new FormatException("no existe la calidad " + l["codigo_calidad"]);
                // A company SKU is keyed by company product, SKU and quality, with null counted as
                // a value. A new one is inserted together with its internal barcode in one
                // statement, and EsSaldo defaults to false. For example, SKU A1-M with quality B
                // gets barcode A1-MB, and without a quality A1-M.
                if (Id(q, "SELECT \"IDSKUEmpresa\" FROM \"SKUEmpresa\" WHERE \"IDProductoEmpresa\" = @p0 AND \"IDSKU\" = @p1 AND \"IDCalidad\" IS NOT DISTINCT FROM @p2::bigint", pe, sku, idCalidad) == null)
                    // with its internal code: the SKU's code followed by the quality's
                    Store.Execute(q, "WITH se AS (INSERT INTO \"SKUEmpresa\" (\"IDProductoEmpresa\", \"IDSKU\", \"IDCalidad\", \"EsSaldo\") VALUES (@p0, @p1, @p2, coalesce(@p3, false)) RETURNING \"IDSKUEmpresa\") " +
                        "INSERT INTO \"CodigoBarra\" (\"IDSKUEmpresa\", \"CodigoBarras\", \"EsInterno\") SELECT se.\"IDSKUEmpresa\", s.\"Codigo\" || coalesce(c.\"Codigo\", ''), true " +
                        "FROM se, \"SKU\" s LEFT JOIN \"Calidad\" c ON c.\"IDCalidad\" = @p2 WHERE s.\"IDSKU\" = @p1", pe, sku, idCalidad, l["es_saldo"]);
                // The category named by codCategoria (a blank code means none) stores its values
                // on the SKU. Every other category stores its values on the product.
                var idCatSKU = IdPorCodigo(q, "CategoriaProducto", string.IsNullOrWhiteSpace(codCategoria) ? null : codCategoria);
                // Each staged value holds the category ID, code and name separated by tabs, as
                // CopyToEntryTable wrote them.
                foreach (var v in ((l["valores_categoria"] as string) ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split('\t')))
                {
                    long idCat = long.Parse(v[0]);
                    // Values are matched by category and exact code, skipping deleted ones. Unlike
                    // IdPorCodigo, case and spaces count here.
                    var valor = Id(q, "SELECT \"IDValorCategoria\" FROM \"ValorCategoria\" WHERE \"IDCategoria\" = @p0 AND \"Codigo\" = @p1 AND NOT \"Borrado\"", idCat, v[1]);
                    if (valor == null && !crearValores) throw new FormatException("no existe el valor " + v[1] + " de la categoría");
                    // A created value takes the staged code and name.
                    valor = valor ?? Id(q, "INSERT INTO \"ValorCategoria\" (\"Codigo\", \"Valor\", \"IDCategoria\") VALUES (@p0, @p1, @p2) RETURNING \"IDValorCategoria\"", v[1], v[2], idCat);
                    string tabla = idCat == idCatSKU ? "SKU" : "Producto";
                    // Replaces the owner's current value in that category, so a SKU or product
                    // keeps one value per category. Table and column names come from tabla, for
                    // example SKUValorCategoria and IDSKU.
                    Store.Execute(q, "DELETE FROM " + Store.Q(tabla + "ValorCategoria") + " t USING \"ValorCategoria\" v WHERE v.\"IDValorCategoria\" = t.\"IDValorCategoria\" " +
                                     "AND t." + Store.Q("ID" + tabla) + " = @p0 AND v.\"IDCategoria\" = @p1", tabla == "SKU" ? sku : prod, idCat);
                    Store.Execute(q, "INSERT INTO " + Store.Q(tabla + "ValorCategoria") + " (" + Store.Q("ID" + tabla) + ", \"IDValorCategoria\") VALUES (@p0, @p1)", tabla == "SKU" ? sku : prod, valor);
                }
                // Prices go to the company SKUs of the line's size, and of its quality when one is
                // given, including any SKUs just created.
                msg.Add(Precios(q, SkuEmpresas(q, prod.Value, idEmpresa, l, true), l, idEmpresa, precioIva, ignorarActualizacionPrecio, procesarCeros, listas));
                // A created product yields a summary such as "producto creado, 3 SKU(s), 6
                // precio(s)".
                return string.Join(", ", msg);
            });

        /// <summary>
        /// Sets the cost and the prices of the six lists (those given) of the SKUs the lines name:
        /// all of the product's company SKUs (of the line's quality, if any) by product, or the
        /// size's by SKU. Prices with VAT (precioIva) have the product's (else the company's) VAT
        /// rate taken off, since prices are stored without VAT; zeros are skipped unless
        /// procesarCeros; ignorarActualizacionPrecio keeps the prices already set.
        /// A cost with a supplier is also kept as that supplier's price.
        /// </summary>
        public void UpdatePreciosExcecute(int processID, long idEmpresa, bool precioIva, bool esActualizacion, bool ignorarActualizacionPrecio, bool porProducto,
            bool procesarCeros, params long?[] listas)
            => Procesar(processID, esActualizacion, (q, l) =>
            {
                // A price update never creates products, so an unknown code fails the line.
                var prod = IdPorCodigo(q, "Producto", l["codigo_producto"]) ?? throw new FormatException("no existe el producto");
                // With porProducto every company SKU of the product is updated, limited to the
                // line's quality if one is given. Otherwise only the SKUs of the line's size are
                // updated.
                var skus = SkuEmpresas(q, prod, idEmpresa, l, !porProducto);
                // No matching SKU fails the line, so a line never reports success while changing
                // nothing.
                if (skus.Count == 0) throw new FormatException("el producto no tiene SKUs en la empresa" + (porProducto ? "" : " con ese talle"));
                return Precios(q, skus, l, idEmpresa, precioIva, ignorarActualizacionPrecio, procesarCeros, listas);
            });

        // Runs each staged line of the process in its own savepoint and stores its result; a check rolls everything back.
        static void Procesar(int processID, bool esActualizacion, Func<QueryHelper, Dictionary<string, object>, string> linea)
        {
            // Results are kept in memory until the transaction ends, because a check's rollback
            // would also undo writes made to the staging table inside it.
            var resultados = new Dictionary<long, string>();
            using (var q = new QueryHelper())
            {
                // All lines share one transaction on this connection.
                q.Transaction = q.Connection.BeginTransaction();
                foreach (var l in Store.Rows(q, "SELECT * FROM __load_productos_entry WHERE process_id = @p0 ORDER BY linea", processID))
                {
                    // One savepoint per line lets a failing line be undone alone while earlier
                    // lines stay in the transaction. The name can be reused because each savepoint
                    // is released or rolled back before the next one starts.
                    Store.Execute(q, "SAVEPOINT linea");
                    try
                    {
                        var r = linea(q, l);
                        // For example "OK: 2 SKU(s), 4 precio(s)" on a real run, or "Chequeo OK:
                        // ..." on a check.
                        resultados[(long)l["id"]] = (esActualizacion ? "OK: " : "Chequeo OK: ") + r;
                        Store.Execute(q, "RELEASE SAVEPOINT linea");
                    }
                    catch (Exception ex) when (ex is FormatException || ex is Npgsql.PostgresException)
                    {
                        // Only FormatException and PostgreSQL errors become line results, and any
                        // other exception ends the whole run. Rolling back to the savepoint is
                        // required because PostgreSQL rejects further statements in a transaction
                        // after an error.
                        Store.Execute(q, "ROLLBACK TO SAVEPOINT linea");
                        resultados[(long)l["id"]] = "Error: " + ex.Message;
                    }
                }
                // A check (esActualizacion false) rolls back every line, including the successful
                // ones.
                if (esActualizacion) q.Transaction.Commit(); else q.Transaction.Rollback();
                // With the transaction cleared, the result updates below run outside it and remain
                // after a rollback.
                q.Transaction = null;
                foreach (var r in resultados)
                    Store.Execute(q, "UPDATE __load_productos_entry SET resultado = @p1 WHERE id = @p0", r.Key, r.Value);
            }
        }

        /// <summary>
        /// Returns null for no row or an SQL NULL, and converts any numeric scalar to a long.
        /// </summary>
        static long? Id(QueryHelper q, string sql, params object[] args)
        {
            var v = Store.Scalar(q, sql, args);
            return v == null || v is DBNull ? (long?)null : Convert.ToInt64(v);
        }

        /// <summary>
        /// The ID column is named ID plus the table name, so the table must follow that naming.
        /// Matching ignores case and outer spaces, and when codes are duplicated LIMIT 1 takes one
        /// of them.
        /// </summary>
        static long? IdPorCodigo(QueryHelper q, string tabla, object codigo)
            => codigo == null ? null : Id(q, "SELECT " + Store.Q("ID" + tabla) + " FROM " + Store.Q(tabla) + " WHERE upper(trim(\"Codigo\")) = upper(trim(@p0)) LIMIT 1", codigo);

        // The product's SKUs in the company, of the line's quality if it names one and, porTalle, of the line's size.
        static List<long> SkuEmpresas(QueryHelper q, long prod, long idEmpresa, Dictionary<string, object> l, bool porTalle)
            => Store.Rows(q, "SELECT se.\"IDSKUEmpresa\" AS id FROM \"SKUEmpresa\" se JOIN \"ProductoEmpresa\" pe ON pe.\"IDProductoEmpresa\" = se.\"IDProductoEmpresa\" " +
                             "JOIN \"SKU\" s ON s.\"IDSKU\" = se.\"IDSKU\" LEFT JOIN \"Calidad\" c ON c.\"IDCalidad\" = se.\"IDCalidad\" LEFT JOIN \"Talle\" t ON t.\"IDTalle\" = s.\"IDTalle\" " +
                             "WHERE pe.\"IDProducto\" = @p0 AND pe.\"IDEmpresa\" = @p1 AND (@p2::text IS NULL OR upper(trim(c.\"Codigo\")) = upper(trim(@p2))) AND (NOT @p3 OR upper(trim(t.\"Codigo\")) IS NOT DISTINCT FROM upper(trim(@p4::text))) ORDER BY 1",
                             prod, idEmpresa, l["codigo_calidad"], porTalle, l["codigo_talle"]).Select(r => Convert.ToInt64(r["id"])).ToList();

        /// <summary>
        /// Returns the line's summary. precios counts the rows the INSERT reports, so prices
        /// skipped by DO NOTHING are not counted.
        /// </summary>
        static string Precios(QueryHelper q, List<long> skus, Dictionary<string, object> l, long idEmpresa, bool precioIva, bool ignorarActualizacion, bool procesarCeros, long?[] listas)
        {
            int precios = 0;
            // A missing cost leaves costs untouched.
            var costo = l["costo"] as decimal?;
            var idProveedor = IdPorCodigo(q, "Proveedor", l["codigo_proveedor"]);
            // A given supplier code must exist, even when the line has no cost.
            if (l["codigo_proveedor"] != null && idProveedor == null) throw new FormatException("no existe el proveedor " + l["codigo_proveedor"]);
            foreach (var se in skus)
            {
                // A zero cost is applied only with procesarCeros.
                if (costo != null && (costo != 0 || procesarCeros))
                {
                    // Each company SKU points to one Costo row. That row is created and linked the
                    // first time, and afterwards overwritten with the new value and date.
                    var idCosto = Id(q, "SELECT \"IDCosto\" FROM \"SKUEmpresa\" WHERE \"IDSKUEmpresa\" = @p0", se);
                    if (idCosto == null)
                        Store.Execute(q, "UPDATE \"SKUEmpresa\" SET \"IDCosto\" = @p1 WHERE \"IDSKUEmpresa\" = @p0", se,
                            Id(q, "INSERT INTO \"Costo\" (\"IDEmpresa\", \"CostoValor\", \"Vigencia\") VALUES (@p0, @p1, now()) RETURNING \"IDCosto\"", idEmpresa, costo));
                    else Store.Execute(q, "UPDATE \"Costo\" SET \"CostoValor\" = @p1, \"Vigencia\" = now() WHERE \"IDCosto\" = @p0", idCosto, costo);
                    // Each cost update adds a new supplier price row rather than replacing an
                    // existing one.
                    if (idProveedor != null)
                        Store.Execute(q, "INSERT INTO \"PrecioProveedor\" (\"IDSKUEmpresa\", \"IDProveedor\", \"Fecha\", \"Costo\") VALUES (@p0, @p1, now(), @p2)", se, idProveedor, costo);
                }
                // The product's VAT rate takes precedence over the company's, and the rate is 0
                // when neither is set. Without precioIva no rate is read.
                var iva = !precioIva ? 0m : Convert.ToDecimal(Store.Scalar(q, "SELECT coalesce(i.\"Tasa\", ie.\"Tasa\", 0) FROM \"SKUEmpresa\" se " +
                    "JOIN \"ProductoEmpresa\" pe ON pe.\"IDProductoEmpresa\" = se.\"IDProductoEmpresa\" LEFT JOIN \"Impuesto\" i ON i.\"IDImpuesto\" = pe.\"IDImpuestoIVA\" " +
                    "JOIN \"Empresa\" e ON e.\"IDEmpresa\" = pe.\"IDEmpresa\" LEFT JOIN \"Impuesto\" ie ON ie.\"IDImpuesto\" = e.\"IDImpuesto\" WHERE se.\"IDSKUEmpresa\" = @p0", se));
                // List i pairs with the staged column precio_lista(i+1). List IDs beyond the sixth
                // are ignored, and a null entry skips that column.
                for (int i = 0; i < 6 && i < listas.Length; i++)
                {
                    var precio = l["precio_lista" + (i + 1)] as decimal?;
                    if (listas[i] == null || precio == null || precio == 0 && !procesarCeros) continue;
                    // The stored price has VAT taken off and is rounded to two places. For
                    // example, 121 with a rate of 21 gives 121 / 1.21 = 100.00.
                    precios += Store.Execute(q, "INSERT INTO \"PrecioSKU\" (\"IDListaPrecio\", \"IDSKUEmpresa\", \"Precio\") VALUES (@p0, @p1, @p2) ON CONFLICT (\"IDListaPrecio\", \"IDSKUEmpresa\") " +
                        (ignorarActualizacion ? "DO NOTHING" : "DO UPDATE SET \"Precio\" = excluded.\"Precio\""), listas[i], se, Math.Round(precio.Value / (1 + iva / 100), 2));
                }
            }
            return skus.Count + " SKU(s), " + precios + " precio(s)";
        }
    }
}
