/*
 * Drives branch maintenance through the facade the way SucursalEdit and the related maintenance
 * screens do. It saves a branch with nested details and reads it back, builds a new deposit with
 * its default location tree, and checks validation rules and price list replication. It also
 * covers employee search and extra fields, and enabling payment methods, payment plans, promotions
 * and POS document types per branch or branch group. Objects are built as in-memory graphs and
 * mostly stored with one SaveSucursal. Reads use GetSucursal or GetObjectByID with include paths,
 * so the check sees what was really stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The branch edit screen (SucursalEdit) through the facade path it takes, on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class SucursalEditTests
    {
        readonly ServerFacade F;
        public SucursalEditTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// The first 8 hex characters of a GUID, for codes and names unique to this run.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// An unsaved branch of company 1 with street number 123 in a fixed city and country. The
        /// street is random unless given, so the address lookup finds only this test's branch.
        /// </summary>
        Sucursal NuevaSucursal(string calle = null)
            => new Sucursal { Codigo = U(), Nombre = "Suc " + U(), Empresa = F.GetObjectByID<Empresa>(1, null), Direccion = new Direccion { Calle = calle ?? "Calle " + U(), Numero = "123", Ciudad = "Montevideo", Pais = "Uruguay" } };

        /// <summary>
        /// Price lists are saved on their own before any branch refers to them.
        /// </summary>
        ListaPrecio NuevaLista() { var l = new ListaPrecio { Codigo = U(), Nombre = "LP " + U(), ActiveForReplication = true }; F.SaveObject(l); return l; }

        [Fact]
        public void SucursalEdit_SavedWithDetailsAndReadBack()
        {
            var moneda = F.GetObjectByID<Moneda>(1, null);
            var tipo = new TipoEmpleado { Nombre = "Vendedor " + U() };
            // A random employee number in 9000..9998 makes clashes between runs unlikely.
            var emp = new Empleado { Nombre = "Emp " + U(), NumeroEmpleado = 9000 + new Random().Next(999) };
            var s = NuevaSucursal();
            s.UbicacionLatitud = -34.9m; s.UbicacionLongitud = -56.16m;
            var datos = new SucursalDatos { Superficie = 120, PromedioCantVendedores = 3 };
            datos.CostosFijos.Add(new SucursalCostoFijo { Nombre = "Alquiler" });
            s.Datos.Add(datos);
            s.EmpleadosFijos.Add(new SucursalEmpleadosFijos { Empleado = emp, TipoEmpleado = tipo });
            s.EmpleadosVar.Add(new SucursalEmpleadosVar { Empleado = emp, FechaDesde = new DateTime(2026, 1, 1), FechaHasta = new DateTime(2026, 2, 1) });
            s.ListasPrecios.Add(new ListaPrecioSucursal { ListaPrecio = NuevaLista(), Ordenbusqueda = 1 });
            s.ListasPrecios.Add(new ListaPrecioSucursal { ListaPrecio = NuevaLista(), Ordenbusqueda = 2 });
            var caja = new Caja { Nombre = "Caja 1" };
            caja.FondosFijos.Add(new CajaFondoFijo { Moneda = moneda, Monto = 500 });
            s.Cajas.Add(caja);
            // The POS is stored before the cash registers list: its new cash register still gets the branch.
            s.POSs.Add(new POS { Numero = 1, CajaAcumula = caja, MonedaFacturacionDefault = moneda, PuedeCerrarVta = true, EsFijo = true });
            // Links branch 1 through an object loaded only by ID.
            s.AutorizaVales2.Add(F.GetEmptyObjectByID<Sucursal>(1, null));
            // A single save stores the whole graph: details, fixed costs, employees, price lists,
            // cash register, POS and links.
            F.SaveSucursal(s);

            var l = F.GetSucursal(s.ID);
            Assert.Equal(("Montevideo", "Uruguay", -34.9m), (l.Direccion.Ciudad, l.Direccion.Pais, l.UbicacionLatitud.Value));
            Assert.Equal("Alquiler", Assert.Single(Assert.Single(l.Datos).CostosFijos).Nombre);
            var ef = Assert.Single(l.EmpleadosFijos);
            Assert.Equal((emp.Nombre, tipo.Nombre), (ef.Empleado.Nombre, ef.TipoEmpleado.Nombre));
            Assert.Equal(new DateTime(2026, 2, 1), Assert.Single(l.EmpleadosVar).FechaHasta);
            Assert.Equal(new[] { 1, 2 }, l.ListasPrecios.OrderBy(x => x.Ordenbusqueda).Select(x => x.Ordenbusqueda));
            Assert.True(l.ListasPrecios.All(x => x.ListaPrecio.ActiveForReplication));
            var c = Assert.Single(l.Cajas);
            // Currency 1 reads back with code UYU in the seeded data.
            Assert.Equal((500m, "UYU"), (Assert.Single(c.FondosFijos).Monto, c.FondosFijos[0].Moneda.Codigo));
            var pos = Assert.Single(l.POSs);
            // The POS's cash register is the same instance as the one in Cajas, so the read
            // returns one object per row.
            Assert.Same(c, pos.CajaAcumula);
            Assert.True(pos.EsFijo);
            Assert.Equal(1, Assert.Single(l.AutorizaVales2).ID);

            // Removing with delete (as the grids do) removes the row on the next save.
            l.ListasPrecios.RemoveWithDelete(l.ListasPrecios.First(x => x.Ordenbusqueda == 2));
            // The link list is emptied with a plain Clear, and the next save still drops the
            // links.
            l.AutorizaVales2.Clear();
            F.SaveSucursal(l);
            var l2 = F.GetSucursal(s.ID);
            Assert.Single(l2.ListasPrecios);
            Assert.Empty(l2.AutorizaVales2);
        }

        [Fact]
        public void SucursalEdit_NewDepositOfThePopupWithItsDefaultLocation()
        {
            // As DepositoPopup builds it: a default location whose aisle, rack and shelf are new too.
            var s = NuevaSucursal();
            // The deposit isn't saved on its own; adding it to the branch is enough for
            // SaveSucursal to store it with its aisle, rack, shelf and default location.
            var d = new Deposito { Codigo = U(), Nombre = "Dep " + U() };
            var pasillo = new DepositoPasillo { Nombre = "DEFAULT", Orden = 1, Activo = true, Deposito = d };
            var estanteria = new DepositoEstanteria { Nombre = "DEFAULT", Orden = 1, Lado = Lado.Izquierdo, Pasillo = pasillo };
            var estante = new DepositoEstante { Nombre = "DEFAULT", Orden = 1, Estanteria = estanteria };
            d.UbicacionDefault = new DepositoUbicacion { CodigoBarras = "DEFAULT", Deposito = d, Estante = estante, Estanteria = estanteria, Pasillo = pasillo };
            s.Depositos.Add(d);
            F.SaveSucursal(s);

            // Include paths load the aisle-rack-shelf chain and the locations in one read.
            var l = F.GetObjectByID<Deposito>(d.ID, null, true, x => x.Pasillos[0].Estanterias[0].Estantes, x => x.Ubicaciones);
            // The deposit got its branch ID from being saved through the branch.
            Assert.Equal(s.ID, l.IDSucursal);
            Assert.Equal("DEFAULT", Assert.Single(Assert.Single(Assert.Single(l.Pasillos).Estanterias).Estantes).Nombre);
            // The default location is the deposit's only location.
            Assert.Equal(Assert.Single(l.Ubicaciones).ID, l.UbicacionDefault.ID);
        }

        [Fact]
        public void SucursalEdit_Rules()
        {
            // Only one POS invoices web sales automatically; a branch needs a name and a company.
            var s = NuevaSucursal();
            var caja = new Caja { Nombre = "C" };
            s.Cajas.Add(caja);
            s.POSs.Add(new POS { Numero = 1, CajaAcumula = caja, EsFijo = true });
            s.POSs.Add(new POS { Numero = 2, CajaAcumula = caja, EsFijo = true });
            // Two POSs both marked EsFijo are refused.
            Assert.Throws<BusinessException>(() => F.SaveSucursal(s));
            // A branch with a company but no code or name is refused.
            Assert.Throws<BusinessException>(() => F.SaveSucursal(new Sucursal { Empresa = s.Empresa }));

            // The map search gives the location stored for the same address (any case), else a business error.
            var calle = "Av. " + U();
            var ubicada = NuevaSucursal(calle);
            ubicada.UbicacionLatitud = -34.5m; ubicada.UbicacionLongitud = -56.25m;
            F.SaveSucursal(ubicada);
            // The stored decimals come back as doubles. Street and city match whatever their case.
            Assert.Equal(Tuple.Create(-34.5, -56.25), F.GetCoordenadasDireccion("123", calle.ToUpper(), "montevideo", "Uruguay"));
            // Changing only the street number (124) makes the lookup fail.
            Assert.Throws<BusinessException>(() => F.GetCoordenadasDireccion("124", calle, "Montevideo", "Uruguay"));

            // Stock limits from and to the branch; deposits of the branch.
            var otra = NuevaSucursal();
            F.SaveSucursal(otra);
            F.SaveObject(new StockSucursalLimite { SucursalOrigen = ubicada, SucursalDestino = otra, LimiteCantidad = 5 });
            F.SaveObject(new StockSucursalLimite { SucursalOrigen = otra, SucursalDestino = ubicada, LimitePorcentaje = 50 });
            // Returns limits where the branch is either origin or destination.
            var limites = F.GetAllLimitesStockSucursal(ubicada.GetEntityID());
            Assert.Equal(5, limites.Single(x => x.IDSucursalOrigen == ubicada.ID && x.IDSucursalDestino == otra.ID).LimiteCantidad);
            // The origin branch of a limit comes back loaded, with its name.
            Assert.Equal(otra.Nombre, limites.Single(x => x.IDSucursalDestino == ubicada.ID && x.IDSucursalOrigen == otra.ID).SucursalOrigen.Nombre);
            // ID 0 matches no branch and gives an empty list.
            Assert.Empty(F.GetDepositosSucursal(new EntityID<Sucursal>(0)));
            // The deposit is tied to its branch by IDSucursal alone.
            var dep = new Deposito { Codigo = U(), Nombre = "Dep " + U(), IDSucursal = otra.ID };
            F.SaveDeposito(dep);
            Assert.Equal(dep.ID, Assert.Single(F.GetDepositosSucursal(otra.GetEntityID())).ID);

            // Deleting the branch puts it, with its cash registers and POSs, in the recycle bin.
            var borrar = NuevaSucursal();
            var cb = new Caja { Nombre = "B" };
            borrar.Cajas.Add(cb);
            borrar.POSs.Add(new POS { Numero = 1, CajaAcumula = cb });
            F.SaveSucursal(borrar);
            F.DeleteSucursal(borrar.GetEntityID());
            // The deleted branch can still be read, with Borrado set.
            Assert.True(F.GetEmptyObjectByID<Sucursal>(borrar.ID, null).Borrado);
        }

        [Fact]
        public void ReplicarListaDePrecios_ReplacesDestinationsButNotOrigin()
        {
            var origen = NuevaSucursal();
            var destino = NuevaSucursal();
            origen.ListasPrecios.Add(new ListaPrecioSucursal { ListaPrecio = NuevaLista(), Ordenbusqueda = 1, VigenciaDesde = new DateTime(2026, 3, 1) });
            origen.ListasPrecios.Add(new ListaPrecioSucursal { ListaPrecio = NuevaLista(), Ordenbusqueda = 2 });
            destino.ListasPrecios.Add(new ListaPrecioSucursal { ListaPrecio = NuevaLista(), Ordenbusqueda = 1 });
            F.SaveSucursal(origen);
            F.SaveSucursal(destino);
            // The origin is also in the destination list. The check at the end shows it keeps its
            // two lists rather than doubling them.
            F.ReplicarListaDePreciosSucursal(origen.GetEntityID(), new List<EntityID<Sucursal>> { origen.GetEntityID(), destino.GetEntityID() });
            var d = F.GetSucursal(destino.ID).ListasPrecios.OrderBy(x => x.Ordenbusqueda).ToList();
            // The destination's own list is replaced by the origin's two, in search order.
            Assert.Equal(origen.ListasPrecios.Select(x => x.ListaPrecio.ID), d.Select(x => x.IDListaPrecio.Value));
            // The start date of the first list is copied too.
            Assert.Equal(new DateTime(2026, 3, 1), d[0].VigenciaDesde);
            Assert.Equal(2, F.GetSucursal(origen.ID).ListasPrecios.Count);
        }

        [Fact]
        public void EmpleadosByFilter_AndExtraFields()
        {
            // A random number near 77000 keeps the search result unique to this employee.
            var emp = new Empleado { Nombre = "Zoe " + U(), NumeroEmpleado = 77000 + new Random().Next(999) };
            F.SaveObject(emp);
            Assert.Equal(emp.ID, Assert.Single(F.GetEmpleadosByFilter(emp.NumeroEmpleado.ToString())).ID);
            // The filter matches the employee number or the name, whatever its case.
            Assert.Equal(emp.ID, Assert.Single(F.GetEmpleadosByFilter(emp.Nombre.ToUpper())).ID);

            // The "other properties" tab: one value per extra field of the class, stored per entity.
            var entidad = "Sucursal" + U();
            F.SaveObject(new DatoX { Entidad = entidad, Nombre = "Horario", Orden = 1 });
            // Entity ID 0 returns the class's field definitions, each with a null value.
            var nuevos = F.GetDatosX(entidad, 0);
            Assert.Null(Assert.Single(nuevos).Valor);
            nuevos[0].Valor = "9 a 18";
            F.SaveDatosX(nuevos, 1);
            Assert.Equal("9 a 18", Assert.Single(F.GetDatosX(entidad, 1)).Valor);
            // Values are kept per entity ID, so entity 2 still has none.
            Assert.Null(Assert.Single(F.GetDatosX(entidad, 2)).Valor);
        }
            [Fact]
        public void MtoMediosPagoSucursal_EnableForBranchOrGroup_Remove()
        {
            var efectivo = F.GetTipoMedioPagoEfectivo();
            Assert.Equal(TipoMPago.Efectivo, efectivo.TipoMPago);
            var externo = new TipoMedioPago { Codigo = U(), Nombre = "Ext " + U() };
            F.SaveObject(externo);
            // A new type without a TipoMPago is listed among the external ones. The voucher type
            // isn't.
            Assert.Contains(F.GetTiposMediosPagoExternos(), t => t.ID == externo.ID);
            Assert.DoesNotContain(F.GetTiposMediosPagoExternos(), t => t.ID == F.GetTipoMedioPagoVale().ID);

            var a = NuevaSucursal(); var b = NuevaSucursal(); var c = NuevaSucursal();
            F.SaveSucursal(a); F.SaveSucursal(b); F.SaveSucursal(c);
            var grupo = new GrupoSucursales { Nombre = "G " + U() };
            grupo.Sucursales.Add(a); grupo.Sucursales.Add(b);
            F.SaveObject(grupo);
            // Enabling for a group (with no branch) reaches each member, a and b.
            F.SaveSucursalTiposMedioPago(null, grupo, new List<TipoMedioPago> { efectivo });
            F.SaveSucursalTiposMedioPago(c, null, new List<TipoMedioPago> { efectivo, externo });
            // The second call for c with only the external method doesn't drop cash. The check at
            // 675 counts two methods, so calls add to what is enabled.
            F.SaveSucursalTiposMedioPago(c, null, new List<TipoMedioPago> { externo });
            // A call with neither branch nor group is refused.
            Assert.Throws<BusinessException>(() => F.SaveSucursalTiposMedioPago(null, null, new List<TipoMedioPago> { externo }));
            var leidas = F.GetAllObject<Sucursal>(null, x => x.TiposMediosPagoHabilitados, x => x.GruposSucursales).Where(s => s.ID == a.ID || s.ID == b.ID || s.ID == c.ID).ToList();
            Assert.All(leidas.Where(s => s.ID != c.ID), s => Assert.Equal(efectivo.ID, Assert.Single(s.TiposMediosPagoHabilitados).ID));
            Assert.Equal(grupo.ID, Assert.Single(leidas.First(s => s.ID == a.ID).GruposSucursales).ID);
            var lc = leidas.First(s => s.ID == c.ID);
            Assert.Equal(2, lc.TiposMediosPagoHabilitados.Count);

            // Removing a method from the branch and saving the branch (the grid's remove).
            lc.TiposMediosPagoHabilitados.Remove(lc.TiposMediosPagoHabilitados.First(t => t.ID == externo.ID));
            F.SaveSucursal(lc);
            Assert.Equal(efectivo.ID, Assert.Single(F.GetObjectByID<Sucursal>(c.ID, null).TiposMediosPagoHabilitados).ID);
        }
            [Fact]
        public void MtoPlanesPagoSucursal_EnablePlansAndPromotions_ReadIntoTheScreensBranches()
        {
            var tarjeta = new TarjetaCredito { Codigo = U(), Nombre = "Visa " + U() };
            // 10% interest with half borne by the bank leaves 5% for the customer, as checked for
            // the plan.
            var plan = new PlanPagos { TarjetaCredito = tarjeta, Cuotas = 6, Interes = 10, PorcentajeInteresAbsorcionBanco = 50 };
            F.SaveObject(plan);
            // The promotion starts five days from today, so it is future but not yet current. Its
            // extra 25% lowers the customer's share to 10 × (1 - 0.5 - 0.25) = 2.5.
            var promo = new PromocionFinanciera { Nombre = "Promo " + U(), PlanPagos = plan, VigenciaDesde = DateTime.Today.AddDays(5), PorcentajeAbosrcionPromo = 25 };
            F.SaveObject(promo);
            var a = NuevaSucursal(); var b = NuevaSucursal();
            F.SaveSucursal(a); F.SaveSucursal(b);
            var grupo = new GrupoSucursales { Nombre = "G " + U() };
            grupo.Sucursales.Add(a); grupo.Sucursales.Add(b);
            F.SaveObject(grupo);

            F.SaveSucursalPlanPagos(null, grupo, new List<PlanPagos> { plan });
            // Parallel lists: branch a, no group and the promotion line up by position.
            F.SaveSucursalPromociones(new List<EntityID<Sucursal>> { a.GetEntityID() }, new List<EntityID<GrupoSucursales>> { null }, new List<EntityID<PromocionFinanciera>> { promo.GetEntityID() });
            // A plan enabled with neither branch nor group is refused.
            Assert.Throws<BusinessException>(() => F.SaveSucursalPlanPagos(null, null, new List<PlanPagos> { plan }));

            // The screen reads its branches first, then the plans and promotions into the same context.
            var qh = new IPoint.Common.BL.Utils.QueryHelper();
            // The branches are read into qh first so the next call can fill their plans and
            // promotions.
            var sucs = F.GetAllEmptyObject<Sucursal>(qh, true, s => s.GruposSucursales).Where(s => s.ID == a.ID || s.ID == b.ID).ToList();
            F.GetPlanesYPromosHabilitadasSucursal(null, true, qh);
            var la = sucs.First(s => s.ID == a.ID);
            Assert.Equal(tarjeta.Nombre, Assert.Single(la.PlanesPagos).Nombre);
            var p = Assert.Single(la.PromocionesFinancieras);
            Assert.Equal(2.5, p.InteresPagaCliente, 6);
            Assert.True(p.IsVigenteAFuturo && !p.IsVigente);
            Assert.Equal(5, la.PlanesPagos[0].InteresPagaCliente, 6);
            // The promotion was enabled for a only, so b has none.
            Assert.Empty(sucs.First(s => s.ID == b.ID).PromocionesFinancieras);
            // Asking for one branch returns one entry, for that branch.
            Assert.Single(F.GetPlanesYPromosHabilitadasSucursal(b.GetEntityID(), false));

            // Removing a plan from a branch (the grid's remove) saves the branch.
            var lb = sucs.First(s => s.ID == b.ID);
            // A plain Remove of the plan followed by saving the branch drops the plan link.
            lb.PlanesPagos.Remove(lb.PlanesPagos[0]);
            F.SaveSucursal(lb);
            Assert.Empty(F.GetPlanesYPromosHabilitadasSucursal(b.GetEntityID(), false)[0].PlanesPagos);
        }
            [Fact]
        public void MtoTiposDocumentoPOS_AddToPOSMenus_Remove()
        {
            var venta = new TipoDocumento { Codigo = U(), Nombre = "Venta " + U(), Tipo = TipoDoc.Venta };
            F.SaveObject(venta);
            // Listing by document kind returns the sale type only under Venta.
            Assert.Contains(F.GetTiposDocumento(TipoDoc.Venta), t => t.ID == venta.ID);
            Assert.DoesNotContain(F.GetTiposDocumento(TipoDoc.Devolucion), t => t.ID == venta.ID);
            var s = NuevaSucursal();
            var caja = new Caja { Nombre = "C" };
            s.Cajas.Add(caja);
            var pos = new POS { Numero = 1, Nombre = "POS " + U(), CajaAcumula = caja };
            s.POSs.Add(pos);
            // Saving through the branch assigns the POS its ID and its branch.
            F.SaveSucursal(s);

            var config = new ConfiguracionMenuPOS { IDPOS = pos.ID, IDMoneda = 1, IDTipoDocumento = venta.ID, Orden = 1 };
            // Each POS ID maps to its menu entries. This one uses currency 1 and the sale type, in
            // position 1.
            F.SavePOSTiposDocumento(new List<POS> { pos }, new Dictionary<long, List<ConfiguracionMenuPOS>> { { pos.ID, new List<ConfiguracionMenuPOS> { config } } });
            // An entry without document type or currency is refused.
            Assert.Throws<BusinessException>(() => F.SavePOSTiposDocumento(new List<POS> { pos },
                new Dictionary<long, List<ConfiguracionMenuPOS>> { { pos.ID, new List<ConfiguracionMenuPOS> { new ConfiguracionMenuPOS { IDPOS = pos.ID } } } }));
            var leido = F.GetObjectByID<POS>(pos.ID, null, true, x => x.TiposDocumentoUsuarios[0].TipoDocumento, x => x.TiposDocumentoUsuarios[0].Moneda);
            var c = Assert.Single(leido.TiposDocumentoUsuarios);
            // The menu entry reads back with its type and currency loaded, and the POS points at
            // branch s.
            Assert.Equal((venta.Nombre, "UYU", s.ID), (c.TipoDocumento.Nombre, c.Moneda.Codigo, leido.Sucursal.ID));

            // RemoveWithDelete marks the entry, so SavePOS deletes it.
            leido.TiposDocumentoUsuarios.RemoveWithDelete(c);
            F.SavePOS(leido);
            Assert.Empty(F.GetObjectByID<POS>(pos.ID, null).TiposDocumentoUsuarios);
        }
    }
}
