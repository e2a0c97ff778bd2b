using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>SKU configuration and the article enquiry on a new product's SKUs.</summary>
    [Collection("db")]
    public class ProductoNuevoSKUsTests
    {
        readonly ServerFacade G;
        public ProductoNuevoSKUsTests(DbFixture db) { G = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        // A new product with sizes S/M and the company's row; SaveProducto makes its SKUs as "Add SKUs" does. Read as the SKU configuration reads it.
        ProductoEmpresa Nuevo(Empresa otra = null)
        {
            var ug = new UnidadGestion { Codigo = U(), Nombre = "UG", Nivel = 1 };
            G.SaveUnidadGestion(ug);
            var t = new TalleriaProducto { Codigo = U(), Nombre = "S/M" };
            t.Talles.Add(new Talle { Codigo = "S" + U(), Nombre = "S", Orden = 1 });
            t.Talles.Add(new Talle { Codigo = "M" + U(), Nombre = "M", Orden = 2 });
            G.SaveTalleriaProducto(t);
            var p = new Producto { CodigoInterno = "PI" + U(), Nombre = "Remera", UnidadGestion = ug, RequiereTalle = true, IDTalleria = t.ID };
            p.ProductosEmpresa.Add(new ProductoEmpresa { IDEmpresa = 1 });
            if (otra != null) p.ProductosEmpresa.Add(new ProductoEmpresa { IDEmpresa = otra.ID });
            G.SaveProducto(p, null, false, null, true, null);
            return G.GetProductoForEditSKUs(p.ProductosEmpresa.First(x => x.IDEmpresa == (otra?.ID ?? 1)).ID);
        }

        [Fact]
        public void ConfiguracionSKU_NewSKUs_WithCompanyRowUnitDefaultQualityAndInternalCode()
        {
            var pe = Nuevo();
            var calidad = G.GetAllEmptyObject<Calidad>().OrderBy(x => x.Codigo).First();
            Assert.Equal(2, pe.SKUsEmpresa.Count);
            // Each SKU reaches its company row (a new cost takes its company), has the default quality and its internal code.
            Assert.All(pe.SKUsEmpresa, s => Assert.Equal((pe.ID, (long?)1, calidad.ID, s.SKU.Codigo + calidad.Codigo),
                (s.ProductoEmpresa?.ID ?? 0, s.IDEmpresa, s.IDCalidad ?? 0, s.CodigoInterno?.CodigoBarras)));
            // The by-code look-up ignores case.
            Assert.Equal(pe.ID, G.GetProductoEmpresaByCodigo(pe.Producto.CodigoInterno.ToLower(), false, null)?.ID);
            // Each SKU's description, in the grid and in a component's column, names its size.
            var skus = pe.SKUsEmpresa.OrderBy(s => s.ID).ToList();
            G.SaveSKUEmpresa(skus[0], new List<SKUComponente> { new SKUComponente { Componente = skus[1], Cantidad = 1 } });
            skus = G.GetProductoForEditSKUs(pe.ID).SKUsEmpresa.OrderBy(s => s.ID).ToList();
            Assert.Equal(new[] { "Remera S", "Remera M" }, skus.Select(s => s.Descripcion));
            Assert.Equal("Remera M", skus[0].Componentes.Single().Componente.Descripcion);
        }

        [Fact]
        public void ConsultaArticulo_FindsTheNewSKUByItsInternalCode_WithItsProduct()
        {
            var se = Nuevo().SKUsEmpresa.First();
            var sku = G.GetSKUEmpersaForFacturacion(null, se.CodigoInterno.CodigoBarras, G.GetAllEmptyObject<Calidad>(), null, false);
            Assert.Equal(se.ID, sku?.ID);
            Assert.Equal(se.SKU.Producto.ID, sku.ProductoEmpresa.Producto?.ID);
        }

        [Fact]
        public void ConsultaArticulo_InternalCodeOfAProductOfTwoCompanies_FindsTheSessionCompanysSKU()
        {
            var otra = new Empresa { Nombre = "Otra " + U() };
            G.SaveObject(otra);
            var se = Nuevo(otra).SKUsEmpresa.First();
            var sesion = new ServerFacade("Admin", StringUtils.EncryptMD5("TEST"), otra, null, false, null);
            Assert.Equal(se.ID, sesion.GetSKUEmpersaForFacturacion(null, se.CodigoInterno.CodigoBarras, null, null, false)?.ID);
        }
    }
}
