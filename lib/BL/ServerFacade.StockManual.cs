using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    // Stock: manual movements.
    public partial class ServerFacade
    {
        /// <summary>The movement types a user may apply by hand: those that need no document, are not the system's own and do not resolve held movements.</summary>
        public List<TipoMovimientoStock> GetAllTipoMovimientoStockParaMovimientoManual(QueryHelper qh = null)
            => Filter<TipoMovimientoStock>(qh, false, "NOT \"RequiereDocumento\" AND NOT \"InternoSistema\" AND NOT \"ResolucionHold\"");

        /// <summary>The filtered SKUs with their stock at the location and that stock less what the branch's pending orders take out.</summary>
        public List<ConsultaStock> GetConsultaStockSKUsEmpresaEnUbicacion(ProductoFilterParam filter, long idDepositoUbicacion, List<Calidad> calidades,
            List<UnidadGestion> unidadesGestion, QueryHelper qh = null) => Run(qh, q =>
        {
            var skus = GetSKUsEmpresaByFilter(filter, calidades, unidadesGestion, false, false, null, false, null, q);
            if (!skus.Any()) return new List<ConsultaStock>();
            var ids = skus.Select(x => x.ID).ToList();
            var stock = GetStockSKUsEmpresa(ids, idDepositoUbicacion, null, q);
            var sql = "SELECT l.\"IDSKUEmpresa\", sum(l.\"Cantidad\") AS s FROM \"PedidoLinea\" l JOIN \"Pedido\" p USING (\"IDPedido\") " +
                      "JOIN \"Deposito\" d ON d.\"IDSucursal\" = p.\"IDSucursalOrigen\" JOIN \"DepositoUbicacion\" u ON u.\"IDDeposito\" = d.\"IDDeposito\" " +
                      "WHERE u.\"IDDepositoUbicacion\" = @p0 AND p.\"EstadoPedido\" <> @p1 AND l.\"IDSKUEmpresa\" = ANY(@p2) GROUP BY l.\"IDSKUEmpresa\"";
            var pendientes = Store.Rows(q, sql, idDepositoUbicacion, (int)EstadoPedido.Cancelado, ids.ToArray()).ToDictionary(r => (long)r["IDSKUEmpresa"], r => Convert.ToDouble(r["s"]));
            return skus.Select(x => new ConsultaStock
            {
                SKUEmpresaData = x, Stock = stock[x.ID], StockDisponible = stock[x.ID] - (pendientes.TryGetValue(x.ID, out var p) ? p : 0)
            }).ToList();
        });
    }
}
