/*
 * Drives the facade calls behind the maintenance screens against the test database. For each
 * entity the tests save it, find it in the list the screen loads, check the fields or related data
 * that list must carry, delete it and see it gone. Most of this runs through RoundTrip, which
 * takes the save, list and delete calls as delegates. Its check step may nest another RoundTrip,
 * so a dependent entity is created and removed while its parent exists. Seeded data is relied on:
 * company 1 with local currency UYU and branch 1 named Casa Central.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The facade paths of the maintenance screens, on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class MaintenanceTests
    {
        /// <summary>
        /// The facade of the DbFixture shared by the db collection.
        /// </summary>
        readonly ServerFacade F;
        public MaintenanceTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// Eight hex characters of a new GUID, appended to codes and names so repeated runs on the
        /// same database do not clash.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>Save, find it in the screen's list, delete, and it is gone from the list.</summary>
        static T RoundTrip<T>(T e, Action<T> save, Func<List<T>> list, Action<T> delete, Action<T> check = null) where T : EntityBase
        {
            save(e);
            // A zero ID means the save assigned none.
            Assert.NotEqual(0, e.ID);
            // Single fails if the list misses the entity or holds it twice. The check sees the
            // copy the list returned, not the object that was saved.
            var found = list().Single(x => x.ID == e.ID);
            // Runs before the delete, so a nested RoundTrip here creates and removes its dependent
            // while e still exists.
            check?.Invoke(found);
            delete(e);
            Assert.DoesNotContain(list(), x => x.ID == e.ID);
            // Returns the listed copy, loaded with whatever related data the list call brings.
            return found;
        }

        /// <summary>
        /// A method group for the generic delete, so RoundTrip can take a plain Action&lt;T&gt; for
        /// entities without a screen-specific delete call.
        /// </summary>
        void Del<T>(T e) where T : EntityBase => F.DeleteObject(e);

        /// <summary>
        /// Compares code and name as one pair, so a mismatch in either reports both values.
        /// </summary>
        static void Same<T>(T a, T b) where T : CodigoNombreEntity => Assert.Equal((a.Codigo, a.Nombre), (b.Codigo, b.Nombre));

        [Fact]
        public void CatalogScreens_SaveListDelete()
        {
            // Talle has its own list and delete calls; the check confirms Orden survives the save.
            RoundTrip(new Talle { Codigo = U(), Nombre = "XL", Orden = 3 }, F.SaveTalle, () => F.GetAllTalles(false), F.DeleteTalle, x => Assert.Equal(3, x.Orden));
            var c = new Calidad { Codigo = U(), Nombre = "Primera" };
            RoundTrip(c, F.SaveCalidad, () => F.GetAllObject<Calidad>(), Del, x => Same(c, x));
            var cv = new CanalVenta { Codigo = U(), Nombre = "Web" };
            // Listing with null returns all channels. The check also looks the new channel up by
            // its code and expects exactly one match.
            RoundTrip(cv, F.SaveCanalVenta, () => F.GetCanalVenta(null), Del, x => Assert.Single(F.GetCanalVenta(cv.Codigo)));
            RoundTrip(new Temporada { Codigo = U(), Nombre = "Verano" }, F.SaveTemporada, () => F.GetAllObject<Temporada>(null, true), Del);
            RoundTrip(new TipoProducto { Codigo = U(), Nombre = "Calzado" }, F.SaveTipoProducto, () => F.GetAllObject<TipoProducto>(null, true), Del);
            RoundTrip(new Unidad { Codigo = U(), Nombre = "Par" }, F.SaveUnidad, () => F.GetAllObject<Unidad>(null, true), Del);
            RoundTrip(new Zona { Codigo = U(), Nombre = "Norte" }, F.SaveZona, () => F.GetAllObject<Zona>(null, true), Del);
            RoundTrip(new Moneda { Codigo = U(), Nombre = "Dólar", Simbolo = "U$S" }, F.SaveMoneda, () => F.GetAllObject<Moneda>(null, true), Del,
                x => Assert.Equal("U$S", x.Simbolo));
            RoundTrip(new LugarExhibicion { Codigo = U(), Nombre = "Vidriera" }, F.SaveLugarExhibicion, () => F.GetAllObject<LugarExhibicion>(), Del);
            RoundTrip(new MotivoReimpresionDocumento { Codigo = U(), Nombre = "Rotura" }, F.SaveMotivoReimpresionDocumento,
                () => F.GetAllObject<MotivoReimpresionDocumento>(), Del);
            // These two types have no code, so the random suffix goes into the name.
            RoundTrip(new TipoAsuntoCliente { Nombre = "Reclamo " + U() }, F.SaveTipoAsuntoCliente, () => F.GetAllObject<TipoAsuntoCliente>(null, true), Del);
            RoundTrip(new TipoEmpleado { Nombre = "Vendedor " + U() }, F.SaveTipoEmpleado, () => F.GetAllObject<TipoEmpleado>(), F.DeleteTipoEmpleado);
            // The check confirms that the sign and the document flag are stored as set.
            RoundTrip(new TipoMovimientoStock { Codigo = U(), Descripcion = "Ajuste", Signo = Signo.Negativo, RequiereDocumento = true },
                F.SaveTipoMovimientoStock, () => F.GetAllObject<TipoMovimientoStock>(null, true), F.DeleteTipoMovimientoStock,
                x => Assert.Equal((Signo.Negativo, true), (x.Signo, x.RequiereDocumento)));

            // MtoFallas lists the faults with their type; MtoTiposFalla adds types.
            RoundTrip(new TipoFalla { Codigo = U(), Nombre = "Costura" }, F.SaveTipoFalla, () => F.GetAllObject<TipoFalla>(null, true), Del,
                tipo => RoundTrip(new FallaMercaderia { Codigo = U(), Nombre = "Descosido", TipoFalla = tipo }, F.SaveFallaMercaderia,
                    () => F.GetAllObject<FallaMercaderia>(), Del, x => Assert.Equal(tipo.Nombre, x.TipoFalla.Nombre)));
        }

        [Fact]
        public void ScreensWithReferences_SaveListDelete()
        {
            var empresa = F.GetObjectByID<Empresa>(1);
            // Company 1 is seeded with UYU as both its currency and its local currency.
            Assert.Equal("UYU", empresa.Moneda.Codigo);
            Assert.Equal(empresa.Moneda.ID, empresa.IDMonedaLocal);

            // MtoCuentasContables lists the session company's accounts; MtoImpuestos picks one.
            RoundTrip(new CuentaContable { Codigo = U(), Nombre = "Ventas", Empresa = empresa, NombreAuxiliar = "Aux" }, F.SaveCuentaContable,
                () => F.GetAllObject<CuentaContable>(null, true).Where(x => x.IDEmpresa == empresa.ID).ToList(), F.DeleteCuentaContable,
                cuenta =>
                {
                    Assert.Equal(empresa.Nombre, cuenta.Empresa.Nombre);
                    RoundTrip(new Impuesto { Codigo = U(), Nombre = "IVA", Tasa = 22m, CuentaContable = cuenta }, F.SaveImpuesto,
                        () => F.GetAllObject<Impuesto>(), Del, x => Assert.Equal((22m, cuenta.ID), (x.Tasa, x.CuentaContable.ID)));
                });

            RoundTrip(new TarjetaFidelizacion { Codigo = U(), Nombre = "Club", Empresa = empresa }, F.SaveTarjetaFidelizacion,
                () => F.GetAllObject<TarjetaFidelizacion>(null, true), Del, x => Assert.Equal(empresa.ID, x.Empresa.ID));

            var banco = new Banco { Nombre = "Banco " + U() };
            var tarjeta = new TarjetaCredito { Nombre = "Visa " + U() };
            // Bank and card are not saved beforehand; they are saved with the identification. The
            // bank then shows up in GetBancos, so both are deleted explicitly once the
            // identification is gone.
            RoundTrip(new IdentificacionTarjetaBanco { Codigo = "4545", Descripcion = "Visa", Pais = empresa.Pais, Banco = banco, TarjetaCredito = tarjeta },
                F.SaveIdentificacionTarjetaBanco, () => F.GetAllObject<IdentificacionTarjetaBanco>(null, true), Del,
                x => Assert.Equal(("Uruguay", banco.Nombre), (x.Pais.Nombre, x.Banco.Nombre)));
            Assert.Contains(F.GetBancos(false), x => x.ID == banco.ID);
            F.DeleteObject(banco);
            F.DeleteObject(tarjeta);

            var rol = new Rol { Nombre = "Cajero " + U() };
            // The role is saved first and deleted only after the movement type that references it
            // is gone.
            F.SaveRol(rol);
            RoundTrip(new TipoMovimientoCaja { Codigo = U(), Descripcion = "Retiro", Signo = Signo.Negativo, Rol = rol }, F.SaveTipoMovimientoCaja,
                () => F.GetAllTipoMovimientoCaja(true), Del, x => Assert.Equal(rol.Nombre, x.Rol.Nombre));
            F.DeleteObject(rol);

            var dolar = new Moneda { Codigo = U(), Nombre = "Dólar" };
            F.SaveMoneda(dolar);
            // The quote carries today's date, the rate and the currency, all checked on the listed
            // copy. The currency is removed after the quote.
            RoundTrip(new CotizacionInterbancaria { Fecha = DateTime.Today, Cotizacion = 39.5m, Moneda = dolar }, F.SaveCotizacionIntercancaria,
                () => F.GetAllObject<CotizacionInterbancaria>(), Del, x => Assert.Equal((DateTime.Today, 39.5m, dolar.ID), (x.Fecha, x.Cotizacion, x.Moneda.ID)));
            F.DeleteObject(dolar);

            // The image is saved through the external system, and its bytes come back unchanged.
            // It is deleted separately afterwards.
            var imagen = new Imagen { Nombre = "logo", Image = new byte[] { 1, 2, 3 }, Categoria = CategoriaImagen.Banco };
            RoundTrip(new SistemaExterno { Codigo = U(), Nombre = "ERP", Empresa = empresa, Imagen = imagen }, F.SaveSistemaExterno,
                () => F.GetAllObject<SistemaExterno>(null, true), Del, x => Assert.Equal(new byte[] { 1, 2, 3 }, x.Imagen.Image));
            F.DeleteObject(imagen);

            // MtoEmpresas: a new company starts with an empty address; franchises are listed apart.
            var franquicia = new Empresa { Nombre = "Franquicia " + U(), EsFranquicia = true, Direccion = new Direccion { Calle = "18 de Julio" },
                                           GrupoComercial = F.GetEmptyObjectByID<GrupoComercial>(F.GrupoComercial.ID), Moneda = empresa.Moneda };
            RoundTrip(franquicia, F.SaveEmpresa, () => F.GetAllObject<Empresa>(null, true, x => x.Imagen).Where(x => x.EsFranquicia).ToList(),
                x => { F.DeleteObject(x); F.DeleteObject(x.Direccion); }, x =>
                {
                    Assert.Equal("18 de Julio", x.Direccion.Calle);
                    Assert.DoesNotContain(F.GetAllObject<Empresa>().Where(e => !e.EsFranquicia), e => e.ID == x.ID);
                });
        }

        [Fact]
        public void ScreensWithManyToManyLists_SaveListDelete()
        {
            var empresa = F.GetObjectByID<Empresa>(1);
            // A company 1 employee with a new user, saved once and reused by the area section
            // below.
            var empleado = new Empleado { Nombre = "Ana", NumeroEmpleado = 7, Empresa = empresa, User = new Usuario { NombreUsuario = "ana" + U() } };
            F.SaveObject(empleado);

            // MtoAreas: the employees of an area, loaded with their user.
            var area = new Area { Nombre = "Ventas " + U() };
            F.SaveArea(area);
            // The lambdas name the related data listed with the area: its employees and each
            // employee's user.
            var leida = F.GetAllObject<Area>(null, true, x => x.Empleados, x => x.Empleados[0].User).Single(x => x.ID == area.ID);
            // The employee is read by ID and added to the listed area, which is then saved again.
            leida.Empleados.Add(F.GetObjectByID<Empleado>(empleado.ID, null, true));
            F.SaveArea(leida);
            leida = F.GetAllObject<Area>(null, true, x => x.Empleados, x => x.Empleados[0].User).Single(x => x.ID == area.ID);
            Assert.Equal(empleado.User.NombreUsuario, leida.Empleados.Single().User.NombreUsuario);
            // Removing the employee and saving clears the membership, and reading the area by ID
            // shows no employees.
            leida.Empleados.Remove(empleado);
            F.SaveArea(leida);
            Assert.Empty(F.GetObjectByID<Area>(area.ID).Empleados);
            F.DeleteObject(area);

            // MtoGruposSucursales
            var sucursal = F.GetObjectByID<Sucursal>(1);
            var grupo = new GrupoSucursales { Nombre = "Montevideo " + U() };
            grupo.Sucursales.Add(sucursal);
            // The group holds branch 1. After the group is deleted the branch is still found, so
            // the delete does not reach the members.
            RoundTrip(grupo, F.SaveGrupoSucursales, () => F.GetAllObject<GrupoSucursales>(null, true, x => x.Sucursales), Del,
                x => Assert.Equal("Casa Central", x.Sucursales.Single().Nombre));
            Assert.NotNull(F.GetObjectByID<Sucursal>(1));

            // MtoTallerias: a size in use by a size set can't be deleted.
            var s = new Talle { Codigo = U(), Nombre = "S" };
            var talleria = new TalleriaProducto { Codigo = U(), Nombre = "Camisas" };
            // The size set holds the new size S and a new size M, both saved with it.
            talleria.Talles.Add(s);
            talleria.Talles.Add(new Talle { Codigo = U(), Nombre = "M" });
            F.SaveTalleriaProducto(talleria);
            Assert.Equal(2, F.GetAllObject<TalleriaProducto>(null, true, x => x.Talles).Single(x => x.ID == talleria.ID).Talles.Count);
            // S is in use by the set, so deleting it throws and it stays listed. Once it is
            // removed from the set and the set is saved, it can be deleted.
            Assert.Throws<BusinessException>(() => F.DeleteTalle(s));
            Assert.Contains(F.GetAllTalles(false), x => x.ID == s.ID);
            talleria.Talles.Remove(s);
            F.SaveTalleriaProducto(talleria);
            Assert.Single(F.GetObjectByID<TalleriaProducto>(talleria.ID).Talles);
            F.DeleteTalle(s);
            F.DeleteTalleriaProducto(talleria);
            Assert.DoesNotContain(F.GetAllObject<TalleriaProducto>(), x => x.ID == talleria.ID);

            // MtoRoles: functions by group, the role's functions, and each function's roles.
            var raiz = new FuncionAgrupador { Descripcion = "Stock " + U() };
            var sub = new FuncionAgrupador { Descripcion = "Movimientos", Padre = raiz };
            var funcion = new Funcion { Nombre = "MOV_" + U(), Descripcion = "Mover stock", FuncionAgrupador = sub };
            F.SaveObject(funcion);
            // Both reads share one QueryHelper. The function from the flat list and the one
            // reached through the tree are the same instance.
            using (var qh = new QueryHelper())
            {
                var todas = F.GetAllObject<Funcion>(qh, true);
                var arbol = F.GetAllFuncionAgrupadorRoot(qh).Single(x => x.ID == raiz.ID);
                var enArbol = (Funcion)((FuncionAgrupador)arbol.Hijos.Single()).Hijos.Single();
                Assert.Same(todas.Single(x => x.ID == funcion.ID), enArbol);
                // The flattened group path joins the root and sub group descriptions with " > ".
                Assert.Equal(raiz.Descripcion + " > Movimientos", enArbol.FuncionAgrupadorAplanado);
                // Marking the leaf as in the role makes its ancestor report EnRol as well.
                enArbol.EnRol = true;
                Assert.True(arbol.EnRol);
            }
            var rol = new Rol { Nombre = "Depósito " + U() };
            rol.Funciones.Add(funcion);
            // The role is saved with the function, checked and deleted. A new role is then saved
            // empty, given the function and saved again, after which the function's Roles holds
            // it.
            RoundTrip(rol, F.SaveRol, () => F.GetAllObject<Rol>(null, true, x => x.Funciones), Del, x => Assert.Equal(funcion.ID, x.Funciones.Single().ID));
            F.SaveRol(rol = new Rol { Nombre = "Jefe " + U() });
            rol.Funciones.Add(funcion);
            F.SaveRol(rol);
            Assert.Contains(rol, F.GetObjectByID<Funcion>(funcion.ID).Roles);

            // The signed-in user gets the role's functions on the levels of the session.
            var otra = new Empresa { Nombre = "Otra " + U() };
            F.SaveEmpresa(otra);
            // A permission for the role at another company does not reach a session opened at
            // company 1. Only a permission at company 1 adds the function to the user's
            // permissions.
            F.SaveObject(new PermisoSeguridad { IDUsuario = F.CallerUser.ID, Rol = rol, Entidad = Entidad.Empresa, IDEntidad = otra.ID });
            // A second facade signed in as admin at company 1 and branch 1, unlike the fixture's
            // facade, which has no company.
            var enEmpresa = new ServerFacade("admin", StringUtils.EncryptMD5("TEST"), empresa, F.GetObjectByID<Sucursal>(1), false, null);
            Assert.DoesNotContain(enEmpresa.GetAllPermisosUsuario(), x => x.NombreFuncion == funcion.Nombre);
            F.SaveObject(new PermisoSeguridad { IDUsuario = F.CallerUser.ID, Rol = rol, Entidad = Entidad.Empresa, IDEntidad = empresa.ID });
            Assert.Contains(enEmpresa.GetAllPermisosUsuario(), x => x.NombreFuncion == funcion.Nombre);
            // The session's commercial group is company 1's.
            Assert.Equal(empresa.GrupoComercial.ID, enEmpresa.GrupoComercial.ID);
        }

        [Fact]
        public void ScreensWithDetailLists_SaveListDelete()
        {
            var empresa = F.GetObjectByID<Empresa>(1);
            var sucursal = F.GetObjectByID<Sucursal>(1);

            // MtoTerminosPago: the companies of a payment term are details, removed with delete.
            var termino = new TerminoPago { Codigo = U(), Nombre = "30 días", Tipo = "FACTURACION", DiasVencimientoFactura = 30 };
            // The term's company detail is saved with the term and listed with its company.
            termino.Empresas.Add(new TerminoPagoEmpresa { IDEmpresa = empresa.ID });
            F.SaveTerminoPago(termino);
            var leido = F.GetAllObject<TerminoPago>(null, true, x => x.Empresas.FirstOrDefault().Empresa).Single(x => x.ID == termino.ID);
            Assert.Equal(empresa.Nombre, leido.Empresas.Single().Empresa.Nombre);
            // Tracking is started on the loaded collection before RemoveWithDelete; the next save
            // then leaves the term with no company details.
            leido.Empresas.StartCollectionTrackings();
            leido.Empresas.RemoveWithDelete(leido.Empresas.Single());
            F.SaveTerminoPago(leido);
            Assert.Empty(F.GetObjectByID<TerminoPago>(termino.ID).Empresas);
            F.DeleteObject(termino);

            // MtoCategoriasClientesRetail: a price list per branch; price lists are found by code.
            var lista = new ListaPrecio { Codigo = "LP" + U(), Nombre = "Mayorista" };
            F.SaveObject(lista);
            // The code is LP plus eight hex characters, so its first six characters are a prefix
            // of it. With false, the filter returns the new list; with true, nothing matches that
            // prefix.
            Assert.Equal(lista.ID, F.GetListasPreciosByFilters(lista.Codigo.Substring(0, 6), null, false).First(x => x.ID == lista.ID).ID);
            Assert.Empty(F.GetListasPreciosByFilters(lista.Codigo.Substring(0, 6), null, true));
            var categoria = new CategoriaClienteRetail { Codigo = U(), Nombre = "Oro", ListaPrecio = lista };
            // The category keeps a price list per branch. The check reads the branch name and the
            // detail's IDListaPrecio foreign key.
            categoria.Sucursales.Add(new CategoriaClienteRetailSucursal { Sucursal = sucursal, ListaPrecio = lista });
            RoundTrip(categoria, F.SaveCategoriaClienteRetail, () => F.GetAllObject<CategoriaClienteRetail>(null, true, x => x.Sucursales[0].Sucursal, x => x.Sucursales),
                Del, x => Assert.Equal(("Casa Central", lista.ID), (x.Sucursales.Single().Sucursal.Nombre, x.Sucursales.Single().GetFK("IDListaPrecio"))));
            // The price list is removed after the category that references it.
            F.DeleteObject(lista);

            // MtoConsultaSQL: parameters and views are details, authorized roles are a list.
            var rol = new Rol { Nombre = "Gerente " + U() };
            var consulta = new ConsultaSQL { Nombre = "Ventas " + U(), Grupo = ConsultaSQL.GRUPOS[0], Query = "SELECT 1" };
            // The query carries one view, two ordered parameters whose defaults are stored as
            // text, and one authorized role, all saved with it.
            consulta.Views.Add(new ConsultaSQLView { Nombre = "Default", TipoView = TipoViewConsultaSQL.EDITABLE });
            consulta.Parametros.Add(new ConsultaSQLParam { Nombre = "DESDE", Tipo = TipoParametroConsultaSQL.Fecha, Orden = 1, ValorDefecto = "2024-01-31" });
            consulta.Parametros.Add(new ConsultaSQLParam { Nombre = "SUC", Tipo = TipoParametroConsultaSQL.ID_POPUP, Orden = 2, ValorDefecto = "ID=1;SHOW=Casa Central" });
            consulta.RolesAutorizados.Add(rol);
            F.SaveConsultaSQL(consulta);
            var c = F.GetAllObject<ConsultaSQL>(null, true, x => x.Parametros, x => x.RolesAutorizados).Single(x => x.ID == consulta.ID);
            Assert.Equal((TipoParametroConsultaSQL.Fecha, "2024-01-31"), (c.Parametros.Single(x => x.Orden == 1).Tipo, c.Parametros.Single(x => x.Orden == 1).ValorDefecto));
            Assert.Equal((rol.ID, "Default"), (c.RolesAutorizados.Single().ID, c.Views.Single().Nombre));
            // The parameter is removed with delete and the role is only unlinked. After the save
            // one parameter and no role remain, and the role itself still exists for the explicit
            // delete below.
            c.Parametros.RemoveWithDelete(c.Parametros.Single(x => x.Nombre == "SUC"));
            c.RolesAutorizados.Remove(rol);
            F.SaveConsultaSQL(c);
            c = F.GetObjectByID<ConsultaSQL>(consulta.ID);
            Assert.Equal(("DESDE", 0), (c.Parametros.Single().Nombre, c.RolesAutorizados.Count));
            F.DeleteConsultaSQL(c);
            Assert.DoesNotContain(F.GetAllObject<ConsultaSQL>(), x => x.ID == consulta.ID);
            F.DeleteObject(rol);

            // MtoTiposMedioPago: a company setting with cash movements is kept.
            var medio = new TipoMedioPago { Codigo = U(), Nombre = "Débito", TipoMPago = TipoMPago.Comun };
            // The payment type is set up for company 1 in its currency, with automatic remittance.
            medio.TiposMediosPagoEmpresa.Add(new TipoMedioPagoEmpresa { Empresa = empresa, Moneda = empresa.Moneda, RemesaAutomatica = true });
            F.SaveTipoMedioPago(medio);
            List<TipoMedioPago> tipos;
            using (var qh = new QueryHelper()) tipos = F.GetAllTiposMedioPago(qh);
            var config = tipos.Single(x => x.ID == medio.ID).TiposMediosPagoEmpresa.Single();
            Assert.Equal(("UYU", true), (config.Moneda.Codigo, config.RemesaAutomatica));
            // The setting reports cash movements only while one with this payment type exists:
            // false before the movement is saved, true after it.
            Assert.False(F.TipoMPagoHasMovCaja(config));
            var mov = new MovimientoCaja { Fecha = DateTime.Now, Monto = 10, TipoMedioPago = medio, Moneda = empresa.Moneda, Sucursal = sucursal };
            F.SaveObject(mov);
            Assert.True(F.TipoMPagoHasMovCaja(config));
            F.DeleteObject(mov);
            // With the movement deleted, the setting can be removed, leaving the type with no
            // company settings.
            F.DeleteTipoMPEmpresa(config);
            Assert.Empty(F.GetObjectByID<TipoMedioPago>(medio.ID).TiposMediosPagoEmpresa);
            F.DeleteObject(medio);

            // MtoUnidadesGestion: a new unit goes one level below its parent.
            var padre = new UnidadGestion { Codigo = U(), Nombre = "Vestimenta", Nivel = 1 };
            // The child sits one level below its parent and is saved alone, with the parent
            // reached through it.
            var hija = new UnidadGestion { Codigo = U(), Nombre = "Camisas", Nivel = padre.Nivel + 1, UnidadGestionPadre = padre };
            F.SaveUnidadGestion(hija);
            var p = F.GetObjectByID<UnidadGestion>(padre.ID);
            Assert.Equal(("Camisas", 2), (p.SubUnidadesGestion.Single().Nombre, p.SubUnidadesGestion.Single().Nivel));
            // A unit with a sub unit refuses deletion. The child goes first, then the parent,
            // which is afterwards not found.
            Assert.Throws<BusinessException>(() => F.DeleteUnidadGestion(p));
            F.DeleteUnidadGestion(hija);
            F.DeleteUnidadGestion(p);
            Assert.Null(F.GetObjectByID<UnidadGestion>(padre.ID));
        }

        [Fact]
        public void MaintenanceRules_LoadedDetailsAndNames()
        {
            // MtoUnidadesGestion refuses deleting a unit that has products: it reads them from the loaded unit.
            var unidad = new UnidadGestion { Codigo = U(), Nombre = "Pantalones", Nivel = 1 };
            var producto = new Producto { Codigo = U(), Nombre = "Jean", UnidadGestion = unidad };
            // Saving the product also stores its new unit, whose ID is read next.
            F.SaveObject(producto);
            var u = F.GetObjectByID<UnidadGestion>(unidad.ID);
            // The unit read by ID has its detail lists loaded: one product and nothing else.
            Assert.Equal((1, 0, 0, 0), (u.Productos.Count, u.Inventarios.Count, u.PermisosSeguridad.Count, u.SubUnidadesGestion.Count));
            Assert.Throws<BusinessException>(() => F.DeleteUnidadGestion(u));
            // The product is removed with RealDeleteEntity, after which the unit can be deleted.
            F.RealDeleteEntity(producto);
            F.DeleteUnidadGestion(u);

            // MtoRoles' report names a column after each role, without spaces, dots, dashes or accents.
            Assert.Equal("JefeDepositoNorte", "Jefe Depósito-Norte.".QuitSpaces_Dots_Dash().ToUniversalCharacters());
        }

        [Fact]
        public void Login_ChecksUserAndPassword()
        {
            // CheckUser takes the password already hashed. With a wrong password it throws a
            // BusinessException of type BusinessRulesViolatedException.
            CommonFacade.CheckUser("admin", StringUtils.EncryptMD5("TEST"));
            var ex = Assert.Throws<BusinessException>(() => CommonFacade.CheckUser("Admin", StringUtils.EncryptMD5("OTRA")));
            Assert.Equal(ExceptionType.BusinessRulesViolatedException, ex.ExceptionType);
            // Passing the password unhashed to a new facade fails the sign-in.
            Assert.Throws<BusinessException>(() => new ServerFacade("Admin", "TEST", null, null, false, null));
            // The user is found under a differently cased name and comes back with its stored
            // casing.
            Assert.Equal("Admin", F.GetUsuario("ADMIN", StringUtils.EncryptMD5("TEST")).NombreUsuario);
            // The fixture's facade is signed in without a company, yet it still has a commercial
            // group and today's date.
            Assert.Null(F.Empresa);
            Assert.Equal("Grupo BeldeVik", F.GrupoComercial.Nombre);
            Assert.Equal(DateTime.Today, F.GetFechaActual());
        }

        [Fact]
        public void ExecuteSelectSQL_RunsTheGivenStatement()
        {
            // Identifiers are double-quoted because PostgreSQL folds unquoted names to lower case.
            // The alias becomes the column name in the returned table.
            var dt = F.ExecuteSelectSQL("SELECT \"Nombre\" AS \"Categoria\" FROM \"Sucursal\" WHERE \"IDSucursal\" = 1");
            Assert.Equal("Casa Central", dt.Rows[0]["Categoria"]);
            // Both malformed SQL and an unknown table throw.
            Assert.ThrowsAny<Exception>(() => F.ExecuteSelectSQL("SELECT FROM WHERE"));
            Assert.ThrowsAny<Exception>(() => F.ExecuteSelectSQL("SELECT * FROM \"NoExiste\""));
        }
    }
}
