/*
 * Builds a branch with an employee who has a fixed post and a past exception, and checks which
 * post applies before and after a current exception is added. It also checks which roles the form
 * lists and how absences, arrivals and open records are stored. Every name gets a random suffix so
 * rows from other runs do not match.
 */
using System;
using System.Linq;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The entry/exit form (Misc.EntradaSalida) through the facade path it takes, on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class ControlHorarioTests
    {
        readonly ServerFacade F;
        public ControlHorarioTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// The first eight hex characters of a new GUID, used to make names unique.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void EntradaSalida_PuestoExcepcionOFijo_RolesYFalta()
        {
            var fijo = new TipoEmpleado { Nombre = "Fijo " + U() };
            var temporal = new TipoEmpleado { Nombre = "Temp " + U() };
            // This role is disabled for time control, so it must not be listed.
            var oculto = new TipoEmpleado { Nombre = "Oculto " + U(), HabilitadoControlHorario = false };
            var emp = new Empleado { Nombre = "Emp " + U(), NumeroEmpleado = 5000 + new Random().Next(999) };
            var s = new Sucursal { Codigo = U(), Nombre = "Suc " + U(), IDEmpresa = 1 };
            s.EmpleadosFijos.Add(new SucursalEmpleadosFijos { Empleado = emp, TipoEmpleado = fijo });
            // An exception that ended a year ago, which must no longer apply.
            s.EmpleadosVar.Add(new SucursalEmpleadosVar { Empleado = emp, TipoEmpleado = temporal, FechaDesde = DateTime.Now.AddYears(-2), FechaHasta = DateTime.Now.AddYears(-1) });
            F.SaveObject(oculto);
            // Saving the branch also saves its fixed and variable employee lines.
            F.SaveSucursal(s);

            // An exception that ended leaves the fixed post.
            var p = F.GetPuestoEmpleadoPorDefectoOExcepcionEnSucursal(emp.GetEntityID(), s);
            // Item1 is the current exception and Item2 the fixed post. With no exception in force,
            // only the fixed post is returned.
            Assert.Null(p.Item1);
            Assert.Equal(fijo.Nombre, p.Item2.TipoEmpleado.Nombre);

            // An exception from yesterday with no end date is in force now, so it takes Item1.
            F.SaveObject(new SucursalEmpleadosVar { Sucursal = s, Empleado = emp, TipoEmpleado = temporal, FechaDesde = DateTime.Now.AddDays(-1) });
            p = F.GetPuestoEmpleadoPorDefectoOExcepcionEnSucursal(emp.GetEntityID(), s);
            Assert.Equal(temporal.Nombre, p.Item1.TipoEmpleado.Nombre);

            var roles = F.GetAllTipoEmpleadosHabilitadosParaControlHorario().Select(x => x.Nombre).ToList();
            Assert.Contains(fijo.Nombre, roles);
            Assert.DoesNotContain(oculto.Nombre, roles);

            // An absence is stored without a role, an arrival with its role.
            var usr = new Usuario { NombreUsuario = "ch" + U() };
            F.SaveObject(usr);
            var d = DateTime.Today.AddDays(-3);
            // No role and the text franco make this record an absence.
            F.SaveEntrada(usr.GetEntityID(), s.GetEntityID(), d, d, null, "franco");
            F.SaveEntrada(usr.GetEntityID(), s.GetEntityID(), d.AddDays(1).AddHours(9), d.AddDays(1).AddHours(9), fijo.GetEntityID(), null);
            var r = F.GetUltimosRegistrosEntradaSalida(usr.GetEntityID(), s.GetEntityID(), 10, null);
            // The newest record comes first: the arrival, then the earlier absence.
            Assert.Equal(new[] { false, true }, r.Select(x => x.EsRegistroFalta));

            // An arrival saved without its exit stays open.
            F.SaveEntrada(usr.GetEntityID(), s.GetEntityID(), d.AddDays(2).AddHours(8), null, fijo.GetEntityID(), null);
            Assert.False(F.GetUltimosRegistrosEntradaSalida(usr.GetEntityID(), s.GetEntityID(), 1, null).Single().Cerrada);
        }
    }
}
