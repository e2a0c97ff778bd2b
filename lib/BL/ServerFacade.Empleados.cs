using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using IPoint.BL;
using IPoint.Commons.Exceptions;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>The day of the month the employees' purchase limits are reset; null when none is set.</summary>
        public int? GetDiaReseteoLimitesCompraEmpleados()
        {
            var v = Run(null, q => Store.Scalar(q, "SELECT \"DiaReseteo\" FROM \"LimitesCompraEmpleados\" LIMIT 1"));
            return v == null || v is System.DBNull ? (int?)null : System.Convert.ToInt32(v);
        }

        public void SetDiaReseteoLimitesCompraEmpleados(int dia)
        {
            if (dia < 1 || dia > 29)
                throw new BusinessException("El día de restablecimiento debe estar entre 1 y 29.", ExceptionType.BusinessRulesViolatedException);
            Run(null, q => Store.InTransaction(q, () =>
            {
                Store.Execute(q, "DELETE FROM \"LimitesCompraEmpleados\"");
                Store.Execute(q, "INSERT INTO \"LimitesCompraEmpleados\" (\"DiaReseteo\") VALUES (@p0)", dia);
            }));
        }

        /// <summary>Saves the employees with their users and their limits per management unit, in one transaction.</summary>
        public void SaveEmpleadoList(List<Empleado> empleados, List<EmpleadoLimitesUG> limitesUG)
        {
            Run(null, q => Store.InTransaction(q, () =>
            {
                SaveEmpleadoList(empleados);
                foreach (var l in limitesUG)
                {
                    if (l.IDEmpleado == null) l.IDEmpleado = l.Empleado?.ID;
                    SaveObject(l, q);
                }
            }));
        }

        /// <summary>The employee's limits per management unit, with their units.</summary>
        public List<EmpleadoLimitesUG> GetLimitesUGEmpleado(EntityID<Empleado> empleado)
            => Filter<EmpleadoLimitesUG>(null, true, "\"IDEmpleado\" = @p0", empleado.ID).ToList();

        /// <summary>Replaces the employee's limits per management unit by these lines.</summary>
        public void SaveLimitesUGEmpleado(EntityID<Empleado> empleado, List<EmpleadoLimitesUG> lineas)
        {
            long idEmpleado = empleado.ID;
            Run(null, q => Store.InTransaction(q, () =>
            {
                Store.Execute(q, "DELETE FROM \"EmpleadoLimitesUG\" WHERE \"IDEmpleado\" = @p0", idEmpleado);
                foreach (var l in lineas)
                {
                    l.ID = 0;
                    l.IDEmpleado = idEmpleado;
                    if (l.IDUnidadGestion == null) l.IDUnidadGestion = l.UnidadGestion?.ID;
                    SaveObject(l, q);
                }
            }));
        }

        /// <summary>
        /// Saves the employee with its user, addresses, areas and wholesale seller data, in one transaction;
        /// a new employee is placed in the given branch. Name and user name required, user name and number unique.
        /// </summary>
        public void SaveEmpleado(Empleado e, EntityID<Sucursal> sucursal)
        {
            if (string.IsNullOrWhiteSpace(e.Nombre))
                throw new BusinessException("Ingrese el nombre del empleado.", ExceptionType.BusinessRulesViolatedException);
            if (string.IsNullOrWhiteSpace(e.User?.NombreUsuario))
                throw new BusinessException("Ingrese el usuario del empleado.", ExceptionType.BusinessRulesViolatedException);
            if (Filter<Usuario>(null, false, "upper(\"NombreUsuario\") = upper(@p0) AND \"IDUsuario\" <> @p1", e.User.NombreUsuario.Trim(), e.User.ID).Any())
                throw new BusinessException("Ya existe el usuario " + e.User.NombreUsuario + ".", ExceptionType.BusinessRulesViolatedException);
            if (Filter<Empleado>(null, false, "\"NumeroEmpleado\" = @p0 AND \"IDEmpleado\" <> @p1", e.NumeroEmpleado, e.ID).Any())
                throw new BusinessException("Ya existe un empleado con el número " + e.NumeroEmpleado + ".", ExceptionType.BusinessRulesViolatedException);
            Run(null, q => Store.InTransaction(q, () =>
            {
                if (sucursal != null) e.Sucursal = GetObjectByID<Sucursal>(sucursal.ID, q);
                var vendedorBorrado = e.Vendedor?.ChangeTracker.State == ObjectState.Deleted ? e.Vendedor : null;
                if (vendedorBorrado != null) e.Vendedor = null;
                else if (e.Vendedor != null) SaveObject(e.Vendedor, q);
                SaveObject(e.User, q);
                SaveObject(e, q);
                e.User.Empleado = e;
                SaveObject(e.User, q);
                if (vendedorBorrado != null) DeleteObject(vendedorBorrado, q);
            }));
        }

        /// <summary>The promotions whose rule texts name the business variable (as the rules name it, without spaces).</summary>
        public List<string> GetPromocionesQueUilizanVariableNegocio(string nombre)
        {
            var re = new Regex(@"(?<![\w.])" + Regex.Escape((nombre ?? "").Replace(" ", "")) + @"(?!\w)", RegexOptions.IgnoreCase);
            return GetAllObject<Promocion>()
                .Where(p => new[] { p.TextoCondicion, p.TextoCADA, p.TextoAccion }.Any(t => t != null && re.IsMatch(t)))
                .Select(p => p.Nombre).OrderBy(x => x).ToList();
        }
    }
}
