/*
 * Covers minimum stock import for one product that has two SKUs, each with an internal barcode, at
 * one branch. It saves a product-level import format, parses a file with it, and imports by
 * product code. It then imports by SKU barcode and reads the results back keyed by product code
 * and by barcode. A last SKU import with an unknown barcode must throw and leave the earlier value
 * in place.
 */
using System;
using System.IO;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The minimum stock screen (Ediciones.StockMinimo) through the facade path it takes, on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class StockMinimoTests
    {
        readonly ServerFacade F;
        public StockMinimoTests(DbFixture db) { F = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void StockMinimo_ImportByProductAndSKU_ReadBack()
        {
            var prod = new Producto { Codigo = "P" + U(), Nombre = "Prod " + U() };
            var pe = new ProductoEmpresa { Producto = prod };
            pe.SetFK("IDEmpresa", 1);
            var cb1 = "CB" + U();
            var sku1 = new SKUEmpresa { ProductoEmpresa = pe, SKU = new SKU { Producto = prod, Codigo = U() } };
            sku1.CodigosBarras.Add(new CodigoBarra { CodigoBarras = cb1, EsInterno = true });
            F.SaveObject(sku1);
            var sku2 = new SKUEmpresa { ProductoEmpresa = pe, SKU = new SKU { Producto = prod, Codigo = U() } };
            sku2.CodigosBarras.Add(new CodigoBarra { CodigoBarras = "CB" + U(), EsInterno = true });
            F.SaveObject(sku2);
            var suc = new Sucursal { Codigo = "S" + U(), Nombre = "Suc " + U(), IDEmpresa = 1 };
            F.SaveObject(suc);

            // The file the screen reads, parsed with a saved product format.
            var path = Path.GetTempFileName();
            // A header line followed by one data line that sets minimum 4 for the product at the
            // branch.
            File.WriteAllLines(path, new[] { "codigo;sucursal;minimo", prod.Codigo + ";" + suc.Codigo + ";4" });
            var formato = new DataImportFormat { Name = "SM " + U(), Type = DataImportType.StockMinimoProducto, Fields = "CodigoInterno,CodigoSucursal,StockMinimo", FieldSeparator = ";" };
            F.SaveDataImportFormat(formato);
            // The format is fetched back from the store by name, so parsing uses the saved
            // version.
            var fmt = F.GetAllDataImportFormats(DataImportType.StockMinimoProducto).Single(x => x.Name == formato.Name);
            var lineas = F.ParseDataFile(path, fmt, true).Cast<ImportProductoStockMinimoSelectionData>().ToList();
            File.Delete(path);

            F.ImportacionMasivaStockMinimoProductos(lineas);
            var items = F.GetStockMinimoPorProductos(new[] { prod.Codigo }.ToList())[prod.Codigo];
            // The single product line sets minimum 4 on both of the product's SKUs at that branch.
            Assert.Equal(new double?[] { 4, 4 }, items.Select(x => x.StockMinimo));
            Assert.All(items, x => Assert.Equal(suc.Codigo, x.SucursalCodigo));

            // The SKU import changes only the first SKU, setting it to 9.
            F.ImportacionMasivaStockMinimoSKUs(new[] { new ImportSKUStockMinimoEntitySelectionData { CodigoBarras = cb1, CodigoSucursal = suc.Codigo, StockMinimo = 9 } }.ToList());
            Assert.Equal(9, F.GetStockMinimoPorSKUs(new[] { cb1 }.ToList())[cb1].Single().StockMinimo);
            var todos = F.GetAllSKUsSucursalInDataBase();
            // Both lookups key on a code and a branch code joined by an underscore. The product
            // key holds 9 for the first SKU and 4 for the second, sorted because their order is
            // not fixed.
            Assert.Equal(new double?[] { 4, 9 }, todos.DiccionarioPorProducto[prod.Codigo + "_" + suc.Codigo].Select(x => x.StockMinimo).OrderBy(x => x));
            Assert.Equal(9, todos.DiccionarioPorSKU[cb1 + "_" + suc.Codigo].Single().StockMinimo);

            // An unknown code aborts the whole import: nothing of it is written.
            Assert.Throws<BusinessException>(() => F.ImportacionMasivaStockMinimoSKUs(new[]
            {
                new ImportSKUStockMinimoEntitySelectionData { CodigoBarras = cb1, CodigoSucursal = suc.Codigo, StockMinimo = 1 },
                new ImportSKUStockMinimoEntitySelectionData { CodigoBarras = "nope" + U(), CodigoSucursal = suc.Codigo, StockMinimo = 1 },
            }.ToList()));
            // The first line of the failed batch would have set 1, yet the value is still 9, so
            // the failed import wrote nothing.
            Assert.Equal(9, F.GetStockMinimoPorSKUs(new[] { cb1 }.ToList())[cb1].Single().StockMinimo);
        }
    }
}
