using System;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The facade paths of invoices, price lists, cash and held stock movements (issue 6).</summary>
    [Collection("db")]
    public class FacturasPreciosTests
    {
        readonly ServerFacade F;
        public FacturasPreciosTests(DbFixture db) { F = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        TipoMovimientoStock Tipo(Signo signo, bool auditoria, bool resolucion)
        {
            var t = new TipoMovimientoStock { Codigo = U(), Descripcion = U(), Signo = signo, AuditoriaHold = auditoria, ResolucionHold = resolucion };
            F.SaveObject(t);
            return t;
        }

        MovimientoStock Hold()
        {
            if (!F.GetAllObject<TipoMovimientoStock>().Any(x => x.ResolucionHold)) Tipo(Signo.Positivo, false, true);
            var prod = new Producto { Codigo = U(), Nombre = "Prod " + U() };
            var pe = new ProductoEmpresa { Producto = prod };
            pe.SetFK("IDEmpresa", 1);
            var sku = new SKUEmpresa { ProductoEmpresa = pe, CodigoInterno = new CodigoBarrasSKU { CodigoBarras = U() } };
            var dep = new Deposito { Codigo = U(), Nombre = "Dep" };
            dep.SetFK("IDSucursal", 1);
            var m = new MovimientoStock { Fecha = DateTime.Now, Cantidad = 3, EsHold = true, SKUEmpresa = sku, Deposito = dep, TipoMovimientoStock = Tipo(Signo.Negativo, false, false) };
            F.SaveObject(m);
            return m;
        }

        [Fact]
        public void AuditoriaHold_ListsByDepositAndProduct()
        {
            var m = Hold();
            var rows = F.GetAllMovimientosHoldSinAuditar(null, null, m.Deposito.GetEntityID(), m.SKUEmpresa.ProductoEmpresa.GetEntityID());
            var row = Assert.Single(rows);
            Assert.Equal(m.ID, row.ID);
            Assert.Equal(m.SKUEmpresa.CodigoInterno.CodigoBarras, row.SKUEmpresa.CodigoInterno.CodigoBarras);
            Assert.Empty(F.GetAllMovimientosHoldSinAuditar(m.Fecha.AddDays(1), null, m.Deposito.GetEntityID(), null));
            Assert.Equal(m.SKUEmpresa.ProductoEmpresa.ID, F.GetProductoEmpresaByCodigo(m.SKUEmpresa.ProductoEmpresa.Producto.Codigo, false, null).ID);
        }

        [Fact]
        public void ConfirmarHold_AuditsAndMovesStockWithTheChosenType()
        {
            var m = Hold();
            var faltante = Tipo(Signo.Negativo, true, false);
            Assert.Contains(F.GetAllTipoMovimientoStockParaAuditoriaHold(false), x => x.ID == faltante.ID);
            F.ConfirmarFaltanteHold(m.GetEntityID(), faltante.GetEntityID(), "ok");
            Assert.DoesNotContain(F.GetAllMovimientosHoldSinAuditar(null, null, m.Deposito.GetEntityID(), null), x => x.ID == m.ID);
            var hijos = F.GetAllObject<MovimientoStock>().Where(x => x.GetFK("IDMovimientoHold") == m.ID).ToList();
            Assert.Equal(2, hijos.Count);
            Assert.Contains(hijos, x => x.GetFK("IDTipoMovimientoStock") == faltante.ID && x.Cantidad == 3);
            Assert.Contains(hijos, x => x.TipoMovimientoStock.ResolucionHold);
            Assert.Throws<BusinessException>(() => F.RechazarFaltanteHold(m.GetEntityID(), "otra vez"));
        }

        [Fact]
        public void RechazarHold_UndoesTheHoldWithTheResolutionType()
        {
            var m = Hold();
            F.RechazarFaltanteHold(m.GetEntityID(), "no faltaba");
            var audited = F.GetObjectByID<MovimientoStock>(m.ID);
            Assert.True(audited.Auditado);
            Assert.Equal("no faltaba", audited.Observaciones);
            var hijo = Assert.Single(F.GetAllObject<MovimientoStock>(), x => x.GetFK("IDMovimientoHold") == m.ID);
            Assert.Equal(F.GetTipoMovimientoResolucionDeHold().ID, hijo.TipoMovimientoStock.ID);
            Assert.Equal(3, hijo.Cantidad);
        }

        [Fact]
        public void SimulacionFacturaSelection_FindsSimulatedInvoicesByDaySerieAndNumber()
        {
            var serie = U();
            var sim = new Factura { SerieInterna = serie, NumeroInterno = 7, FechaDocumento = DateTime.Today.AddHours(15), EsSimulacion = true, TotalFinalIVAInc = 121 };
            var real = new Factura { SerieInterna = serie, NumeroInterno = 7, FechaDocumento = DateTime.Today, EsSimulacion = false };
            F.SaveObject(sim);
            F.SaveObject(real);
            var row = Assert.Single(F.GetFacturasSimulacion(DateTime.Today, DateTime.Today, serie, 7));
            Assert.Equal(sim.ID, row.ID);
            Assert.Equal(121, row.Total);
            Assert.Empty(F.GetFacturasSimulacion(DateTime.Today, DateTime.Today, serie, 8));
            Assert.Empty(F.GetFacturasSimulacion(DateTime.Today.AddDays(1), DateTime.Today.AddDays(2), serie, null));
        }
    }
}
