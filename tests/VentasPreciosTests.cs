/*
 * Each test builds its own SKUs, invoices, branches or cash movements through the facade on the
 * shared database fixture, then checks the figures that the facade or a report gives back. Random
 * codes, invoice series and far-future days keep one run's rows out of another run's filters. The
 * invoice test checks that the VAT subledger lines agree with the retail sales text files written
 * to a temporary folder. The cash test passes filtered movements into a report object, and the
 * price list test checks that a price typed with VAT is stored as its net part.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IPoint.Common.BL.ParamObjects;
using IPoint.Entities;
using IPoint.Reports.ReportesLegales;
using IPoint.Server.BL;
using Xunit;
using static BeldeVik.Tests.PreciosTestData;

namespace BeldeVik.Tests
{
    /// <summary>The legal reports' figures and the VAT of SKUs added to a price list, on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class VentasPreciosTests
    {
        readonly ServerFacade F;
        public VentasPreciosTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// Builds a SKU through Sku(F), gives its product a new VAT tax with a unique code and the
        /// given rate, and saves the product so that invoice lines and price list rows read that
        /// rate afterwards.
        /// </summary>
        SKUEmpresa SkuConIva(decimal tasa)
        {
            var s = Sku(F);
            s.ProductoEmpresa.ImpuestoIVA = new Impuesto { Codigo = U(), Nombre = "IVA " + tasa, Tasa = tasa };
            F.SaveObject(s.ProductoEmpresa);
            return s;
        }

        [Fact]
        public void SubdiarioIVA_Y_VentasMinoristas_FromTheInvoicesStoredTotalsAndTaxes()
        {
            SKUEmpresa a = SkuConIva(22), b = SkuConIva(10);
            var lista = Lista(F, null, (a, 100m), (b, 50m));
            var suc = F.GetObjectByID<Sucursal>(1);
            // A random day among about 10000 from 2050 on keeps this run's invoices apart from
            // earlier runs on the same database.
            var dia = new DateTime(2050, 1, 1).AddDays(new Random().Next(10000));
            // The five-character series is the prefix the assertions later use to pick this test's
            // lines out of the report output.
            string serie = U().Substring(0, 5);
            // Lines are built by the same facade calls the retail invoice uses and are priced from
            // lista; the line discount is set afterwards, and totals are computed before saving
            // because the reports read the stored totals and taxes.
            Factura Nueva(int numero, decimal descuento, params (SKUEmpresa sku, decimal cantidad, decimal dtoLinea)[] lineas)
            {
                // Adding the invoice number as hours keeps both invoices inside the day and in
                // number order.
                var f = new Factura { FechaDocumento = dia.AddHours(numero), Sucursal = suc, SerieInterna = serie, NumeroInterno = numero, Descuento = descuento };
                foreach (var l in lineas)
                {
                    var linea = F.CreateLineaFacturaRetail(F.GetSKUEmpersaForFacturacion(l.sku.GetEntityID(), null, null, null, false), l.cantidad, null, null, lista, suc, null, null, false, null);
                    linea.Descuento = l.dtoLinea;
                    f.Lineas.Add(linea);
                }
                F.CalculateFacturaTotals(f);
                F.SaveObject(f);
                return f;
            }
            // 100 - 10% = 90 + 22% = 109.80; (200 + 50) - 5% = 237.50, + 22% of 190 (41.80) + 10% of 47.50 (4.75) = 284.05.
            Nueva(1, 0, (a, 1, 10));
            Nueva(2, 5, (a, 2, 0), (b, 1, 0));

            // The query covers the whole day, so lines are narrowed to comprobantes that start
            // with this test's series.
            var lineas = F.GetSubdiarioIVALineas(dia, dia.AddDays(1), 1).Where(x => x.Comprobante.StartsWith(serie + "-"));
            // Invoice 1 has 90 net and 22% of it, 19.80; invoice 2's 46.55 is 41.80 plus 4.75, so
            // 237.50 plus 46.55 gives 284.05.
            Assert.Equal(new[] { (90m, 19.8m, 109.8m), (237.5m, 46.55m, 284.05m) }, lineas.Select(x => (x.Neto, x.IVA, x.Total)));

            // A uniquely named temporary folder receives the generated files, and the finally
            // block deletes it even when an assertion fails.
            string dir = Path.Combine(Path.GetTempPath(), "reginfo_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                F.GenerateVentasMinoristasReport(dia, dia.AddDays(1), dir);
                // Invoice 2's line is found by the series plus its number padded to 20 digits, and
                // its total 284.05 appears as the 15-digit cent amount 000000000028405 followed by
                // "2".
                Assert.Contains(File.ReadAllLines(Path.Combine(dir, "REGINFO_CV_VENTAS_CBTE.txt")), x => x.Contains(serie + "2".PadLeft(20, '0')) && x.EndsWith("000000000028405" + "2"));
                // Each rate line, past its first 25 characters, holds net and tax as 15-digit cent
                // amounts around a four-digit rate in hundredths; invoice 2 gives two lines, 47.50
                // at 10% with 4.75 and 190.00 at 22% with 41.80.
                var alicuotas = File.ReadAllLines(Path.Combine(dir, "REGINFO_CV_VENTAS_ALICUOTAS.txt")).Where(x => x.StartsWith(serie)).ToList();
                Assert.Equal(new[] { "000000000009000" + "2200" + "000000000001980", "000000000004750" + "1000" + "000000000000475", "000000000019000" + "2200" + "000000000004180" },
                             alicuotas.Select(x => x.Substring(25)));
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void SubdiarioIngresosEgresos_WithdrawalIsAnExpense_RegisterOnlyMovementsInTheirBranch()
        {
            var dia = new DateTime(2050, 1, 1).AddDays(new Random().Next(10000));
            var suc = new Sucursal { Codigo = U().Substring(0, 6), Nombre = "Suc " + U(), DescripcionAbreviada = "S", IDEmpresa = 1 };
            var caja = new Caja { NombreCaja = "Caja " + U(), Sucursal = suc };
            F.SaveObject(caja);
            var venta = new TipoMovimientoCaja { Codigo = U(), Descripcion = "Venta", Signo = Signo.Positivo };
            var retiro = new TipoMovimientoCaja { Codigo = U(), Descripcion = "Retiro", Signo = Signo.Negativo };
            // The three movements differ on purpose: the first has only the branch, the second has
            // branch and box, and the withdrawal has only the box.
            F.SaveObject(new MovimientoCaja { Fecha = dia.AddHours(9), Monto = 300, TipoMovimientoCaja = venta, Sucursal = suc });
            F.SaveObject(new MovimientoCaja { Fecha = dia.AddHours(10), Monto = 200, TipoMovimientoCaja = venta, Sucursal = suc, Caja = caja });
            F.SaveObject(new MovimientoCaja { Fecha = dia.AddHours(11), Monto = 500, TipoMovimientoCaja = retiro, Caja = caja });

            // Movements are filtered by the new branch, so the withdrawal is listed only through
            // its box's branch.
            var movimientos = F.GetMovimientosCajaByFilter(dia, dia.AddDays(1), null, null, null, suc.GetEntityID(), (decimal?)null, null, true);
            var report = new SubdiarioIngresosEgresosCaja(1) { DataSource = new List<MovimientosCajaSubdiarioData> { new MovimientosCajaSubdiarioData { Movimientos = movimientos } } };
            // A positive type puts its amount in column 5 and zero in column 6, and a negative
            // type does the reverse, so the 500 withdrawal shows as an expense.
            Assert.Equal(new[] { ("Venta", 300m, 0m), ("Venta", 200m, 0m), ("Retiro", 0m, 500m) },
                         report.Filas().Select(x => ((string)x[2], (decimal)x[5], (decimal)x[6])));
            // The Sucursal of a listed movement is the branch name, even for the withdrawal that
            // was saved with a box and no branch.
            Assert.Equal(suc.Nombre, movimientos.Last().Sucursal);
        }

        [Fact]
        public void ListaPrecios_AddedSKU_PriceWithVATTypedIsStoredWithoutIt()
        {
            var sku = SkuConIva(22);
            // What the list editor's "Agregar" builds for each SKU picked.
            var item = F.GetSKUsEmpresaForListaPrecio(new List<long> { sku.ID }).Single();
            var fila = new PrecioSKUObject(new PrecioSKUSelectionData { IDSKUEmpresa = item.ID, SKUEmpresa = new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(item) as SKUEmpresaSelectionData }, null);
            // Typing 122 with VAT at 22% must set the common price to 122 / 1.22 = 100 and keep
            // 122.
            fila.PrecioMasIVA = 122m;
            Assert.Equal((100m, 122m), (fila.PrecioComun, fila.PrecioMasIVA));
        }
    }
}
