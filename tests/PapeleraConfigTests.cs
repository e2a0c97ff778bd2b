/*
 * Covers the configuration and branch screens through ServerFacade, against the shared "db"
 * fixture. The tests cover the recycle bin's delete, list and recover cycle and branch stock
 * limits saved in both directions. They also cover culture-aware dates and required parameters of
 * stored queries, importing a daily sales plan that is split by the session's company, and
 * web-category import formats. Records are given short random codes so runs do not collide. Some
 * tests remove what they create at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Entities.Utils.DataImportFormatTypes;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>Configuration and branch screens: recycle bin, branch stock limits, stored queries, daily plan import, import formats.</summary>
    [Collection("db")]
    public class PapeleraConfigTests
    {
        readonly ServerFacade F;
        public PapeleraConfigTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// Eight hex characters from a new GUID, used as unique codes and name suffixes.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        Sucursal NuevaSucursal(Empresa e, string codigo = null)
        {
            // An explicit code lets two companies' branches share one code.
            var s = new Sucursal { Codigo = codigo ?? U(), Nombre = "Suc " + U(), Empresa = e };
            F.SaveSucursal(s);
            return s;
        }

        [Fact]
        public void PapeleraDeReciclaje_DeleteMarksListsAndRecovers()
        {
            var suc = NuevaSucursal(new Empresa { ID = 1 });
            // A product with a list price goes to the bin too.
            var sku = PreciosTestData.Sku(F);
            PreciosTestData.Lista(F, null, (sku, 10m));
            var cat = new CategoriaProducto { Codigo = U(), Nombre = "Cat " + U() };
            F.SaveObject(cat);
            // Each delete takes the entity's ID; the product is reached through its SKU.
            F.DeleteSucursal(suc.GetEntityID());
            F.DeleteProducto(new EntityID<Producto>(sku.SKU.Producto.ID));
            F.DeleteCategoria(cat.GetEntityID());

            Assert.DoesNotContain(F.GetAllObject<Sucursal>(), x => x.ID == suc.ID);
            Assert.DoesNotContain(F.GetAllObject<Producto>(), x => x.ID == sku.SKU.Producto.ID);
            Assert.DoesNotContain(F.GetAllObject<CategoriaProducto>(), x => x.ID == cat.ID);
            Assert.Contains(F.GetAllLogicDeletedObjects<Producto>(), x => x.ID == sku.SKU.Producto.ID);
            Assert.Contains(F.GetAllLogicDeletedObjects<CategoriaProducto>(), x => x.ID == cat.ID);
            // Exactly one bin entry must match the branch. That entry object is then passed to
            // recover.
            var borrada = Assert.Single(F.GetAllLogicDeletedObjects<Sucursal>(), x => x.ID == suc.ID);
            F.RecoverDeletedEntity(borrada);
            Assert.Contains(F.GetAllObject<Sucursal>(), x => x.ID == suc.ID);
            // The bin lists only the types deleted that way.
            Assert.True(ServerFacade.BorraLogico(nameof(Empleado)));
            Assert.False(ServerFacade.BorraLogico(nameof(Moneda)));
            // Ends by removing the branch through RealDeleteEntity.
            F.RealDeleteEntity(borrada);
        }

        [Fact]
        public void SucursalEdit_StockLimits_SavedAndPairsCreated()
        {
            var a = NuevaSucursal(new Empresa { ID = 1 });
            var b = NuevaSucursal(new Empresa { ID = 1 });
            // The limits include one row for each direction between the two branches; Single
            // throws if either is missing or doubled.
            var limites = F.GetAllLimitesStockSucursal(a.GetEntityID());
            limites.Single(x => x.IDSucursalOrigen == a.ID && x.IDSucursalDestino == b.ID).LimiteCantidad = 5;
            limites.Single(x => x.IDSucursalOrigen == b.ID && x.IDSucursalDestino == a.ID).LimitePorcentaje = 30;
            // Both directions are saved through branch a, including the b→a row.
            F.SaveSucursal(F.GetSucursal(a.ID), limites);

            limites = F.GetAllLimitesStockSucursal(a.GetEntityID());
            var ab = limites.Single(x => x.IDSucursalOrigen == a.ID && x.IDSucursalDestino == b.ID);
            Assert.Equal((5, 30), (ab.LimiteCantidad, limites.Single(x => x.IDSucursalOrigen == b.ID && x.IDSucursalDestino == a.ID).LimitePorcentaje));
            ab.LimiteCantidad = 20;
            F.SaveSucursal(F.GetSucursal(a.ID), limites);
            // The row keeps its ID across saves, so the second save updates it rather than adding
            // another.
            Assert.Equal(20, F.GetAllLimitesStockSucursal(a.GetEntityID()).Single(x => x.ID == ab.ID).LimiteCantidad);
        }

        [Fact]
        public void ConsultasSQL_UserCultureDates_RequiredParameterRefused()
        {
            var cultura = Thread.CurrentThread.CurrentCulture;
            try
            {
                // es-ES reads dates day first. "12/01/2024" must give 12 January, not 1 December.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("es-ES");
                Assert.Equal(new DateTime(2024, 1, 31), new ConsultaSQLParam { Tipo = TipoParametroConsultaSQL.Fecha, ValorDefecto = "31/01/2024" }.ValorDefectoObj);
                Assert.Equal(new DateTime(2024, 1, 12), new ConsultaSQLParam { Tipo = TipoParametroConsultaSQL.Fecha, ValorDefecto = "12/01/2024" }.ValorDefectoObj);
            }
            finally { Thread.CurrentThread.CurrentCulture = cultura; }

            var consulta = new ConsultaSQL { Query = "SELECT {DESDE}::date AS d" };
            consulta.Parametros.Add(new ConsultaSQLParam { Nombre = "DESDE", Tipo = TipoParametroConsultaSQL.Fecha });
            // A null value for a non-nullable parameter is refused before running, with a message
            // naming the parameter.
            var ex = Assert.Throws<BusinessException>(() => F.ExecuteConsulta(consulta, new Dictionary<string, object> { { "DESDE", null } }));
            Assert.Contains("DESDE", ex.Message);
            consulta.Parametros[0].IsNulleable = true;
            // Once the parameter is nullable, the query runs and returns one row.
            Assert.Single(F.ExecuteConsulta(consulta, new Dictionary<string, object> { { "DESDE", null } }).Rows);
        }

        [Fact]
        public void ImportPlanDiario_TemplateHeaderSkipped_CodeOfTheSessionCompany()
        {
            var otra = new Empresa { Nombre = "Otra " + U() };
            F.SaveObject(otra);
            var codigo = U();
            NuevaSucursal(new Empresa { ID = 1 }, codigo);
            var suya = NuevaSucursal(otra, codigo);
            // Semicolon-separated fields, in the order the file's columns appear.
            var formato = new DataImportFormat { Name = U(), Type = DataImportType.PlanDiario, Fields = "Fecha,CodigoSucursal,Importe", FieldSeparator = ";" };
            var path = Path.Combine(Path.GetTempPath(), "plan" + U() + ".csv");
            // The first line repeats the field names; the test expects it to be skipped, leaving
            // one data line.
            File.WriteAllLines(path, new[] { "Fecha;CodigoSucursal;Importe", "01/03/2032;" + codigo + ";75" });
            var lineas = F.ParseDataFile(path, formato).Cast<ImportPlanDiarioSelectionData>().ToList();

            // A session for the other company, so the shared branch code resolves to that
            // company's branch.
            var sesion = new ServerFacade("Admin", StringUtils.EncryptMD5("TEST"), otra, null, false, null);
            sesion.SavePlanVentaDiaria(lineas);
            // The amount lands on the other company's branch, not on company 1's branch with the
            // same code.
            Assert.Equal(75m, Assert.Single(F.GetPlanesVentaByFilter(new DateTime(2032, 3, 1), new DateTime(2032, 3, 1), suya.GetEntityID())).Importe);
            // The search reads the session company's lines only.
            lineas[0].Importe = 10;
            // The same line saved from company 1 goes to company 1's branch. It must not overwrite
            // the 75.
            new ServerFacade("Admin", StringUtils.EncryptMD5("TEST"), new Empresa { ID = 1 }, null, false, null).SavePlanVentaDiaria(lineas);
            // With no branch filter, the other company's session still sees only its own 75.
            Assert.Equal(75m, Assert.Single(sesion.GetPlanesVentaByFilter(new DateTime(2032, 3, 1), new DateTime(2032, 3, 1), null)).Importe);
            // Clears the plan lines for that date in every branch.
            F.DeletePlanDiario(new DateTime(2032, 3, 1), new DateTime(2032, 3, 1), null);
        }

        [Fact]
        public void DataImportFormat_WebCategoriesPreview_EveryFieldReadFromTheRow()
        {
            foreach (var tipo in new DataImportFormatType[] { new CategoriasWebProductoImportType(), new CategoriasWebSKUImportType() })
            {
                // Builds a preview row from named column values, as a parsed line would supply
                // them.
                var fila = tipo.CreateRow(new Dictionary<string, string> { { "Web", "W" }, { "Categoria3", "Remeras" } });
                // A column the preview binds names a property of the row; the others ("UNBOUND...") it fills itself.
                Assert.All(tipo.GetFields(), f => Assert.True(f.Mapeo.StartsWith("UNBOUND") || fila.GetType().GetProperty(f.Mapeo) != null, f.Mapeo));
            }
        }
    }
}
