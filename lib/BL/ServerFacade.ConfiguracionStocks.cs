/*
 * Two facade methods on company SKUs. GetSKUEmpresaByID loads one SKU by id. It always brings its
 * product, size, quality and company product, and optionally its bar codes with suppliers and its
 * branch rows with branches. SaveConfiguracionNivelStock writes stock levels per branch for every
 * SKU that a product filter selects, all inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The company SKU with its product, size and quality; bar codes and per-branch stock levels when asked.</summary>
        public SKUEmpresa GetSKUEmpresaByID(EntityID<SKUEmpresa> id, bool incluirCodigosBarras, bool incluirSucursales, QueryHelper qh = null, bool startTracking = false)
        {
            var includes = new List<Expression<Func<SKUEmpresa, object>>> { x => x.SKU.Producto, x => x.SKU.Talle, x => x.Calidad, x => x.ProductoEmpresa };
            // The [0] indexer sits only inside an expression tree and is never evaluated here. It
            // names the path through the collection to each bar code's supplier.
            if (incluirCodigosBarras) includes.Add(x => x.CodigosBarras[0].Proveedor);
            if (incluirSucursales) includes.Add(x => x.Sucursales[0].Sucursal);
            // The flags only change which related entities the loader fills in. The lookup key is
            // always id.ID.
            return GetObjectByID<SKUEmpresa>(id.ID, qh, startTracking, includes.ToArray());
        }
    }
}

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>Writes the minimum, reorder point and maximum of each branch to every SKU matching the filter.</summary>
        public void SaveConfiguracionNivelStock(ProductoFilterParam filter, List<SKUNivelStock> data, List<Calidad> calidades, List<UnidadGestion> unidadesGestion)
        {
            // A null filter is rejected before any query runs.
            if (filter == null) throw new BusinessException("Seleccione los valores de todas las categorías.");
            // First throws when data has no entry of the asked type. Data[s] needs every entry to
            // hold that branch.
            double? Nivel(SKUNivelStockType t, Sucursal s) => data.First(x => x.Type == t).Data[s];
            // Every SKU is written inside one Store transaction on one query helper, q.
            Run(null, q => Store.InTransaction(q, () =>
            {
                // The branches come from data[0]'s keys alone, so data must not be empty. ON
                // CONFLICT inserts a missing SKU and branch row or overwrites the three levels of
                // an existing one.
                foreach (var sku in GetSKUsEmpresaByFilter(filter, calidades, unidadesGestion, true, false, null, false, null, q))
                    foreach (var s in data[0].Data.Keys)
                        Store.Execute(q, "INSERT INTO \"SKUSucursal\" (\"IDSKUEmpresa\", \"IDSucursal\", \"StockMinimo\", \"PuntoPedido\", \"StockMaximo\") " +
                            "VALUES (@p0, @p1, @p2, @p3, @p4) ON CONFLICT (\"IDSKUEmpresa\", \"IDSucursal\") DO UPDATE SET \"StockMinimo\" = EXCLUDED.\"StockMinimo\", " +
                            "\"PuntoPedido\" = EXCLUDED.\"PuntoPedido\", \"StockMaximo\" = EXCLUDED.\"StockMaximo\"",
                            sku.ID, s.ID, Nivel(SKUNivelStockType.StockMinimo, s), Nivel(SKUNivelStockType.PuntoPedido, s), Nivel(SKUNivelStockType.StockMaximo, s));
            }));
        }
    }
}
