/*
 * Tests the facade for held stock movements, simulated invoices, price lists with inherited
 * prices, and lookups of receipts, purchase invoices and cash counts. Hold saves a held movement
 * of 3 on a new SKU and deposit, first making sure a resolution-type movement type exists; Tipo
 * saves a movement type with the given sign and flags. Confirming or rejecting a hold is expected
 * to mark it audited and to add child movements keyed by IDMovimientoHold. Price tests build
 * chains of lists through PreciosTestData and check own prices against inherited ones, loop
 * refusal and edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL.ParamObjects;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The facade paths of invoices, price lists, cash and held stock movements.</summary>
    [Collection("db")]
    public class FacturasPreciosTests
    {
        readonly ServerFacade F;
        public FacturasPreciosTests(DbFixture db) { F = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        TipoMovimientoStock Tipo(Signo signo, bool auditoria, bool resolucion)
        {
            // The code and description are both random, so every call adds a distinct type.
            var t = new TipoMovimientoStock { Codigo = U(), Descripcion = U(), Signo = signo, AuditoriaHold = auditoria, ResolucionHold = resolucion };
            F.SaveObject(t);
            return t;
        }

        MovimientoStock Hold()
        {
            // A resolution type is created only when none exists yet, so an older one may be used.
            // The confirm and reject tests expect a child movement of such a type.
            if (!F.GetAllObject<TipoMovimientoStock>().Any(x => x.ResolucionHold)) Tipo(Signo.Positivo, false, true);
            var prod = new Producto { Codigo = U(), Nombre = "Prod " + U() };
            var pe = new ProductoEmpresa { Producto = prod };
            pe.SetFK("IDEmpresa", 1);
            var sku = new SKUEmpresa { ProductoEmpresa = pe, SKU = new SKU { Producto = prod, Codigo = U() } };
            sku.CodigosBarras.Add(new CodigoBarra { CodigoBarras = U(), EsInterno = true });
            var dep = new Deposito { Codigo = U(), Nombre = "Dep" };
            dep.SetFK("IDSucursal", 1);
            // The held movement's own type is negative and has neither hold flag, which keeps it
            // apart from the types chosen when the hold is resolved.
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
            // Starting one day after the movement's date leaves nothing to list.
            Assert.Empty(F.GetAllMovimientosHoldSinAuditar(m.Fecha.AddDays(1), null, m.Deposito.GetEntityID(), null));
            // the screen's deposit list: the company's branches with their deposits
            var empresa = F.GetEmptyObjectByID<Empresa>(1, null, true, x => x.Sucursales[0].Depositos);
            Assert.Contains(empresa.Sucursales.SelectMany(x => x.Depositos), x => x.ID == m.Deposito.ID);
            Assert.Equal(m.SKUEmpresa.ProductoEmpresa.ID, F.GetProductoEmpresaByCodigo(m.SKUEmpresa.ProductoEmpresa.Producto.Codigo, false, null).ID);
        }

        [Fact]
        public void ConfirmarHold_AuditsAndMovesStockWithTheChosenType()
        {
            var m = Hold();
            // A negative type flagged for hold audit is expected in the audit type list.
            var faltante = Tipo(Signo.Negativo, true, false);
            Assert.Contains(F.GetAllTipoMovimientoStockParaAuditoriaHold(false), x => x.ID == faltante.ID);
            F.ConfirmarFaltanteHold(m.GetEntityID(), faltante.GetEntityID(), "ok");
            Assert.DoesNotContain(F.GetAllMovimientosHoldSinAuditar(null, null, m.Deposito.GetEntityID(), null), x => x.ID == m.ID);
            // Child movements are found through the IDMovimientoHold key.
            var hijos = F.GetAllObject<MovimientoStock>().Where(x => x.GetFK("IDMovimientoHold") == m.ID).ToList();
            Assert.Equal(2, hijos.Count);
            // One child carries the chosen shortage type with quantity −3; the other has a
            // resolution type.
            Assert.Contains(hijos, x => x.GetFK("IDTipoMovimientoStock") == faltante.ID && x.Cantidad == -3);
            Assert.Contains(hijos, x => x.TipoMovimientoStock.ResolucionHold);
            // A hold that is already confirmed cannot be rejected afterwards.
            Assert.Throws<BusinessException>(() => F.RechazarFaltanteHold(m.GetEntityID(), "otra vez"));
        }

        [Fact]
        public void RechazarHold_UndoesTheHoldWithTheResolutionType()
        {
            var m = Hold();
            // Rejecting marks the hold audited, stores the remark, and adds one child of the
            // resolution type with quantity 3.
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
            // Same series and number: the simulation at 15:00 today and a normal invoice at
            // midnight. Only the simulation is expected back.
            var sim = new Factura { SerieInterna = serie, NumeroInterno = 7, FechaDocumento = DateTime.Today.AddHours(15), EsSimulacion = true, TotalFinalIVAInc = 121 };
            var real = new Factura { SerieInterna = serie, NumeroInterno = 7, FechaDocumento = DateTime.Today, EsSimulacion = false };
            F.SaveObject(sim);
            F.SaveObject(real);
            var row = Assert.Single(F.GetFacturasSimulacion(DateTime.Today, DateTime.Today, serie, 7));
            Assert.Equal(sim.ID, row.ID);
            Assert.Equal(121, row.Total);
            Assert.Empty(F.GetFacturasSimulacion(DateTime.Today, DateTime.Today, serie, 8));
            // A range that starts tomorrow finds nothing, even with no number given.
            Assert.Empty(F.GetFacturasSimulacion(DateTime.Today.AddDays(1), DateTime.Today.AddDays(2), serie, null));
        }

        SKUEmpresa Sku() => PreciosTestData.Sku(F);

        ListaPrecio Lista(ListaPrecio listaBase, params (SKUEmpresa sku, decimal precio)[] precios) => PreciosTestData.Lista(F, listaBase, precios);

        [Fact]
        public void MtoListaPrecios_ListLoadsOwnAndInheritedPricesOfAllSKUs()
        {
            SKUEmpresa a = Sku(), b = Sku();
            // The child list prices a itself and inherits b. Loading with true also fills in the
            // base list.
            var padre = Lista(null, (a, 100m), (b, 50m));
            var hija = Lista(padre, (a, 120m));
            var data = F.GetListaPreciosWithAllSKUsLoaded(hija.ID, true);
            Assert.Equal(2, data.Precios.Count);
            Assert.False(data.Precios[a.ID].EsHeredado);
            Assert.Equal(120m, data.Precios[a.ID].Precio);
            Assert.True(data.Precios[b.ID].EsHeredado);
            Assert.Equal(50m, data.Precios[b.ID].Precio);
            Assert.Equal(padre.ID, data.ListaPrecioBase.ID);
            Assert.Equal(padre.Nombre, data.ListaPrecioBaseNombre);
            // With false, ListaPrecioBase stays null, although GetListaPreciosByID still shows the
            // base link.
            Assert.Null(F.GetListaPreciosWithAllSKUsLoaded(hija.ID, false).ListaPrecioBase);
            Assert.Equal(padre.ID, F.GetListaPreciosByID(hija.ID).ListaBase.ListaPrecio.ID);
        }

        [Fact]
        public void GetPrecioRealSKUEmpresa_OwnPriceWinsThenBaseChainThenNull()
        {
            SKUEmpresa a = Sku(), b = Sku(), c = Sku();
            // Three levels. a is priced in the parent and the child, b only in the grandparent, c
            // nowhere.
            var abuela = Lista(null, (b, 30m));
            var padre = Lista(abuela, (a, 100m));
            var hija = Lista(padre, (a, 120m));
            var data = F.GetListaPreciosWithAllSKUsLoaded(hija.ID, true);
            // The child's own 120 wins; from the parent, a is 100. b resolves up the chain to 30.
            // c, or a null list, gives null.
            Assert.Equal(120m, F.GetPrecioRealSKUEmpresa(data, a.ID));
            Assert.Equal(100m, F.GetPrecioRealSKUEmpresa(data.ListaPrecioBase, a.ID));
            Assert.Equal(30m, F.GetPrecioRealSKUEmpresa(data, b.ID));
            Assert.Null(F.GetPrecioRealSKUEmpresa(data, c.ID));
            Assert.Null(F.GetPrecioRealSKUEmpresa(null, a.ID));
        }

        [Fact]
        public void ListaPrecios_BaseChainThatComesBackIsRefused()
        {
            var uno = Lista(null);
            var dos = Lista(uno);
            var l = F.GetListaPreciosByID(uno.ID);
            // Pointing the first list at the second makes the bases loop; the save is accepted,
            // and loading is refused.
            l.ListaBase = new ListaPrecioBase { ListaPrecio = dos };
            F.SaveObject(l);
            Assert.Throws<BusinessException>(() => F.GetListaPreciosWithAllSKUsLoaded(dos.ID, true));
        }

        [Fact]
        public void EdicionPrecios_UpdatesOwnPricesAndTurnsInheritedOnesIntoOwn()
        {
            SKUEmpresa a = Sku(), b = Sku();
            var padre = Lista(null, (a, 100m), (b, 50m));
            var hija = Lista(padre, (a, 120m));
            var data = F.GetListaPreciosWithAllSKUsLoaded(hija.ID, false);
            // a's own price is updated to 130. b's row is inherited, and the edit turns it into an
            // own price of 60 on the child list, leaving the parent's 50 untouched.
            F.SaveEdicionPrecios(new List<SKUPrecioEdit>
            {
                new SKUPrecioEdit { IDPrecioSKU = data.Precios[a.ID].ID, IDListaPrecio = hija.ID, IDSKUEmpresa = a.ID, Precio = 130m },
                new SKUPrecioEdit { IDPrecioSKU = data.Precios[b.ID].ID, IDListaPrecio = hija.ID, IDSKUEmpresa = b.ID, Precio = 60m, EsHeredado = true }
            });
            var hijaDespues = F.GetListaPreciosWithAllSKUsLoaded(hija.ID, false);
            Assert.Equal(130m, hijaDespues.Precios[a.ID].Precio);
            Assert.Equal(60m, hijaDespues.Precios[b.ID].Precio);
            Assert.False(hijaDespues.Precios[b.ID].EsHeredado);
            Assert.Equal(50m, F.GetListaPreciosWithAllSKUsLoaded(padre.ID, false).Precios[b.ID].Precio);
        }

        [Fact]
        public void ReciboSelection_FindsSalesReceiptsByDayNumberAndKey()
        {
            var dia = new DateTime(2020, 3, 10);
            var r = new Recibo { Fecha = dia.AddHours(18), Numero = 4711, Total = 10 };
            // A purchase receipt with the same number as the sales one. The filters are expected
            // to leave it out, even when asked for by its own key.
            var compra = new Recibo { Fecha = dia, Numero = 4711, EsCompra = true };
            F.SaveObject(r);
            F.SaveObject(compra);
            Assert.Equal(new[] { r.ID }, F.GetRecibosByFilter(dia, dia, 4711).Select(x => x.ID));
            Assert.Equal(new[] { r.ID }, F.GetRecibosByFilter(recibo_ID: r.GetEntityID()).Select(x => x.ID));
            Assert.Empty(F.GetRecibosByFilter(recibo_ID: compra.GetEntityID()));
            // Starting the next day with the same number finds nothing.
            Assert.Empty(F.GetRecibosByFilter(dia.AddDays(1), null, 4711));
        }

        [Fact]
        public void FacturaCompraSelection_FindsPurchaseInvoicesByDayNumberAndKey()
        {
            var dia = new DateTime(2020, 4, 2);
            var f = new FacturaCompra { Fecha = dia, Numero = 99, ProveedorNombre = "Prov", Total = 5 };
            F.SaveObject(f);
            // Looked up by key, the row carries the supplier name. By day and number, 99 matches
            // and 98 does not.
            var row = Assert.Single(F.GetFacturasCompraByFilter(facturaCompra_ID: f.GetEntityID()));
            Assert.Equal("Prov", row.Nombre);
            Assert.Contains(F.GetFacturasCompraByFilter(dia, dia, 99), x => x.ID == f.ID);
            Assert.DoesNotContain(F.GetFacturasCompraByFilter(dia, dia, 98), x => x.ID == f.ID);
        }

        [Fact]
        public void ArqueoSelection_FindsCashCountsOfTheDayInTheBranch()
        {
            var dia = new DateTime(2020, 5, 20);
            // A new branch, so counts from other tests on branch 1 don't mix in; the assert also
            // expects branch 1 not to show this count.
            var sucursal = new Sucursal { Codigo = U(), Nombre = "Suc", IDEmpresa = 1 };
            var caja = new Caja { NombreCaja = "Caja 1", Sucursal = sucursal };
            var a = new ArqueoCaja { Fecha = dia.AddHours(9), EsApertura = true, Caja = caja };
            F.SaveObject(a);
            var row = Assert.Single(F.GetArqueosCajaByFilter(dia, dia, sucursal.GetEntityID()));
            Assert.Equal(a.ID, row.ID);
            Assert.True(row.EsApertura);
            Assert.DoesNotContain(F.GetArqueosCajaByFilter(dia, dia, new EntityID<Sucursal>(1)), x => x.ID == a.ID);
            // From an invoice, only its register's counts.
            F.SaveObject(new ArqueoCaja { Fecha = dia.AddHours(10), Caja = new Caja { NombreCaja = "Caja 2", Sucursal = sucursal } });
            Assert.Equal(2, F.GetArqueosCajaByFilter(dia, dia, sucursal.GetEntityID()).Count);
            Assert.Equal(a.ID, Assert.Single(F.GetArqueosCajaByFilter(dia, dia, sucursal.GetEntityID(), caja.GetEntityID())).ID);
        }
    }
}
