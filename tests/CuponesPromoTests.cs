/*
 * Generates a batch of coupons for an amount in a new currency, then finds them by text, by number
 * and by date ranges. It also checks the coupon number with its control digits, and the inputs
 * generation rejects.
 */
using System;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The facade path of CuponPromoSelection: bulk generation and the search filters.</summary>
    [Collection("db")]
    public class CuponesPromoTests
    {
        readonly ServerFacade F;
        public CuponesPromoTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// The first eight hex characters of a new GUID, making the coupon text unique.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void CuponPromoSelection_GeneraYBuscaCupones()
        {
            var moneda = new Moneda { Codigo = U(), Nombre = "Peso" };
            F.SaveObject(moneda);
            string texto = "Promo " + U();
            var vence = new DateTime(2031, 1, 31);
            // Three coupons of 150, valid from the given start day until expiry.
            var cupones = F.GenerarCupononesPorMonto(texto, vence, new EntityID<Moneda>(moneda.ID), 150m, new DateTime(2030, 6, 1), 3);
            Assert.Equal(3, cupones.Count);

            var porTexto = F.GetCuponesPromoByFilter(null, texto, null, null, null, null, null, null);
            // The search by text returns exactly the generated coupons, in the same order.
            Assert.Equal(cupones.Select(c => c.ID), porTexto.Select(c => c.ID));
            Assert.All(porTexto, c => { Assert.Equal(150m, c.Monto); Assert.Equal("Peso", c.Moneda); Assert.Null(c.FechaUso); });

            // The screen finds a coupon by its number, as the coupon shows it.
            var numero = porTexto[1].CodigoEncriptado;
            var porNumero = F.GetCuponesPromoByFilter(CuponPromo.GetIDFromCodigo(numero), null, null, null, null, null, null, null);
            Assert.Equal(cupones[1].ID, porNumero.Single().ID);

            // Expiry on or after the day following the real expiry excludes every coupon.
            Assert.Empty(F.GetCuponesPromoByFilter(null, texto, null, null, vence.AddDays(1), null, null, null));
            // Ranges that start and end on the same day still match, so both bounds are inclusive.
            Assert.Equal(3, F.GetCuponesPromoByFilter(null, texto, new DateTime(2030, 6, 1), new DateTime(2030, 6, 1), null, vence, null, null).Count);
        }

        [Fact]
        public void CuponPromo_NumeroConDigitosDeControl()
        {
            var codigo = CuponPromo.GetCodigo(1234);
            Assert.Equal(1234, CuponPromo.GetIDFromCodigo(codigo));
            // Changing the last two digits breaks the control digits, so no ID is returned.
            Assert.Null(CuponPromo.GetIDFromCodigo("1234" + (codigo.EndsWith("00") ? "01" : "00")));
            // Non-numeric text returns null rather than throwing.
            Assert.Null(CuponPromo.GetIDFromCodigo("abc"));
        }

        [Fact]
        public void GenerarCupones_RechazaDatosInvalidos()
        {
            var moneda = new EntityID<Moneda>(1);
            // Rejected in turn: a count of zero, an amount of zero, and a start date after expiry.
            Assert.Throws<BusinessException>(() => F.GenerarCupononesPorMonto("x", DateTime.Today.AddDays(5), moneda, 10, null, 0));
            Assert.Throws<BusinessException>(() => F.GenerarCupononesPorMonto("x", DateTime.Today.AddDays(5), moneda, 0, null, 1));
            Assert.Throws<BusinessException>(() => F.GenerarCupononesPorMonto("x", new DateTime(2030, 1, 1), moneda, 10, new DateTime(2030, 2, 1), 1));
        }
    }
}
