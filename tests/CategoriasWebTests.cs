/*
 * Tests the web-category calls of the facade against the shared test database. An attribute slot
 * is saved for a new web, and a second save of the same slot is refused. The attribute is then
 * replaced through the update call, and one product's web row is saved twice so that the second
 * save overwrites the first.
 */
using System;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>Web categories (ConfiguracionCategoriasWeb, CategoriasProductoWeb) through the facade path they take.</summary>
    [Collection("db")]
    public class CategoriasWebTests
    {
        /// <summary>
        /// Facade from the shared DbFixture, so data written here stays visible to the other tests
        /// of the "db" collection.
        /// </summary>
        readonly ServerFacade F;
        public CategoriasWebTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// Eight hex characters of a new GUID, used as a suffix so web names and product codes do
        /// not collide with earlier runs.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void CategoriasWeb_AtributoYProducto_SaveAndReadBack()
        {
            var web = "W" + U();
            F.SaveCategoriasWebAtributos(web, "Atributo_1", "Color", "ComboBox_1", null, false);
            // Same web and same slot Atributo_1 but a different name, so the facade must reject it
            // with a BusinessException.
            Assert.Throws<BusinessException>(() => F.SaveCategoriasWebAtributos(web, "Atributo_1", "Otro", "ComboBox_1", null, false));
            // The product grid hands the old attribute as the bare number.
            F.UpdateCategoriasWebAtributos(web, "1", web, "Atributo_2", "Rubro", "ComboBox_2", null, false);
            Assert.Contains(web, F.GetWebsFromCategoriasWeb());
            var cat = F.GetCategoriasWeb(web).Single();
            Assert.Equal(("Atributo_2", "Rubro"), (cat.Item1, cat.Item2));
            // Rows of the table from GetCategoriasWeb(true) are filtered with DataTable.Select on
            // WEB, and the new web must not be among them.
            Assert.Empty(F.GetCategoriasWeb(true).Select($"WEB = '{web}'"));

            var prod = new Producto { Codigo = "P" + U(), Nombre = "Prod" };
            F.SaveObject(prod);
            Assert.True(F.SaveCategoriasProductosWeb(prod.ID.ToString(), web, true, "Web name", 0, 0, 0, "", "", "", "", "", "", "", "", "", "", ""));
            // Second save for the same product and web. It turns HABILITADO off, sets
            // Prioridad_HOME to 3 and puts "Remeras" in VAL_CAT_2.
            Assert.True(F.SaveCategoriasProductosWeb(prod.ID.ToString(), web, false, "Web name", 3, 1, 2, "EC", "", "Remeras", "", "", "", "", "", "", "", ""));
            // Looked up by CodigoInterno, and Single() shows that the second save updated the row
            // instead of adding one.
            var row = F.GetCategoriasProductosWeb(prod.CodigoInterno, null).Rows.Cast<System.Data.DataRow>().Single();
            Assert.False((bool)row["HABILITADO"]);
            Assert.Equal(3, (int)row["Prioridad_HOME"]);
            Assert.Equal("Remeras", row["VAL_CAT_2"]);
        }
    }
}
