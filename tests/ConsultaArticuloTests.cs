/*
 * Tests the article enquiry and the consolidated stock against the shared database, calling the
 * same facade methods the screens use. Nuevo builds a fresh product, two SKUs, a price list and
 * two branches for each test. Alta puts stock into a branch, and Leer reloads a SKU the way the
 * enquiry does. Because the database is shared, each test filters results down to the IDs it
 * created. Setup goes through G, and branch-scoped reads go through d.F, a facade opened on the
 * Centro branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;
using static BeldeVik.Tests.PreciosTestData;

namespace BeldeVik.Tests
{
    /// <summary>The article enquiry and the consolidated stock it opens, through the facade paths the screens take.</summary>
    [Collection("db")]
    public class ConsultaArticuloTests
    {
        /// <summary>
        /// The facade from the shared fixture, used for setup and for calls that need no current
        /// branch.
        /// </summary>
        readonly ServerFacade G;
        public ConsultaArticuloTests(DbFixture db) { G = db.Facade; }

        /// <summary>
        /// Holds everything one Nuevo call created, so a test can refer to its own rows and to the
        /// branch-scoped facade F.
        /// </summary>
        class Datos { public Producto P; public ProductoEmpresa PE; public SKUEmpresa S1, S2; public Sucursal Suc, Otra; public ListaPrecio Lista; public ServerFacade F; }

        // A product of company 1 at 22% VAT with two SKUs (the first priced 100 in the branch's list), and two branches with a deposit each.
        Datos Nuevo()
        {
            var d = new Datos();
            d.P = new Producto { Codigo = "CA" + U(), Nombre = "Camisa " + U() };
            d.PE = new ProductoEmpresa { Producto = d.P, IDEmpresa = 1, ImpuestoIVA = new Impuesto { Codigo = U(), Nombre = "IVA 22", Tasa = 22 } };
            // Only the two SKUs are saved explicitly below. The product, the company product and
            // its tax are reached through their references.
            d.S1 = new SKUEmpresa { ProductoEmpresa = d.PE, SKU = new SKU { Producto = d.P, Codigo = U() } };
            // Only S1 gets a bar code, which the search-by-bar-code test relies on.
            d.S1.CodigosBarras.Add(new CodigoBarra { CodigoBarras = "CB" + U(), EsInterno = true });
            d.S2 = new SKUEmpresa { ProductoEmpresa = d.PE, SKU = new SKU { Producto = d.P, Codigo = U() } };
            G.SaveObject(d.S1);
            G.SaveObject(d.S2);
            // Only S1 goes into the list, so S2 has no price anywhere. The price tests depend on
            // this.
            d.Lista = Lista(G, null, (d.S1, 100m));
            d.Suc = new Sucursal { Codigo = U().Substring(0, 6), Nombre = "Centro", IDEmpresa = 1 };
            // Only Centro gets the list. Norte has none, so a price asked for at Norte is never
            // found.
            d.Suc.ListasPrecios.Add(new ListaPrecioSucursal { ListaPrecio = d.Lista, Ordenbusqueda = 0 });
            G.SaveObject(d.Suc);
            d.Otra = new Sucursal { Codigo = U().Substring(0, 6), Nombre = "Norte", IDEmpresa = 1 };
            G.SaveObject(d.Otra);
            // Opens a facade for company 1 with Centro as the current branch. Branch-scoped
            // queries made through it see Centro only.
            d.F = new ServerFacade("Admin", StringUtils.EncryptMD5("TEST"), G.GetObjectByID<Empresa>(1), d.Suc, false, null);
            return d;
        }

        /// <summary>
        /// Adds a positive stock movement of the given quantity for one SKU, at a location inside
        /// the given branch.
        /// </summary>
        void Alta(Sucursal suc, SKUEmpresa sku, double cantidad)
        {
            // Each call creates a new deposit and location for the branch, so two calls for the
            // same branch leave two deposits.
            var u = new DepositoUbicacion { CodigoBarras = "U", Deposito = new Deposito { Codigo = "D", Nombre = "Dep " + suc.Nombre, Sucursal = suc } };
            G.SaveObject(u);
            // Uses a new movement type with positive sign on every call, so the quantity is added,
            // not subtracted.
            var tipo = new TipoMovimientoStock { Codigo = U().Substring(0, 6), Descripcion = "Alta", Signo = Signo.Positivo };
            G.SaveTipoMovimientoStock(tipo);
            // The quantities are keyed by SKU ID. The location decides which branch receives the
            // stock.
            G.CreateMovimientosStock(new Dictionary<long, double> { { sku.ID, cantidad } }, tipo.GetEntityID(), u.GetEntityID(), null, DateTime.Today, null);
        }

        // The SKU as the enquiry loads it from its bar code.
        SKUEmpresa Leer(Datos d, SKUEmpresa s) => d.F.GetSKUEmpersaForFacturacion(s.GetEntityID(), null, null, null, onlyActive: true);

        [Fact]
        public void Precios_OfEachActiveList_WithVAT_AndAtTheBranch()
        {
            var d = Nuevo();
            // A child list of d.Lista. It has no price of its own for S1, so it inherits one.
            var hija = Lista(G, d.Lista);
            var listas = G.GetListasPreciosActivas().Where(x => x.ID == d.Lista.ID || x.ID == hija.ID).Select(x => x.GetEntityID()).ToList();
            var skus = G.GetSKUsEmpresaByFilter(new ProductoFilterParam(new List<long> { d.S1.ID }));
            Assert.Equal(new[] { d.S1.ID }, skus.Select(x => x.ID));
            var precios = G.GetPreciosSKU(skus, listas).OrderBy(x => x.IDListaPrecio).ToList();
            // Both lists give net 100 and 122 with VAT (100 × 1.22). Only the child's price is
            // marked as inherited.
            Assert.Equal(new[] { (100m, 122m, false), (100m, 122m, true) }, precios.Select(x => (x.Precio, x.PrecioIVAInc, x.EsHeredado)));

            // With a branch: the price of the branch's lists, which the screen shows with VAT.
            var sku = Leer(d, d.S1);
            // The retail price at the branch is the net 100. The screen adds VAT using the 22%
            // rate checked on the next line.
            Assert.Equal(100m, d.F.GetPrecioSKUEmpresaRetail(sku.ID, d.Suc));
            Assert.Equal(22m, sku.ProductoEmpresa.Impuesto.Tasa);
        }

        [Fact]
        public void Stock_OfTheSKUAtTheBranch_AndOfEachSKUWithItsPrice()
        {
            var d = Nuevo();
            // Centro holds 7 of S1 and Norte holds 4. A pending order then sends 3 from Norte to
            // Centro.
            Alta(d.Suc, d.S1, 7);
            Alta(d.Otra, d.S1, 4);
            var ped = new Pedido { Fecha = DateTime.Today, EstadoPedido = EstadoPedido.Pendiente, SucursalOrigen = d.Otra, SucursalDestino = d.Suc };
            ped.Lineas.Add(new PedidoLinea { IDSKUEmpresa = d.S1.ID, Cantidad = 3 });
            G.SaveObject(ped);

            var st = d.F.GetConsultaStockSKUEmpresa(Leer(d, d.S1), d.Suc.ID, groupDeposito: true);
            // Centro's deposit holds 7. The theoretical available figure is 10, the 7 on hand plus
            // the 3 pending to arrive.
            Assert.Equal((7d, 10d), (st.CantDeposito, st.CantDisponibleTeorica));

            // The product view for the current branch gives one row per SKU. S2 shows 0 even
            // without movements, and Norte's 4 are not included.
            var filas = d.F.GetConsultaStockProducto(d.PE.ID);
            Assert.Equal(new[] { (d.S1.ID, 7d, d.Suc.ID), (d.S2.ID, 0d, d.Suc.ID) }.OrderBy(x => x.Item1), filas.Select(x => (x.SKUEmpresaData.ID, x.CantDeposito, x.Sucursal.ID)).OrderBy(x => x.Item1));
            var precios = d.F.GetPreciosSKUsEmpresaForSales(filas.Select(x => x.SKUEmpresaData.ID).ToList());
            // Only S1 has a price, so S2 is absent from the result rather than returned with zero.
            Assert.Equal(new[] { new KeyValuePair<long, decimal>(d.S1.ID, 100m) }, precios);
        }

        [Fact]
        public void ConsolidadoStock_EverySKUAtEveryBranchOfTheCompany()
        {
            var d = Nuevo();
            Alta(d.Suc, d.S1, 7);
            Alta(d.Otra, d.S1, 4);
            Alta(d.Otra, d.S2, 2);
            // Narrowed to the two test branches because other company-1 branches from other tests
            // may also appear.
            var filas = d.F.GetConsolidadoStock(d.PE.GetEntityID()).Where(x => x.Sucursal.ID == d.Suc.ID || x.Sucursal.ID == d.Otra.ID).ToList();
            // Two SKUs at two branches gives 4 rows, including rows with zero stock.
            Assert.Equal(4, filas.Count);
            // S1 totals 11, which is 7 at Centro plus 4 at Norte.
            Assert.Equal(11d, filas.Where(x => x.IDSkuEmpresa == d.S1.ID).Sum(x => x.CantidadDeposito));
            Assert.Equal((0d, 2d), (filas.Single(x => x.IDSkuEmpresa == d.S2.ID && x.Sucursal.ID == d.Suc.ID).CantidadDeposito,
                                    filas.Single(x => x.IDSkuEmpresa == d.S2.ID && x.Sucursal.ID == d.Otra.ID).CantidadDeposito));
            // An unknown company product gives an empty list, not an exception.
            Assert.Empty(d.F.GetConsolidadoStock(new EntityID<ProductoEmpresa>(-1)));
        }

        #region Rules and error paths

        [Fact]
        public void Precio_NoListOfTheBranchPricesIt_PrecioNotFound()
        {
            var d = Nuevo();
            // S2 is in no list of the branch. The error raised is a business error.
            var e = Assert.Throws<PrecioNotFoundException>(() => d.F.GetPrecioSKUEmpresaRetail(d.S2.ID, d.Suc));
            Assert.IsAssignableFrom<BusinessException>(e);
            // S1 has a price, but not in any list of Norte, so it is not found there either.
            Assert.Throws<PrecioNotFoundException>(() => d.F.GetPrecioSKUEmpresaRetail(d.S1.ID, d.Otra));
        }

        [Fact]
        public void Busqueda_ByBarCode_OnlyActiveWhenAsked_SaleBlockStillShown()
        {
            var d = Nuevo();
            // Found by the internal bar code added in Nuevo.
            Assert.Equal(d.S1.ID, d.F.GetSKUEmpersaForFacturacion(null, d.S1.CodigosBarras[0].CodigoBarras, null, null, onlyActive: true).ID);
            // An unknown code returns null rather than throwing.
            Assert.Null(d.F.GetSKUEmpersaForFacturacion(null, "NO" + U(), null, null, onlyActive: true));
            // The entity is reloaded before editing so the save works on the stored row.
            var s = G.GetObjectByID<SKUEmpresa>(d.S2.ID, null, true);
            s.Activo = false;
            G.SaveObject(s);
            // An inactive SKU is hidden when only active ones are asked for, and found when they
            // are not.
            Assert.Null(Leer(d, d.S2));
            Assert.NotNull(d.F.GetSKUEmpersaForFacturacion(d.S2.GetEntityID(), null, null, null, onlyActive: false));
            s = G.GetObjectByID<SKUEmpresa>(d.S1.ID, null, true);
            // Blocking sales does not hide the SKU. The enquiry gets it back with its blocked
            // state.
            s.EstadoSKU = EstadoSKU.BloqueadoVenta;
            G.SaveObject(s);
            Assert.Equal(EstadoSKU.BloqueadoVenta, Leer(d, d.S1).EstadoSKU);
        }

        [Fact]
        public void Stock_SKUWithoutMovements_IsZero()
        {
            var d = Nuevo();
            // A SKU with no movements still returns a row carrying its ID, with both quantities
            // zero.
            var st = d.F.GetConsultaStockSKUEmpresa(Leer(d, d.S2), d.Suc.ID, true);
            Assert.Equal((d.S2.ID, 0d, 0d), (st.IDSkuEmpresa, st.CantDeposito, st.CantDisponibleTeorica));
        }

        [Fact]
        public void Categorias_WithTheStructuresThatDefineSKUs()
        {
            var talle = new CategoriaProducto { Codigo = U(), Nombre = "Largo" + U() };
            var linea = new CategoriaProducto { Codigo = U(), Nombre = "Linea" + U() };
            var ug = new UnidadGestion { Codigo = U(), Nombre = "UG " + U(), Nivel = 1 };
            G.SaveObject(ug);
            // Only this structure defines SKUs. The other one keeps the default, which the last
            // assert shows to be false.
            G.SaveObject(new EstructuraUnidadGestion { UnidadGestion = ug, Categoria = talle, DefineSKU = true });
            G.SaveObject(new EstructuraUnidadGestion { UnidadGestion = ug, Categoria = linea });
            // As the enquiry's constructor reads them to show a grid column per category that tells SKUs apart.
            var todas = G.GetAllObject<CategoriaProducto>(null, true, x => x.EstructurasUnidadGestion);
            Assert.True(todas.Single(x => x.ID == talle.ID).EstructurasUnidadGestion.Single().DefineSKU);
            Assert.False(todas.Single(x => x.ID == linea.ID).EstructurasUnidadGestion.Any(x => x.DefineSKU));
        }

        [Fact]
        public void Imagen_OfTheVariant_ElseMain_ElseNone()
        {
            var d = Nuevo();
            // With no images linked, the lookup returns null.
            Assert.Null(G.GetImagenProductoVariante(d.P.ID, null));
            var color = new CategoriaProducto { Codigo = U(), Nombre = "Color" + U() };
            var rojo = new ValorCategoria { Codigo = "R", Valor = "Rojo", Categoria = color };
            G.SaveObject(rojo);
            var principal = new Imagen { Nombre = "P", Img = new byte[] { 1 } };
            var deRojo = new Imagen { Nombre = "R", Img = new byte[] { 2 } };
            G.SaveObject(principal);
            G.SaveObject(deRojo);
            // This image is tied to the red value of the colour category, not set as the product's
            // main image.
            G.SaveObject(new ProductoImagen { Producto = d.P, Imagen = deRojo, NroImagen = 2, CategoriaVariante = rojo });
            G.SetImagenProducto(d.P.GetEntityID(), principal.GetEntityID());
            // Asking with the variant value returns its own image. Asking without a value falls
            // back to the main image.
            Assert.Equal(deRojo.ID, G.GetImagenProductoVariante(d.P.ID, rojo.ID).ID);
            Assert.Equal(principal.ID, G.GetImagenProductoVariante(d.P.ID, null).ID);
            // A null image gives a null URL.
            Assert.Null(G.GetURLImage(null));
        }

        #endregion
    }
}
