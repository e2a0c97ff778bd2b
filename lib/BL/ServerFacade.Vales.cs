/*
 * Reads and updates vouchers. GetVales turns each filter it is given into a SQL condition,
 * numbering each parameter by its place in the argument list. It joins the conditions with AND,
 * passes them to Filter and sorts the result newest first. UpdateVale locks the stored row inside
 * a transaction, checks the cancellation date against it, and only then saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>
        /// The vouchers, with the invoice that issued them, that match every filter given (null filters are ignored): used or not, cancelled
        /// or not, issued and expiring within the dates, with this series and number.
        /// </summary>
        public List<Vale> GetVales(long? id, EntityID<Sucursal> sucursal, bool? utilizado, bool? cancelado, EntityID<Cliente> cliente,
            DateTime? emisionDesde, DateTime? emisionHasta, DateTime? vencimientoDesde, DateTime? vencimientoHasta,
            string serie, long? numero, QueryHelper qh = null)
        {
            var conds = new List<string>();
            var args = new List<object>();
            // Adds the value and numbers the condition's @p after it, so conditions and args stay
            // aligned: with id and sucursal given, the text is "IDVale" = @p0 AND "IDSucursal" =
            // @p1.
            void Add(string cond, object value)
            {
                args.Add(value);
                conds.Add(cond.Replace("@p", "@p" + (args.Count - 1)));
            }
            if (id.HasValue) Add("\"IDVale\" = @p", id.Value);
            if (sucursal != null) Add("\"IDSucursal\" = @p", sucursal.ID);
            if (cliente != null) Add("\"IDCliente\" = @p", cliente.ID);
            // The used and cancelled filters take no parameter, so they go straight into conds and
            // don't shift the numbering of the others.
            if (utilizado.HasValue) conds.Add(utilizado.Value ? "\"FechaUtilizacion\" IS NOT NULL" : "\"FechaUtilizacion\" IS NULL");
            if (cancelado.HasValue) conds.Add(cancelado.Value ? "\"FechaCancelacion\" IS NOT NULL" : "\"FechaCancelacion\" IS NULL");
            if (emisionDesde.HasValue) Add("\"FechaCreacion\" >= @p", emisionDesde.Value.Date);
            // An upper date covers its whole day: any time on a day becomes midnight of the next
            // day, compared with <.
            if (emisionHasta.HasValue) Add("\"FechaCreacion\" < @p", emisionHasta.Value.Date.AddDays(1));
            if (vencimientoDesde.HasValue) Add("\"Vencimiento\" >= @p", vencimientoDesde.Value.Date);
            if (vencimientoHasta.HasValue) Add("\"Vencimiento\" < @p", vencimientoHasta.Value.Date.AddDays(1));
            if (!string.IsNullOrWhiteSpace(serie)) Add("\"Serie\" = @p", serie.Trim());
            if (numero.HasValue) Add("\"Numero\" = @p", numero.Value);
            // With no filter the condition is null and every voucher is read.
            return Filter<Vale>(qh, true, conds.Count == 0 ? null : string.Join(" AND ", conds), args.ToArray())
                .OrderByDescending(x => x.FechaCreacion).ToList();
        }

        /// <summary>Saves the voucher's changes; a voucher already cancelled can't be cancelled again.</summary>
        public void UpdateVale(Vale vale, QueryHelper qh = null)
        {
            Run(qh, q => Store.InTransaction(q, () =>
            {
                // FOR UPDATE holds the row until the transaction ends, so a second update of the
                // same voucher waits for this one before it checks.
                var stored = Store.Rows(q, "SELECT \"FechaCancelacion\" FROM \"Vale\" WHERE \"IDVale\" = @p0 FOR UPDATE", vale.ID).FirstOrDefault()
                    ?? throw new BusinessException(string.Format(Messages.Vale_NoExiste, vale.ID));
                // Dates are compared as sortable text to the second, so a difference below the
                // second is not a new cancellation. The save passes when the voucher isn't
                // cancelled yet, when no date is sent, or when the date sent is the one stored.
                if (stored["FechaCancelacion"] != null && vale.FechaCancelacion.HasValue
                    && !Equals(((DateTime)stored["FechaCancelacion"]).ToString("s"), vale.FechaCancelacion.Value.ToString("s")))
                    throw new BusinessException(string.Format(Messages.Vale_YaCancelado, vale.SerieYNroInterno));
                SaveObject(vale, q);
            }));
        }
    }
}
