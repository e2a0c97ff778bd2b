/*
 * Branch queries of the facade: loading a branch with the related rows of its edit screen, listing
 * its deposits, finding employees by number or name, looking up coordinates that another branch
 * already stored for the same address, and copying one branch's price lists to others. The two
 * generic overloads at the top forward with the extra flag set to false, the flag that the
 * category code passes as startTracking. Reads take an optional QueryHelper. The replication
 * passes null and wraps its delete and insert in one Store.InTransaction call.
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
        /// <summary>
        /// Always forwards false as the tracking flag, so callers of this overload never ask for
        /// tracking.
        /// </summary>
        public List<T> GetAllObject<T>(QueryHelper qh, params Expression<Func<T, object>>[] includes) where T : EntityBase
            => GetAllObject(qh, false, includes);

        /// <summary>
        /// Same forwarding as GetAllObject: the flag is always false.
        /// </summary>
        public T GetEmptyObjectByID<T>(long id, QueryHelper qh, params Expression<Func<T, object>>[] includes) where T : EntityBase
            => GetEmptyObjectByID(id, qh, false, includes);

        /// <summary>The branch with everything its edit screen shows.</summary>
        public Sucursal GetSucursal(long id, QueryHelper qh = null)
            => GetObjectByID<Sucursal>(id, qh, false, x => x.Datos.FirstOrDefault().CostosFijos, x => x.Datos.FirstOrDefault().UsuarioEncargado,
                x => x.EmpleadosFijos.FirstOrDefault().Empleado, x => x.EmpleadosFijos.FirstOrDefault().TipoEmpleado,
                x => x.EmpleadosVar.FirstOrDefault().Empleado, x => x.EmpleadosVar.FirstOrDefault().TipoEmpleado,
                x => x.ListasPrecios.FirstOrDefault().ListaPrecio, x => x.Cajas.FirstOrDefault().FondosFijos.FirstOrDefault().Moneda,
                x => x.POSs.FirstOrDefault().CajaAcumula, x => x.POSs.FirstOrDefault().MonedaFacturacionDefault,
                x => x.POSs.FirstOrDefault().TipoDocumentoFacturacionDefault);

        /// <summary>The deposits of the branch (none for a branch not saved yet).</summary>
        public List<Deposito> GetDepositosSucursal(EntityID<Sucursal> idSucursal, QueryHelper qh = null)
            => Filter<Deposito>(qh, false, "\"IDSucursal\" = @p0", idSucursal.ID).OrderBy(d => d.Nombre).ToList();

        /// <summary>Employees not deleted whose number is the code, else whose name contains it.</summary>
        public List<EntitySelectionData> GetEmpleadosByFilter(string code, QueryHelper qh = null)
        {
            // Reads every non-deleted employee and then filters in memory.
            var todos = Filter<Empleado>(qh, false, "NOT \"Borrado\"");
            // A null code becomes "". Surrounding blanks are dropped, so " 12 " is searched as
            // "12".
            var t = (code ?? "").Trim();
            // Exact text match on the employee number. When any employee matches, only those are
            // returned and the name search is skipped.
            var porNumero = todos.Where(e => e.NumeroEmpleado.ToString() == t).ToList();
            // IndexOf of "" is 0, so a blank or null code matches every name and lists all
            // non-deleted employees, sorted by name. Example: "ana" matches "Mariana" with any
            // casing.
            return (porNumero.Any() ? porNumero : todos.Where(e => (e.Nombre ?? "").IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0))
                .OrderBy(e => e.Nombre)
                .Select(e => new EntitySelectionData { ID = e.ID, Codigo = e.NumeroEmpleado.ToString(), Nombre = e.Nombre }).ToList();
        }

        /// <summary>
        /// The location (latitude, longitude) stored for a branch at this address (number, street,
        /// city and country, any case). No geocoding server can be reached, so an address no branch
        /// has located yet gives a BusinessException.
        /// </summary>
        public Tuple<double, double> GetCoordenadasDireccion(string numero, string calle, string ciudad, string pais, QueryHelper qh = null)
        {
            // Inputs are trimmed, and both sides are lowercased. Null columns count as "", so a
            // null argument matches an address with that part missing. Only branches with both
            // latitude and longitude qualify. When several branches share the address, the lowest
            // IDSucursal wins.
            var rows = Run(qh, q => Store.Rows(q, "SELECT s.\"UbicacionLatitud\", s.\"UbicacionLongitud\" FROM \"Sucursal\" s JOIN \"Direccion\" d ON d.\"IDDireccion\" = s.\"IDDireccion\" " +
                "WHERE s.\"UbicacionLatitud\" IS NOT NULL AND s.\"UbicacionLongitud\" IS NOT NULL AND lower(coalesce(d.\"Numero\", '')) = lower(@p0) " +
                "AND lower(coalesce(d.\"Calle\", '')) = lower(@p1) AND lower(coalesce(d.\"Ciudad\", '')) = lower(@p2) AND lower(coalesce(d.\"Pais\", '')) = lower(@p3) " +
                "ORDER BY s.\"IDSucursal\" LIMIT 1", (numero ?? "").Trim(), (calle ?? "").Trim(), (ciudad ?? "").Trim(), (pais ?? "").Trim()));
            // The message lists only the non-blank parts, in the order street, number, city,
            // country.
            if (rows.Count == 0)
                throw new BusinessException("No se encontró la ubicación de la dirección " + string.Join(" ", new[] { calle, numero, ciudad, pais }.Where(x => !string.IsNullOrWhiteSpace(x))) + ".",
                    ExceptionType.BusinessRulesViolatedException);
            // Read from the single row the LIMIT allows. Latitude comes first in the tuple.
            return Tuple.Create(Convert.ToDouble(rows[0]["UbicacionLatitud"]), Convert.ToDouble(rows[0]["UbicacionLongitud"]));
        }

        /// <summary>Gives every destination branch (but the origin) the price lists of the origin, with their order and dates.</summary>
        public void ReplicarListaDePreciosSucursal(EntityID<Sucursal> origen, List<EntityID<Sucursal>> destinos)
        {
            // The origin is dropped from the destinations and duplicates are removed. With nothing
            // left, the method returns before opening a transaction.
            var ids = destinos.Select(d => d.ID).Where(id => id != origen.ID).Distinct().ToArray();
            if (ids.Length == 0) return;
            // The delete and insert share one transaction, so a destination never stays without
            // lists because the insert failed.
            Run(null, q => Store.InTransaction(q, () =>
            {
                // The destinations' own lists go first, so each ends up with exactly the origin's
                // lists. The origin's rows survive because its ID was excluded above.
                Store.Execute(q, "DELETE FROM \"ListaPrecioSucursal\" WHERE \"IDSucursal\" = ANY(@p0)", ids);
                // The cross join with unnest yields one row per origin list per destination.
                // Example: 3 origin lists and 2 destinations insert 6 rows, each keeping the
                // list's search order and validity dates.
                Store.Execute(q, "INSERT INTO \"ListaPrecioSucursal\" (\"IDSucursal\", \"IDListaPrecio\", \"Ordenbusqueda\", \"VigenciaDesde\", \"VigenciaHasta\") " +
                    "SELECT d, l.\"IDListaPrecio\", l.\"Ordenbusqueda\", l.\"VigenciaDesde\", l.\"VigenciaHasta\" FROM \"ListaPrecioSucursal\" l, unnest(@p0) d WHERE l.\"IDSucursal\" = @p1",
                    ids, origen.ID);
            }));
        }
    }
}
