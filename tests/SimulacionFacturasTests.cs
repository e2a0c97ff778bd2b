/*
 * Exercises invoice pricing, totals and commissions against the shared database fixture. SKUs with
 * a given VAT rate and price lists built by Lista feed retail lines, and CalculateFacturaTotals
 * derives line amounts, taxes by rate and totals with halves rounded away from zero. Simulated
 * invoices are stored and read back as the simulation screen does. The commission engine is run
 * directly on unsaved groups and invoices, and through regeneration over saved invoices in a
 * random period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;
using static BeldeVik.Tests.PreciosTestData;

namespace BeldeVik.Tests
{
    /// <summary>The invoice simulation (prices, taxes, totals) and the generated commissions, on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class SimulacionFacturasTests
    {
        readonly ServerFacade F;
        public SimulacionFacturasTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// Empty quality and management-unit lists put no restriction on the SKU lookup. A list
        /// without the SKU's quality makes it return null.
        /// </summary>
        static readonly List<Calidad> Todas = new List<Calidad>();
        static readonly List<UnidadGestion> TodasUG = new List<UnidadGestion>();

        // A SKU of company 1 whose product pays the tax rate, with an internal bar code.
        SKUEmpresa SkuConIva(decimal tasa, Action<SKUEmpresa> set = null)
        {
            var prod = new Producto { Codigo = U(), Nombre = "Prod " + U() };
            var pe = new ProductoEmpresa { Producto = prod, ImpuestoIVA = new Impuesto { Codigo = U(), Nombre = "IVA " + tasa, Tasa = tasa } };
            pe.SetFK("IDEmpresa", 1);
            var s = new SKUEmpresa { ProductoEmpresa = pe, SKU = new SKU { Producto = prod, Codigo = U() } };
            s.CodigosBarras.Add(new CodigoBarra { CodigoBarras = "CB" + U(), EsInterno = true });
            set?.Invoke(s);
            F.SaveObject(s);
            return s;
        }

        /// <summary>
        /// An unsaved invoice dated today whose lines have no SKU, only a random article ID,
        /// quantity, price and tax rate.
        /// </summary>
        static Factura Factura(params (decimal cantidad, decimal precio, decimal iva)[] lineas)
        {
            var f = new Factura { FechaDocumento = DateTime.Today };
            foreach (var l in lineas)
                f.Lineas.Add(new FacturaLinea { InvoiceArticleID = Guid.NewGuid().ToString(), Cantidad = l.cantidad, PrecioUnitario = l.precio, Impuesto = l.iva });
            return f;
        }

        [Fact]
        public void Simulacion_LinesFromPriceList_TotalsWithTaxes_Stored()
        {
            var a = SkuConIva(22);
            var b = SkuConIva(10);
            var lista = Lista(F, null, (a, 100m), (b, 50m));
            var suc = F.GetObjectByID<Sucursal>(1);

            // A is looked up by bar code and B by ID. Both lines take price and tax from the list
            // and the product.
            var skuA = F.GetSKUEmpersaForFacturacion(null, a.CodigosBarras[0].CodigoBarras, Todas, TodasUG, false);
            var skuB = F.GetSKUEmpersaForFacturacion(b.GetEntityID(), null, Todas, TodasUG, false);
            var f = new Factura { FechaDocumento = DateTime.Today, Sucursal = suc, SerieInterna = "S" + U(), NumeroInterno = 3, Descuento = 10 };
            f.Lineas.Add(F.CreateLineaFacturaRetail(skuA, 2, null, null, lista, suc, null, null, true, null));
            var lb = F.CreateLineaFacturaRetail(skuB, 1, null, null, lista, suc, null, null, true, null);
            lb.Descuento = 10;
            f.Lineas.Add(lb);
            F.CalculateFacturaTotals(f);

            // 2 x 100 = 200 at 22%; 50 - 10% = 45 at 10%; subtotal 245, less 10% = 220.50; taxes 39.60 + 4.05.
            Assert.Equal(new[] { (100m, 22m), (50m, 10m) }, f.Lineas.Select(x => (x.PrecioUnitario, x.Impuesto)));
            Assert.Equal(245m, f.SubTotal);
            // Taxes are listed by rate and computed on bases after the invoice discount: 45 × 0.9
            // = 40.50 and 200 × 0.9 = 180.
            Assert.Equal(new[] { (10m, 40.5m, 4.05m), (22m, 180m, 39.6m) }, f.Impuestos.Select(x => (x.Tasa, x.Base, x.Importe)));
            // Total: 220.50 + 39.60 + 4.05 = 264.15.
            Assert.Equal(264.15m, f.Total);

            F.CreateSimulacionFactura(f);
            // The random series and number 3 single out this simulation in the day's list.
            var leida = F.GetFacturasSimulacion(DateTime.Today, DateTime.Today, f.SerieInterna, 3).Single().Factura;
            Assert.Equal((true, 264.15m, 2), (leida.EsSimulacion, leida.TotalFinalIVAInc, leida.Lineas.Count));
            // Line amounts are kept before the invoice's 10% discount.
            Assert.Equal(new[] { 45m, 200m }, leida.Lineas.Select(x => x.ImporteLinea).OrderBy(x => x));
            // Reopened in the simulation screen, each line shows its SKU.
            Assert.Equal(new[] { a.SKU.Codigo, b.SKU.Codigo }.OrderBy(x => x), leida.Lineas.Select(x => x.SKUEmpresa.SKU.Codigo).OrderBy(x => x));
            // The grids' "SKU" and "Artículo" columns.
            Assert.Equal(new[] { (a.SKU.Codigo, a.SKU.Producto.Nombre), (b.SKU.Codigo, b.SKU.Producto.Nombre) }.OrderBy(x => x.Item1),
                         leida.Lineas.Select(x => (x.SKUEmpresa.Codigo, x.SKUEmpresa.Descripcion)).OrderBy(x => x.Item1));
        }

        [Fact]
        public void ComisionesGeneradas_RegeneratedForPeriod_AndListed()
        {
            var tipo = new TipoEmpleado { Nombre = "Vend " + U(), PuedeSerVendedorFactura = true };
            var vendedor = new Usuario { NombreUsuario = "v" + U(), Empleado = new Empleado { Nombre = "Emp " + U(), TipoEmpleado = tipo } };
            F.SaveObject(vendedor);
            // The rule pays 5% when the total exceeds 100. It is saved together with the group.
            var regla = new Promocion { Codigo = U(), Nombre = "Com " + U(), TextoCondicion = "Factura.Total > 100", TextoAccion = "Comision(5)",
                                        Habilitada = true, TipoPromocionComision = TipoPromocionComision.COMISIONES };
            var grupo = new PromocionesGrupo { Codigo = U(), Nombre = "Grupo " + U(), TipoPromocionComision = TipoPromocionComision.COMISIONES };
            grupo.PromocionesEnGrupo.Add(new PromocionEnGrupo { Orden = 1, Promocion = regla, TipoEmpleado = tipo });
            var dia = new DateTime(2003, 1, 1).AddDays(new Random().Next(3000));
            // The group runs from that day, at the invoice's branch.
            grupo.VigenciaDesde = dia;
            grupo.Sucursales.Add(F.GetObjectByID<Sucursal>(1));
            F.SaveObject(grupo);
            // 2 × 100 = 200 without tax, so 5% gives 10.
            var f = Factura((2, 100, 0));
            f.FechaDocumento = dia.AddHours(10);
            f.Vendedor = vendedor;
            f.Sucursal = F.GetObjectByID<Sucursal>(1);
            F.SaveObject(f);

            // Regeneration is restricted to the seller and to this employee type.
            var generadas = F.ReGenerateComisionVendedor(dia, dia.AddDays(1), vendedor.GetEntityID(), null, tipo.GetEntityID());
            Assert.Equal(10m, generadas.Single().Comision);
            F.ReGenerateComisionVendedor(dia, dia.AddDays(1), vendedor.GetEntityID(), null, null);
            // Another employee type leaves the invoice as it is; a period that ends before it starts is refused.
            var otro = new TipoEmpleado { Nombre = "Otro " + U() };
            F.SaveObject(otro);
            // A type the group does not name generates nothing.
            Assert.Empty(F.ReGenerateComisionVendedor(dia, dia.AddDays(1), vendedor.GetEntityID(), null, otro.GetEntityID()));
            // A period whose end is before its start is refused.
            Assert.Throws<BusinessException>(() => F.ReGenerateComisionVendedor(dia.AddDays(1), dia, null, null, null));

            // The second run replaced the first one's commission.
            var c = F.GetComisionesGeneradas(null, dia, dia, vendedor.GetEntityID(), tipo.ID, true).Single();
            Assert.Equal((f.ID, 10m, regla.Nombre, vendedor.NombreUsuario), (c.IDDocumento, c.Comision, c.Regla, c.Vendedor));
            // The recalculation that produced the commission records one commission.
            Assert.Equal(1, F.GetRecalculoComisiones(c.IDRecalculo).Single().CantidadComisiones);
        }

        #region Prices

        [Fact]
        public void Precio_GivenList_ThenBranchListsInForceByOrder_WithBaseLists()
        {
            var sku = SkuConIva(0);
            // heredada has no price of its own and takes 80 from its base list. otra has 120 and
            // sinPrecio has none.
            var baseL = Lista(F, null, (sku, 80m));
            var heredada = Lista(F, baseL);
            var otra = Lista(F, null, (sku, 120m));
            var sinPrecio = Lista(F, null);
            Assert.Equal(120m, F.GetPrecioSKUEmpresaRetail(sku.ID, null, null, otra, null));
            Assert.Equal(80m, F.GetPrecioSKUEmpresaRetail(sku.ID, null, null, heredada, null));

            var suc = new Sucursal { Codigo = U().Substring(0, 6), Nombre = "S", DescripcionAbreviada = "S", IDEmpresa = 1 };
            // Lists are tried by Ordenbusqueda: otra ended yesterday and sinPrecio has no price,
            // so heredada gives 80.
            suc.ListasPrecios.Add(new ListaPrecioSucursal { ListaPrecio = otra, Ordenbusqueda = 0, VigenciaHasta = DateTime.Today.AddDays(-1) });
            suc.ListasPrecios.Add(new ListaPrecioSucursal { ListaPrecio = sinPrecio, Ordenbusqueda = 1 });
            suc.ListasPrecios.Add(new ListaPrecioSucursal { ListaPrecio = heredada, Ordenbusqueda = 2 });
            F.SaveObject(suc);
            Assert.Equal(80m, F.GetPrecioSKUEmpresaRetail(sku.ID, null, null, null, suc));
            // A given list without the price throws PrecioNotFoundException. With no branch
            // passed, no other list is tried.
            Assert.Throws<PrecioNotFoundException>(() => F.GetPrecioSKUEmpresaRetail(sku.ID, null, null, sinPrecio, null));
        }

        [Fact]
        public void Precio_InAnotherCurrency_ConvertedByTheLatestRates()
        {
            var sku = SkuConIva(0);
            Moneda M(decimal venta)
            {
                var m = new Moneda { Codigo = U(), Nombre = "Moneda " + U() };
                F.SaveObject(m);
                // Each currency has an older rate of twice its sale value and a later one at the
                // value passed.
                F.SaveObject(new MonedaCotizacion { Moneda = m, Fecha = DateTime.Today.AddDays(-5), Compra = 1, Venta = venta * 2 });
                F.SaveObject(new MonedaCotizacion { Moneda = m, Fecha = DateTime.Today.AddDays(-1), Compra = 1, Venta = venta });
                return m;
            }
            var dolar = M(40);
            var euro = M(50);
            var lista = Lista(F, null, (sku, 10m));
            lista.Moneda = dolar;
            F.SaveObject(lista);
            // A price of 10 in the 40 currency, asked in the 50 one: 10 × 40 / 50 = 8.
            Assert.Equal(8m, F.GetPrecioSKUEmpresaRetail(sku.ID, null, euro, lista, null));
            // Asked in the list's own currency, the price is returned unchanged.
            Assert.Equal(10m, F.GetPrecioSKUEmpresaRetail(sku.ID, null, dolar, lista, null));
        }

        [Fact]
        public void LineaRetail_CustomerCategory_GivesListAndDiscount()
        {
            var sku = SkuConIva(22);
            var cat = new CategoriaClienteRetail { Codigo = U(), Nombre = "Cat " + U(), Descuento = 15, ListaPrecio = Lista(F, null, (sku, 90m)) };
            F.SaveObject(cat);
            // An end customer, as the simulation screen's customer search gives it.
            long id = Convert.ToInt64(F.ExecuteSelectSQL("INSERT INTO \"Cliente\" (\"Nombre\") VALUES ('Cli') RETURNING \"IDCliente\"").Rows[0][0]);
            F.ExecuteSelectSQL($"INSERT INTO \"ClienteFinalRetail\" (\"IDClienteFinalRetail\", \"Nombre\", \"IDCategoriaClienteReal\") VALUES ({id}, 'Cli', {cat.ID}) RETURNING 1");
            var f = new Factura { Cliente = F.GetObjectByID<ClienteFinalRetail>(id) };
            // With only the retail customer's ID, the price comes from the category's list: 90.
            Assert.Equal(90m, F.GetPrecioSKUEmpresaRetail(sku.ID, f.ClienteRetail?.ID, null, null, null));
            var l = F.CreateLineaFacturaRetail(F.GetSKUEmpersaForFacturacion(sku.GetEntityID(), null, Todas, TodasUG, false), 1, f.Cliente as ClienteRetail, null, null, null, null, null, true, null);
            // The line takes the list price, the category's 15% discount and the product's 22%
            // VAT.
            Assert.Equal((90m, 15m, 22m), (l.PrecioUnitario, l.Descuento, l.Impuesto));
            Assert.Equal(15d, F.GetDescuentoCategoriaCliente(cat));
            // A line with quantity 0 is refused.
            Assert.Throws<BusinessException>(() => F.CreateLineaFacturaRetail(sku, 0, null, null, null, null, 5m, null, false, null));
        }

        [Fact]
        public void SkuParaFacturar_OnlyEnabledQualityActiveAndKnownCode()
        {
            var calidad = new Calidad { Codigo = U(), Nombre = "Cal " + U() };
            var sku = SkuConIva(0, s => s.Calidad = calidad);
            var inactivo = SkuConIva(0, s => s.Activo = false);
            // An unknown bar code returns null.
            Assert.Null(F.GetSKUEmpersaForFacturacion(null, "NO" + U(), Todas, TodasUG, false));
            Assert.Null(F.GetSKUEmpersaForFacturacion(sku.GetEntityID(), null, new List<Calidad> { new Calidad { ID = -1 } }, TodasUG, false));
            Assert.NotNull(F.GetSKUEmpersaForFacturacion(sku.GetEntityID(), null, new List<Calidad> { calidad }, TodasUG, false));
            // An inactive SKU is found only when the last argument is true.
            Assert.Null(F.GetSKUEmpersaForFacturacion(inactivo.GetEntityID(), null, Todas, TodasUG, false));
            Assert.NotNull(F.GetSKUEmpersaForFacturacion(inactivo.GetEntityID(), null, Todas, TodasUG, true));
        }

        #endregion

        #region Totals and the commissions engine

        [Fact]
        public void Totales_HalvesRoundAwayFromZero()
        {
            // 213.75 at 22% = 47.025 of VAT: 47.03, total 213.75 + 231.80 + 47.03.
            var f = Factura((1, 213.75m, 22), (1, 231.80m, 0));
            F.CalculateFacturaTotals(f);
            // Three decimals round half away from zero: 47.025 becomes 47.03.
            Assert.Equal((47.03m, 492.58m, 47.03m), (f.Impuestos.Single().Importe, f.Total, f.TotalImpuestos));
            // A line of 0.25 less 10% is 0.23; 0.30 at 22% less an invoice discount of 5% is a base of 0.29, VAT 0.06.
            var g = Factura((1, 0.25m, 0));
            // g is never passed to CalculateFacturaTotals: ImporteLinea gives 0.25 × 0.9 = 0.225,
            // rounded to 0.23, on its own.
            g.Lineas[0].Descuento = 10;
            var h = Factura((1, 0.30m, 22));
            h.Descuento = 5;
            F.CalculateFacturaTotals(h);
            // h: 0.30 × 0.95 = 0.285 rounds to a base of 0.29, VAT 0.0627 rounds to 0.06, total
            // 0.35.
            Assert.Equal((0.23m, 0.29m, 0.35m), (g.Lineas[0].ImporteLinea, h.Impuestos.Single().Base, h.Total));
        }

        [Fact]
        public void Totales_PromotionDiscounts_KeptOnlyWhenAsked()
        {
            var f = Factura((1, 100, 10), (2, 50, 0));
            f.Lineas[0].DescuentoPromoReglas = 20;
            f.DescuentoPromoReglas = 30;
            // The true argument keeps the promotion discounts already on the line and the invoice.
            F.CalculateFacturaTotals(f, true);
            // 80 + 100 = 180, less 30 = 150; the tax base of the first line is 80 x 150/180.
            Assert.Equal((180m, 6.67m, 156.67m), (f.SubTotal, f.TotalImpuestos, f.Total));
            // Without the flag the promotion discounts are reset to 0: 100 + 10% + 100 = 210.
            F.CalculateFacturaTotals(f);
            Assert.Equal((0d, 0d, 210m), (f.DescuentoPromoReglas, f.Lineas[0].DescuentoPromoReglas, f.Total));
            Assert.Throws<BusinessException>(() => F.CreateSimulacionFactura(new Factura()));
        }

        [Fact]
        public void Comision_FirstRuleOfTheSellersTypeThatPays_AfterDisablingRules()
        {
            var tipoA = new TipoEmpleado { ID = 1001 };
            var tipoB = new TipoEmpleado { ID = 1002 };
            Promocion R(string accion, bool habilitada = true)
                => new Promocion { ID = new Random().Next(1, 1000000), TextoCondicion = "Factura.Total >= 100", TextoAccion = accion, Habilitada = habilitada };
            var aviso = new PromocionEnGrupo { Orden = 0, Promocion = R("Mensaje()"), TipoEmpleado = tipoB };
            var deA = new PromocionEnGrupo { Orden = 1, Promocion = R("Comision(2)"), TipoEmpleado = tipoA };
            var apagada = new PromocionEnGrupo { Orden = 2, Promocion = R("Comision(4)", false) };
            var todos = new PromocionEnGrupo { Orden = 3, Promocion = R("Comision(3)") };
            aviso.PromocionesDeshabilita.Add(todos);
            // The members are never saved, so each IDPromocion is copied from its rule's ID.
            foreach (var m in new[] { aviso, deA, apagada, todos }) m.IDPromocion = m.Promocion.ID;
            var g = new PromocionesGrupo();
            // Members are added in reverse. Orden, not list position, sets the order they run in.
            foreach (var m in new[] { todos, apagada, deA, aviso }) g.PromocionesEnGrupo.Add(m);
            var f = Factura((1, 100, 0));
            var vars = new List<VariableNegocio>();

            // For type A the message member is type B's, so deA (Orden 1) is the first that pays:
            // 2.
            Assert.Equal((2d, deA), (F.GenerateComisionVendedor(f, tipoA.GetEntityID(), g, vars).DescuentoAplicado, F.GenerateComisionVendedor(f, tipoA.GetEntityID(), g, vars).PromocionEnGrupoAux));
            // Type B: its message rule turns off the rule for every type; the disabled rule runs unless only enabled ones count.
            Assert.Equal(4d, F.GenerateComisionVendedor(f, tipoB.GetEntityID(), g, vars).DescuentoAplicado);
            // With true, disabled rules are skipped, and type B's message member has turned off
            // the any-type rule, so nothing pays.
            Assert.Null(F.GenerateComisionVendedor(f, tipoB.GetEntityID(), g, vars, true));
            // A type no member names: the type-bound members are skipped, the disabled one is left
            // out, and the any-type rule pays 3.
            Assert.Equal(3d, F.GenerateComisionVendedor(f, new TipoEmpleado { ID = 1003 }.GetEntityID(), g, vars, true).DescuentoAplicado);
            // A total of 50 meets no condition, so there is no result.
            Assert.Null(F.GenerateComisionVendedor(Factura((1, 50, 0)), tipoA.GetEntityID(), g, vars));
        }

        [Fact]
        public void Comision_RuleReadsTheLineValuesKeptInItsProperties()
        {
            var f = Factura((2, 100, 0), (1, 300, 0));
            // The rule reads Articulo.Color_Valor from each line's "Linea.Color_Valor" property.
            f.Lineas[0].Properties["Linea.Color_Valor"] = "Rojo";
            f.Lineas[1].Properties["Linea.Color_Valor"] = "Azul";
            var g = new PromocionesGrupo();
            // "rojo" matches the "Rojo" line, so the comparison ignores case. Its 2 × 100 = 200
            // satisfies the condition, and the Azul line's 300 is left out.
            g.PromocionesEnGrupo.Add(new PromocionEnGrupo { Orden = 1, Promocion = new Promocion { TextoCondicion = "Importe(Articulo.Color_Valor = \"rojo\") = 200", TextoAccion = "Comision(1)" } });
            // 1% of the invoice's 500.
            Assert.Equal(5d, F.GenerateComisionVendedor(f, null, g, null).DescuentoAplicado);
        }

        #endregion
    }
}
