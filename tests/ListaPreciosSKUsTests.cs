/*
 * Loads price lists through the facade and checks which SKUs come back, which prices are a list's
 * own and which are inherited from its base list, and what values each row carries. Each test
 * builds its own products and lists with fresh random codes, so tests sharing the db collection do
 * not collide. The data is then read back through the editor's load calls.
 */
using System;
using System.Linq;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The price list editor's load: every priced or inherited SKU with its SKU row.</summary>
    [Collection("db")]
    public class ListaPreciosSKUsTests
    {
        /// <summary>
        /// The facade of the DbFixture shared by the db collection; every save and query in these
        /// tests goes through it.
        /// </summary>
        readonly ServerFacade F;
        public ListaPreciosSKUsTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// Eight hex characters of a new GUID, used to keep codes and names unique across runs on
        /// the same database.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        SKUEmpresa Sku(Producto prod) => PreciosTestData.Sku(F, prod);

        ListaPrecio Lista(ListaPrecio listaBase, params (SKUEmpresa sku, decimal precio)[] precios) => PreciosTestData.Lista(F, listaBase, precios);

        [Fact]
        public void MtoListaPrecios_AllSKUsLoadedWithTheirRows()
        {
            var prod = new Producto { Codigo = U(), Nombre = "Prod " + U() };
            SKUEmpresa a = Sku(prod), b = Sku(new Producto { Codigo = U(), Nombre = "Otro" });
            // padre prices a at 100 and b at 50. hija, based on padre, prices only a, at 120.
            var padre = Lista(null, (a, 100m), (b, 50m));
            var hija = Lista(padre, (a, 120m));
            var data = F.GetListaPreciosWithAllSKUsLoaded(hija.ID, true, null, false);
            // hija loads one entry per SKU priced in it or in its base: a and b.
            Assert.Equal(2, data.Precios.Count);
            Assert.Equal(prod.Codigo, data.Precios[a.ID].SKUEmpresa.ProductoCodigo);
            Assert.Equal(a.ID, data.Precios[a.ID].SKUEmpresa.ID);
            // b has no price of its own in hija, so its entry is inherited, and its real price
            // read from the base list is padre's 50.
            Assert.True(data.Precios[b.ID].EsHeredado);
            Assert.Equal(b.ID, data.Precios[b.ID].SKUEmpresa.ID);
            Assert.Equal(50m, F.GetPrecioRealSKUEmpresa(data.ListaPrecioBase, b.ID));
            // A list with no base and no prices loads no entries.
            Assert.Empty(F.GetListaPreciosWithAllSKUsLoaded(Lista(null).ID, false, null, true).Precios);
        }
            [Fact]
        public void EdicionPrecios_LoadsPricesOfEachListWithTaxAndCategoryValues()
        {
            var cat = new CategoriaProducto { Codigo = U(), Nombre = "Color" };
            F.SaveObject(cat);
            var rojo = new ValorCategoria { Codigo = U(), Valor = "Rojo", Categoria = cat };
            F.SaveObject(rojo);
            var iva = new Impuesto { Codigo = U(), Nombre = "IVA", Tasa = 22 };
            F.SaveObject(iva);
            var prod = new Producto { Codigo = U(), Nombre = "Prod " + U() };
            var pe = new ProductoEmpresa { Producto = prod, ImpuestoIVA = iva };
            // Ties the product to company 1, the seeded company.
            pe.SetFK("IDEmpresa", 1);
            var sku = new SKU { Producto = prod, Codigo = U() };
            sku.Valores.Add(rojo);
            var a = new SKUEmpresa { ProductoEmpresa = pe, SKU = sku };
            F.SaveObject(a);
            var b = Sku(new Producto { Codigo = U(), Nombre = "Otro" });
            var padre = Lista(null, (a, 100m));
            var hija = Lista(padre);
            var skus = F.GetSKUsEmpresaByFilter(new ProductoFilterParam { IDsProducto = new[] { prod.ID, b.SKU.Producto.ID }.ToList() }, listAll: true);
            // Two SKUs in two lists give the four rows asserted below, one per SKU and list pair.
            var precios = F.GetPreciosSKU(skus, new[] { padre.GetEntityID(), hija.GetEntityID() }.ToList());
            // b has no price in either list: 0, nothing stored; a has its own in padre and inherits it in hija
            Assert.Equal(4, precios.Count);
            Assert.All(precios.Where(x => x.IDSKUEmpresa == b.ID), x => Assert.Equal((0m, 0L, false), (x.Precio, x.IDPrecioSKU, x.EsHeredado)));
            precios = precios.Where(x => x.IDSKUEmpresa == a.ID).ToList();
            Assert.False(precios.Single(x => x.IDListaPrecio == padre.ID).EsHeredado);
            var heredado = precios.Single(x => x.IDListaPrecio == hija.ID);
            Assert.True(heredado.EsHeredado);
            Assert.Equal(100m, heredado.Precio);
            // The inherited row still carries the SKU's tax rate of 22 and its category value. b,
            // which has no value in the category, gives a null IDValor.
            Assert.Equal(22d, heredado.SKU.ImpuestoTasa);
            Assert.Equal(rojo.ID, heredado.SKU.GetValorCategoria(cat.ID).IDValor);
            Assert.Null(skus.Single(x => x.ID == b.ID).GetValorCategoria(cat.ID).IDValor);
            // saving the inherited price makes it the list's own
            heredado.Precio = 90m;
            // Saving the inherited row stores 90 as hija's own price and leaves padre's 100
            // untouched.
            F.SaveEdicionPrecios(new[] { heredado }.ToList());
            var data = F.GetListaPreciosWithAllSKUsLoaded(hija.ID, true, null, false);
            Assert.False(data.Precios[a.ID].EsHeredado);
            Assert.Equal(90m, F.GetPrecioRealSKUEmpresa(data, a.ID));
            Assert.Equal(100m, F.GetPrecioRealSKUEmpresa(data.ListaPrecioBase, a.ID));
        }
    }
}
