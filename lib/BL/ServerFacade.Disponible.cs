/*
 * Projects stock availability per SKU. It takes the filtered SKUs and their current stock at the
 * branch, loads pending order lines and unreceived supplier deliveries up to fechaHasta, and sorts
 * each movement into a period. Period 0 holds movements before the start, and later periods are
 * keyed by month number. A running balance that starts from the current stock gives each period's
 * available quantity. CargarTasasIVA separately fills VAT rates into a price list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    // Stock: availability of SKUs at a branch over the coming months.
    public partial class ServerFacade
    {
        /// <summary>
        /// The filtered SKUs with their stock at the branch and, per month up to fechaHasta, what the pending orders
        /// (not cancelled) bring to or take from it and what the open supplier deliveries bring; movements before
        /// fechaDesde (default: this month's start) are period 0. Disponible runs on from the current stock.
        /// </summary>
        public List<SKUEmpresaDisponible> GetSKUsEmpresaDisponible(ProductoFilterParam filter, EntityID<Sucursal> idSucursal, DateTime? fechaDesde, DateTime fechaHasta,
            List<UnidadGestion> unidadesGestion, bool incluirCategorias, QueryHelper qh = null) => Run(qh, q =>
        {
            // Qualities are not filtered. An empty selection returns before any stock or movement
            // query.
            var skus = GetSKUsEmpresaByFilter(filter, null, unidadesGestion, false, false, null, false, null, q, incluirCategorias);
            if (!skus.Any()) return new List<SKUEmpresaDisponible>();
            var ids = skus.Select(x => x.ID).ToList();
            var stock = GetStockSKUsEmpresa(ids, null, idSucursal == null ? null : new List<long> { idSucursal.ID }, q);
            // Next midnight, used with "<", so the whole fechaHasta day counts.
            var hasta = fechaHasta.Date.AddDays(1);
            // Order lines count as an entry when the branch is the destination and as an exit when
            // it is the origin. Orders whose origin and destination are the same are skipped. With
            // a null branch "= NULL" is never true, so only deliveries remain. Open deliveries
            // always count as entries, at any branch when none is given.
            var sql = "SELECT l.\"IDSKUEmpresa\", p.\"Fecha\", l.\"Cantidad\", p.\"IDSucursalDestino\" = @p1::bigint AS entrada FROM \"PedidoLinea\" l " +
                      "JOIN \"Pedido\" p USING (\"IDPedido\") WHERE l.\"IDSKUEmpresa\" = ANY(@p0) AND p.\"EstadoPedido\" <> @p2 AND p.\"Fecha\" < @p3 " +
                      "AND (p.\"IDSucursalDestino\" = @p1::bigint OR p.\"IDSucursalOrigen\" = @p1::bigint) AND p.\"IDSucursalDestino\" <> p.\"IDSucursalOrigen\" " +
                      "UNION ALL SELECT s.\"IDSKUEmpresa\", o.\"FechaEstimadaEntrega\", s.\"CantEstimada\", true FROM \"OrdenEntregaParcialSKU\" s " +
                      "JOIN \"OrdenEntregaParcial\" o USING (\"IDOrdenEntregaParcial\") JOIN \"DepositoUbicacion\" u ON u.\"IDDepositoUbicacion\" = o.\"IDDepositoUbicacionIngreso\" " +
                      "JOIN \"Deposito\" d ON d.\"IDDeposito\" = u.\"IDDeposito\" WHERE NOT o.\"Recibida\" AND s.\"IDSKUEmpresa\" = ANY(@p0) " +
                      "AND o.\"FechaEstimadaEntrega\" < @p3 AND (@p1::bigint IS NULL OR d.\"IDSucursal\" = @p1::bigint)";
            // Parameters in order: SKU ids, branch, the cancelled state as int, end bound.
            var rows = Store.Rows(q, sql, ids.ToArray(), idSucursal?.ID, (int)EstadoPedido.Cancelado, hasta);
            // Defaults to the first day of the current month.
            var desde = fechaDesde ?? new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            var periodos = new List<int> { 0 };
            // For example, desde on the first of month M and fechaHasta in month M+2 give the
            // periods 0, M, M+1 and M+2.
            for (var m = desde; m < hasta; m = m.AddMonths(1)) periodos.Add(m.Month);
            return skus.Select(sku =>
            {
                var d = new SKUEmpresaDisponible { SKUEmpresa = sku, StockActual = stock[sku.ID] };
                // The balance carries over from one period to the next in list order, so each
                // Disponible includes all earlier periods.
                double saldo = d.StockActual;
                foreach (var p in periodos)
                {
                    // All movement rows are scanned again for each SKU and period.
                    var movs = rows.Where(r => (long)r["IDSKUEmpresa"] == sku.ID && Periodo((DateTime)r["Fecha"], desde) == p).ToList();
                    var per = new DisponiblePeriodo
                    {
                        Entradas = movs.Where(r => (bool)r["entrada"]).Sum(r => Convert.ToDouble(r["Cantidad"])),
                        Salidas = movs.Where(r => !(bool)r["entrada"]).Sum(r => Convert.ToDouble(r["Cantidad"]))
                    };
                    // For example, a stock of 10 with period 0 entries of 5 and exits of 2 gives
                    // 13. A next month with exits of 4 gives 9.
                    saldo += per.Entradas - per.Salidas;
                    per.Disponible = saldo;
                    d.Disponible[p] = per;
                }
                return d;
            }).ToList();
        });

        /// <summary>
        /// Any date before desde falls into period 0. Otherwise the month number alone is used and
        /// the year is ignored.
        /// </summary>
        static int Periodo(DateTime fecha, DateTime desde) => fecha < desde ? 0 : fecha.Month;
    }
}

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        // Gives each price the VAT rate of its SKU's product.
        static ListaPrecioSelectionData CargarTasasIVA(QueryHelper q, ListaPrecioSelectionData lista)
        {
            // A null or empty list is returned as is, without a query.
            if (lista == null || lista.Precios.Count == 0) return lista;
            var sql = "SELECT se.\"IDSKUEmpresa\", i.\"Tasa\" FROM \"SKUEmpresa\" se JOIN \"ProductoEmpresa\" pe USING (\"IDProductoEmpresa\") " +
                      "JOIN \"Impuesto\" i ON i.\"IDImpuesto\" = pe.\"IDImpuestoIVA\" WHERE se.\"IDSKUEmpresa\" = ANY(@p0)";
            // The list is updated in place. SKUs whose product has no VAT tax row drop out of the
            // JOIN and keep their earlier TasaIVA.
            foreach (var r in Store.Rows(q, sql, lista.Precios.Keys.ToArray()))
                lista.Precios[(long)r["IDSKUEmpresa"]].TasaIVA = Convert.ToDecimal(r["Tasa"]);
            return lista;
        }
    }
}
