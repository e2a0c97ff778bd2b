/*
 * Exercises the filters of the selection windows. They match a piece of a code or name regardless
 * of case, and a currency must match both filters.
 */
using System;
using System.Linq;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The facade paths of the selection windows.</summary>
    [Collection("db")]
    public class SeleccionesTests
    {
        readonly ServerFacade F;
        public SeleccionesTests(DbFixture db) { F = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void MonedaSelection_FiltraPorCodigoYNombre()
        {
            var m = new Moneda { Codigo = "M" + U(), Nombre = "Peso " + U(), Simbolo = "$" };
            F.SaveObject(m);
            // Six characters taken from inside the code, and "peso" in lower case, still find the
            // currency.
            var r = F.GetMonedasByFilters(m.Codigo.Substring(1, 6), "peso").Single(x => x.ID == m.ID);
            Assert.Equal("$", r.Simbolo);
            // The code matches but the name does not, so the currency is left out.
            Assert.DoesNotContain(F.GetMonedasByFilters(m.Codigo, "dolar-" + U()), x => x.ID == m.ID);
            F.DeleteObject(m);
        }

        [Fact]
        public void CuentaContableSelection_FiltraPorCodigo()
        {
            var c = new CuentaContable { Codigo = "CC" + U(), Nombre = "Caja", Descripcion = "Caja general" };
            F.SaveObject(c);
            // The code without its "CC" prefix. The random part is unique, so exactly one account
            // matches.
            var r = F.GetCuentasContablesByFilter(c.Codigo.Substring(2)).Single();
            Assert.Equal(c.ID, r.ID);
            Assert.Equal("Caja general", r.Descripcion);
            Assert.Empty(F.GetCuentasContablesByFilter("zz" + U()));
            F.DeleteObject(c);
        }
    }
}
