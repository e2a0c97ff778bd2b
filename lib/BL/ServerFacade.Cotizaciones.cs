/*
 * Reads, stores and deletes currency rates. GetLastCotizaciones picks the newest rows in a
 * subquery with LIMIT and sorts them again in memory, because IN keeps no order.
 * SaveMonedaCotizacion resolves the target branches, either one branch or all of a group, and
 * replaces that day's rate at each of them in a single transaction.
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
    public partial class ServerFacade
    {
        /// <summary>The latest rates of the currency, newest first.</summary>
        public List<MonedaCotizacion> GetLastCotizaciones(EntityID<Moneda> moneda, int cantidad, QueryHelper qh = null)
            => Filter<MonedaCotizacion>(qh, true, "\"IDMonedaCotizacion\" IN (SELECT \"IDMonedaCotizacion\" FROM \"MonedaCotizacion\" WHERE \"IDMoneda\" = @p0 " +
                   "ORDER BY \"Fecha\" DESC, \"IDMonedaCotizacion\" DESC LIMIT @p1)", moneda.ID, cantidad)
               .OrderByDescending(x => x.Fecha).ThenByDescending(x => x.ID).ToList();

        /// <summary>
        /// Stores the day's rate of the currency at the branch, or at every branch of the group;
        /// a rate of the same day and branch is replaced.
        /// </summary>
        public void SaveMonedaCotizacion(EntityID<Moneda> moneda, DateTime fecha, decimal compra, decimal venta, EntityID<Sucursal> sucursal, EntityID<GrupoSucursales> grupo)
        {
            // Zero or negative buy or sell rates are rejected before any query runs.
            if (compra <= 0 || venta <= 0)
                throw new BusinessException("La cotización debe ser mayor que cero", ExceptionType.BusinessRulesViolatedException);
            Run(null, q => Store.InTransaction(q, () =>
            {
                // A branch wins over a group. With neither one, the list is empty.
                var sucursales = sucursal != null ? new List<long> { sucursal.ID }
                    : grupo == null ? new List<long>()
                    : Store.Rows(q, "SELECT \"IDSucursal\" FROM \"GrupoSucursalesSucursal\" WHERE \"IDGrupoSucursales\" = @p0", grupo.ID).Select(r => (long)r["IDSucursal"]).ToList();
                // Also reached when the group has no branches, so nothing is written.
                if (sucursales.Count == 0)
                    throw new BusinessException("Seleccione una sucursal o un grupo con sucursales", ExceptionType.BusinessRulesViolatedException);
                foreach (var s in sucursales)
                {
                    // Deleting first keeps one rate per currency, branch and day. The time of
                    // fecha is dropped on both statements.
                    Store.Execute(q, "DELETE FROM \"MonedaCotizacion\" WHERE \"IDMoneda\" = @p0 AND \"IDSucursal\" = @p1 AND \"Fecha\" = @p2", moneda.ID, s, fecha.Date);
                    Store.Execute(q, "INSERT INTO \"MonedaCotizacion\" (\"Fecha\", \"Compra\", \"Venta\", \"IDMoneda\", \"IDSucursal\") VALUES (@p0, @p1, @p2, @p3, @p4)",
                        fecha.Date, compra, venta, moneda.ID, s);
                }
            }));
        }

        /// <summary>
        /// Deletes the given rate row by itself, whatever its date or branch.
        /// </summary>
        public void DeleteMonedaCotizacion(MonedaCotizacion e) => DeleteObject(e);
    }
}
