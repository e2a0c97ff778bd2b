/*
 * Tests the facade calls behind the product and SKU property screens: saving, reading, replacing,
 * blanking and deleting named values, and finding SKUs that hold the same property twice. Each
 * test makes its own product, product-company and SKU rows through one helper, and property names
 * carry a unique suffix so the assertions see only this run's values. The last test parses a
 * semicolon-separated temp file into property rows without touching the database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The facade paths of MtoPropiedades and MtoPropiedadesSKU.</summary>
    [Collection("db")]
    public class PropiedadesTests
    {
        readonly ServerFacade F;
        public PropiedadesTests(DbFixture db) { F = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        SKUEmpresa NuevoSKU()
        {
            var prod = new Producto { Codigo = U(), Nombre = "Prod " + U() };
            var pe = new ProductoEmpresa { Producto = prod };
            // The product-company row is tied to company 1 by foreign key.
            pe.SetFK("IDEmpresa", 1);
            var sku = new SKUEmpresa { ProductoEmpresa = pe, SKU = new SKU { Producto = prod, Codigo = U() } };
            // One save writes the SKU row together with its new SKU, product and product-company
            // rows; the tests then use the IDs set on those objects.
            F.SaveObject(sku);
            return sku;
        }

        [Fact]
        public void MtoPropiedades_GuardaLeeYBorraValoresDeProducto()
        {
            var pe = NuevoSKU().ProductoEmpresa;
            string color = "Color" + U(), tela = "Tela" + U();
            F.SavePopiedadesProducto(new List<PropiedadProductoEdit>
            {
                new PropiedadProductoEdit { ID_ProductoEmpresa = pe.ID, Nombre_Propiedad = color, Valor_Propiedad = "Rojo" },
                new PropiedadProductoEdit { ID_ProductoEmpresa = pe.ID, Nombre_Propiedad = tela, Valor_Propiedad = "Lino" },
            });
            Assert.Contains(F.GetPropiedadesProductos(), p => p.Nombre == color);
            // The result is keyed by product-company ID and then by property name, and holds only
            // the names asked for; that is why tela is missing although it was saved.
            var asig = F.GetPropiedadesProductosAsignadas(new List<long> { pe.ID }, new List<string> { color });
            Assert.Equal("Rojo", asig[pe.ID][color]);
            Assert.False(asig[pe.ID].ContainsKey(tela));

            // A new value replaces the old one; a blank one removes the property.
            F.SavePopiedadesProducto(new List<PropiedadProductoEdit> { new PropiedadProductoEdit { ID_ProductoEmpresa = pe.ID, Nombre_Propiedad = color, Valor_Propiedad = "Azul" } });
            Assert.Equal("Azul", F.GetPropiedadesProductosAsignadas(new List<long> { pe.ID }, new List<string> { color })[pe.ID][color]);
            // A value of only a space counts as blank and removes the property, which leaves no
            // entry for the product-company at all.
            F.SavePopiedadesProducto(new List<PropiedadProductoEdit> { new PropiedadProductoEdit { ID_ProductoEmpresa = pe.ID, Nombre_Propiedad = color, Valor_Propiedad = " " } });
            Assert.Empty(F.GetPropiedadesProductosAsignadas(new List<long> { pe.ID }, new List<string> { color }));

            // Deletes the property by name, so it drops out of the list of property names.
            F.DeletePopiedadesProducto(tela);
            Assert.DoesNotContain(F.GetPropiedadesProductos(), p => p.Nombre == tela);
        }

        [Fact]
        public void MtoPropiedadesSKU_GuardaValoresDeSKUYHallaRepetidas()
        {
            var sku = NuevoSKU();
            string talle = "Largo" + U();
            F.SavePopiedadesSKU(new List<PropiedadSKUEdit> { new PropiedadSKUEdit { ID_SKUEmpresa = sku.ID, Nombre_Propiedad = talle, Valor_Propiedad = "80" } });
            Assert.Equal("80", F.GetPropiedadesSKUsAsignadas(new List<long> { sku.ID }, new List<string> { talle })[sku.ID][talle]);
            // SKU values are not product values.
            Assert.Empty(F.GetPropiedadesProductosAsignadas(new List<long> { sku.ProductoEmpresa.ID }, new List<string> { talle }));

            // A second row for the same SKU and name is written directly, which the save call
            // would not create, to build a repeat.
            var dup = new PropiedadProducto { Nombre = talle, Valor = "82", IDSKUEmpresa = sku.ID };
            F.SaveObject(dup);
            // Repeats are grouped by SKU-company ID; the group holds both values in the order 80,
            // 82.
            var g = F.GetPropiedadesSKUAsignadasRepetidas(talle).Single();
            Assert.Equal(sku.ID, g.Key);
            Assert.Equal(new[] { "80", "82" }, g.Select(x => x.Valor));
            F.DeleteObject(dup);
            Assert.Empty(F.GetPropiedadesSKUAsignadasRepetidas(talle));
            // Deleting by name also removes the SKU values.
            F.DeletePopiedadesProducto(talle);
        }

        [Fact]
        public void ImportacionDePropiedades_LeeCodigoNombreYValor()
        {
            var path = Path.GetTempFileName();
            File.WriteAllLines(path, new[] { "P1;Color;Rojo", "P2;Color;" });
            // The fields read in the order code, property name, value, split on ";".
            var formato = new DataImportFormat { Name = "p", Type = DataImportType.ProductoPropiedad, Fields = "Codigo,NombrePropiedad,ValorPropiedad", FieldSeparator = ";" };
            var filas = F.ParseDataFile(path, formato).Cast<PropiedadProductoEdit>().ToList();
            File.Delete(path);
            Assert.Equal(new[] { "P1", "P2" }, filas.Select(x => x.CodigoProducto));
            Assert.Equal("Rojo", filas[0].Valor_Propiedad);
            // An empty last field is read as null, not as an empty string.
            Assert.Null(filas[1].Valor_Propiedad);
            // A SKU row built from a product row carries the product code over as CodigoBarras.
            Assert.Equal("P1", new PropiedadSKUEdit(filas[0]).CodigoBarras);
        }
    }
}
