/*
 * Tests the invoice search with its row actions, and the listing of cash movements by opening,
 * against the shared database. Nueva builds and saves a complete invoice on branch 1 at the fixed
 * moment Dia; the optional callback edits it before the save. Buscar wraps GetFacturas, fixing
 * branch 1 and a range that ends on Dia's last tick. Tests pass a random series so that only their
 * own invoices match. Other tests check row actions, lookups, refusals of outside services, a
 * customer's running balance, and cash movements ordered by time.
 */
using System;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The invoice search (FacturaSelection) and the cash movements of an opening (ConsultaMovimientosCaja), on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class FacturaSelectionTests
    {
        readonly ServerFacade F;
        public FacturaSelectionTests(DbFixture db) { F = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// A fixed afternoon moment. Dia.Date and Dia's last tick bracket it, and the hour windows
        /// used in the cash test stay within the same day.
        /// </summary>
        static readonly DateTime Dia = new DateTime(2026, 3, 10, 15, 30, 0);

        Factura Nueva(string serie, TipoDoc tipo = TipoDoc.Factura, Action<Factura> set = null)
        {
            var prod = new Producto { Codigo = U(), Nombre = "Prod " + U() };
            var pe = new ProductoEmpresa { Producto = prod };
            // Sets the company key directly without loading an Empresa.
            pe.SetFK("IDEmpresa", 1);
            var sku = new SKUEmpresa { ProductoEmpresa = pe, SKU = new SKU { Producto = prod, Codigo = U() } };
            sku.CodigosBarras.Add(new CodigoBarra { CodigoBarras = "CB" + U(), EsInterno = true });
            // Saving the SKU company row also stores the product, its company row, the SKU and the
            // barcode built with it.
            F.SaveObject(sku);
            var f = new Factura
            {
                SerieInterna = serie, NumeroInterno = 7, FechaDocumento = Dia, TotalFinalIVAInc = 122, Observaciones = "obs",
                Cliente = new Cliente { Nombre = "Cli " + U() }, Moneda = new Moneda { Codigo = U(), Nombre = "Peso" },
                TipoDocumento = new TipoDocumento { Codigo = U(), Nombre = "Doc", Tipo = tipo }, SeriePreImpresa = "P", NumeroPreImpreso = 99
            };
            f.SetFK("IDSucursal", 1);
            f.POS = new POS { Codigo = U(), Nombre = "POS", Numero = 3 };
            f.Lineas.Add(new FacturaLinea { SKUEmpresa = sku, Producto = prod, Cantidad = 2, PrecioUnitario = 30, TextoLote = "L-" + serie });
            f.Lineas.Add(new FacturaLinea { SKUEmpresa = sku, Producto = prod, Cantidad = 1, PrecioUnitario = 40 });
            // A zero-quantity line with no SKU. The search test expects it in Lineas but not in
            // LineasReales.
            f.Lineas.Add(new FacturaLinea { Producto = prod, Cantidad = 0, PrecioUnitario = 0 });
            f.MediosPago.Add(new FacturaMedioPago { TipoMedioPago = new TipoMedioPago { Codigo = U(), Nombre = "Efectivo" }, Importe = 100 });
            // The voucher payment. MediosPagoSinVale is expected to leave it out, keeping only
            // cash.
            f.MediosPago.Add(new FacturaMedioPago { Importe = 22, EsVale = true });
            f.Vencimientos.Add(new FacturaVencimiento { Cuota = 1, FechaVencimiento = Dia.AddDays(30), Importe = 61 });
            f.Vencimientos.Add(new FacturaVencimiento { Cuota = 2, FechaVencimiento = Dia.AddDays(60), Importe = 61 });
            f.Impuestos.Add(new FacturaImpuesto { Nombre = "IVA", Tasa = 22, Base = 100, Importe = 22 });
            // Runs before SaveObject, so whatever the callback sets is stored.
            set?.Invoke(f);
            F.SaveObject(f);
            return f;
        }

        /// <summary>
        /// The range runs from desde, or Dia.Date by default, to the tick before the next midnight.
        /// The date filter therefore never reaches the next day.
        /// </summary>
        System.Collections.Generic.List<FacturaSelectionData> Buscar(string serie = null, bool? suspendidas = null, bool pendientes = false, string lote = null,
            Cliente cliente = null, DateTime? desde = null, long? numero = null)
            => F.GetFacturas(null, null, null, suspendidas, null, null, desde ?? Dia.Date, Dia.Date.AddDays(1).AddTicks(-1), serie, numero, null, null,
                             new EntityID<Sucursal>(1), cliente, null, null, null, pendientes, lote);

        [Fact]
        public void Facturas_SearchedByScreenFilters_ShownWithLinesPaymentsAndTaxes()
        {
            var serie = U();
            var f = Nueva(serie);
            var row = Assert.Single(Buscar(serie, cliente: f.Cliente, numero: 7));
            Assert.Equal(f.ID, row.ID);
            Assert.Equal(f.Cliente.Nombre, row.Cliente);
            Assert.Equal("Peso", row.Moneda.Nombre);
            Assert.Equal(3, row.POSNumero);
            Assert.Equal(3, row.Lineas.Count);
            // Real lines only: 2 and 1. Grouping by product gives 3 units and 2×30 + 1×40 = 100.
            Assert.Equal(new[] { 2.0, 1.0 }, row.LineasReales.Select(x => x.Cantidad));
            var agrupada = Assert.Single(row.LineasRealesAgrupadasPorProducto);
            Assert.Equal((3.0, 100.0), (agrupada.Cantidad, agrupada.Importe));
            // The code shown is the internal barcode made in Nueva, which always starts with "CB".
            Assert.StartsWith("CB", agrupada.CodigoSKU);
            Assert.Equal(2, row.AllMediosPago.Count);
            Assert.Equal(("Efectivo", 100m), row.MediosPagoSinVale.Select(x => (x.Nombre, x.Importe)).Single());
            Assert.Equal(new[] { 1, 2 }, row.Vencimientos.Select(x => x.Cuota));
            Assert.Equal(("IVA", 22m), row.Impuestos.Select(x => (x.Nombre, x.Importe)).Single());
            Assert.Equal(f.ID, F.GetFactura(f.GetEntityID()).ID);
        }

        [Fact]
        public void Facturas_FilterRules()
        {
            var serie = U();
            var normal = Nueva(serie);
            var susp = Nueva(serie, set: x => { x.Suspendida = true; x.EsContado = false; x.ImportePendiente = 50; });
            Nueva(serie, set: x => x.EsSimulacion = true);
            Nueva(serie, set: x => x.FechaDocumento = Dia.AddDays(-3));

            // Of four invoices in the series, the simulation and the one three days earlier drop
            // out. The other two come back in creation order.
            Assert.Equal(new[] { normal.ID, susp.ID }, Buscar(serie).Select(x => x.ID));
            Assert.Equal(new[] { susp.ID }, Buscar(serie, suspendidas: true).Select(x => x.ID));
            Assert.Equal(new[] { normal.ID }, Buscar(serie, suspendidas: false).Select(x => x.ID));
            // Only the suspended invoice has an amount pending.
            Assert.Equal(new[] { susp.ID }, Buscar(serie, pendientes: true).Select(x => x.ID));
            // No series filter here. Each Nueva call gives the first line the lot "L-" + series.
            // The simulation and the earlier-dated invoice are excluded, which leaves 2.
            Assert.Equal(2, Buscar(lote: "L-" + serie).Count);
            // Starting five days back brings the earlier invoice in; the simulation stays out, so
            // the count is 3.
            Assert.Equal(3, Buscar(serie, desde: Dia.Date.AddDays(-5)).Count);
            Assert.Empty(Buscar(serie, numero: 8));
            Assert.Null(F.GetFactura(new EntityID<Factura>(-1)));

            var credito = Buscar(serie, suspendidas: true).Single();
            // Pending is 50, and paid is 122 − 50 = 72. The fully paid invoice reports no
            // paid-with-sign value.
            Assert.Equal((50m, 72m), (credito.ImportePendienteConSigno.Value, credito.ImportePagoConSigno.Value));
            Assert.Null(Buscar(serie, suspendidas: false).Single().ImportePagoConSigno);
        }

        [Fact]
        public void Facturas_CreditNoteTotalsCountNegative()
        {
            var serie = U();
            // A credit note type. The search is expected to flag it as a return and to sign its
            // total negative: 122 becomes −122.
            Nueva(serie, TipoDoc.NotaCrédito);
            var row = Buscar(serie).Single();
            Assert.True(row.TipoDocumentoEsDevolucion);
            Assert.Equal(-122m, row.TotalFinalIVAIncConSigno);
        }

        [Fact]
        public void Facturas_RowActionsChangeTheInvoice()
        {
            var serie = U();
            var f = Nueva(serie);
            var vendedor = new Usuario { NombreUsuario = "vend" + U() };
            F.SaveObject(vendedor);
            F.ModificarObservacionesFactura(f.GetEntityID(), "nuevas");
            F.SetFacturaCanalVenta(f.ID, "Web");
            F.SetFacturaPeriodoFacturacion(f.ID, new DateTime(2026, 4, 1));
            F.ModificarVendedor(f.GetEntityID(), vendedor);
            // The instalment ID comes from a reread, because the row action takes a stored
            // FacturaVencimiento key.
            var venc = F.GetFactura(f.GetEntityID()).Vencimientos.First();
            F.CambiarVencimientoFactura(new EntityID<FacturaVencimiento>(venc.ID), Dia.AddDays(20));

            var row = F.GetFactura(f.GetEntityID());
            Assert.Equal(("nuevas", "Web", new DateTime(2026, 4, 1), vendedor.NombreUsuario), (row.Observaciones, row.CanalVenta, row.PeriodoFacturacion.Value, row.VendedorNombreUsuario));
            Assert.Equal(Dia.AddDays(20), row.Vencimientos.First().FechaVencimiento);
            // Unknown keys, such as −1, make these actions throw BusinessException instead of
            // changing nothing quietly.
            Assert.Throws<BusinessException>(() => F.ModificarObservacionesFactura(new EntityID<Factura>(-1), "x"));
            Assert.Throws<BusinessException>(() => F.CambiarVencimientoFactura(new EntityID<FacturaVencimiento>(-1), Dia));
        }

        [Fact]
        public void Facturas_CardAuthorisationSwitchesOnlyForExternalOnes()
        {
            // Adds a third payment flagged for external card authorisation, not manual.
            var f = Nueva(U(), set: x => x.MediosPago.Add(new FacturaMedioPago { Importe = 5, TarjetaCreditoAutorizacionExterna = true, TarjetaCreditoAutorizacionManual = false }));
            var row = F.GetFactura(f.GetEntityID());
            var tarjeta = row.AllMediosPago.Single(x => x.TarjetaCreditoAutorizacionExterna);
            F.ChangeTipoAutorizacionTCExterna(row, tarjeta, true);
            Assert.True(F.GetFactura(f.GetEntityID()).AllMediosPago.Single(x => x.ID == tarjeta.ID).TarjetaCreditoAutorizacionManual);
            // A payment without external authorisation is refused, and so is an invoice row whose
            // ID does not exist.
            Assert.Throws<BusinessException>(() => F.ChangeTipoAutorizacionTCExterna(row, row.AllMediosPago.First(x => !x.TarjetaCreditoAutorizacionExterna), true));
            Assert.Throws<BusinessException>(() => F.ChangeTipoAutorizacionTCExterna(new FacturaSelectionData { ID = -1 }, tarjeta, false));
        }

        [Fact]
        public void Facturas_SuspendedInvoiceMovesToAnotherBranchAndPos()
        {
            var f = Nueva(U(), set: x => x.Suspendida = true);
            var pos = new POS { Codigo = U(), Nombre = "P", Numero = 9 };
            pos.SetFK("IDSucursal", 1);
            F.SaveObject(pos);
            // Moving a suspended invoice to a POS of branch 1 is expected to show that POS's
            // number, 9.
            F.ReasignarSucursalFacturaSuspendida(f.GetEntityID(), new EntityID<Sucursal>(1), pos.GetEntityID());
            Assert.Equal(9, F.GetFactura(f.GetEntityID()).POSNumero);
            var otra = Nueva(U());
            // An invoice that is not suspended is refused, even with no POS given.
            Assert.Throws<BusinessException>(() => F.ReasignarSucursalFacturaSuspendida(otra.GetEntityID(), new EntityID<Sucursal>(1), null));
            // This POS has no branch key set, so the move to branch 1 is refused.
            var ajeno = new POS { Codigo = U(), Nombre = "X" };
            F.SaveObject(ajeno);
            Assert.Throws<BusinessException>(() => F.ReasignarSucursalFacturaSuspendida(f.GetEntityID(), new EntityID<Sucursal>(1), ajeno.GetEntityID()));
        }

        [Fact]
        public void Facturas_LookupsOfTheRowActions()
        {
            // A debit note whose customer has an email, set through the callback.
            var f = Nueva(U(), TipoDoc.NotaDébito, x => x.Cliente.Email = "a@b.uy");
            Assert.Equal("a@b.uy", F.GetMailCliente(f.IDCliente.Value));
            // The debit note's type is expected to be listed for FacturaCompraVenta but not for
            // Factura.
            Assert.Contains(F.GetTiposDocumento(TipoDoc.FacturaCompraVenta), x => x.ID == f.TipoDocumento.ID);
            Assert.DoesNotContain(F.GetTiposDocumento(TipoDoc.Factura), x => x.ID == f.TipoDocumento.ID);
            // Substring(4) drops the "Cli " prefix and searches by the random part of the name.
            Assert.Contains(F.GetClientesByNombre(f.Cliente.Nombre.Substring(4)), x => x.ID == f.Cliente.ID);
            // A layout name that does not exist: with the force flag, one default layout of the
            // requested type comes back; without it, none.
            var porDefecto = ((IPoint.Common.BL.CommonFacade)F).GetAllReprteLayout("zz" + U(), IPoint.Commons.Utils.TipoReporte.FacturaCFE, forceDefaulReportIfNotFound: true);
            Assert.Equal(IPoint.Commons.Utils.TipoReporte.FacturaCFE, Assert.Single(porDefecto).TipoReporte);
            Assert.Empty(((IPoint.Common.BL.CommonFacade)F).GetAllReprteLayout("zz" + U(), IPoint.Commons.Utils.TipoReporte.FacturaCFE));
        }

        [Fact]
        public void Facturas_OutsideServicesRefuseAndChangeNothing()
        {
            var f = Nueva(U());
            Assert.Throws<BusinessException>(() => F.AddFacturaToOMS(f.GetEntityID(), "123", true, new EntityID<Sucursal>(1)));
            Assert.Throws<BusinessException>(() => F.RechazarEFactura(f.GetEntityID()));
            // After the refusals, Dato5 must still be null: a refused call leaves the invoice
            // unchanged.
            Assert.Throws<BusinessException>(() => F.ExecuteAfterFactura(F.GetFactura(f.GetEntityID()), false));
            Assert.Null(F.GetEmptyObjectByID<Factura>(f.ID).Dato5);
            // Without a customer, sending to OMS is also refused.
            var sinCliente = Nueva(U(), set: x => x.Cliente = null);
            Assert.Throws<BusinessException>(() => F.AddFacturaToOMS(sinCliente.GetEntityID(), "1", false, new EntityID<Sucursal>(1)));
        }

        [Fact]
        public void EstadoCuentaCliente_RunsTheBalance()
        {
            var f = Nueva(U());
            // A credit note of 22, one day later, for the same customer and currency.
            var nc = new Factura { FechaDocumento = Dia.AddDays(1), TotalFinalIVAInc = 22, Cliente = f.Cliente, Moneda = f.Moneda, TipoDocumento = new TipoDocumento { Codigo = U(), Nombre = "NC", Tipo = TipoDoc.NotaCrédito } };
            F.SaveObject(nc);
            var rows = F.GetEstadoCuentaCliente(f.Cliente.GetEntityID(), f.Moneda.ID);
            // A running balance: debit 122 gives 122, then credit 22 gives 122 − 22 = 100.
            Assert.Equal(new[] { (122m, 0m, 122m), (0m, 22m, 100m) }, rows.Select(x => (x.Debe, x.Haber, x.Saldo)));
        }

        [Fact]
        public void MovimientosCaja_ListedForAnOpening()
        {
            var caja = new Caja { NombreCaja = "C" + U() };
            caja.SetFK("IDSucursal", 1);
            // On one register: an opening at Dia, another opening the next day, and a closing
            // eight hours after the first opening.
            var apertura = new ArqueoCaja { Fecha = Dia, EsApertura = true, Caja = caja };
            F.SaveObject(apertura);
            var otra = new ArqueoCaja { Fecha = Dia.AddDays(1), EsApertura = true, Caja = caja };
            F.SaveObject(otra);
            var cierre = new ArqueoCaja { Fecha = Dia.AddHours(8), EsApertura = false, Caja = caja };
            F.SaveObject(cierre);
            MovimientoCaja Mov(ArqueoCaja a, int horas, bool manual)
            {
                // Each movement is dated its opening plus horas, for an amount of 10 × horas, with
                // a currency of its own.
                var m = new MovimientoCaja { Fecha = a.Fecha.AddHours(horas), Monto = 10 * horas, Caja = caja, ArqueoApertura = a, Manual = manual, Moneda = new Moneda { Codigo = U(), Nombre = "M" } };
                F.SaveObject(m);
                return m;
            }
            // m2 is saved before m1, so an order by ID would differ from the expected order by
            // time, which puts m1 (+1 h) ahead of m2 (+2 h).
            var m2 = Mov(apertura, 2, false);
            var m1 = Mov(apertura, 1, true);
            Mov(otra, 1, true);

            var rows = F.GetMovimientosCajaByFilter(null, null, null, null, null, null, null, apertura.GetEntityID(), false);
            Assert.Equal(new[] { m1.ID, m2.ID }, rows.Select(x => x.ID_Movimiento_Caja));
            Assert.Equal((caja.ID, apertura.ID, true), (rows[0].ID_Caja, rows[0].ID_Arqueo_Apertura.Value, rows[0].Manual));
            // By branch and register, with no opening given, all three movements count, including
            // the one under the second opening.
            Assert.Equal(3, F.GetMovimientosCajaByFilter(null, null, null, null, null, new EntityID<Sucursal>(1), caja.GetEntityID(), null, false).Count);
            // The window from +2 h to +3 h holds only m2. m1 is at +1 h, and the third movement is
            // a day later.
            Assert.Single(F.GetMovimientosCajaByFilter(Dia.AddHours(2), Dia.AddHours(3), null, null, null, null, caja.GetEntityID(), null, false));

            Assert.Equal(cierre.ID, F.GetCierreCajaByAperturaCaja(apertura.GetEntityID()).ID);
            // The second opening has no later closing, so the lookup returns null.
            Assert.Null(F.GetCierreCajaByAperturaCaja(otra.GetEntityID()));
            // Moving m1 to +3 h puts it after m2, which flips the listed order.
            F.UpdateMovimientoCaja(new EntityID<MovimientoCaja>(m1.ID), Dia.AddHours(3));
            Assert.Equal(new[] { m2.ID, m1.ID }, F.GetMovimientosCajaByFilter(null, null, null, null, null, null, null, apertura.GetEntityID(), false).Select(x => x.ID_Movimiento_Caja));
        }
    }
}
