/*
 * Each test saves its own rows through the db fixture's ServerFacade and reads them back by ID, so
 * the assertions check what was stored rather than the objects passed in. Codes come from U(), and
 * nothing in this class is deleted afterwards. The colour tests go through AddValorToCategoria,
 * which parses the RGB text. The stock test builds a branch with two deposits and checks how
 * forceJoin and the include path shape what GetEmptyObjectByID loads.
 */
using System;
using System.Linq;
using IPoint.Common.BL;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The facade paths of the add-product wizard pages (sizes and colours, stock), on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class AddProductPagesTests
    {
        readonly ServerFacade F;
        public AddProductPagesTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// Returns the first 8 hex characters of a new GUID, so codes and names differ on every run
        /// even though rows from earlier runs remain.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        CategoriaProducto Color()
        {
            var c = new CategoriaProducto { Codigo = U(), Nombre = "Color" + U(), CantidadDigitos = 3 };
            F.SaveCategoria(c);
            return c;
        }

        [Fact]
        public void TallesYColores_NewColourValueStoredWithItsRGB()
        {
            var c = Color();
            var v = F.AddValorToCategoria(c.GetEntityID(), "NAR", "Naranja", null, "255,128,0");
            var leido = F.GetValoCategoriaByID(v.ID);
            // The text "255,128,0" comes back split into the colour's R, G and B channels.
            Assert.Equal(("NAR", "Naranja", 255, 128, 0), (leido.Codigo, leido.Valor, (int)leido.Color.R, (int)leido.Color.G, (int)leido.Color.B));
        }

        [Theory]
        [InlineData("0,0,0", true)]        // no colour picked: the page sends black
        [InlineData(" 10, 20 ,30", true)]
        [InlineData("", true)]             // no colour
        [InlineData("256,0,0", false)]
        [InlineData("1,2", false)]
        [InlineData("a,b,c", false)]
        public void TallesYColores_RGBRules(string rgb, bool valido)
        {
            var c = Color();
            if (!valido)
            {
                Assert.Throws<BusinessException>(() => F.AddValorToCategoria(c.GetEntityID(), "X", "X", null, rgb));
                // Checks that the refused value left nothing in the category, not only that the
                // call threw.
                Assert.Empty(F.GetObjectByID<CategoriaProducto>(c.ID).Valores);
                return;
            }
            var v = F.GetValoCategoriaByID(F.AddValorToCategoria(c.GetEntityID(), "X", "X", null, rgb).ID);
            // Only the empty string stores no colour. "0,0,0" is kept as black, and " 10, 20 ,30"
            // shows that spaces around the parts are accepted.
            Assert.Equal(rgb == "", v.ColorRGB == null);
            // A repeated code is still refused by the category's rules.
            Assert.Throws<BusinessException>(() => F.AddValorToCategoria(c.GetEntityID(), "X", "Y", null, rgb));
        }

        [Fact]
        public void Stock_BranchesAndTheirDepositsWithDefaultLocation()
        {
            var suc = new Sucursal { Codigo = U().Substring(0, 6), Nombre = "S", DescripcionAbreviada = "S", IDEmpresa = 1 };
            F.SaveObject(suc);
            var con = new Deposito { Codigo = U(), Nombre = "Con", Habilitado = true, IDSucursal = suc.ID };
            ServerFacade.NewPasillo(con, "P1", 1, 1, 1, 1);
            // The first location made by NewPasillo becomes the default before the save, so
            // exactly one of the two deposits has a default location.
            con.UbicacionDefault = con.Ubicaciones.First();
            F.SaveDeposito(con);
            F.SaveDeposito(new Deposito { Codigo = U(), Nombre = "Sin", Habilitado = true, IDSucursal = suc.ID });

            Assert.Contains(F.GetSucursalesByFilters(), x => x.ID == suc.ID);
            var leida = F.GetEmptyObjectByID<Sucursal>(suc.ID, qHelper: null, forceJoin: true, includes: x => x.Depositos[0].UbicacionDefault);
            Assert.Equal(2, leida.Depositos.Count);
            Assert.Equal(con.ID, leida.Depositos.Single(x => x.UbicacionDefault != null).ID);
            // Without forceJoin the include is not applied and Depositos comes back empty, while
            // the forceJoin read above loads both deposits.
            Assert.Empty(F.GetEmptyObjectByID<Sucursal>(suc.ID, qHelper: null, forceJoin: false, includes: x => x.Depositos).Depositos);
        }
    }
}
