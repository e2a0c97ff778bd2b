/*
 * Saves employees, suppliers, customers and promotions through the facade and reads them back. The
 * tests check stored relations, uniqueness rules, employee purchase limits and their file import,
 * account balances, and the search for promotions that use a business variable. Names and numbers
 * are made unique per run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IPoint.Common.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>Employees, their limits, suppliers and business variables in promotions, on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class EmpleadosProveedoresTests
    {
        readonly ServerFacade F;
        public EmpleadosProveedoresTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// The first eight hex characters of a new GUID, used to make names unique.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Takes the next employee number after the highest stored one. It gives the employee a new
        /// user whose password is hashed with EncryptMD5(true).
        /// </summary>
        Empleado NuevoEmpleado() => new Empleado
        {
            Nombre = "Emp " + U(), NumeroEmpleado = F.GetLastNumberEmp() + 1, FechaInicioTrabajo = DateTime.Today,
            User = new Usuario { NombreUsuario = "u" + U(), Password = "ABCD".EncryptMD5(true) }
        };

        [Fact]
        public void EmpleadoEdit_EmployeeWithUserAndRoleSavedAndReadBack()
        {
            var zona = new Zona { Nombre = "Zona " + U() };
            F.SaveZona(zona);
            var area = new Area { Nombre = "Área " + U() };
            F.SaveArea(area);
            var e = NuevoEmpleado();
            e.Direcciones.Add(new Direccion { Calle = "Rivera", Numero = "1" });
            e.Areas.Add(area);
            e.Vendedor = new VendedorMayorista { Zona = zona };
            // Saved with branch 1, which the read-back shows as the employee's branch.
            F.SaveEmpleado(e, new Sucursal { ID = 1 }.GetEntityID());
            // The role chosen after creation is given on the company.
            var rol = new Rol { Nombre = "Rol " + U() };
            F.SaveRol(rol);
            // The role is granted to the employee's user on company 1.
            F.SavePermisosSeguridad(null, new List<PermisoSeguridad> { new PermisoSeguridad { IDUsuario = e.User.ID, IDRol = rol.ID, IDEntidad = 1, Entidad = Entidad.Empresa } });

            // The include paths load each related object the asserts below read.
            var leido = F.GetObjectByID<Empleado>(e.ID, null, true, x => x.User.Foto, x => x.Vendedor, x => x.Direcciones,
                x => x.Fidelizaciones[0].TarjetaFidelizacion, x => x.Areas, x => x.User.Minutiaes);
            Assert.Equal((e.User.NombreUsuario, 1L, zona.ID), (leido.User.NombreUsuario, leido.Sucursal.ID, leido.Vendedor.Zona.ID));
            Assert.Equal("Rivera", Assert.Single(leido.Direcciones).Calle);
            Assert.Equal(area.ID, Assert.Single(leido.Areas).ID);
            // The saved user points back to its employee through the IDEmpleado key.
            Assert.Equal(e.ID, F.GetObjectByID<Usuario>(e.User.ID).GetFK("IDEmpleado"));
            // The login check uses the same hashed password. The test relies on it not throwing.
            CommonFacade.CheckUser(e.User.NombreUsuario, "ABCD".EncryptMD5(true));
            var permiso = Assert.Single(F.GetObjectByID<Usuario>(e.User.ID, null, false, x => x.PermisosSeguridad[0].Rol).PermisosSeguridad);
            Assert.Equal((rol.ID, Entidad.Empresa), (permiso.Rol.ID, permiso.Entidad));

            // No longer a wholesale seller: the seller row goes.
            long idVendedor = leido.Vendedor.ID;
            // Marking the seller as deleted and saving the employee removes the seller row.
            leido.Vendedor.MarkAsDeleted();
            F.SaveEmpleado(leido, null);
            Assert.Null(F.GetObjectByID<Empleado>(e.ID).Vendedor);
            Assert.DoesNotContain(F.GetAllObject<VendedorMayorista>(), x => x.ID == idVendedor);
        }

        [Fact]
        public void Empleado_Rules()
        {
            var e = NuevoEmpleado();
            F.SaveEmpleado(e, null);
            Assert.True(F.GetLastNumberEmp() >= e.NumeroEmpleado);
            var mismoUsuario = NuevoEmpleado();
            // The same user name in upper case is still rejected, so the comparison ignores case.
            mismoUsuario.User.NombreUsuario = e.User.NombreUsuario.ToUpper();
            Assert.Throws<BusinessException>(() => F.SaveEmpleado(mismoUsuario, null));
            var mismoNumero = NuevoEmpleado();
            mismoNumero.NumeroEmpleado = e.NumeroEmpleado;
            Assert.Throws<BusinessException>(() => F.SaveEmpleado(mismoNumero, null));
            var sinUsuario = NuevoEmpleado();
            // An employee without a user is rejected.
            sinUsuario.User = null;
            Assert.Throws<BusinessException>(() => F.SaveEmpleado(sinUsuario, null));
        }

        [Fact]
        public void EmpleadoEdit_LoyaltyCardsOfTheEmployee()
        {
            var e = NuevoEmpleado();
            F.SaveEmpleado(e, null);
            var tarjeta = new TarjetaFidelizacion { Codigo = U(), Nombre = "Tarjeta " + U() };
            F.SaveTarjetaFidelizacion(tarjeta);
            // A random positive card number, so runs do not collide.
            long numero = Math.Abs(Guid.NewGuid().GetHashCode()) + 1L;
            F.SaveFidelizacionCliente(new FidelizacionCliente { Numero = numero, TarjetaFidelizacion = tarjeta, IDEmpleado = e.IDCliente });
            Assert.Equal(tarjeta.ID, Assert.Single(F.GetFidelizacionesCliente(e.GetEntityID())).TarjetaFidelizacion.ID);
            // A card number already in use is rejected. So is a card record without a card.
            Assert.Throws<BusinessException>(() => F.SaveFidelizacionCliente(new FidelizacionCliente { Numero = numero, TarjetaFidelizacion = tarjeta }));
            Assert.Throws<BusinessException>(() => F.SaveFidelizacionCliente(new FidelizacionCliente { Numero = numero + 1 }));
        }

        [Fact]
        public void LimitesEmpleados_LimitsPerUnitSavedResetDayAndImport()
        {
            var ug = new UnidadGestion { Codigo = U(), Nombre = "UG " + U(), Nivel = 1 };
            F.SaveUnidadGestion(ug);
            var e = NuevoEmpleado();
            F.SaveEmpleado(e, null);
            e.LimiteMesMonto = 500;
            e.LimiteMesUnidades = 10;
            var linea = new EmpleadoLimitesUG { UnidadGestion = ug, IDUnidadGestion = ug.ID, Empleado = e, LimiteMesUnidades = 4, UnidadesRestantesMes = 4 };
            // Saves the employee's monthly limits together with one limit line per management
            // unit.
            F.SaveEmpleadoList(new List<Empleado> { e }, new List<EmpleadoLimitesUG> { linea });
            var leido = F.GetObjectByID<Empleado>(e.ID, null, true, x => x.EMPLEADO_LIMITES_UG[0].UnidadGestion);
            Assert.Equal((500m, 10), (leido.LimiteMesMonto, leido.LimiteMesUnidades));
            Assert.Equal((ug.ID, 4), (Assert.Single(leido.EMPLEADO_LIMITES_UG).UnidadGestion.ID, leido.EMPLEADO_LIMITES_UG[0].LimiteMesUnidades));

            // The employee's screen replaces the lines.
            F.SaveLimitesUGEmpleado(e.GetEntityID(), new List<EmpleadoLimitesUG> { new EmpleadoLimitesUG { UnidadGestion = ug, LimiteMesUnidades = 7 } });
            Assert.Equal(7, Assert.Single(F.GetLimitesUGEmpleado(e.GetEntityID())).LimiteMesUnidades);

            F.SetDiaReseteoLimitesCompraEmpleados(15);
            Assert.Equal(15, F.GetDiaReseteoLimitesCompraEmpleados());
            // Day 30 is rejected, and the stored day stays 15.
            Assert.Throws<BusinessException>(() => F.SetDiaReseteoLimitesCompraEmpleados(30));
            Assert.Equal(15, F.GetDiaReseteoLimitesCompraEmpleados());

            var file = Path.GetTempFileName();
            // The monetary field uses a decimal comma and the unit field a decimal point. Both
            // parse as expected, giving 1200.5 and 12.9.
            File.WriteAllLines(file, new[] { e.NumeroEmpleado + ";1200,5;12.9" });
            var formato = new DataImportFormat { Type = DataImportType.PlanEmpleados, Fields = "NroEmpleado,LimiteMesMonto,LimiteMesUnidades", FieldSeparator = ";" };
            var dto = Assert.IsType<LimitesEmpleadoDTO>(Assert.Single(F.ParseDataFile(file, formato)));
            Assert.Equal((e.NumeroEmpleado, 1200.5m, 12.9m), (dto.NroEmpleado, dto.LimiteMesMonto, dto.LimiteMesUnidades));
            // Removes the temporary file once the parse has been checked.
            File.Delete(file);
        }

        [Fact]
        public void ProveedorEdit_SupplierWithCompanyDataSavedAndReadBack()
        {
            // The next supplier code is a numeric string. Saving a supplier moves it on by one.
            var codigo = F.GetNextNumeroProveedor();
            var p = new Proveedor
            {
                Codigo = codigo, Nombre = "Prov " + U(), NroContabilidad = F.GetNextNumeroProveedorContabilidad(), IDEmpresa = 1,
                DatosEmpresa = new DatosEmpresa { RazonSocial = "Prov S.A.", NumeroRegistroImpositivo = "211234560018", Contacto = new DatosEmpresaContacto { Nombre = "Ana" } }
            };
            p.DatosEmpresa.Direcciones.Add(new DatosEmpresaDireccion { TipoDireccion = TipoDireccion.Principal, Direccion = new Direccion { Calle = "18 de Julio" } });
            F.SaveProveedor(p);
            Assert.Equal(long.Parse(codigo) + 1, long.Parse(F.GetNextNumeroProveedor()));

            var leido = F.GetObjectByID<Proveedor>(p.ID, null, true, x => x.DatosEmpresa.Direcciones[0].Direccion, x => x.DatosEmpresa.Contacto);
            Assert.Equal(("Prov S.A.", "Ana", "18 de Julio"), (leido.DatosEmpresa.RazonSocial, leido.DatosEmpresa.Contacto.Nombre, leido.DatosEmpresa.DireccionPrincipal.Calle));
            // Edits of stored contact and address are saved too.
            leido.DatosEmpresa.Contacto.Telefono = "099";
            // Edits to the stored contact and to the main address are saved with the supplier.
            leido.DatosEmpresa.DireccionPrincipal.Numero = "1234";
            F.SaveProveedor(leido);
            var otra = F.GetObjectByID<Proveedor>(p.ID, null, true, x => x.DatosEmpresa.Direcciones[0].Direccion, x => x.DatosEmpresa.Contacto);
            Assert.Equal(("099", "1234"), (otra.DatosEmpresa.Contacto.Telefono, otra.DatosEmpresa.DireccionPrincipal.Numero));
        }

        [Fact]
        public void Proveedor_Rules()
        {
            // A supplier without a name is rejected, and so is a repeated code.
            Assert.Throws<BusinessException>(() => F.SaveProveedor(new Proveedor { Codigo = U() }));
            var p = new Proveedor { Codigo = U(), Nombre = "P" };
            F.SaveProveedor(p);
            Assert.Throws<BusinessException>(() => F.SaveProveedor(new Proveedor { Codigo = p.Codigo, Nombre = "Otro" }));
        }

        [Fact]
        public void EstadoCuentaCliente_RunningBalance()
        {
            var c = new Cliente { Nombre = "Cli " + U() };
            F.SaveObject(c);
            F.SaveObject(new Factura { FechaDocumento = DateTime.Today.AddDays(-2), TotalFinalIVAInc = 100, Cliente = c, SerieInterna = "A", NumeroInterno = 1 });
            F.SaveObject(new Recibo { Fecha = DateTime.Today, Total = 40, Cliente = c });
            var lineas = F.GetEstadoCuentaCliente(c.GetEntityID(), null);
            // The balance runs by date: the invoice for 100, then the receipt for 40, leaves 60.
            Assert.Equal(new[] { 100m, 60m }, lineas.Select(x => x.Saldo));
            // The document is described by its type, series and number.
            Assert.Equal("Factura A 1", lineas[0].Documento);
        }

        [Fact]
        public void VariableNegocioSelection_PromotionsUsingTheVariable()
        {
            var nombre = "Var" + U();
            var promo = new Promocion { Codigo = U(), Nombre = "Promo " + U(), TextoCondicion = "Factura.Total > " + nombre, TextoAccion = "DESCUENTO(10)" };
            F.SaveObject(promo);
            // Found when the full variable name appears in the condition. Neither a prefix of it
            // nor "Total" from Factura.Total matches.
            Assert.Contains(promo.Nombre, F.GetPromocionesQueUilizanVariableNegocio(nombre));
            Assert.DoesNotContain(promo.Nombre, F.GetPromocionesQueUilizanVariableNegocio(nombre.Substring(0, 5)));
            Assert.DoesNotContain(promo.Nombre, F.GetPromocionesQueUilizanVariableNegocio("Total"));
        }
    }
}
