/*
 * Tests of the facade's voucher, authorization, loyalty, accounting setup, WhatsApp campaign,
 * commission recalculation, report filter and layout paths against the shared database. Random
 * numbers from N and short GUID series make each test's rows the only ones its filters match. Rows
 * that these tests insert without the facade go in by plain SQL through Npgsql, on the connection
 * string in the BELDEVIK_CONNECTION environment variable. Most tests save, read back through a
 * filter or by ID, change the row and read it again.
 */
using System;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The facade paths of vouchers, authorizations and loyalty cards, on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class VouchersLoyaltyTests
    {
        readonly ServerFacade F;
        public VouchersLoyaltyTests(DbFixture db) { F = db.Facade; }

        static readonly Random Rnd = new Random();
        /// <summary>
        /// Next's upper bound is exclusive, so N gives 1 to 2147483646, widened to long.
        /// </summary>
        static long N() => Rnd.Next(1, int.MaxValue);

        /// <summary>
        /// Creates and saves a 100 voucher for branch 1 with a random number and customer ID that
        /// expires a month from today; saving gives it an ID.
        /// </summary>
        Vale NewVale(string serie)
        {
            var v = new Vale { Serie = serie, Numero = N(), Monto = 100, IDCliente = N(), IDSucursal = 1, FechaCreacion = DateTime.Now, Vencimiento = DateTime.Today.AddMonths(1) };
            F.SaveObject(v);
            return v;
        }

        [Fact]
        public void Vales_ListedAndCancelled_NotCancelledTwice()
        {
            var serie = Guid.NewGuid().ToString("N").Substring(0, 6);
            var vale = NewVale(serie);
            // Pending vouchers of branch 1 with this series created in the last five months; the
            // series makes the new voucher the only match.
            var pendientes = F.GetVales(null, new EntityID<Sucursal>(1), false, false, null, DateTime.Today.AddMonths(-5), null, null, null, serie, null);
            Assert.Equal(vale.ID, pendientes.Single().ID);

            var cur = pendientes.Single();
            // Tracking starts on the listed copy before the cancellation fields are set, and that
            // copy is what gets updated.
            cur.StartNulleableTracking();
            cur.FechaCancelacion = DateTime.Now;
            cur.ComentariosCancelacion = "anulado";
            F.UpdateVale(cur);
            // Once cancelled, the voucher no longer appears among the uncancelled vouchers of its
            // series.
            Assert.Empty(F.GetVales(null, null, null, false, null, null, null, null, null, serie, null));
            var cancelado = F.GetVales(vale.ID, null, null, true, null, null, null, null, null, null, null).Single();
            Assert.Equal("anulado", cancelado.ComentariosCancelacion);

            // The row on another screen still shows it pending; cancelling it there is refused.
            vale.FechaCancelacion = DateTime.Now.AddMinutes(1);
            // The untracked original now carries a cancellation date, but the stored voucher is
            // already cancelled, so the update throws BusinessException.
            Assert.Throws<BusinessException>(() => F.UpdateVale(vale));
        }

        [Fact]
        public void Vales_FiltersAndDirectChanges()
        {
            var serie = Guid.NewGuid().ToString("N").Substring(0, 6);
            var vale = NewVale(serie);
            // Looking up by the voucher's customer and number finds it, and each of the next three
            // filters leaves it out.
            Assert.Single(F.GetVales(null, null, null, null, new EntityID<Cliente>(vale.IDCliente), null, null, null, null, null, vale.Numero));
            Assert.Empty(F.GetVales(null, null, true, null, null, null, null, null, null, serie, null));
            Assert.Empty(F.GetVales(null, null, null, null, null, DateTime.Today.AddDays(1), null, null, null, serie, null));
            Assert.Empty(F.GetVales(null, null, null, null, null, null, null, null, DateTime.Today, serie, null));

            var nuevo = DateTime.Today.AddDays(7);
            // The expiry and gift card changes are made by ID alone and checked by reading the
            // voucher back.
            F.CambiarVencimientoVale(new EntityID<Vale>(vale.ID), nuevo);
            F.AsociarGiftCardVale(new EntityID<Vale>(vale.ID), "GC-1");
            var leido = F.GetObjectByID<Vale>(vale.ID);
            Assert.Equal((nuevo, "GC-1"), (leido.Vencimiento.Value, leido.CodigoGiftCard));
            // An ID of -1 matches no voucher, and the call throws BusinessException.
            Assert.Throws<BusinessException>(() => F.AsociarGiftCardVale(new EntityID<Vale>(-1), "x"));
        }

        [Fact]
        public void AutorizacionesFactura_ListsTheDocumentsAuthorizations()
        {
            long doc = N();
            F.SaveAutorizacion(new Autorizacion { Fecha = DateTime.Now, Entidad = "Factura", IDEntidad = doc, Motivo = "descuento", Usuario = F.CallerUser });
            // The second authorization shares the document ID but belongs to the Vale entity, so
            // only the invoice's authorization is returned.
            F.SaveAutorizacion(new Autorizacion { Fecha = DateTime.Now, Entidad = "Vale", IDEntidad = doc, Usuario = F.CallerUser });
            var aut = F.GetAutorizacionesFactura(doc).Single();
            // The user appears as the name "Admin", the caller these tests run as.
            Assert.Equal(("descuento", "Admin"), (aut.Motivo, aut.Usuario));
        }

        [Fact]
        public void Fidelizacion_SearchMovementsAndCardNumber()
        {
            var tarjeta = new TarjetaFidelizacion { Codigo = "T" + N(), Nombre = "Tarjeta" };
            F.SaveObject(tarjeta);
            var cliente = new ClienteRetail { Nombre = "Ana", Apellido = "Pérez", NumeroDocumento = N().ToString() };
            // Two accounts on the new card: a with 10 points and a customer, b with 50 points and
            // none, which gives two rows and 60 points in all.
            var a = new FidelizacionCliente { Numero = N(), Puntos = 10, ClienteRetail = cliente, TarjetaFidelizacion = tarjeta };
            var b = new FidelizacionCliente { Numero = N(), Puntos = 50, TarjetaFidelizacion = tarjeta };
            F.SaveObject(a);
            F.SaveObject(b);
            var idT = new EntityID<TarjetaFidelizacion>(tarjeta.ID);

            var todas = F.GetFidelizacionesClientes(idT, null, null, null);
            Assert.Equal((2, 60m), (todas.Item1.Count, todas.Item2));
            Assert.Equal("Ana Pérez", F.GetFidelizacionesClientes(idT, new EntityID<ClienteRetail>(cliente.ID), null, null).Item1.Single().Cliente);
            // The points range 20 to 60 keeps only b's 50 and leaves out a's 10.
            Assert.Equal(b.ID, F.GetFidelizacionesClientes(idT, null, 20, 60).Item1.Single().ID);
            Assert.Equal(cliente.ID, F.GetClientesRetail(cliente.NumeroDocumento).Single().ID);

            var idA = new EntityID<FidelizacionCliente>(a.ID);
            // Adding 5 and taking 15 leaves a at 10 + 5 - 15 = 0, so taking 1 more is refused and
            // the balance stays 0.
            F.MovimientoFidelizacionManual(idA, 5, true, "bono");
            F.MovimientoFidelizacionManual(idA, 15, false, "canje");
            Assert.Equal(0m, F.GetObjectByID<FidelizacionCliente>(a.ID).Puntos);
            Assert.Throws<BusinessException>(() => F.MovimientoFidelizacionManual(idA, 1, false, "sin saldo"));
            Assert.Equal(0m, F.GetObjectByID<FidelizacionCliente>(a.ID).Puntos);

            // Renumbering a to b's number is refused, and a fresh random number is accepted and
            // stored.
            Assert.Throws<BusinessException>(() => F.UpdateNumeroTarjetaFidelizacion(a.Numero, b.Numero));
            long nuevo = N();
            F.UpdateNumeroTarjetaFidelizacion(a.Numero, nuevo);
            Assert.Equal(nuevo, F.GetObjectByID<FidelizacionCliente>(a.ID).Numero);
        }

        [Fact]
        public void UsuarioTieneFuncion_ByRole()
        {
            // A function name that no role has gives false.
            Assert.False(F.UsuarioTieneFuncion(F.CallerUser.ID, new[] { "NO_EXISTE_" + N() }));
        }
        [Fact]
        public void ConfiguracionContable_SavedPerCompany_RowsAddedAndDeleted()
        {
            // A separate facade for company 1 is used for saving the accounting setup.
            var f = new ServerFacade("Admin", IPoint.Commons.Utils.StringUtils.EncryptMD5("TEST"), new Empresa { ID = 1 }, null, false, null);
            var cuenta = new CuentaContable { Codigo = "C" + N(), Nombre = "Tarjetas", IDEmpresa = 1 };
            var tarjeta = new TarjetaCredito { Nombre = "Visa " + N() };
            f.SaveObject(cuenta);
            f.SaveObject(tarjeta);
            var empresa = f.GetObjectByID<Empresa>(1);
            var config = new ConfiguracionContableEmpresa { CuentaDescuentos = cuenta };
            var fila = new ConfiguracionContableTarjetaCredito { Empresa = empresa, Moneda = empresa.Moneda, TarjetaCredito = tarjeta, CuentaContable = cuenta };
            var sucursal = f.GetObjectByID<Sucursal>(1);
            // Tracking starts before NumeroAuxiliar changes, and the branch is passed in the last
            // list so it is saved with the setup.
            sucursal.StartTracking();
            sucursal.NumeroAuxiliar = "AUX-" + N();
            var tcs = new System.Collections.Generic.List<ConfiguracionContableTarjetaCredito> { fila };
            // The setup, the card-to-account row and the branch are saved in one call; lists not
            // used here are passed as null.
            f.SaveConfiguracionContable(config, null, null, tcs, null, null, null, null, new System.Collections.Generic.List<Sucursal> { sucursal });

            Assert.Equal(config.ID, f.GetObjectByID<Empresa>(1).ConfiguracionContable.ID);
            Assert.Equal(cuenta.ID, f.GetObjectByID<ConfiguracionContableEmpresa>(config.ID).CuentaDescuentos.ID);
            Assert.Equal(tarjeta.ID, f.GetAllObject<ConfiguracionContableTarjetaCredito>().Single(x => x.ID == fila.ID).TarjetaCredito.ID);
            Assert.Equal(sucursal.NumeroAuxiliar, f.GetObjectByID<Sucursal>(1).NumeroAuxiliar);

            // Marking the row deleted and passing the same list again removes it, with no branch
            // list this time.
            fila.MarkAsDeleted();
            f.SaveConfiguracionContable(config, null, null, tcs, null, null, null, null, null);
            Assert.DoesNotContain(f.GetAllObject<ConfiguracionContableTarjetaCredito>(), x => x.ID == fila.ID);
        }

        static void Sql(string sql, params object[] args)
        {
            using (var c = new Npgsql.NpgsqlConnection(Environment.GetEnvironmentVariable("BELDEVIK_CONNECTION")))
            {
                c.Open();
                using (var cmd = new Npgsql.NpgsqlCommand(sql, c))
                {
                    for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("p" + i, args[i]);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void CampaniaWpp_PreparedForCustomersWithMobile_AndSent()
        {
            var nombre = "HSM" + N();
            // The template is inserted by SQL and then found among the facade's templates by its
            // random name.
            Sql("INSERT INTO \"HsmTemplate\" (\"Nombre\", \"Texto\") VALUES (@p0, 'Hola')", nombre);
            var template = F.GetHsmTemplates().Single(x => x.Nombre == nombre);
            var con = new ClienteRetail { Nombre = "Con", Celular = "099" + N() };
            var sin = new ClienteRetail { Nombre = "Sin" };
            F.SaveObject(con);
            F.SaveObject(sin);
            // The ID list repeats the customer that has a mobile and includes one without, and the
            // result has that customer once with a count of 1.
            var prep = F.PrepararCampaniaWpp(new System.Collections.Generic.List<long> { con.ID, sin.ID, con.ID });
            Assert.Equal((con.ID, 1), (prep.Item1.Single().ID, prep.Item2));
            // Sending to the prepared customers returns 1.
            Assert.Equal(1, F.EnviarCampaniaWpp("Primavera", template, prep.Item1));
        }

        [Fact]
        public void RecalculoComisiones_ListedAllOrOne()
        {
            // One recalculation row for user 1 and branch 1 with 3 commissions over the last 30
            // days.
            Sql("INSERT INTO \"RecalculoComision\" (\"FechaDesde\", \"FechaHasta\", \"IDUsuario\", \"IDSucursal\", \"CantidadComisiones\") " +
                "VALUES (@p0, @p1, 1, 1, 3)", DateTime.Today.AddDays(-30), DateTime.Today);
            var todos = F.GetRecalculoComisiones(null);
            // The test relies on the full list putting the row just inserted first, shown with the
            // user and branch names.
            var ultimo = todos.First();
            Assert.Equal((3, "Admin", "Casa Central"), (ultimo.CantidadComisiones, ultimo.Usuario, ultimo.Sucursal));
            Assert.Equal(ultimo.IDRecalculo, F.GetRecalculoComisiones(ultimo.IDRecalculo).Single().IDRecalculo);
        }

        [Fact]
        public void ReportFilters_SucursalesAndCashMovements()
        {
            Assert.Contains(F.SearchSucursales(null, null, null, null), x => x.ID == 1 && x.Empresa == "BeldeVik");
            Assert.Empty(F.SearchSucursales("zz" + N(), null, null, null));
            // Code "01", name "central" and company 1 narrow the search to branch 1 alone.
            Assert.Single(F.SearchSucursales("01", "central", new EntityID<Empresa>(1), null), x => x.ID == 1);

            // A random day in the years from 2001, with about 3000 to choose from, keeps these
            // movements apart from other runs.
            var dia = new DateTime(2001, 1, 1).AddDays(Rnd.Next(0, 3000));
            var comun = new TipoMovimientoCaja { Codigo = "C" + N(), Descripcion = "Venta" };
            var interno = new TipoMovimientoCaja { Codigo = "I" + N(), Descripcion = "Ajuste", InternoSistema = true };
            var medio = new TipoMedioPago { Codigo = "V" + N(), Nombre = "Vale", TipoMPago = TipoMPago.Vale };
            var suc = F.GetObjectByID<Sucursal>(1);
            F.SaveObject(new MovimientoCaja { Fecha = dia.AddHours(10), Monto = 100, TipoMovimientoCaja = comun, TipoMedioPago = medio, Sucursal = suc });
            F.SaveObject(new MovimientoCaja { Fecha = dia.AddHours(11), Monto = 5, TipoMovimientoCaja = interno, Sucursal = suc });
            // With the last argument true the internal type's 5 is listed after the 100; with
            // false only the common movement is left.
            var todos = F.GetMovimientosCajaByFilter(dia, dia.AddDays(1), null, null, null, new EntityID<Sucursal>(1), null, null, true);
            Assert.Equal(new[] { 100m, 5m }, todos.Select(x => x.Monto));
            // The payment kind comes back as the integer value of the enum.
            Assert.Equal((int)TipoMPago.Vale, todos[0].Tipo_Medio_Pago_Medio_Pago);
            Assert.Single(F.GetMovimientosCajaByFilter(dia, dia.AddDays(1), null, null, null, null, null, null, false));
            // The 50 argument keeps the 100 movement and leaves out the 5.
            Assert.Single(F.GetMovimientosCajaByFilter(dia, dia.AddDays(1), null, null, null, null, 50, null, true));
        }

        [Fact]
        public void ReporteLayouts_SearchedByNameAndType_SavedAndDeleted()
        {
            var nombre = "Vale " + N();
            var r = new ReporteLayout { Nombre = nombre, TipoReporte = IPoint.Commons.Utils.TipoReporte.Generico, Layout = "<report/>" };
            F.SaveReporteLayout(r);
            // Part of the name, in upper case, still finds the layout, so the name search matches
            // parts of names and ignores case.
            var found = F.GetAllReprteLayout(nombre.Substring(2).ToUpper(), IPoint.Commons.Utils.TipoReporte.Generico, true).Single();
            Assert.Equal("<report/>", found.Layout);
            Assert.Contains(F.GetAllReprteLayout(null, null, false), x => x.Nombre == nombre);
            F.DeleteReporteLayout(r);
            // After deletion a search by the full name finds nothing.
            Assert.Empty(F.GetAllReprteLayout(nombre, null, true));
        }
    }
}
