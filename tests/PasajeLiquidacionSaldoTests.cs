/*
 * Drives the clearance ("a liquidar") and remainder ("saldo") flags through the facade calls the
 * screen uses. The test covers massive marking by product code, grid edits at product and SKU
 * level, and the switch that keeps saldo at product level. It builds a product with two company
 * SKUs inline and gives every code a random suffix, so the shared database sees no clashes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The clearance/remainder screen (Stock.PasajeLiquidacionSaldo) through the facade path it takes, on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class PasajeLiquidacionSaldoTests
    {
        readonly ServerFacade F;
        public PasajeLiquidacionSaldoTests(DbFixture db) { F = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Saves one company SKU on its own, reaching the still unsaved product and company row
        /// through its references, with a random internal bar code.
        /// </summary>
        SKUEmpresa NuevoSKU(Producto prod, ProductoEmpresa pe)
        {
            var sku = new SKUEmpresa { ProductoEmpresa = pe, SKU = new SKU { Producto = prod, Codigo = U() } };
            sku.CodigosBarras.Add(new CodigoBarra { CodigoBarras = U(), EsInterno = true });
            F.SaveObject(sku);
            return sku;
        }

        [Fact]
        public void PasajeLiquidacionSaldo_MassiveAndGridEdits_AndSaldoLevel()
        {
            var prod = new Producto { Codigo = "PL" + U(), Nombre = "Prod " + U() };
            var pe = new ProductoEmpresa { Producto = prod };
            // The company is set by foreign-key name, not through an entity reference.
            pe.SetFK("IDEmpresa", 1);
            var s1 = NuevoSKU(prod, pe);
            var s2 = NuevoSKU(prod, pe);
            var otro = "NO" + U();

            // File import: the codes found come back; the others are reported as not found.
            Assert.Equal(new[] { prod.Codigo }, F.PasajeMasivoLiquidacion(new List<string> { prod.Codigo, otro }, 1));
            Assert.Equal(new[] { prod.Codigo }, F.PasajeMasivoSaldo(new List<string> { prod.Codigo, otro }, 1));
            // Company 999999 has no such product, so the result is empty.
            Assert.Empty(F.PasajeMasivoSaldo(new List<string> { prod.Codigo }, 999999));
            Assert.True(F.GetObjectByID<ProductoEmpresa>(pe.ID).ALiquidar);
            // Massive saldo marks every SKU of the product, not the product row alone.
            Assert.All(new[] { s1, s2 }, s => Assert.True(F.GetObjectByID<SKUEmpresa>(s.ID).EsSaldo));

            // Grid edits: the product row clears both flags, then one SKU is marked again.
            F.PasajeLiquidacionSaldo(new List<ProductoEmpresaSelectionData> { new ProductoEmpresaSelectionData { ID = pe.ID, ALiquidar = false, EsSaldo = false, EsSaldoOriginal = true } });
            F.PasajeLiquidacionSaldo(new List<SKUEmpresaSelectionData> { new SKUEmpresaSelectionData { ID = s2.ID, EsSaldo = true } });
            Assert.False(F.GetObjectByID<ProductoEmpresa>(pe.ID).ALiquidar);
            Assert.Equal(new[] { false, true }, new[] { s1, s2 }.Select(s => F.GetObjectByID<SKUEmpresa>(s.ID).EsSaldo));
            // Ticking only "a liquidar" leaves each SKU's saldo as it is.
            F.PasajeLiquidacionSaldo(new List<ProductoEmpresaSelectionData> { new ProductoEmpresaSelectionData { ID = pe.ID, ALiquidar = true } });
            Assert.Equal(new[] { false, true }, new[] { s1, s2 }.Select(s => F.GetObjectByID<SKUEmpresa>(s.ID).EsSaldo));

            // Returns the company row reloaded with its product and SKUs, which the next asserts
            // read.
            var upd = F.UpdateProductoEmpresaSaldoNivelProducto(pe.GetEntityID(), true);
            Assert.True(upd.SaldoNivelProducto);
            Assert.Equal(prod.Codigo, upd.Producto.Codigo);
            Assert.Equal(new[] { s1.ID, s2.ID }.OrderBy(x => x), upd.SKUsEmpresa.Select(x => x.ID).OrderBy(x => x));
            // The cast is needed because CreateSelectionDataFromEntity returns the base selection
            // type.
            var row = (SKUEmpresaSelectionData)new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(upd.SKUsEmpresa.Single(x => x.ID == s2.ID));
            Assert.Equal((prod.Codigo, true, s2.CodigoInterno.CodigoBarras), (row.ProductoCodigo, row.EsSaldo, row.CodigoInterno));
        }
    }
}
