/*
 * Covers the administration screens on the shared "db" database through the fixture's facade F.
 * These are import formats, the delimited data file parser, parameter values by scope, custom SQL
 * tables, interface logs, POS backgrounds, the daily sales plan import, the recycle bin and
 * exchange rates. Data gets random codes from U, and files are written to the temp folder by
 * Archivo. Sql bypasses the facade to create tables and log rows directly with Npgsql, using the
 * connection string in BELDEVIK_CONNECTION. Several tests delete what they stored at the end so
 * the shared database does not keep growing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>Import formats and the data file parser; parameters by scope.</summary>
    [Collection("db")]
    public class ImportParametrosTests
    {
        readonly ServerFacade F;
        public ImportParametrosTests(DbFixture db) { F = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Builds an unsaved PlanDiario format whose fields map semicolon-separated columns in
        /// order; the third column, Ignorar, has no counterpart in the parsed row, and the random
        /// name lets each test save its own copy.
        /// </summary>
        static DataImportFormat Plan(string fields = "Fecha,CodigoSucursal,Ignorar,Importe,CategoriaPlan1")
            => new DataImportFormat { Name = "Plan " + U(), Type = DataImportType.PlanDiario, Fields = fields, FieldSeparator = ";" };

        /// <summary>
        /// Writes the given lines to a new .csv in the temp folder and returns its path; the file
        /// is left there.
        /// </summary>
        static string Archivo(params string[] lineas)
        {
            var path = Path.Combine(Path.GetTempPath(), "plan" + U() + ".csv");
            File.WriteAllLines(path, lineas);
            return path;
        }

        [Fact]
        public void ImportFormat_SavedAndListedByType()
        {
            var f = Plan();
            F.SaveDataImportFormat(f);
            // Listing is by type: the saved format appears under PlanDiario with its field list,
            // and never under Productos.
            Assert.Contains(F.GetAllDataImportFormats(DataImportType.PlanDiario), x => x.ID == f.ID && x.Fields == f.Fields);
            Assert.DoesNotContain(F.GetAllDataImportFormats(DataImportType.Productos), x => x.ID == f.ID);
            // A format with only a type set is refused with BusinessException.
            Assert.Throws<BusinessException>(() => F.SaveDataImportFormat(new DataImportFormat { Type = DataImportType.PlanDiario }));
            F.DeleteObject(f);
        }

        [Fact]
        public void ParseDataFile_GoodRowsParsed_HeaderSkipped_UnofferedColumnIgnored()
        {
            // A header, a row with a dd/MM/yyyy date and a comma decimal, an empty line, and a row
            // with an ISO date and an empty last field.
            var path = Archivo("Fecha;Sucursal;x;Importe;Cat", "01/03/2026;01;zz;1500,50;ROPA", "", "2026-03-02;02;zz;20;");
            // With true the first line is treated as a header; the empty line yields no row, so
            // two rows remain.
            var rows = F.ParseDataFile(path, Plan(), true).Cast<ImportPlanDiarioSelectionData>().ToList();
            Assert.Equal(2, rows.Count);
            Assert.Equal((new DateTime(2026, 3, 1), "01", 1500.50m, "ROPA"), (rows[0].Fecha, rows[0].CodigoSucursal, rows[0].Importe, rows[0].VAL_CAT_PLAN_1));
            // An empty trailing field gives a null category value rather than an empty string.
            Assert.Equal((new DateTime(2026, 3, 2), 20m, (string)null), (rows[1].Fecha, rows[1].Importe, rows[1].VAL_CAT_PLAN_1));
        }

        [Fact]
        public void ParseDataFile_GoodRowsAndOneBadRow_BadRowReported()
        {
            // The third line's amount is "1O", a letter O, not a zero.
            var path = Archivo("01/03/2026;01;z;10;A", "02/03/2026;01;z;20;A", "03/03/2026;01;z;1O;A", "04/03/2026;01;z;40;A");
            var ex = Assert.Throws<BusinessException>(() => F.ParseDataFile(path, Plan()));
            // The message names the 1-based line, the field and the raw value.
            Assert.Equal("Línea 3: Importe: \"1O\" no es un número", ex.Message);
            // With that line removed the other three parse, in file order.
            File.WriteAllLines(path, File.ReadAllLines(path).Where((l, i) => i != 2));
            Assert.Equal(new[] { 10m, 20m, 40m }, F.ParseDataFile(path, Plan()).Cast<ImportPlanDiarioSelectionData>().Select(x => x.Importe));
        }

        [Fact]
        public void ParseDataFile_BadRowsReportedByLine()
        {
            var path = Archivo("01/03/2026;01;z;10;A", "02/03/2026;01;z;diez;A", "03/03/2026;01", "04/03/2026;;z;5;A", "05/03/2026;01;z;7;A");
            var ex = Assert.Throws<BusinessException>(() => F.ParseDataFile(path, Plan()));
            // Each bad line gets its own line in the message, so three errors give three lines.
            var lineas = ex.Message.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(3, lineas.Length);
            Assert.StartsWith("Línea 2:", lineas[0]);
            Assert.Contains("Importe", lineas[0]);
            Assert.StartsWith("Línea 3:", lineas[1]);
            Assert.StartsWith("Línea 4:", lineas[2]);
            Assert.Contains("CodigoSucursal", lineas[2]);
            // A format with no fields is refused as well.
            Assert.Throws<BusinessException>(() => F.ParseDataFile(path, Plan("")));
        }

        /// <summary>
        /// Saves a parameter with a random TEST_ code in category "Otros" and returns it as
        /// GetParametros reads it back.
        /// </summary>
        Parametro NuevoParametro(TipoParametro tipo)
        {
            var p = new Parametro { Codigo = "TEST_" + U(), Nombre = "Prueba", Categoria = "Otros", TipoParametro = tipo };
            F.SaveObject(p);
            return F.GetParametros(null, p.Codigo).Single();
        }

        [Fact]
        public void Parametros_ValuesByScope_InheritAndOverride()
        {
            // Works on the stored commercial group, its first company and that company's first
            // branch; otraSuc is a second branch with no value of its own.
            var gc = ServerFacade.GetCompleteGrupoComercial(false);
            var emp = gc.Empresas.First();
            var suc = emp.Sucursales.First();
            var otraSuc = new Sucursal { Codigo = U(), Nombre = "Otra", Empresa = emp };
            F.SaveObject(otraSuc);
            var p = NuevoParametro(TipoParametro.Entero);

            // A fresh parameter has no instance at any level, so the branch lookup gives null.
            Assert.Null(F.GetValorParametro(suc, p.Codigo));
            var enGrupo = new ParametroInst(Entidad.GrupoComercial, gc.ID, p) { ValorGenerico = 5 };
            var enSuc = new ParametroInst(Entidad.Sucursal, suc.ID, p) { ValorGenerico = 9 };
            // The first list is saved; the second list holds instances to delete and is empty
            // here.
            F.SaveParametroInstList(new List<ParametroInst> { enGrupo, enSuc }, new List<ParametroInst>());

            // Both codes are read once and passed to the lookups that take a list.
            var lista = F.GetParametros(null, p.Codigo, ParametrosCodes.SELECCION_TIPO_CLIENTE_POR_DEFECTO);
            // The branch has its own 9.
            Assert.Equal(9, F.GetValorParametro(suc, p.Codigo, true, lista).GetInt());
            // The other branch has none and gets the group's 5.
            Assert.Equal(5, F.GetValorParametro(otraSuc, p.Codigo, true, lista).GetInt());
            // The company has no value of its own and also shows 5.
            Assert.Equal(5, F.GetValorParametro(emp, p.Codigo).GetInt());
            // With false and a null QueryHelper the company lookup gives null, although the group
            // holds 5.
            Assert.Null(F.GetValorParametro(emp, p.Codigo, false, (IPoint.Common.BL.Utils.QueryHelper)null));
            // An unknown code gives null, not an exception.
            Assert.Null(F.GetValorParametro(otraSuc, "NO_EXISTE", true, lista));

            // A lookup through a screen's helper leaves the values the screen holds unsaved as they are.
            using (var qh = new IPoint.Common.BL.Utils.QueryHelper())
            {
                // The branch instance is loaded through the screen's helper and then changed in
                // memory only.
                var enPantalla = F.GetAllObject<ParametroInst>(qh, true).Single(x => x.ID == enSuc.ID);
                enPantalla.ValorGenerico = 77;
                // The lookup through the same helper still returns the stored 9.
                Assert.Equal(9, F.GetValorParametro(suc, p.Codigo, false, qh).GetInt());
                // The in-memory change survives the lookup.
                Assert.Equal(77, enPantalla.GetInt());
            }

            // "Heredar" on the branch: its own value is deleted and the group's shows again.
            F.SaveParametroInstList(new List<ParametroInst>(), new List<ParametroInst> { enSuc });
            Assert.Equal(5, F.GetValorParametro(suc, p.Codigo).GetInt());
            // Removes the extra branch from the shared database.
            F.DeleteObject(otraSuc);
        }

        [Fact]
        public void Parametros_TypedValues_AndSeededStartParameter()
        {
            var gc = ServerFacade.GetCompleteGrupoComercial(false);
            // The default customer type seeded at group level is the retail value of its list.
            var tipoCliente = F.GetValorParametro(gc, ParametrosCodes.SELECCION_TIPO_CLIENTE_POR_DEFECTO, true, F.GetParametros(null, ParametrosCodes.SELECCION_TIPO_CLIENTE_POR_DEFECTO));
            Assert.Equal(ParametrosValues.CLIENTE_RETAIL, tipoCliente.GetLOV().Codigo);

            var b = NuevoParametro(TipoParametro.Logico);
            var d = NuevoParametro(TipoParametro.Decimal);
            // Logical and decimal parameters keep their types through save and read.
            var instB = new ParametroInst(Entidad.GrupoComercial, gc.ID, b) { ValorGenerico = true };
            var instD = new ParametroInst(Entidad.GrupoComercial, gc.ID, d) { ValorGenerico = 12.5m };
            F.SaveParametroInstList(new List<ParametroInst> { instB, instD }, new List<ParametroInst>());
            Assert.True(F.GetValorParametro(gc, b.Codigo).GetBoolean());
            Assert.Equal(12.5m, F.GetValorParametro(gc, d.Codigo).GetDecimal());

            // An entity parameter's query gives the ID/TEXT pairs of its combo.
            var t = F.ExecuteConsulta(new ConsultaSQL { Query = "SELECT \"IDSucursal\" AS \"ID\", \"Nombre\" AS \"TEXT\" FROM \"Sucursal\"" }, null);
            // The stored branch "Casa Central" comes back with a long ID.
            Assert.Contains(t.Rows.Cast<System.Data.DataRow>(), r => (string)r["TEXT"] == "Casa Central" && r["ID"] is long);
        }
        /// <summary>
        /// Runs one statement directly on the database named by BELDEVIK_CONNECTION, opening and
        /// disposing a connection per call.
        /// </summary>
        static void Sql(string sql)
        {
            using (var c = new Npgsql.NpgsqlConnection(Environment.GetEnvironmentVariable("BELDEVIK_CONNECTION")))
            {
                c.Open();
                using (var cmd = new Npgsql.NpgsqlCommand(sql, c)) cmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void EdicionTablasSQL_ListEditSave()
        {
            var t = "Tabla_" + U();
            // A table in the custom schema with a serial key and two rows.
            Sql("CREATE TABLE custom.\"" + t + "\" (\"ID\" serial primary key, \"Nombre\" text); INSERT INTO custom.\"" + t + "\" (\"Nombre\") VALUES ('uno'), ('dos')");
            // The facade lists custom tables by name.
            Assert.Contains(t, F.GetTablasCustomUsuario());
            var dt = F.GetDataTableCustom(t);
            Assert.Equal(2, dt.Rows.Count);
            dt.Rows.Cast<System.Data.DataRow>().Single(r => (string)r["Nombre"] == "uno")["Nombre"] = "UNO";
            // The new row leaves ID null so the serial column fills it on save.
            dt.Rows.Add(null, "tres");
            // UpdateTableCustom writes both the edited and the added row.
            F.UpdateTableCustom(dt, t);
            var nombres = F.GetDataTableCustom(t).Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Nombre"]).OrderBy(x => x).ToList();
            // Both sides are sorted the same way, so only the set of names is compared.
            Assert.Equal(new[] { "UNO", "dos", "tres" }.OrderBy(x => x), nombres);
            // A table outside the custom schema is refused.
            Assert.Throws<BusinessException>(() => F.GetDataTableCustom("Usuario"));
        }

        [Fact]
        public void LogsInterfaces_ByInterfaceAndDates()
        {
            var i = "INT_" + U();
            // Two rows for this interface, one now and one ten days old, plus one row for another
            // interface.
            Sql("INSERT INTO \"LOG_INTERFACES\" (\"INTERFAZ\", \"LOG_DATE\", \"MENSAJE\") VALUES ('" + i + "', now(), 'hoy'), ('" + i + "', now() - interval '10 days', 'viejo'), ('otra', now(), 'x')");
            Assert.Contains(i, F.GetInterfacesLog());
            // The window from a day ago to a minute ahead keeps only "hoy" for this interface.
            var filas = F.GetLogsInterfaz(DateTime.Now.AddDays(-1), DateTime.Now.AddMinutes(1), i);
            Assert.Equal(new[] { "hoy" }, filas.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["MENSAJE"]));
            // A null interface returns rows of every interface in the window, at least "hoy" and
            // "x".
            Assert.True(F.GetLogsInterfaz(DateTime.Now.AddDays(-1), DateTime.Now.AddMinutes(1), null).Rows.Count >= 2);
        }

        [Fact]
        public void CambiarImgFondoPOS_SavesChangedPOS()
        {
            var suc = F.GetAllObject<Sucursal>().First();
            var pos = new POS { Codigo = U(), Nombre = "Caja", Sucursal = suc };
            var img = new Imagen { Nombre = "Fondo", Categoria = CategoriaImagen.CONFIGURACION, Image = new byte[] { 1, 2 } };
            F.SaveObject(pos);
            F.SaveObject(img);
            // The POS list is loaded with its Sucursal and ImagenFondo so SavePOSList can write
            // the changed background.
            var lista = F.GetAllEmptyObject<POS>(null, true, x => x.Sucursal, x => x.ImagenFondo);
            // The background is set from the image's ID only.
            lista.Single(x => x.ID == pos.ID).ImagenFondo = F.GetEmptyObjectByID<Imagen>(img.ID);
            F.SavePOSList(lista);
            Assert.Equal(img.ID, F.GetObjectByID<POS>(pos.ID).ImagenFondo.ID);
            // The branch read back lists the new POS.
            Assert.Contains(F.GetObjectByID<Sucursal>(suc.ID).POSs, x => x.ID == pos.ID);
        }
        [Fact]
        public void ImportPlanDiario_FileToPlan_SearchAndDelete()
        {
            // Relies on a stored branch with code "01", which the file's rows name.
            var suc = F.GetAllObject<Sucursal>().Single(x => x.Codigo == "01");
            // Two lines share 02/02, the same branch and the same category.
            var path = Archivo("01/02/2031;01;z;100;ROPA", "02/02/2031;01;z;200;ROPA", "02/02/2031;01;z;250;ROPA", "03/02/2031;01;z;50;CALZADO");
            var lineas = F.ParseDataFile(path, Plan()).Cast<ImportPlanDiarioSelectionData>().ToList();
            F.SavePlanVentaDiaria(lineas);
            var plan = F.GetPlanesVentaByFilter(new DateTime(2031, 2, 1), new DateTime(2031, 2, 28), suc.GetEntityID());
            // The second line of 02/02 (same branch and category) replaced the first.
            Assert.Equal(new[] { 100m, 250m, 50m }, plan.Select(x => x.Importe));
            Assert.Equal("CALZADO", plan.Last().VAL_CAT_PLAN_1);
            // Deleting 1–2 February for all branches removes two rows and returns that count.
            Assert.Equal(2, F.DeletePlanDiario(new DateTime(2031, 2, 1), new DateTime(2031, 2, 2), null));
            // Only the 3 February row is left.
            Assert.Single(F.GetPlanesVentaByFilter(new DateTime(2031, 2, 1), new DateTime(2031, 2, 28), null));

            // A line whose branch code matches no branch.
            var mala = new ImportPlanDiarioSelectionData { Fecha = new DateTime(2031, 3, 1), CodigoSucursal = "NO" + U(), Importe = 1 };
            Assert.Throws<BusinessException>(() => F.SavePlanVentaDiaria(new List<ImportPlanDiarioSelectionData> { lineas[0], mala }));
            // After the refusal nothing is stored for the bad line's date.
            Assert.Empty(F.GetPlanesVentaByFilter(new DateTime(2031, 3, 1), new DateTime(2031, 3, 1), null));
            // Clears any plan rows of 2031 left by this test.
            F.DeletePlanDiario(new DateTime(2031, 1, 1), new DateTime(2031, 12, 31), null);
        }

        [Fact]
        public void ImportPlanDiario_ConfigOrderedWithCategory()
        {
            var cat = new CategoriaProducto { Codigo = U(), Nombre = "Rubro" };
            F.SaveObject(cat);
            // Order 2 links the plan configuration to a product category; reading it back brings
            // the category's name.
            var cfg = new PlanVentaDiariaConfig { Orden = 2, Categoria_Producto = cat };
            F.SaveObject(cfg);
            var lista = F.GetPlanVentaDiarioConfig(null);
            Assert.Equal("Rubro", lista.Single(x => x.Orden == 2).Categoria_Producto.Nombre);
            F.DeleteObject(cfg);
        }
        [Fact]
        public void PapeleraDeReciclaje_ListRecoverDelete()
        {
            // An employee saved already marked Borrado, which puts it in the recycle bin.
            var emp = new Empleado { Nombre = "Borrado " + U(), Borrado = true };
            F.SaveObject(emp);
            Assert.Contains(F.GetAllLogicDeletedObjects<Empleado>(), x => x.ID == emp.ID);
            // Relies on no size being logically deleted in the shared database.
            Assert.Empty(F.GetAllLogicDeletedObjects<Talle>());
            // Recovering clears Borrado and takes the employee out of the bin.
            F.RecoverDeletedEntity(emp);
            Assert.DoesNotContain(F.GetAllLogicDeletedObjects<Empleado>(), x => x.ID == emp.ID);
            Assert.False(F.GetObjectByID<Empleado>(emp.ID).Borrado);
            // Real deletion removes the row, so reading by ID gives null.
            F.RealDeleteEntity(emp);
            Assert.Null(F.GetObjectByID<Empleado>(emp.ID));
            // Size 1 is not in the bin, so recovering it is refused.
            Assert.Throws<BusinessException>(() => F.RecoverDeletedEntity(new Talle { ID = 1 }));
        }
        [Fact]
        public void MtoCotizaciones_SaveByBranchOrGroup_LastFirst_Delete()
        {
            var mon = new Moneda { Codigo = U(), Nombre = "Dólar", Simbolo = "US$" };
            F.SaveObject(mon);
            var suc = F.GetAllObject<Sucursal>().First();
            var grupo = new GrupoSucursales { Nombre = "G" + U() };
            grupo.Sucursales.Add(suc);
            F.SaveObject(grupo);
            // On 1 January the branch rate is 39/41; on 2 January the group rate is 40/42 and the
            // branch rate is 40.5/42.5.
            F.SaveMonedaCotizacion(mon.GetEntityID(), new DateTime(2030, 1, 1), 39m, 41m, suc.GetEntityID(), null);
            F.SaveMonedaCotizacion(mon.GetEntityID(), new DateTime(2030, 1, 2), 40m, 42m, null, grupo.GetEntityID());
            F.SaveMonedaCotizacion(mon.GetEntityID(), new DateTime(2030, 1, 2), 40.5m, 42.5m, suc.GetEntityID(), null);
            var cot = F.GetLastCotizaciones(mon.GetEntityID(), 100);
            // Latest first: 40.5, then 39; the group's 40 is not in this list.
            Assert.Equal(new[] { 40.5m, 39m }, cot.Select(x => x.Compra));
            // The second argument caps the count.
            Assert.Single(F.GetLastCotizaciones(mon.GetEntityID(), 1));
            // A buying rate of 0 is refused.
            Assert.Throws<BusinessException>(() => F.SaveMonedaCotizacion(mon.GetEntityID(), DateTime.Today, 0m, 1m, suc.GetEntityID(), null));
            // A rate with neither a branch nor a group is refused.
            Assert.Throws<BusinessException>(() => F.SaveMonedaCotizacion(mon.GetEntityID(), DateTime.Today, 1m, 1m, null, null));
            // Deleting the latest leaves only the 39 rate.
            F.DeleteMonedaCotizacion(cot[0]);
            Assert.Equal(new[] { 39m }, F.GetLastCotizaciones(mon.GetEntityID(), 100).Select(x => x.Compra));
        }
    }
}
