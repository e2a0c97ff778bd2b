/*
 * Tests per-branch stock levels. Nuevo builds a color category with red and blue values, a
 * quality, a product with one SKU per color in that quality, and two branches. Levels are passed
 * as three SKUNivelStock rows (minimum, reorder point, maximum) holding values per branch.
 * SaveConfiguracionNivelStock writes them for every SKU that the ProductoFilterParam selects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>SKU stock levels per branch (ConfiguracionStocks): saved for the SKUs of a filter and reloaded.</summary>
    [Collection("db")]
    public class ConfiguracionStocksTests
    {
        /// <summary>
        /// G is the fixture facade used to build data; F is opened as Admin for company 1 and used
        /// for the stock calls.
        /// </summary>
        readonly ServerFacade G, F;

        public ConfiguracionStocksTests(DbFixture db)
        {
            G = db.Facade;
            F = new ServerFacade("Admin", StringUtils.EncryptMD5("TEST"), G.GetObjectByID<Empresa>(1), null, false, null);
        }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        // A product with a red and a blue SKU in one quality, and two branches.
        (Producto p, Calidad cal, ValorCategoria rojo, SKUEmpresa sRojo, SKUEmpresa sAzul, List<Sucursal> sucs) Nuevo()
        {
            var color = new CategoriaProducto { Codigo = U(), Nombre = "Color" };
            var rojo = new ValorCategoria { Codigo = "R", Valor = "Rojo", Categoria = color };
            var azul = new ValorCategoria { Codigo = "A", Valor = "Azul", Categoria = color };
            G.SaveObject(rojo); G.SaveObject(azul);
            var cal = new Calidad { Codigo = U(), Nombre = "Primera" };
            G.SaveObject(cal);
            var ug = new UnidadGestion { Codigo = U(), Nombre = "Ropa", Nivel = 1 };
            G.SaveObject(ug);
            var p = new Producto { Codigo = "S" + U(), Nombre = "Remera", UnidadGestion = ug };
            var r = new SKU { Codigo = p.Codigo + "R", Producto = p }; r.Valores.Add(rojo);
            var a = new SKU { Codigo = p.Codigo + "A", Producto = p }; a.Valores.Add(azul);
            p.SKUs.Add(r); p.SKUs.Add(a);
            var pe = new ProductoEmpresa { IDEmpresa = 1 };
            var sr = new SKUEmpresa { SKU = r, Calidad = cal };
            var sa = new SKUEmpresa { SKU = a, Calidad = cal };
            pe.SKUsEmpresa.Add(sr); pe.SKUsEmpresa.Add(sa);
            p.ProductosEmpresa.Add(pe);
            G.SaveObject(p);
            var sucs = new[] { "N", "S" }.Select(x => new Sucursal { Codigo = U().Substring(0, 6), Nombre = x, DescripcionAbreviada = x, IDEmpresa = 1 }).ToList();
            sucs.ForEach(s => G.SaveObject(s));
            return (p, cal, rojo, sr, sa, sucs);
        }

        static List<SKUNivelStock> Niveles(List<Sucursal> sucs, params double[] minPedMax)
        {
            // Builds the rows in the order minimum, reorder point, maximum for both branches,
            // filling only the first branch. For example, (2, 5, 10) gives sucs[0] a minimum of 2,
            // a reorder point of 5 and a maximum of 10.
            var data = new[] { SKUNivelStockType.StockMinimo, SKUNivelStockType.PuntoPedido, SKUNivelStockType.StockMaximo }
                .Select(t => new SKUNivelStock(t, sucs)).ToList();
            for (int i = 0; i < 3; i++) data[i].Data[sucs[0]] = minPedMax[i];
            return data;
        }

        [Fact]
        public void NivelStock_SavedForFilteredSKUsAndReloaded()
        {
            var d = Nuevo();
            var filter = new ProductoFilterParam { IDProducto = d.p.ID, Calidad = d.cal };
            // Product, quality and the red value together select only the red SKU.
            filter.Filters.Add(d.rojo);
            Assert.Equal(d.sRojo.ID, Assert.Single(F.GetSKUsEmpresaByFilter(filter)).ID);
            F.SaveConfiguracionNivelStock(filter, Niveles(d.sucs, 2, 5, 10), null, null);
            // Saving again updates the same rows.
            F.SaveConfiguracionNivelStock(filter, Niveles(d.sucs, 3, 6, 12), null, null);

            var sku = F.GetSKUEmpresaByID(d.sRojo.GetEntityID(), false, true, null, false);
            // Both branches get a row even though only the first was filled.
            Assert.Equal(2, sku.Sucursales.Count);
            var n = sku.Sucursales.Single(x => x.Sucursal.ID == d.sucs[0].ID);
            Assert.Equal((3d, 6d, 12d), (n.StockMinimo.Value, n.PuntoPedido.Value, n.StockMaximo.Value));
            // The unfilled branch reads back a maximum of 0.
            Assert.Equal(0d, sku.Sucursales.Single(x => x.Sucursal.ID == d.sucs[1].ID).StockMaximo);
            // The blue SKU was outside the filter and has no levels.
            Assert.Empty(F.GetSKUEmpresaByID(d.sAzul.GetEntityID(), false, true).Sucursales);
        }

        [Fact]
        public void NivelStock_ReadByReplenishment()
        {
            // The levels set here are the rows ReposicionLocales reads for its stock-configuration suggestion.
            var d = Nuevo();
            var filter = new ProductoFilterParam { IDProducto = d.p.ID, Calidad = d.cal };
            filter.Filters.Add(d.rojo);
            F.SaveConfiguracionNivelStock(filter, Niveles(d.sucs, 2, 5, 10), null, null);
            // Reading by SKU and branch IDs returns the one saved row.
            var n = Assert.Single(F.GetSKUsSucursal(new List<long> { d.sRojo.ID }, new List<long> { d.sucs[0].ID }));
            Assert.Equal((2d, 5d, 10d), (n.StockMinimo.Value, n.PuntoPedido.Value, n.StockMaximo.Value));
        }

        [Fact]
        public void NivelStock_IncompleteFilterIsRefused()
        {
            var d = Nuevo();
            // A null filter is refused before anything is saved.
            Assert.Throws<BusinessException>(() => F.SaveConfiguracionNivelStock(null, Niveles(d.sucs, 1, 1, 1), null, null));
        }
    }
}
