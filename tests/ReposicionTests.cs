/*
 * Exercises the facade paths behind the branch replenishment and stock rotation screens, against
 * the shared database fixture. Helpers create a fresh product or SKU, branch, stock entry or sale
 * for each test, so every test reads only its own data. Stock is queried by product for a list of
 * branches, either real or projected with open orders. The tests check how orders created from
 * replenishment move projected stock, how sales are counted by period and branch, and how stock
 * and sales give months of inventory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeldeVik.Stock;
using IPoint.Common.BL;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>Branch replenishment and stock rotation: the facade paths the screens take, on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class ReposicionTests
    {
        /// <summary>
        /// A fixed 90-day period. Stock entries are dated at its start, and sales are placed inside
        /// it or just outside it to test the bounds.
        /// </summary>
        static readonly DateTime Desde = new DateTime(2030, 1, 1), Hasta = new DateTime(2030, 4, 1);
        readonly ServerFacade F;
        public ReposicionTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// Without a product it makes a new one. For a product already saved (ID not 0) it reuses
        /// its ProductoEmpresa, so a second SKU hangs off the same product for company 1.
        /// </summary>
        SKUEmpresa NewSku(Producto prod = null, Talle talle = null)
        {
            prod = prod ?? new Producto { Codigo = Guid.NewGuid().ToString("N"), Nombre = "Prod" };
            var pe = prod.ID == 0 ? new ProductoEmpresa { Producto = prod } : F.GetProductoEmpresa(prod.GetEntityID(), null);
            pe.SetFK("IDEmpresa", 1);
            var sku = new SKUEmpresa { ProductoEmpresa = pe, SKU = new SKU { Producto = prod, Codigo = Guid.NewGuid().ToString("N"), Talle = talle } };
            F.SaveObject(sku);
            return sku;
        }

        /// <summary>
        /// Stock queries take product IDs, so asking by one SKU returns rows for every SKU of its
        /// product.
        /// </summary>
        long Prod(SKUEmpresa s) => s.ProductoEmpresa.Producto.ID;

        Sucursal NewSucursal()
        {
            var s = new Sucursal { Codigo = Guid.NewGuid().ToString("N").Substring(0, 6), Nombre = "Suc", IDEmpresa = 1 };
            F.SaveObject(s);
            return s;
        }

        // Puts the quantity into a new location of the branch.
        void Entrada(Sucursal s, SKUEmpresa sku, double cantidad)
        {
            // Each entry gets a new deposit, location and positive movement type in the branch, so
            // earlier entries are never reused.
            var u = new DepositoUbicacion { CodigoBarras = "U", Deposito = new Deposito { Codigo = "D", Nombre = "Dep", Sucursal = s } };
            F.SaveObject(u);
            var t = new TipoMovimientoStock { Codigo = Guid.NewGuid().ToString("N").Substring(0, 6), Descripcion = "Alta", Signo = Signo.Positivo };
            F.SaveTipoMovimientoStock(t);
            // Moves the quantity of this one SKU into the new location, dated at the start of the
            // period.
            F.CreateMovimientosStock(new Dictionary<long, double> { { sku.ID, cantidad } }, t.GetEntityID(), u.GetEntityID(), null, Desde, null);
        }

        /// <summary>
        /// A one-line invoice at 10 a unit. The discount, simulation and suspended flags let the
        /// sales tests check what is left out.
        /// </summary>
        void Venta(Sucursal s, SKUEmpresa sku, double cantidad, DateTime fecha, decimal dto = 0, bool simulacion = false, bool suspendida = false)
        {
            var f = new Factura { SerieInterna = "A", FechaDocumento = fecha, Sucursal = s, EsSimulacion = simulacion, Suspendida = suspendida };
            f.Lineas.Add(new FacturaLinea { IDSKUEmpresa = sku.ID, Cantidad = (decimal)cantidad, PrecioUnitario = 10, DtoUsuario = dto });
            F.SaveObject(f);
        }

        /// <summary>
        /// The teorico flag selects projected stock (deposit less dispatches plus orders) or stock
        /// without orders.
        /// </summary>
        List<ConsultaStock> Stock(List<SKUEmpresa> skus, bool teorico, params Sucursal[] sucursales)
            => F.GetConsultaStockSKUsEmpresa(skus.Select(Prod).ToList(), sucursales.Select(x => x.ID).ToList(), teorico);

        #region Jobs

        [Fact]
        public void Reposicion_LoadsStockOfProductsAtOriginAndDestinations()
        {
            Sucursal o = NewSucursal(), d = NewSucursal();
            var a = NewSku();
            Entrada(o, a, 10);
            Entrada(d, a, 2);
            var stock = Stock(new List<SKUEmpresa> { a }, true, o, d);
            // Ordering by "not origin" puts the origin first, because false sorts before true.
            Assert.Equal(new[] { (o.ID, 10d), (d.ID, 2d) }, stock.OrderBy(x => x.IDSucursal != o.ID).Select(x => (x.IDSucursal, x.CantDisponibleTeorica)));
        }

        [Fact]
        public void Reposicion_SentOrdersAreStoredAndMoveProjectedStock()
        {
            Sucursal o = NewSucursal(), d = NewSucursal();
            var a = NewSku();
            Entrada(o, a, 10);
            // Each tuple is SKU, destination branch and quantity. The create call only builds the
            // orders; SavePedidos stores them and gives the ID read next.
            var pedidos = F.CreatePedidosFromReposicionLocales(o.GetEntityID(), new List<Tuple<long, long, double>> { Tuple.Create(a.ID, d.ID, 4d) });
            F.SavePedidos(pedidos);
            var saved = F.GetObjectByID<Pedido>(pedidos.Single().ID);
            Assert.Equal((o.ID, d.ID, a.ID, 4d), (saved.IDSucursalOrigen.Value, saved.IDSucursalDestino.Value, saved.Lineas.Single().IDSKUEmpresa, saved.Lineas.Single().Cantidad));
            var teorico = Stock(new List<SKUEmpresa> { a }, true, o, d);
            var org = teorico.Single(x => x.IDSucursal == o.ID);
            var dst = teorico.Single(x => x.IDSucursal == d.ID);
            // Origin: 10 in deposit less 4 to dispatch leaves 6 available. Destination: nothing in
            // deposit plus 4 ordered gives 4.
            Assert.Equal((10d, 4d, 6d), (org.CantDeposito, org.CantARemitir, org.CantDisponibleTeorica));
            Assert.Equal((0d, 4d, 4d), (dst.CantDeposito, dst.CantPedida, dst.CantDisponibleTeorica));
        }

        [Fact]
        public void Rotacion_StockAndSalesGiveMonthsOfInventory()
        {
            Sucursal s1 = NewSucursal(), s2 = NewSucursal();
            var a = NewSku();
            Entrada(s1, a, 6);
            Entrada(s2, a, 5);
            Venta(s1, a, 3, Desde.AddDays(10));
            var stock = Stock(new List<SKUEmpresa> { a }, true, s1, s2);
            // Sales are keyed by SKU and branch, so each stock row finds its own units. A branch
            // with no sales, like s2, gets 0 through TryGetValue.
            var ventas = F.GetVentasPorArticulo(stock.Select(x => x.SKUEmpresaData).Distinct().ToList(), new List<long> { s1.ID, s2.ID }, Desde, Hasta,
                CommonFacade.TipoReporteVentas.Neto).ToDictionary(x => Tuple.Create(x.IDSkuEmpresa, x.IDSucursal));
            var lineas = stock.Select(x => new RotacionStockClass(x.SKUEmpresaData, x.Sucursal, x.CantDeposito, x.CantARemitir, x.CantPedida, Desde, Hasta,
                ventas.TryGetValue(Tuple.Create(x.IDSkuEmpresa, x.IDSucursal), out var v) ? v.Unidades : 0)).ToList();
            // 90 days = 3 months: 6 left at 3 sold gives 6 months; unsold stock is capped at 10.
            Assert.Equal(6, lineas.Single(x => x.Sucursal.ID == s1.ID).MesesInventario);
            Assert.Equal(10, lineas.Single(x => x.Sucursal.ID == s2.ID).MesesInventario);
        }

        #endregion

        #region Rules

        [Fact]
        public void Ventas_OnlyRealInvoicesOfThePeriodAndBranches_NetLessDiscounts()
        {
            Sucursal s1 = NewSucursal(), s2 = NewSucursal(), otra = NewSucursal();
            var a = NewSku();
            // The start of the period counts: 2 × 10 = 20 less a discount of 5 gives 15.
            Venta(s1, a, 2, Desde, dto: 5);
            Venta(s1, a, 1, Hasta.AddDays(-1));
            // The end of the period does not count, and neither do the day before, simulations,
            // suspended invoices or the branch not asked for.
            Venta(s1, a, 7, Hasta);
            Venta(s1, a, 7, Desde.AddDays(-1));
            Venta(s1, a, 7, Desde.AddDays(3), simulacion: true);
            Venta(s1, a, 7, Desde.AddDays(3), suspendida: true);
            Venta(s2, a, 4, Desde.AddDays(3));
            Venta(otra, a, 7, Desde.AddDays(3));
            var skus = new List<SKUEmpresaSelectionData> { new SKUEmpresaSelectionData { ID = a.ID } };
            var ids = new List<long> { s1.ID, s2.ID };
            var neto = F.GetVentasPorArticulo(skus, ids, Desde, Hasta, CommonFacade.TipoReporteVentas.Neto).OrderBy(x => x.IDSucursal).ToList();
            // s1: 2 + 1 = 3 units and 15 + 10 = 25. s2: 4 units at 10 = 40.
            Assert.Equal(new[] { (s1.ID, 3d, 25d), (s2.ID, 4d, 40d) }, neto.Select(x => (x.IDSucursal, x.Unidades, x.Importe)));
            var bruto = F.GetVentasPorArticulo(skus, ids, Desde, Hasta, CommonFacade.TipoReporteVentas.Unidades);
            // The Unidades report ignores the discount: 20 + 10 = 30.
            Assert.Equal(30d, bruto.Single(x => x.IDSucursal == s1.ID).Importe);
        }

        [Fact]
        public void Stock_OnlyTheAskedBranches_ProjectionOnlyWhenTeorico()
        {
            Sucursal o = NewSucursal(), d = NewSucursal(), otra = NewSucursal();
            var prod = new Producto { Codigo = Guid.NewGuid().ToString("N"), Nombre = "Prod" };
            var a = NewSku(prod);
            var b = NewSku(prod);
            Entrada(otra, a, 9);
            Entrada(o, b, 3);
            // An order of 2 of b from o to d, saved so that only the projected query would count
            // it.
            F.SavePedidos(F.CreatePedidosFromReposicionLocales(o.GetEntityID(), new List<Tuple<long, long, double>> { Tuple.Create(b.ID, d.ID, 2d) }));
            var real = Stock(new List<SKUEmpresa> { a }, false, o, d);
            // Both SKUs of the product, at each asked branch; the other branch's stock is left out.
            Assert.Equal(4, real.Count);
            Assert.DoesNotContain(real, x => x.IDSucursal == otra.ID);
            Assert.All(real.Where(x => x.IDSkuEmpresa == a.ID), x => Assert.Equal(0, x.CantDisponibleTeorica));
            // Without projection, b at the origin keeps its 3 and the destination shows nothing
            // ordered.
            Assert.Equal((3d, 0d), (real.Single(x => x.IDSkuEmpresa == b.ID && x.IDSucursal == o.ID).CantDisponibleTeorica, real.Single(x => x.IDSkuEmpresa == b.ID && x.IDSucursal == d.ID).CantPedida));
            // An unknown product returns no rows rather than failing.
            Assert.Empty(F.GetConsultaStockSKUsEmpresa(new List<long> { -1 }, new List<long> { o.ID }, true));
        }

        [Fact]
        public void CurvasTalles_OfTheProductsThatUseThem()
        {
            var t = new Talle { Codigo = Guid.NewGuid().ToString("N").Substring(0, 6), Nombre = "M" };
            var curva = new CurvaTalles();
            curva.Items.Add(new CurvaTallesItem { Talle = t, Cantidad = 2 });
            var p1 = new Producto { Codigo = Guid.NewGuid().ToString("N"), Nombre = "P1", CurvaTalles = curva };
            var p2 = new Producto { Codigo = Guid.NewGuid().ToString("N"), Nombre = "P2", CurvaTalles = curva };
            var p3 = new Producto { Codigo = Guid.NewGuid().ToString("N"), Nombre = "P3" };
            // Saving the products also stores the shared curve and its size.
            foreach (var p in new[] { p1, p2, p3 }) F.SaveObject(p);
            var curvas = F.GetCurvasTallesProductos(new List<long> { p1.ID, p2.ID, p3.ID });
            // Both products share one curve, so a single curve is returned holding both; the
            // product without a curve adds none.
            var c = Assert.Single(curvas);
            Assert.Equal(new[] { p1.ID, p2.ID }, c.Productos.Select(x => x.ID).OrderBy(x => x));
            Assert.Equal((t.ID, 2d), (c.Items.Single().IDTalle.Value, c.Items.Single().Cantidad));
            Assert.Empty(F.GetCurvasTallesProductos(new List<long> { p3.ID }));
        }

        #endregion
    }
}
