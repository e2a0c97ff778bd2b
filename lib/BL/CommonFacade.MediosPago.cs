/*
 * Looks up payment-method types by their TipoMPago kind. One private query is shared by the
 * built-in kinds, and a separate list holds the user-added Comun types ordered by name.
 */
using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>
        /// Returns the first type of that kind, or null when none exists. When several types share
        /// a kind, which one comes first depends on Filter's row order.
        /// </summary>
        TipoMedioPago GetTipoMedioPago(TipoMPago tipo, QueryHelper qh)
            => Filter<TipoMedioPago>(qh, false, "\"TipoMPago\" = @p0", (int)tipo).FirstOrDefault();

        /// <summary>
        /// These wrappers only fix the kind passed to the lookup above.
        /// </summary>
        public TipoMedioPago GetTipoMedioPagoEfectivo(QueryHelper qh = null) => GetTipoMedioPago(TipoMPago.Efectivo, qh);
        public TipoMedioPago GetTipoMedioPagoCheque(QueryHelper qh = null) => GetTipoMedioPago(TipoMPago.Cheque, qh);
        public TipoMedioPago GetTipoMedioPagoTarjetaCredito(QueryHelper qh = null) => GetTipoMedioPago(TipoMPago.TarjetaCredito, qh);
        public TipoMedioPago GetTipoMedioPagoTarjetaFidelizacion(QueryHelper qh = null) => GetTipoMedioPago(TipoMPago.TarjetaFidelizacion, qh);
        public TipoMedioPago GetTipoMedioPagoVale(QueryHelper qh = null) => GetTipoMedioPago(TipoMPago.Vale, qh);

        /// <summary>The payment methods added by the users (not built in), by name.</summary>
        public List<TipoMedioPago> GetTiposMediosPagoExternos(QueryHelper qh = null)
            => Filter<TipoMedioPago>(qh, false, "\"TipoMPago\" = @p0", (int)TipoMPago.Comun).OrderBy(t => t.Nombre).ToList();
    }
}
