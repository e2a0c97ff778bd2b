/*
 * Lookups for time keeping. It lists the employee roles enabled for time control, by name. It also
 * finds an employee's post at a branch: the exception in force now and the fixed assignment, both
 * with their role loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    // Roles for time keeping (EntradaSalida).
    public partial class ServerFacade
    {
        public List<TipoEmpleado> GetAllTipoEmpleadosHabilitadosParaControlHorario(QueryHelper qh = null)
            => Filter<TipoEmpleado>(qh, false, "\"HabilitadoControlHorario\"").OrderBy(x => x.Nombre).ToList();

        /// <summary>The employee's exception in force now at the branch (Item1) and the branch's fixed post for them (Item2).</summary>
        public Tuple<SucursalEmpleadosVar, SucursalEmpleadosFijos> GetPuestoEmpleadoPorDefectoOExcepcionEnSucursal(EntityID<Empleado> empleado, Sucursal sucursal, QueryHelper qh = null)
        {
            // One instant serves both date bounds, so the exception check is consistent.
            var ahora = DateTime.Now;
            // A null FechaHasta means open-ended. When several exceptions overlap, the one with
            // the latest FechaDesde wins. With none the result is null.
            var excepcion = Run(qh, q => Store.GetAll<SucursalEmpleadosVar>(q, false, false, new Expression<Func<SucursalEmpleadosVar, object>>[] { x => x.TipoEmpleado },
                "\"IDEmpleado\" = @p0 AND \"IDSucursal\" = @p1 AND \"FechaDesde\" <= @p2 AND (\"FechaHasta\" IS NULL OR \"FechaHasta\" >= @p2)", empleado.ID, sucursal.ID, ahora))
                .OrderByDescending(x => x.FechaDesde).FirstOrDefault();
            // The fixed row is null when the employee has none at that branch.
            var fijo = Run(qh, q => Store.GetAll<SucursalEmpleadosFijos>(q, false, false, new Expression<Func<SucursalEmpleadosFijos, object>>[] { x => x.TipoEmpleado },
                "\"IDEmpleado\" = @p0 AND \"IDSucursal\" = @p1", empleado.ID, sucursal.ID)).FirstOrDefault();
            // Either item may be null, and the caller chooses between them.
            return Tuple.Create(excepcion, fijo);
        }
    }
}
