using System;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>
        /// Balance of a register in a currency and payment method at a moment: its signed movements from the
        /// register's last opening count at or before that moment (all earlier ones when it has none) up to it.
        /// </summary>
        public decimal GetSaldoCaja(EntityID<Moneda> moneda, EntityID<TipoMedioPago> medioPago, EntityID<Caja> caja, DateTime fecha, QueryHelper qh = null)
        {
            var sql = "SELECT coalesce(sum(m.\"Monto\" * coalesce(t.\"Signo\", 1)), 0) FROM \"MovimientoCaja\" m " +
                      "LEFT JOIN \"TipoMovimientoCaja\" t ON t.\"IDTipoMovimientoCaja\" = m.\"IDTipoMovimientoCaja\" " +
                      "WHERE m.\"IDCaja\" = @p0 AND m.\"IDMoneda\" = @p1 AND m.\"IDTipoMedioPago\" = @p2 AND m.\"Fecha\" <= @p3 " +
                      "AND m.\"Fecha\" >= coalesce((SELECT max(a.\"Fecha\") FROM \"ArqueoCaja\" a WHERE a.\"EsApertura\" AND a.\"IDCaja\" = @p0 AND a.\"Fecha\" <= @p3), '-infinity')";
            return Convert.ToDecimal(Run(qh, q => Store.Scalar(q, sql, caja.ID, moneda.ID, medioPago.ID, fecha)));
        }
    }
}
