/*
 * Checks GetSaldoCaja, the register balance for one currency, payment medium and register at a
 * given moment. It sums positive and negative movements from the latest opening at or before that
 * moment, leaving out other payment media. A movement exactly at the moment counts. Before any
 * opening, the earlier movements still count.
 */
using System;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The register balance ConsultaMovimientosCaja opens (SaldoCaja).</summary>
    [Collection("db")]
    public class SaldoCajaTests
    {
        readonly ServerFacade F;
        public SaldoCajaTests(DbFixture db) { F = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void SaldoCaja_SignedMovementsSinceLastOpening()
        {
            var dia = new DateTime(2026, 4, 2, 9, 0, 0);
            var caja = new Caja { NombreCaja = "C" + U() };
            caja.SetFK("IDSucursal", 1);
            var moneda = new Moneda { Codigo = U(), Nombre = "M" };
            var medio = new TipoMedioPago { Codigo = U(), Nombre = "Efectivo" };
            var entra = new TipoMovimientoCaja { Codigo = U(), Descripcion = "Ingreso", Signo = Signo.Positivo };
            var sale = new TipoMovimientoCaja { Codigo = U(), Descripcion = "Egreso", Signo = Signo.Negativo };
            // The opening at 9:00 also saves the new register, attached to branch 1.
            F.SaveObject(new ArqueoCaja { Fecha = dia, EsApertura = true, Caja = caja });
            // Every movement shares the currency and register. Its sign comes from its movement
            // type and its medium defaults to cash.
            void Mov(int horas, decimal monto, TipoMovimientoCaja t, TipoMedioPago mp = null) =>
                F.SaveObject(new MovimientoCaja { Fecha = dia.AddHours(horas), Monto = monto, TipoMovimientoCaja = t, TipoMedioPago = mp ?? medio, Moneda = moneda, Caja = caja });
            Mov(-1, 500, entra);          // before the opening
            Mov(1, 100, entra);
            Mov(2, 30, sale);
            Mov(2, 70, entra, new TipoMedioPago { Codigo = U(), Nombre = "Otro" });
            Mov(5, 40, entra);            // after the moment asked

            // At 12:00: 100 in less 30 out = 70. The 500 before the opening and the 70 in another
            // medium do not count.
            Assert.Equal(70m, F.GetSaldoCaja(moneda.GetEntityID(), medio.GetEntityID(), caja.GetEntityID(), dia.AddHours(3)));
            // At 14:00 the movement made at that exact hour is included: 70 + 40 = 110.
            Assert.Equal(110m, F.GetSaldoCaja(moneda.GetEntityID(), medio.GetEntityID(), caja.GetEntityID(), dia.AddHours(5)));
            // Before the opening, the 500 of 8:00 is the balance.
            Assert.Equal(500m, F.GetSaldoCaja(moneda.GetEntityID(), medio.GetEntityID(), caja.GetEntityID(), dia.AddMinutes(-30)));
        }
    }
}
