/*
 * Tests the product jobs through two facades: one for the commercial group without a company and
 * one signed in on the seeded company. Each test builds its own product with NuevoProducto: a
 * parent and a child unit, a quality, a size, one SKU, and a company row with an internal bar
 * code. The tests cover SKU and product searches, bar-code maintenance, assignment to another
 * company, deletes, the main image, and defect and size-grid searches. The wizard's price and
 * stock items are checked without the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeldeVik.Wizzard.Products.AddProduct;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The product jobs: searches, bar codes, company assignment, deletes; wizard item rules.</summary>
    [Collection("db")]
    public class ProductosTests
    {
        readonly ServerFacade G;   // commercial group (no company)
        readonly ServerFacade F;   // signed in on the seeded company
        /// <summary>
        /// The seeded company with ID 1, loaded in the constructor and used for F's session and new
        /// company rows.
        /// </summary>
        readonly Empresa Empresa;

        public ProductosTests(DbFixture db)
        {
            G = db.Facade;
            Empresa = G.GetObjectByID<Empresa>(1);
            // Signs in as the seeded admin on that company, with no branch.
            F = new ServerFacade("Admin", StringUtils.EncryptMD5("TEST"), Empresa, null, false, null);
        }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Holds what a test needs to compare against what it built.
        /// </summary>
        class Datos
        {
            public UnidadGestion Padre, Hija;
            public Producto Producto;
            public Calidad Calidad;
            public Talle Talle;
            public string Interno;
        }

        /// <summary>A product in a sub-unit with one SKU (size), sold by the company in one quality with an internal bar code.</summary>
        Datos NuevoProducto(string nombre = "Remera")
        {
            // Size M has order 2, and the internal bar code is "I" plus hex.
            var d = new Datos { Calidad = new Calidad { Codigo = U(), Nombre = "Primera" }, Talle = new Talle { Codigo = U(), Nombre = "M", Orden = 2 }, Interno = "I" + U() };
            d.Padre = new UnidadGestion { Codigo = U(), Nombre = "Vestimenta", Nivel = 1 };
            G.SaveUnidadGestion(d.Padre);
            d.Hija = new UnidadGestion { Codigo = U(), Nombre = "Remeras", Nivel = 2, UnidadGestionPadre = d.Padre };
            G.SaveUnidadGestion(d.Hija);
            G.SaveCalidad(d.Calidad);
            G.SaveTalle(d.Talle);
            var p = new Producto { CodigoInterno = "P" + U(), Nombre = nombre + " " + U(), Descripcion = "Algodón", UnidadGestion = d.Hija };
            // The SKU is coded as the product code plus "-M".
            var sku = new SKU { Codigo = p.CodigoInterno + "-M", Producto = p, Talle = d.Talle };
            p.SKUs.Add(sku);
            var pe = new ProductoEmpresa { IDEmpresa = Empresa.ID };
            var se = new SKUEmpresa { SKU = sku, Calidad = d.Calidad };
            se.CodigosBarras.Add(new CodigoBarra { CodigoBarras = d.Interno, EsInterno = true });
            pe.SKUsEmpresa.Add(se);
            p.ProductosEmpresa.Add(pe);
            // Product, SKU, company row, company SKU and bar code are saved in one call.
            G.SaveObject(p);
            d.Producto = p;
            return d;
        }

        [Fact]
        public void SKUSearch_FindsTheCompanySKUWithItsData()
        {
            var d = NuevoProducto();
            var rows = F.GetSKUsEmpresaByFilter(new ProductoFilterParam { CodigoInterno = d.Producto.CodigoInterno });
            // The search row carries product, size, quality name and internal code.
            var r = Assert.Single(rows);
            Assert.Equal((d.Producto.ID, d.Producto.CodigoInterno, "M", "Primera", d.Interno),
                         (r.IDProducto, r.ProductoCodigo, r.Talle.Nombre, r.Calidad, r.CodigoInterno));
            // Each bar-code tuple holds the code in Item1, the internal flag in Item2 and the
            // bar-code ID in Item3.
            Assert.Equal(Tuple.Create(d.Interno, true), Tuple.Create(r.CodigosBarra.Single().Item1, r.CodigosBarra.Single().Item2));
        }

        [Fact]
        public void SKUSearch_Filters()
        {
            var d = NuevoProducto("Buzo");
            ProductoFilterParam P() => new ProductoFilterParam { IDProducto = d.Producto.ID };
            // The unit of the filter takes in its sub-units.
            var porUnidad = P(); porUnidad.UnidadGestion = d.Padre;
            Assert.Single(F.GetSKUsEmpresaByFilter(porUnidad));
            // The constructor taking a list of codes searches by bar code.
            Assert.Single(F.GetSKUsEmpresaByFilter(new ProductoFilterParam(new List<string> { d.Interno })));
            // The name is "Buzo " plus hex, so Substring(5) leaves the hex alone. A partial name
            // therefore matches.
            Assert.Single(F.GetSKUsEmpresaByFilter(new ProductoFilterParam { Nombre = d.Producto.Nombre.Substring(5) }));
            // A quality list or a filter quality holding only id −1 excludes every row.
            Assert.Empty(F.GetSKUsEmpresaByFilter(P(), new List<Calidad> { new Calidad { ID = -1 } }));
            var otraCalidad = P(); otraCalidad.Calidad = new Calidad { ID = -1 };
            Assert.Empty(F.GetSKUsEmpresaByFilter(otraCalidad));
            // Inactive SKUs come only with listAll.
            var se = G.GetObjectByID<SKUEmpresa>(F.GetSKUsEmpresaByFilter(P()).Single().ID, null, true);
            se.Activo = false;
            G.SaveObject(se);
            Assert.Empty(F.GetSKUsEmpresaByFilter(P()));
            // An inactive SKU appears only with listAll.
            Assert.Single(F.GetSKUsEmpresaByFilter(P(), listAll: true));
        }

        [Fact]
        public void ProductSearch_ReturnsProductsWithTheirCompanyRows()
        {
            var d = NuevoProducto("Campera");
            var r = Assert.Single(F.GetProductosByFilter(new ProductoFilterParam { Nombre = d.Producto.Nombre }, null));
            Assert.Equal((d.Producto.ID, d.Producto.CodigoInterno, "Algodón"), (r.ID, r.CodigoInterno, r.Descripcion));
            var pe = Assert.Single(r.ProductosEmpresa);
            // The company row comes back active.
            Assert.Equal((Empresa.ID, true), (pe.IDEmpresa, pe.Activo));
            Assert.Single(F.GetProductosByFilter(new ProductoFilterParam(new List<string> { d.Interno }), null));
            // A unit list holding only the parent yields nothing for a product in the child unit,
            // unlike the filter's own UnidadGestion.
            Assert.Empty(F.GetProductosByFilter(new ProductoFilterParam { Nombre = d.Producto.Nombre }, new List<UnidadGestion> { d.Padre }));
            // The company-row search finds the single row for the product.
            Assert.Single(F.GetProductosEmpresaByFilter(new ProductoFilterParam { IDProducto = d.Producto.ID }, null));
        }

        /// <summary>MtoCodigosBarra: the rows are built from the SKU search, a code typed in a new column is saved and finds the product.</summary>
        [Fact]
        public void BarCodes_AddedCodeFindsTheProduct()
        {
            var d = NuevoProducto();
            var s = F.GetSKUsEmpresaByFilter(new ProductoFilterParam { IDProducto = d.Producto.ID }).Single();
            // Builds the row as the grid does, mapping each tuple to a code column.
            var fila = new SKUEmpresaCodigo
            {
                SKUEmpresa = s, IDSKUEmpresa = s.ID, IDProducto = s.IDProducto,
                CodigosBarra = s.CodigosBarra.Select(c => new SKUEmpresaCodigoCodigoBarras { IDCodigoBarras = c.Item3, CodigoBarras = c.Item1, EsInterno = c.Item2 }).ToList()
            };
            string nuevo = "779" + U();
            // A code with IsModified set and no ID is saved as a new code.
            fila.CodigosBarra.Add(new SKUEmpresaCodigoCodigoBarras { CodigoBarras = nuevo, IsModified = true });
            F.SaveCodigosBarra(new List<SKUEmpresaCodigo> { fila });
            Assert.Equal(d.Producto.ID, F.GetProductoByCodigo(nuevo).ID);
            // Lookup works by an added code and by the lower-cased product code, and returns null
            // for an unknown code.
            Assert.Equal(d.Producto.ID, F.GetProductoByCodigo(d.Producto.CodigoInterno.ToLower()).ID);
            Assert.Null(F.GetProductoByCodigo("no-existe-" + U()));
            // The SKU now has its internal code plus the added one.
            Assert.Equal(2, F.GetSKUsEmpresaByFilter(new ProductoFilterParam { IDProducto = d.Producto.ID }).Single().CodigosBarra.Count);
        }

        [Fact]
        public void BarCodes_Rules()
        {
            var d = NuevoProducto();
            var otro = NuevoProducto();
            var s = F.GetSKUsEmpresaByFilter(new ProductoFilterParam { IDProducto = d.Producto.ID }).Single();
            var interno = s.CodigosBarra.Single();
            // Builds a one-code row for s, marked modified. id 0 means a new code, and a real id
            // edits that code.
            SKUEmpresaCodigo Fila(string codigo, long id = 0, bool esInterno = false) => new SKUEmpresaCodigo
            {
                IDSKUEmpresa = s.ID,
                CodigosBarra = { new SKUEmpresaCodigoCodigoBarras { IDCodigoBarras = id, CodigoBarras = codigo, EsInterno = esInterno, IsModified = true } }
            };
            // A code of another SKU of the company is refused; the internal code cannot be emptied.
            Assert.Throws<BusinessException>(() => F.SaveCodigosBarra(new List<SKUEmpresaCodigo> { Fila(otro.Interno) }));
            // Blanking the internal code, identified by its ID, is refused.
            Assert.Throws<BusinessException>(() => F.SaveCodigosBarra(new List<SKUEmpresaCodigo> { Fila(" ", interno.Item3, true) }));
            // Changing a code replaces it; emptying a supplier code removes it.
            string cambiado = "C" + U();
            // Saving a new value under the internal code's ID replaces it, so the old code no
            // longer finds the product.
            F.SaveCodigosBarra(new List<SKUEmpresaCodigo> { Fila(cambiado, interno.Item3, true) });
            Assert.Equal(d.Producto.ID, F.GetProductoByCodigo(cambiado).ID);
            Assert.Null(F.GetProductoByCodigo(d.Interno));
            var extra = Fila("E" + U());
            F.SaveCodigosBarra(new List<SKUEmpresaCodigo> { extra });
            // Saving the extra code stores its ID back into the row. An empty value under that ID
            // then deletes it, leaving one code.
            F.SaveCodigosBarra(new List<SKUEmpresaCodigo> { Fila("", extra.CodigosBarra[0].IDCodigoBarras) });
            Assert.Single(F.GetSKUsEmpresaByFilter(new ProductoFilterParam { IDProducto = d.Producto.ID }).Single().CodigosBarra);
            // Rows without changes are not touched.
            F.SaveCodigosBarra(new List<SKUEmpresaCodigo> { new SKUEmpresaCodigo { IDSKUEmpresa = s.ID, CodigosBarra = { new SKUEmpresaCodigoCodigoBarras { CodigoBarras = "X" + U() } } } });
            // The unmodified code was not saved, so the SKU still has one code.
            Assert.Single(F.GetSKUsEmpresaByFilter(new ProductoFilterParam { IDProducto = d.Producto.ID }).Single().CodigosBarra);
        }

        /// <summary>AsignacionProdcutosEmpresa: the company gets the product's SKUs (and codes); unassigning removes its row.</summary>
        [Fact]
        public void Assignment_ToAnotherCompanyAndBack()
        {
            var d = NuevoProducto();
            // The second company belongs to the same commercial group.
            var otra = new Empresa { Nombre = "Otra " + U(), GrupoComercial = Empresa.GrupoComercial };
            G.SaveEmpresa(otra);
            var sel = G.GetProductosByFilter(new ProductoFilterParam { IDProducto = d.Producto.ID }, null).Single();
            // The first list assigns and the second unassigns, for the target company. With the
            // last argument true, the new row keeps the same internal code d.Interno.
            G.AsignarProductosAEmpresa(new List<ProductoSelectionData> { sel }, new List<ProductoSelectionData>(), otra.GetEntityID(), null, true);
            var filas = G.GetSKUsEmpresaByFilter(new ProductoFilterParam { IDProducto = d.Producto.ID }, empresa: otra.GetEntityID());
            var r = Assert.Single(filas);
            Assert.Equal(("Primera", d.Interno), (r.Calidad, r.CodigoInterno));
            // Assigning again changes nothing; the session company still has its own row.
            G.AsignarProductosAEmpresa(new List<ProductoSelectionData> { sel }, new List<ProductoSelectionData>(), otra.GetEntityID(), null, true);
            // Without an empresa argument, the search counts both companies' rows. A repeat
            // assignment added none, so the count is 2.
            Assert.Equal(2, G.GetSKUsEmpresaByFilter(new ProductoFilterParam { IDProducto = d.Producto.ID }).Count);
            // Moving the product to the second list removes the other company's row.
            G.AsignarProductosAEmpresa(new List<ProductoSelectionData>(), new List<ProductoSelectionData> { sel }, otra.GetEntityID(), null, true);
            Assert.Empty(G.GetSKUsEmpresaByFilter(new ProductoFilterParam { IDProducto = d.Producto.ID }, empresa: otra.GetEntityID()));
        }

        /// <summary>A company SKU assigned without codes gets its internal code as SaveProducto gives it; un-assigning it with stock is refused as in use.</summary>
        [Fact]
        public void Assignment_GivesInternalCodes_AndWithStockIsRefused()
        {
            var d = NuevoProducto();
            var otra = new Empresa { Nombre = "Otra " + U(), GrupoComercial = Empresa.GrupoComercial };
            G.SaveEmpresa(otra);
            var sel = G.GetProductosByFilter(new ProductoFilterParam { IDProducto = d.Producto.ID }, null).Single();
            // With the last argument false, the new row gets a generated internal code.
            G.AsignarProductosAEmpresa(new List<ProductoSelectionData> { sel }, new List<ProductoSelectionData>(), otra.GetEntityID(), null, false);
            var r = Assert.Single(G.GetSKUsEmpresaByFilter(new ProductoFilterParam { IDProducto = d.Producto.ID }, empresa: otra.GetEntityID()));
            // The generated code is the SKU code followed by the quality code.
            Assert.Equal(d.Producto.SKUs[0].Codigo + d.Calidad.Codigo, r.CodigoInterno);
            var u = new DepositoUbicacion { CodigoBarras = "U", Deposito = new Deposito { Codigo = "D", Nombre = "Dep", Sucursal = new Sucursal { Codigo = U().Substring(0, 6), Nombre = "S", DescripcionAbreviada = "S", IDEmpresa = otra.ID } } };
            G.SaveObject(u);
            var tipo = new TipoMovimientoStock { Codigo = U().Substring(0, 6), Descripcion = "Alta", Signo = Signo.Positivo };
            G.SaveTipoMovimientoStock(tipo);
            // Gives the new company row one unit at a location in a branch of that company.
            G.CreateMovimientosStock(new Dictionary<long, double> { { r.ID, 1 } }, tipo.GetEntityID(), u.GetEntityID(), null, DateTime.Today, null);
            // Unassigning a row that holds stock is refused.
            Assert.Throws<BusinessException>(() => G.AsignarProductosAEmpresa(new List<ProductoSelectionData>(), new List<ProductoSelectionData> { sel }, otra.GetEntityID(), null, false));
        }

        /// <summary>AsignacionProdcutosEmpresa in a company session: a product the company lacks is found (without rows) and assigned.</summary>
        [Fact]
        public void Assignment_InACompanySession_FindsTheProductTheCompanyLacks()
        {
            var d = NuevoProducto();
            // Deletes the company's own row, so the company search still finds the product but
            // with no company rows.
            G.DeleteProductoEmpesa(F.GetProductoEmpresa(d.Producto.GetEntityID(), null).GetEntityID());
            var sel = Assert.Single(F.GetProductosByFilter(new ProductoFilterParam { IDProducto = d.Producto.ID }, null));
            Assert.Empty(sel.ProductosEmpresa);
            F.AsignarProductosAEmpresa(new List<ProductoSelectionData> { sel }, new List<ProductoSelectionData>(), Empresa.GetEntityID(), null, true);
            // Assigning from the company session gives back exactly one row for that company.
            Assert.Equal(Empresa.ID, Assert.Single(F.GetProductosByFilter(new ProductoFilterParam { IDProducto = d.Producto.ID }, null).Single().ProductosEmpresa).IDEmpresa);
        }

        /// <summary>ProductoSelection's delete: with a company only its row goes, without one the product.</summary>
        [Fact]
        public void Delete_CompanyRowThenProduct()
        {
            var d = NuevoProducto();
            var id = d.Producto.GetEntityID();
            // F removes only its company's row, and the product is still found by G.
            F.DeleteProductoEmpesa(F.GetProductoEmpresa(id, null).GetEntityID());
            Assert.Null(F.GetProductoEmpresa(id, null));
            Assert.NotNull(G.GetProductoByCodigo(d.Producto.CodigoInterno));
            // G, without a company, deletes the product itself.
            G.DeleteProducto(id);
            Assert.Null(G.GetProductoByCodigo(d.Producto.CodigoInterno));
        }

        [Fact]
        public void MainImage_IsSetOnTheProduct()
        {
            var d = NuevoProducto();
            var img = new Imagen { Nombre = "foto", Image = new byte[] { 1, 2, 3 }, Categoria = CategoriaImagen.General };
            G.SaveObject(img);
            G.SetImagenProducto(d.Producto.GetEntityID(), img.GetEntityID());
            // The image ID is stored on the product as its main image.
            Assert.Equal(img.ID, G.GetObjectByID<Producto>(d.Producto.ID).IDImagenPrincipal);
            // An unknown product ID raises a programming error rather than a business refusal.
            Assert.Throws<ErrorDeProgramacionException>(() => G.SetImagenProducto(new EntityID<Producto>(-1), img.GetEntityID()));
        }

        [Fact]
        public void DefectAndSizeSetSearches()
        {
            var tipo = new TipoFalla { Codigo = U(), Nombre = "Costura" };
            G.SaveTipoFalla(tipo);
            string falla = "Descosido " + U();
            G.SaveFallaMercaderia(new FallaMercaderia { Codigo = U(), Falla = falla, TipoFalla = tipo });
            // The search takes part of the defect text in lower case and returns the defect type's
            // name.
            var f = Assert.Single(G.GetFallasByFilters(falla.Substring(3).ToLower()));
            Assert.Equal((falla, "Costura"), (f.Falla, f.Tipo));
            var talle = new Talle { Codigo = U(), Nombre = "S", Orden = 1 };
            G.SaveTalle(talle);
            var talleria = new TalleriaProducto { Codigo = U(), Nombre = "Adultos " + U() };
            talleria.Talles.Add(talle);
            G.SaveTalleriaProducto(talleria);
            // The size-grid search by name brings back its sizes.
            var t = Assert.Single(G.GetTalleriasByFilters(talleria.Nombre, null));
            Assert.Equal("S", t.Talles.Single().Nombre);
            // A leading space and upper case still find the size by code.
            Assert.Equal(talle.ID, G.GetObjectByCode<Talle>(" " + talle.Codigo.ToUpper()).ID);
        }

        [Fact]
        public void WizardItems_PriceAndStockRules()
        {
            var lista = new ListaPrecio { Nombre = "Público", Moneda = new Moneda { Nombre = "Peso" } };
            // At a 21% rate, a price with tax of 121 gives 121 / 1.21 = 100 without tax, and
            // setting 100 gives 121 back.
            var conIva = new PriceListItem(lista, new Impuesto { Tasa = 21 });
            Assert.Equal(0m, conIva.PriceWithoutTax);
            conIva.PriceWithTax = 121;
            Assert.Equal(100m, conIva.PriceWithoutTax);
            conIva.PriceWithoutTax = 100;
            Assert.Equal((121m, 21m), (conIva.PriceWithTax, conIva.GetTaxTasa()));
            // With no tax, setting the price with tax leaves the price without tax at 0.
            var sinIva = new PriceListItem(lista, null) { PriceWithTax = 50 };
            Assert.Equal((0m, "Peso", "Público"), (sinIva.PriceWithoutTax, sinIva.CurrencyType, sinIva.PriceListName));

            var talle = new Talle { Nombre = "L" };
            var a = new StockItem { Talle = talle, Color = null, Cantidad = 2 };
            // A null color is shown as "Sin apertura".
            Assert.Equal(("L", "Sin apertura"), (a.TalleNombre, a.ColorNombre));
            // Equality compares the Talle reference, so a distinct size with the same name does
            // not match and Cantidad is not compared.
            Assert.True(a.Equals(new StockItem { Talle = talle }));
            Assert.False(a.Equals(new StockItem { Talle = new Talle { Nombre = "L" } }));
        }
    }
}
