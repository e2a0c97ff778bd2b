/*
 * Reads and bulk-imports minimum stock per SKU and branch. GetStockMinimoItems runs one shared
 * select plus a WHERE clause and turns rows into items that carry the product code, branch code
 * and bar codes. ImportarStockMinimo resolves each import line to its branch and SKUs and upserts
 * the minimum. It collects every unknown code and fails the whole transaction at the end if there
 * were any.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    // Minimum stock by product or SKU and branch, and its bulk import (StockMinimo).
    public partial class ServerFacade
    {
        /// <summary>
        /// The select has no WHERE, so callers append their own. barras gathers the SKU's bar
        /// codes, sorted.
        /// </summary>
        const string StockMinimoSelect =
            "SELECT ss.\"IDSKUSucursal\", p.\"Codigo\" AS producto, s.\"Codigo\" AS sucursal, ss.\"StockMinimo\", " +
            "ARRAY(SELECT cb.\"CodigoBarras\" FROM \"CodigoBarra\" cb WHERE cb.\"IDSKUEmpresa\" = ss.\"IDSKUEmpresa\" ORDER BY cb.\"CodigoBarras\") AS barras " +
            "FROM \"SKUSucursal\" ss JOIN \"SKUEmpresa\" se ON se.\"IDSKUEmpresa\" = ss.\"IDSKUEmpresa\" JOIN \"SKU\" k ON k.\"IDSKU\" = se.\"IDSKU\" " +
            "JOIN \"Producto\" p ON p.\"IDProducto\" = k.\"IDProducto\" JOIN \"Sucursal\" s ON s.\"IDSucursal\" = ss.\"IDSucursal\" ";

        /// <summary>
        /// The where text is appended as given, and "" returns every row. A null minimum stays
        /// null, and a null bar code array becomes an empty list.
        /// </summary>
        static List<StockMinimoItem> GetStockMinimoItems(QueryHelper qh, string where, params object[] args)
            => Run(qh, q => Store.Rows(q, StockMinimoSelect + where, args)).Select(r => new StockMinimoItem
            {
                IDSKUSucursal = Convert.ToInt64(r["IDSKUSucursal"]),
                CodigoInterno = r["producto"] as string,
                SucursalCodigo = r["sucursal"] as string,
                StockMinimo = r["StockMinimo"] as double?,
                CodigoBarras = ((r["barras"] as string[]) ?? new string[0]).ToList(),
            }).ToList();

        /// <summary>Every SKU-at-branch minimum, keyed "product code_branch code" and "bar code_branch code".</summary>
        public StockMinimoDictionaries GetAllSKUsSucursalInDataBase(QueryHelper qh = null)
        {
            var items = GetStockMinimoItems(qh, "");
            // Product keys join product and branch codes with "_". Each bar code of an item gets
            // its own key, so one item with codes A and B at branch S appears under "A_S" and
            // "B_S".
            return new StockMinimoDictionaries
            {
                DiccionarioPorProducto = items.GroupBy(x => x.CodigoInterno + "_" + x.SucursalCodigo).ToDictionary(g => g.Key, g => g.ToList()),
                DiccionarioPorSKU = items.SelectMany(x => x.CodigoBarras.Select(b => new { b, x })).GroupBy(x => x.b + "_" + x.x.SucursalCodigo)
                    .ToDictionary(g => g.Key, g => g.Select(y => y.x).ToList()),
            };
        }

        /// <summary>The SKU-at-branch minimums of the products with these codes, by product code.</summary>
        public Dictionary<string, List<StockMinimoItem>> GetStockMinimoPorProductos(List<string> codigosInternos, QueryHelper qh = null)
            => GetStockMinimoItems(qh, "WHERE p.\"Codigo\" = ANY(@p0)", (object)codigosInternos.ToArray())
                .GroupBy(x => x.CodigoInterno).ToDictionary(g => g.Key, g => g.ToList());

        /// <summary>The branch minimums of the SKUs with these bar codes, by bar code.</summary>
        public Dictionary<string, List<StockMinimoItem>> GetStockMinimoPorSKUs(List<string> codigosBarras, QueryHelper qh = null)
        {
            // The (object) cast passes the array as the single @p0 instead of spreading it over
            // the params array.
            var items = GetStockMinimoItems(qh, "WHERE ss.\"IDSKUEmpresa\" IN (SELECT \"IDSKUEmpresa\" FROM \"CodigoBarra\" WHERE \"CodigoBarras\" = ANY(@p0))", (object)codigosBarras.ToArray());
            // Every requested bar code gets a key, with an empty list when no SKU has it.
            return codigosBarras.Distinct().ToDictionary(b => b, b => items.Where(x => x.CodigoBarras.Contains(b)).ToList());
        }

        /// <summary>Sets the minimum of every SKU of each product (its branch's company) at the branch. Unknown codes abort the whole import.</summary>
        public void ImportacionMasivaStockMinimoProductos(List<ImportProductoStockMinimoSelectionData> lineas)
            => ImportarStockMinimo(lineas.Select(l => (l.CodigoInterno, l.CodigoSucursal, l.StockMinimo)),
                "SELECT se.\"IDSKUEmpresa\" FROM \"SKUEmpresa\" se JOIN \"SKU\" k ON k.\"IDSKU\" = se.\"IDSKU\" JOIN \"Producto\" p ON p.\"IDProducto\" = k.\"IDProducto\" " +
                "JOIN \"ProductoEmpresa\" pe ON pe.\"IDProductoEmpresa\" = se.\"IDProductoEmpresa\" WHERE upper(p.\"Codigo\") = upper(@p0) AND pe.\"IDEmpresa\" = @p1");

        /// <summary>Sets the minimum of the SKU with each bar code at the branch. Unknown codes abort the whole import.</summary>
        public void ImportacionMasivaStockMinimoSKUs(List<ImportSKUStockMinimoEntitySelectionData> lineas)
            => ImportarStockMinimo(lineas.Select(l => (l.CodigoBarras, l.CodigoSucursal, l.StockMinimo)),
                "SELECT DISTINCT cb.\"IDSKUEmpresa\" FROM \"CodigoBarra\" cb JOIN \"SKUEmpresa\" se ON se.\"IDSKUEmpresa\" = cb.\"IDSKUEmpresa\" " +
                "JOIN \"ProductoEmpresa\" pe ON pe.\"IDProductoEmpresa\" = se.\"IDProductoEmpresa\" WHERE cb.\"CodigoBarras\" = @p0 AND pe.\"IDEmpresa\" = @p1");

        // skusSql gives the SKUEmpresa IDs of a code (@p0) in a company (@p1).
        void ImportarStockMinimo(IEnumerable<(string codigo, string sucursal, double minimo)> lineas, string skusSql)
        {
            // All lines run in one transaction, so the final throw discards the upserts already
            // made.
            Run(null, q => Store.InTransaction(q, () =>
            {
                var errores = new List<string>();
                foreach (var l in lineas)
                {
                    // Branch codes match without regard to case; if several match, the first is
                    // used.
                    var suc = Store.Rows(q, "SELECT \"IDSucursal\", \"IDEmpresa\" FROM \"Sucursal\" WHERE upper(\"Codigo\") = upper(@p0)", l.sucursal).FirstOrDefault();
                    if (suc == null) { errores.Add("Sucursal no encontrada: " + l.sucursal); continue; }
                    // The branch's company limits the SKUs to those of that company.
                    var skus = Store.Rows(q, skusSql, l.codigo, suc["IDEmpresa"]).Select(r => Convert.ToInt64(r["IDSKUEmpresa"])).ToList();
                    if (skus.Count == 0) { errores.Add("Artículo no encontrado: " + l.codigo + " (" + l.sucursal + ")"); continue; }
                    // The upsert overwrites an existing minimum. When the same SKU and branch
                    // appear twice in the input, the later line wins.
                    foreach (var sku in skus)
                        Store.Execute(q, "INSERT INTO \"SKUSucursal\" (\"IDSKUEmpresa\", \"IDSucursal\", \"StockMinimo\") VALUES (@p0, @p1, @p2) " +
                            "ON CONFLICT (\"IDSKUEmpresa\", \"IDSucursal\") DO UPDATE SET \"StockMinimo\" = EXCLUDED.\"StockMinimo\"", sku, suc["IDSucursal"], l.minimo);
                }
                // Every unknown code is reported at once, one per line.
                if (errores.Count > 0)
                    throw new BusinessException(string.Join(Environment.NewLine, errores), ExceptionType.BusinessRulesViolatedException);
            }));
        }
    }
}
