/*
 * Tests card coupon reconciliation. Coupon files are written to a temporary folder and read with
 * LeerArchivosConciliacion, while card payments are inserted into Factura and FacturaMedioPago by
 * plain SQL. GetCuponesConciliacion returns a pair: Item1 holds the coupons and Item2 the
 * payments, filtered by reconciliation type and card. SaveConciliacion saves its first list and
 * deletes its second. Each test creates its own card, so filtering by that card isolates its rows
 * in the shared database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>Card coupon reconciliation (ConciliacionTC).</summary>
    [Collection("db")]
    public class ConciliacionTCTests
    {
        readonly ServerFacade F;
        public ConciliacionTCTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// Uses the same unique-suffix helper as PreciosTestData.
        /// </summary>
        static string U() => PreciosTestData.U();

        /// <summary>
        /// Runs SQL through ExecuteSelectSQL and reads row 0, column 0 as a long. With INSERT …
        /// RETURNING this gives the new key.
        /// </summary>
        long Scalar(string sql) => Convert.ToInt64(F.ExecuteSelectSQL(sql).Rows[0][0]);

        TarjetaCredito Tarjeta()
        {
            // Card with a unique code; SaveObject assigns the ID that Pago and Buscar filter on.
            var t = new TarjetaCredito { Codigo = "TC" + U(), Nombre = "Tarjeta" };
            F.SaveObject(t);
            return t;
        }

        static string Carpeta(params (string nombre, string[] lineas)[] archivos)
        {
            // New folder under the system temp path for each call, so each read sees only the
            // files written here.
            var dir = Path.Combine(Path.GetTempPath(), "cupones" + U());
            Directory.CreateDirectory(dir);
            foreach (var a in archivos) File.WriteAllLines(Path.Combine(dir, a.nombre), a.lineas);
            return dir;
        }

        // A card payment of an invoice of branch 1 in UYU on the date.
        long Pago(TarjetaCredito t, DateTime fecha, decimal monto, string nro, string aut)
        {
            // Invoice with only its date (formatted yyyy-MM-dd), branch 1 and currency 1; returns
            // IDFactura.
            var fac = Scalar($"INSERT INTO \"Factura\" (\"FechaDocumento\", \"IDSucursal\", \"IDMoneda\") VALUES ('{fecha:yyyy-MM-dd}', 1, 1) RETURNING \"IDFactura\"");
            // Payment line of that invoice with the card, card number and authorization that
            // coupons are matched against; returns IDFacturaMedioPago.
            return Scalar($"INSERT INTO \"FacturaMedioPago\" (\"IDFactura\", \"Importe\", \"IDTarjetaCredito\", \"NroTarjeta\", \"Autorizacion\") VALUES ({fac}, {monto}, {t.ID}, '{nro}', '{aut}') RETURNING \"IDFacturaMedioPago\"");
        }

        /// <summary>
        /// Only the types and the one card are passed; every other filter is null.
        /// </summary>
        Tuple<List<CuponesConciliacion>, List<CuponesConciliacion>> Buscar(TarjetaCredito t, params TipoConciliacion[] tipos)
            => F.GetCuponesConciliacion(tipos.ToList(), null, null, null, new List<TarjetaCredito> { t }, null, null, null);

        [Fact]
        public void LeerArchivos_StoresCouponsOnceByFile_AndDeletesByFile()
        {
            var t = Tarjeta();
            var suc = F.GetObjectByID<Sucursal>(1);
            var codigo = "COM" + U();
            // Gives branch 1 a fresh CodigoValidacionTC so that the Comercio column of the first
            // data line matches it. RETURNING 1 lets the update run through ExecuteSelectSQL.
            F.ExecuteSelectSQL($"UPDATE \"Sucursal\" SET \"CodigoValidacionTC\" = '{codigo}' WHERE \"IDSucursal\" = 1 RETURNING 1");
            // A header and two lines. The first uses a comma decimal "150,50", UYU and the branch
            // code. The second has another date layout, no currency and an unknown commerce.
            var dir = Carpeta(("a" + U() + ".csv", new[] { "Fecha;Tarjeta;Nro;Cuotas;Aut;Moneda;Monto;Comercio", $"01/03/2026;X;4111;1;A1;UYU;150,50;{codigo}", $"2026-03-02;X;4222;3;A2;;99;OTRO" }));
            Assert.Equal(2, F.LeerArchivosConciliacion(t, F.GetDllsConciliacionTC().First(), dir, false));
            // Reading the same folder again with the CSV format stores nothing, so a file already
            // imported is not stored twice.
            Assert.Equal(0, F.LeerArchivosConciliacion(t, new CuponesCSVConciliacion(), dir, false));

            var cupones = Buscar(t, TipoConciliacion.Sin_Conciliar).Item1;
            // The line whose commerce matched gets branch 1 and currency 1, and the other gets
            // null for both. Both carry t's code even though the card column says X.
            Assert.Equal(new[] { (150.50m, (long?)1, (long?)1, t.Codigo), (99m, (long?)null, (long?)null, t.Codigo) },
                cupones.Select(x => (x.Monto.Value, x.IDSucursal, x.IDMoneda, x.TarjetaCodigo)));
            // Deleting by the import file name removes both coupons read from it.
            Assert.Equal(2, F.EliminarArchivoConciliacion(cupones[0].ArchivoImportacion));
            Assert.Empty(Buscar(t, TipoConciliacion.Sin_Conciliar).Item1);
        }

        [Fact]
        public void LeerArchivos_BadLinesMissingDataAndUnknownCard_Refused()
        {
            var t = Tarjeta();
            var fmt = new CuponesCSVConciliacion();
            // The instalments column holds "uno" instead of a number, and the error must name the
            // file and the line.
            var malo = Carpeta(("m.csv", new[] { "01/03/2026;X;4111;uno;A1;UYU;10;C" }));
            var ex = Assert.Throws<BusinessException>(() => F.LeerArchivosConciliacion(t, fmt, malo, false));
            Assert.Contains("m.csv, línea 1", ex.Message);
            // Refused with no card and false, with no format, and with a folder that does not
            // exist.
            Assert.Throws<BusinessException>(() => F.LeerArchivosConciliacion(null, fmt, malo, false));
            Assert.Throws<BusinessException>(() => F.LeerArchivosConciliacion(t, null, malo, false));
            Assert.Throws<BusinessException>(() => F.LeerArchivosConciliacion(t, fmt, malo + "x", false));
            var desconocida = Carpeta(("d.csv", new[] { "01/03/2026;NOEXISTE" + U() + ";4111;1;A1;UYU;10;C" }));
            // With no card and true the card comes from the second column, so an unknown code is
            // refused.
            Assert.Throws<BusinessException>(() => F.LeerArchivosConciliacion(null, fmt, desconocida, true));
            var moneda = Carpeta(("e.csv", new[] { $"01/03/2026;{t.Codigo};4111;1;A1;ZZZ;10;C" }));
            Assert.Throws<BusinessException>(() => F.LeerArchivosConciliacion(null, fmt, moneda, true));
            // None of the refused reads left a coupon for t.
            Assert.Empty(Buscar(t, TipoConciliacion.Sin_Conciliar).Item1);
        }

        [Fact]
        public void Conciliar_CouponLinkedToPayment_SavedAndListedByType_PaymentOnlyOnce()
        {
            var t = Tarjeta();
            // Two identical lines, so the single payment can reconcile only one of them.
            var dir = Carpeta(("c.csv", new[] { $"05/03/2026;{t.Codigo};4111;1;AUT9;UYU;200;C", $"05/03/2026;{t.Codigo};4111;1;AUT9;UYU;200;C" }));
            F.LeerArchivosConciliacion(null, new CuponesCSVConciliacion(), dir, true);
            var idPago = Pago(t, new DateTime(2026, 3, 5), 200, "4111", "AUT9");
            var (cupones, pagos) = Buscar(t, TipoConciliacion.Sin_Conciliar);
            var pago = Assert.Single(pagos);
            // EsPago marks the row as a payment from Item2.
            Assert.Equal((idPago, 200m, "AUT9", true), (pago.IDFacturaMedioPago.Value, pago.Monto.Value, pago.Autorizacion, pago.EsPago));

            cupones[0].TipoConciliacion = TipoConciliacion.Conciliado;
            cupones[0].IDFacturaMedioPago = idPago;
            cupones[0].IDUsuarioConciliacion = 1;
            F.SaveConciliacion(new List<CuponesConciliacion> { cupones[0] }, new List<CuponesConciliacion>());
            var conciliados = Buscar(t, TipoConciliacion.Conciliado);
            Assert.Equal(idPago, Assert.Single(conciliados.Item1).IDFacturaMedioPago);
            // The payment is listed as Conciliado, carrying the user of the coupon's
            // reconciliation.
            Assert.Equal((TipoConciliacion.Conciliado, (long?)1), (Assert.Single(conciliados.Item2).TipoConciliacion, conciliados.Item2[0].IDUsuarioConciliacion));
            Assert.Empty(Buscar(t, TipoConciliacion.Sin_Conciliar).Item2);

            // The same payment cannot reconcile the second coupon.
            cupones[1].TipoConciliacion = TipoConciliacion.Conciliado_Manual_Total;
            cupones[1].IDFacturaMedioPago = idPago;
            Assert.Throws<BusinessException>(() => F.SaveConciliacion(new List<CuponesConciliacion> { cupones[1] }, new List<CuponesConciliacion>()));

            // The second coupon is deleted from the screen's list.
            F.SaveConciliacion(new List<CuponesConciliacion>(), new List<CuponesConciliacion> { cupones[1] });
            // Only the reconciled coupon is left across the three types.
            Assert.Single(Buscar(t, TipoConciliacion.Conciliado, TipoConciliacion.Sin_Conciliar, TipoConciliacion.Conciliado_Manual_Total).Item1);
        }

        [Fact]
        public void Pago_SinContrapartida_MarkedAndUndone_UndoFromPaymentUnlinksCoupon()
        {
            var t = Tarjeta();
            var idPago = Pago(t, new DateTime(2026, 4, 1), 80, "4000", "X1");
            var pago = Assert.Single(Buscar(t, TipoConciliacion.Sin_Conciliar).Item2);
            // The payment itself is marked as reconciled without a counterpart, with a comment.
            pago.TipoConciliacion = TipoConciliacion.ConciliadoSinContrapartida;
            pago.Comentarios = "sin cupón";
            F.SaveConciliacion(new List<CuponesConciliacion> { pago }, new List<CuponesConciliacion>());
            var marcado = Assert.Single(Buscar(t, TipoConciliacion.ConciliadoSinContrapartida).Item2);
            Assert.Equal("sin cupón", marcado.Comentarios);

            // A coupon linked to the payment replaces its mark; undoing the payment unlinks the coupon.
            F.LeerArchivosConciliacion(t, new CuponesCSVConciliacion(), Carpeta(("p.csv", new[] { "01/04/2026;X;4000;1;X1;UYU;80;C" })), false);
            var cupon = Assert.Single(Buscar(t, TipoConciliacion.Sin_Conciliar).Item1);
            cupon.TipoConciliacion = TipoConciliacion.Conciliado;
            cupon.IDFacturaMedioPago = idPago;
            F.SaveConciliacion(new List<CuponesConciliacion> { cupon }, new List<CuponesConciliacion>());
            pago = Assert.Single(Buscar(t, TipoConciliacion.Conciliado).Item2);
            // After the coupon is linked, the payment lists as Conciliado with ID 0.
            Assert.Equal(0, pago.ID);
            pago.TipoConciliacion = TipoConciliacion.Sin_Conciliar;
            // Saving the payment as Sin_Conciliar undoes the reconciliation from the payment side.
            F.SaveConciliacion(new List<CuponesConciliacion> { pago }, new List<CuponesConciliacion>());
            var (cupones, pagos) = Buscar(t, TipoConciliacion.Sin_Conciliar);
            // The coupon is unreconciled again with its payment link cleared, and the payment is
            // listed once more.
            Assert.Null(Assert.Single(cupones).IDFacturaMedioPago);
            Assert.Single(pagos);
        }
    }
}
