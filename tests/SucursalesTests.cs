/*
 * Tests deposits, security permissions, business variables, document types, employee-type changes,
 * user discount caps and branch messages and targets through the shared ServerFacade against the
 * database. Each test builds entities with random suffixes from U so repeated runs do not collide
 * with rows left by earlier runs. It saves them through the facade, reads them back with
 * GetObjectByID or a search method, and asserts both the stored values and the BusinessException
 * rules. Several tests rely on seed rows: branch 1 named "Casa Central", company 1 and a user with
 * code "admin". Tests in the "db" collection share one fixture and xUnit does not run them in
 * parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>Deposits, permissions and business variables, on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class SucursalesTests
    {
        /// <summary>
        /// Facade taken from the fixture and shared by every test in the collection; its session
        /// sees the values of every company, unlike the company-scoped facade built in the
        /// variables test.
        /// </summary>
        readonly ServerFacade F;
        public SucursalesTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// Eight hex characters of a new GUID, used as a code or name suffix so unique-code rules
        /// never trip on data from earlier runs.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void DepositoEdit_StructureSavedAndReadBack()
        {
            // IDSucursal 1 is the seed branch that the search at the end reports as "Casa
            // Central".
            var d = new Deposito { Codigo = U(), Nombre = "Dep " + U(), Habilitado = true, IDSucursal = 1 };
            // The assertions below pin what this call builds: 3 shelving units with 3 shelves
            // each, 2 of them on the right side, and one location per shelf, so 3 × 3 = 9
            // locations.
            var pasillo = ServerFacade.NewPasillo(d, "P1", 1, 2, 1, 3);
            var def = d.Ubicaciones.First();
            // The default must be one of the deposit's own locations; after saving it is stored as
            // the IDUbicacionDefault foreign key checked below.
            d.UbicacionDefault = def;
            Assert.Equal((3, 9), (pasillo.Estanterias.Count, d.Ubicaciones.Count));
            F.SaveDeposito(d);

            // The include expressions load the aisle, shelving and shelf chain plus the locations
            // in the same read, so the assertions can walk them.
            var leido = F.GetObjectByID<Deposito>(d.ID, null, true, x => x.Pasillos[0].Estanterias[0].Estantes, x => x.Ubicaciones);
            Assert.Equal(def.ID, leido.GetFK("IDUbicacionDefault"));
            var p = Assert.Single(leido.Pasillos);
            Assert.Equal(2, p.Estanterias.Count(x => x.Lado == Lado.Derecha));
            Assert.All(p.Estanterias, e => Assert.Equal(3, e.Estantes.Count));
            // Nine distinct IDEstante values show that every location points at a different shelf.
            Assert.Equal(9, leido.Ubicaciones.Select(u => u.GetFK("IDEstante")).Distinct().Count());

            // A shelf added later becomes a location of the deposit when saved again.
            var estanteria = p.Estanterias.First();
            // Adding the shelf creates no location by itself; if it did, the count below would be
            // 11 instead of 10.
            var estante = ServerFacade.AddEstante(leido, p, estanteria, 4);
            // Setting Deposito attaches the location to leido.Ubicaciones (see Deposito_Rules), so
            // the object needs no variable; its bar code is the shelf's name.
            new DepositoUbicacion { CodigoBarras = estante.Nombre, Deposito = leido, Pasillo = p, Estanteria = estanteria, Estante = estante };
            F.SaveDeposito(leido);
            // The 9 original locations plus the new one give 10.
            Assert.Equal(10, F.GetObjectByID<Deposito>(d.ID, null, false, x => x.Ubicaciones).Ubicaciones.Count);

            // Lookup by code ignores case: the upper-cased code still finds the deposit.
            Assert.Equal(d.ID, F.GetDeposito(d.Codigo.ToUpper()).ID);
            Assert.Equal(d.ID, F.GetDeposito(nombre: d.Nombre).ID);
            // Filtering by branch 1 returns one row whose Sucursal column holds the branch name;
            // branch -1 matches nothing.
            var found = Assert.Single(F.SearchDepositosByFields(null, d.Codigo, new Sucursal { ID = 1 }.GetEntityID()));
            Assert.Equal("Casa Central", found.Sucursal);
            Assert.Empty(F.SearchDepositosByFields(null, d.Codigo, new EntityID<Sucursal>(-1)));
        }

        [Fact]
        public void Deposito_Rules()
        {
            // A deposit without a code is refused.
            Assert.Throws<BusinessException>(() => F.SaveDeposito(new Deposito { Nombre = "Sin código" }));
            // Adding shelving with a null aisle is refused.
            Assert.Throws<BusinessException>(() => ServerFacade.AddEstanteria(new Deposito(), null, Lado.Izquierda, 1));
            // With neither code nor name given, no deposit is returned.
            Assert.Null(F.GetDeposito());
            // Setting the parent of a new part adds it to the parent once.
            var d = new Deposito();
            var u = new DepositoUbicacion { Deposito = d };
            // Assigning the same parent a second time must not add a duplicate.
            u.Deposito = d;
            Assert.Single(d.Ubicaciones);
        }

        [Fact]
        public void AsignacionPermisos_SavedPermissionsAreReadBySession()
        {
            // A function placed in a role and granted to the admin user on the whole commercial
            // group must show up in the session's permission list, then vanish once the grant is
            // deleted.
            var f = new Funcion { Nombre = "FN_" + U(), Descripcion = "Prueba" };
            F.SaveObject(f);
            var rol = new Rol { Nombre = "Rol " + U() };
            rol.Funciones.Add(f);
            F.SaveRol(rol);
            var admin = F.GetUsuariosByFilters(code: "admin", allRecords: true).Single();
            // Branch 1 must lie inside one of the group's companies, which ties the group-level
            // grant to the seed data.
            var gc = ServerFacade.GetCompleteGrupoComercial(false);
            Assert.Contains(gc.Empresas.SelectMany(e => e.Sucursales), s => s.ID == 1);

            // EstructuraToEntidad maps the group object to its Entidad level; the grant targets
            // that level with the group's ID.
            var p = new PermisoSeguridad { Entidad = ServerFacade.EstructuraToEntidad(gc), IDEntidad = gc.ID, IDUsuario = admin.ID, Rol = rol };
            // The first list holds IDs to delete and the second holds permissions to save; after
            // saving, p.ID is filled.
            F.SavePermisosSeguridad(new List<long>(), new List<PermisoSeguridad> { p });
            var usuario = F.GetObjectByID<Usuario>(admin.ID, null, true, x => x.PermisosSeguridad[0].Rol.Funciones);
            Assert.Contains(usuario.PermisosSeguridad, x => x.ID == p.ID);
            // The facade's session is the admin user, so the new function's name appears among its
            // permissions.
            Assert.Contains(F.GetAllPermisosUsuario(), x => x.NombreFuncion == f.Nombre);

            // Passing p.ID in the delete list removes the grant.
            F.SavePermisosSeguridad(new List<long> { p.ID }, new List<PermisoSeguridad>());
            Assert.DoesNotContain(F.GetAllPermisosUsuario(), x => x.NombreFuncion == f.Nombre);
            // A permission with a role but no user or entity is refused.
            Assert.Throws<BusinessException>(() => F.SavePermisosSeguridad(new List<long>(), new List<PermisoSeguridad> { new PermisoSeguridad { Rol = rol } }));
        }

        [Fact]
        public void Permisos_OwnAndInheritedByLevel()
        {
            // This test uses only in-memory objects: group 1 holds company 1, which holds branch
            // 1. There is a grant on the group, one on the branch and one on an unrelated company
            // 2.
            var gc = new GrupoComercial { ID = 1 };
            var empresa = new Empresa { ID = 1 };
            var suc = new Sucursal { ID = 1, IDEmpresa = 1 };
            var fGc = new Funcion { ID = 1, Nombre = "A" };
            var fSuc = new Funcion { ID = 2, Nombre = "B" };
            var rGc = new Rol(); rGc.Funciones.Add(fGc);
            var rSuc = new Rol(); rSuc.Funciones.Add(fSuc);
            var enGc = new PermisoSeguridad { Entidad = Entidad.GrupoComercial, IDEntidad = 1, Rol = rGc };
            var enSuc = new PermisoSeguridad { Entidad = Entidad.Sucursal, IDEntidad = 1, Rol = rSuc };
            var otraEmpresa = new PermisoSeguridad { Entidad = Entidad.Empresa, IDEntidad = 2, Rol = rSuc };
            var todos = new List<PermisoSeguridad> { enGc, enSuc, otraEmpresa };

            // Only grants placed on the branch itself count as its own.
            Assert.Equal(new[] { enSuc }, ServerFacade.GetPermisosEntidad(suc, todos));
            // The branch inherits the group grant; company 2 is not above branch 1, so its grant
            // is excluded.
            Assert.Equal(new[] { enGc }, ServerFacade.GetPermisosHeredadosEntidad(suc, todos));
            // Nothing sits above the group, so it inherits nothing.
            Assert.Empty(ServerFacade.GetPermisosHeredadosEntidad(gc, todos));
            // Functions for the branch come inherited first, then own: A from the group before B
            // from the branch.
            Assert.Equal(new[] { fGc, fSuc }, ServerFacade.GetFunciones(todos, suc));
            // For company 1 only the group function applies; grants below it and company 2's grant
            // are not counted.
            Assert.Equal(new[] { fGc }, ServerFacade.GetFunciones(todos, empresa));
            // A Rol is not a structure level, so mapping it is a programming error.
            Assert.Throws<ErrorDeProgramacionException>(() => ServerFacade.EstructuraToEntidad(new Rol()));
        }

        [Fact]
        public void MtoVariablesNegocio_EffectiveValuesByDateAndCompany()
        {
            // A second company lets the same variable hold values for two companies.
            var otra = new Empresa { Nombre = "Otra " + U() };
            F.SaveObject(otra);
            var nombre = "VAR_" + U();
            var hoy = DateTime.Today;
            // Company 1 gets three dated values (from -10, -1 and +5 days); the other company gets
            // one string value from -3 days.
            var valores = new List<VariableNegocio>
            {
                new VariableNegocio { Nombre = nombre, Empresa = new Empresa { ID = 1 }, ValorNum = 10, ValidoDesde = hoy.AddDays(-10) },
                new VariableNegocio { Nombre = nombre, Empresa = new Empresa { ID = 1 }, ValorNum = 20, ValidoDesde = hoy.AddDays(-1) },
                new VariableNegocio { Nombre = nombre, Empresa = new Empresa { ID = 1 }, ValorNum = 30, ValidoDesde = hoy.AddDays(5) },
                new VariableNegocio { Nombre = nombre, Empresa = otra, ValorStr = "X", ValidoDesde = hoy.AddDays(-3) },
            };
            // The first list is saved and the second deleted.
            F.SaveValoresVariableNegocio(valores, new List<VariableNegocio>());
            Assert.Equal(4, F.GetValoresVariablesNegocio(nombre).Count);

            // The whole group sees each company's value; a company's session sees only its own.
            var grupo = F.GetEffectiveVariablesNegocio(hoy).Where(v => v.Nombre == nombre).ToList();
            // At today, company 1's effective value is the one with the latest ValidoDesde not
            // after today: 20 (from day -1) beats 10 (day -10), and 30 (day +5) has not started.
            // The ordering puts company 1 first, so the pair reads 20, "X".
            Assert.Equal(new object[] { 20m, "X" }, grupo.OrderBy(v => v.GetFK("IDEmpresa") == 1 ? 0 : 1).Select(v => v.Valor).ToArray());
            // A facade scoped to company 1, whose effective list holds one value per variable.
            var empresa1 = new ServerFacade("Admin", StringUtils.EncryptMD5("TEST"), new Empresa { ID = 1 }, null, false, null);
            Assert.Equal(20m, empresa1.GetEffectiveVariablesNegocio(hoy).Single(v => v.Nombre == nombre).ValorNum);
            // Five days ago only the day -10 value had started, giving 10.
            Assert.Equal(10m, empresa1.GetEffectiveVariablesNegocio(hoy.AddDays(-5)).Single(v => v.Nombre == nombre).ValorNum);
            // Six days ahead the +5 value has started, giving 30.
            Assert.Equal(30m, empresa1.GetEffectiveVariablesNegocio(hoy.AddDays(6)).Single(v => v.Nombre == nombre).ValorNum);
            // The filtered search from company 1's session returns a single row for the name.
            Assert.Single(empresa1.GetVariablesNegocioByFilters(nombre));

            // Deleting one value in the screen, then the whole variable from the search.
            F.SaveValoresVariableNegocio(new List<VariableNegocio>(), new List<VariableNegocio> { valores[2] });
            Assert.Equal(3, F.GetValoresVariablesNegocio(nombre).Count);
            // A value with only a name, without company or validity date, is refused.
            Assert.Throws<BusinessException>(() => F.SaveValoresVariableNegocio(new List<VariableNegocio> { new VariableNegocio { Nombre = nombre } }, new List<VariableNegocio>()));
            // Deleting by name removes every value of the variable.
            F.DeleteVariableNegocio(nombre);
            Assert.Empty(F.GetValoresVariablesNegocio(nombre));
        }

        [Fact]
        public void Usuarios_SearchByCodeAndEmployee()
        {
            // Code search ignores case.
            Assert.Equal("Admin", Assert.Single(F.GetUsuariosByFilters(code: "ADMIN")).NombreUsuario);
            // Random names match no user.
            Assert.Empty(F.GetUsuariosByFilters(code: "nadie" + U()));
            Assert.Empty(F.GetUsuariosByFilters(nombreEmpleado: "x" + U()));
        }

        [Fact]
        public void TipoDocumentoEdit_SavedWithRolesAndUniqueCode()
        {
            var rol = new Rol { Nombre = "Rol " + U() };
            F.SaveRol(rol);
            // Every field here is read back below; the Cliente remito destination is read as
            // tTipoDocDestino 1.
            var t = new TipoDocumento { Codigo = U(), Nombre = "Factura", Tipo = TipoDoc.Factura, CantViasImprimir = 2, TextoVias = "Original;Copia",
                TipoDocumentoRemitoDestino = TipoDocumentoRemitoDestino.Cliente, Modo = ModoTipoDocumento.Manual };
            t.RolesAutorizados.Add(rol);
            F.SaveTipoDocumento(t);
            var leido = F.GetObjectByID<TipoDocumento>(t.ID, null, true, x => x.RolesAutorizados, x => x.TipoDocGeneracionVale);
            Assert.Equal((TipoDoc.Factura, 2, 1, ModoTipoDocumento.Manual), (leido.Tipo, leido.CantViasImprimir, leido.tTipoDocDestino, leido.Modo));
            Assert.Equal(rol.ID, Assert.Single(leido.RolesAutorizados).ID);
            // Code uniqueness ignores case: t's code in lower case is refused.
            Assert.Throws<BusinessException>(() => F.SaveTipoDocumento(new TipoDocumento { Codigo = t.Codigo.ToLower(), Nombre = "Otra" }));
            // A code without a name is refused.
            Assert.Throws<BusinessException>(() => F.SaveTipoDocumento(new TipoDocumento { Codigo = U() }));
            leido.Nombre = "Factura A";
            // Saving the loaded object updates it in place; an insert would break the unique-code
            // rule checked above.
            F.SaveTipoDocumento(leido);
            Assert.Equal("Factura A", F.GetObjectByID<TipoDocumento>(t.ID).Nombre);
        }

        [Fact]
        public void MtoCambioTipoEmpleado_SaveListDelete()
        {
            var desde = new TipoEmpleado { Nombre = "Aprendiz " + U() };
            var hasta = new TipoEmpleado { Nombre = "Vendedor " + U() };
            F.SaveTipoEmpleado(desde);
            F.SaveTipoEmpleado(hasta);
            // TipoSucursal true together with IDSucursal 1 ties the change to the seed branch,
            // which the list row shows by name.
            var c = new CambioTipoEmpleado { IDTipoEmpleadoDesde = desde.ID, IDTipoEmpleadoHasta = hasta.ID, IDSucursal = 1, DiasCambio = 90, TipoSucursal = true };
            F.SaveCambioTipoEmpleado(new List<CambioTipoEmpleado> { c });
            var fila = F.GetCambiosTipoEmpleado().Single(x => x.ID == c.ID);
            // The list row carries display names rather than IDs.
            Assert.Equal((desde.Nombre, hasta.Nombre, "Casa Central", 90), (fila.TipoEmpleadoDesde, fila.TipoEmpleadoHasta, fila.Sucursal, fila.DiasCambio));
            F.DeleteCambioTipoEmpleado(c.ID);
            Assert.DoesNotContain(F.GetCambiosTipoEmpleado(), x => x.ID == c.ID);
            // A change from a type to the same type is refused.
            Assert.Throws<BusinessException>(() => F.SaveCambioTipoEmpleado(new List<CambioTipoEmpleado>
                { new CambioTipoEmpleado { IDTipoEmpleadoDesde = desde.ID, IDTipoEmpleadoHasta = desde.ID, DiasCambio = 1 } }));
            // TipoSucursal true without a branch is refused.
            Assert.Throws<BusinessException>(() => F.SaveCambioTipoEmpleado(new List<CambioTipoEmpleado>
                { new CambioTipoEmpleado { IDTipoEmpleadoDesde = desde.ID, IDTipoEmpleadoHasta = hasta.ID, DiasCambio = 1, TipoSucursal = true } }));
        }

        [Fact]
        public void TopesDescuentoEmpleados_CapsSavedOnTheUser()
        {
            var u = new Usuario { NombreUsuario = "u" + U() };
            var e = new Empleado { Nombre = "Empleado " + U(), User = u };
            // Saving the employee also saves its new user, which gives u.ID for the final read.
            F.SaveObject(e);
            // The read includes User so the caps can be set on the loaded user.
            var leido = F.GetAllObject<Empleado>(null, true, x => x.User).Single(x => x.ID == e.ID);
            leido.User.TopeDescuentoLineaFacturaDecimal = 15;
            leido.User.TopeDescuentoTotalFacturaDecimal = 10;
            // Saving the employee list writes the caps through the employee's user.
            F.SaveEmpleadoList(new List<Empleado> { leido });
            var user = F.GetObjectByID<Usuario>(u.ID);
            Assert.Equal((15m, 10m), (user.TopeDescuentoLineaFacturaDecimal, user.TopeDescuentoTotalFacturaDecimal));
        }

        [Fact]
        public void MensajesYObjetivosSucursal_Saved()
        {
            var s = F.GetAllObject<Sucursal>().Single(x => x.ID == 1);
            var msg = "Gracias " + U();
            s.MensajeFacturacion = msg;
            // The billing message is saved as part of the branch list.
            F.SaveSucursalList(new List<Sucursal> { s });
            Assert.Equal(msg, F.GetObjectByID<Sucursal>(1).MensajeFacturacion);

            var codigo = U();
            var mes = new ObjetivoSucursal { Codigo = codigo, Tipo = TipoObjetivo.Mes, Sucursal = s, VigenciaDesde = new DateTime(2030, 1, 1), ObjetivoMonto = 1000 };
            var periodo = new ObjetivoSucursal { Codigo = codigo, Tipo = TipoObjetivo.Periodo, Sucursal = s, VigenciaDesde = new DateTime(2030, 2, 1), ObjetivoUnidades = 5 };
            // Both lists are saved: the read-back finds one target of each type under the shared
            // code.
            F.SaveObjetivosSucursal(new List<ObjetivoSucursal> { mes }, new List<ObjetivoSucursal> { periodo });
            var leidos = F.GetAllObject<ObjetivoSucursal>().Where(x => x.Codigo == codigo).ToList();
            Assert.Equal(new[] { TipoObjetivo.Mes, TipoObjetivo.Periodo }, leidos.Select(x => x.Tipo).OrderBy(x => x).ToArray());
            Assert.All(leidos, x => Assert.Equal("Casa Central", x.Sucursal.Nombre));
            // A negative target amount is refused.
            mes.ObjetivoMonto = -1;
            Assert.Throws<BusinessException>(() => F.SaveObjetivosSucursal(new List<ObjetivoSucursal> { mes }, new List<ObjetivoSucursal>()));
        }
    }
}
