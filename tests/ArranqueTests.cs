/*
 * Checks what the main window reads at start and what its menu actions return, each through the
 * ServerFacade of the shared db fixture. Where the seed has no precise case, a test inserts rows
 * with raw SQL through Id and Sql. It keeps their IDs and deletes them in a finally block, so the
 * shared database ends as it began even when an assertion fails. The invoice tests use dates in
 * 2031 and 2033 and expect a single line there, which holds only while no other invoice falls in
 * those months. RelojTestGadget is the known class the gadget lookup must find by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IPoint.Common.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Properties;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>A gadget class of the program, found by its implementation name.</summary>
    public class RelojTestGadget : IGadget
    {
        /// <summary>
        /// The ID is the full type name, the same string the first lookup in
        /// GetGadget_FoundByImplementationName_NullWhenUnknown passes.
        /// </summary>
        public string GadgetID => GetType().FullName;
        public string GadgetName => "Reloj";
        public byte[] PreviewImage => null;
        /// <summary>
        /// Returns a new empty table on each read.
        /// </summary>
        public Hashtable DefaultSettings => new Hashtable();
        public List<string> RequiredPermissions => null;
        public bool AllowRefresh => false;
        public bool HasGadgetSettings => false;
        public bool CanResize => true;
        public void CreateFacade() { }
        public string GetSettingsAsString() => "";
    }

    /// <summary>The start: what the main window loads and the actions of its menu, through the facade.</summary>
    [Collection("db")]
    public class ArranqueTests
    {
        readonly ServerFacade F;
        public ArranqueTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// Returns the first column of the first row as a long, which is how the INSERT ...
        /// RETURNING statements hand back a new ID.
        /// </summary>
        long Id(string sql) => Convert.ToInt64(F.ExecuteSelectSQL(sql).Rows[0][0]);
        /// <summary>
        /// Appends RETURNING 1 so a data-changing statement also returns a row, like the queries Id
        /// runs through ExecuteSelectSQL.
        /// </summary>
        void Sql(string sql) => F.ExecuteSelectSQL(sql + " RETURNING 1");

        [Fact]
        public void LoadInitParams_SeededParametersAllHaveValues()
        {
            string[] codes = { ParametrosCodes.CHECK_UPDATE_INTERVAL, ParametrosCodes.WS_USUARIO, ParametrosCodes.DIR_DLLS_EXTENSION, ParametrosCodes.URL_DLLS_EXTENSION,
                ParametrosCodes.COMPANY_SUPPORT_MAIL, ParametrosCodes.SHOW_PRODUCT_IMAGES_DEFAULT, ParametrosCodes.BUSQUEDA_PROD_INCL_CATEGORIAS, ParametrosCodes.BUSQUEDA_PROD_INCL_PRECIOS,
                ParametrosCodes.BUSQUEDA_PROD_INCL_STOCK, ParametrosCodes.ENABLE_BETA_FUNCTIONS, ParametrosCodes.PROMOCIONES_ENABLED, ParametrosCodes.SELECCION_TIPO_CLIENTE_POR_DEFECTO };
            List<Parametro> parameters = F.GetParametros(null, codes);
            // Both lists are sorted before comparing, so each of the 12 codes must come back
            // exactly once, with no extras.
            Assert.Equal(codes.OrderBy(x => x), parameters.Select(x => x.Codigo).OrderBy(x => x));

            GrupoComercial grupo = F.GetAllEmptyObject<GrupoComercial>().First();
            Empresa empresa = CommonFacade.GetAllEmpresas().First();
            // Read with a getter and no null check by LoadInitParams: the group's values, inherited by the company.
            foreach (string c in new[] { ParametrosCodes.DIR_DLLS_EXTENSION, ParametrosCodes.URL_DLLS_EXTENSION })
                Assert.Equal("", F.GetValorParametro(grupo, c, true, parameters).GetString());
            // With the inherit flag set to true, the company gets false for each of these five
            // flags.
            foreach (string c in new[] { ParametrosCodes.SHOW_PRODUCT_IMAGES_DEFAULT, ParametrosCodes.BUSQUEDA_PROD_INCL_CATEGORIAS, ParametrosCodes.BUSQUEDA_PROD_INCL_PRECIOS,
                ParametrosCodes.BUSQUEDA_PROD_INCL_STOCK, ParametrosCodes.PROMOCIONES_ENABLED })
                Assert.False(F.GetValorParametro(empresa, c, true, parameters).GetBoolean());
            Assert.Equal("", F.GetValorParametro(empresa, ParametrosCodes.COMPANY_SUPPORT_MAIL, true, parameters).GetString());
            // By default, the customer type selection is the retail value.
            Assert.Equal(ParametrosValues.CLIENTE_RETAIL, F.GetValorParametro(empresa, ParametrosCodes.SELECCION_TIPO_CLIENTE_POR_DEFECTO, true, parameters).GetLOV().Codigo);
        }

        [Fact]
        public void GetGadget_FoundByImplementationName_NullWhenUnknown()
        {
            // The lookup works with the full type name and with the bare class name alike.
            Assert.IsType<RelojTestGadget>(F.GetGadget(typeof(RelojTestGadget).FullName));
            Assert.IsType<RelojTestGadget>(F.GetGadget(nameof(RelojTestGadget)));
            // An unknown name gives null rather than an exception.
            Assert.Null(F.GetGadget("BeldeVik.Gadgets.NoExiste"));
            // The scan of available gadgets lists this class exactly once.
            Assert.Single(F.GetAllAvailableGadgets().OfType<RelojTestGadget>());
        }

        [Fact]
        public void StaticLists_OnlyEnabledUnitsAndQualities()
        {
            // Leaving out Habilitado still makes the quality enabled, as the Contains check below
            // shows, while an explicit false excludes it.
            long cOn = Id("INSERT INTO \"Calidad\" (\"Nombre\") VALUES ('zzOn') RETURNING \"IDCalidad\"");
            long cOff = Id("INSERT INTO \"Calidad\" (\"Nombre\", \"Habilitado\") VALUES ('zzOff', false) RETURNING \"IDCalidad\"");
            long uOff = Id("INSERT INTO \"UnidadGestion\" (\"Nombre\", \"Habilitado\") VALUES ('zzOff', false) RETURNING \"IDUnidadGestion\"");
            try
            {
                var calidades = F.GetAllCalidadesHabilitadas();
                Assert.Contains(calidades, x => x.ID == cOn);
                Assert.DoesNotContain(calidades, x => x.ID == cOff);
                var unidades = F.GetAllUnidadGestionYHabilitadas();
                // Item1 lists every management unit, including disabled ones, and Item2 lists only
                // the enabled ones.
                Assert.Contains(unidades.Item1, x => x.ID == uOff);
                Assert.DoesNotContain(unidades.Item2, x => x.ID == uOff);
                // Assert.Equal compares the sequences in order, so the structures must list the
                // same IDs in the same order as Item1.
                Assert.Equal(unidades.Item1.Select(x => x.ID), F.GetAllEstructurasDeUnidadGestionConValores().Select(x => x.ID));
            }
            finally
            {
                Sql($"DELETE FROM \"Calidad\" WHERE \"IDCalidad\" IN ({cOn}, {cOff})");
                Sql($"DELETE FROM \"UnidadGestion\" WHERE \"IDUnidadGestion\" = {uOff}");
            }
        }

        [Fact]
        public void Notificacion_MarcadaLeida_SaleDeLasNuevas()
        {
            // The notification belongs to the caller and has no read mark yet, so it counts as
            // new.
            long id = Id($"INSERT INTO \"Notificacion\" (\"Titulo\", \"IDUsuario\") VALUES ('zz', {F.CallerUser.ID}) RETURNING \"IDNotificacion\"");
            try
            {
                int nuevas = F.CountNewNotifications();
                F.MarcarNotificacionLeida(id);
                // Marking it read lowers the count by exactly one. Tests in the db collection run
                // one at a time, so no other test changes the count in between.
                Assert.Equal(nuevas - 1, F.CountNewNotifications());
                Assert.True(F.GetLastNNotificaciones(50).Single(x => x.ID == id).Leida);
            }
            finally
            {
                Sql($"DELETE FROM \"Notificacion\" WHERE \"IDNotificacion\" = {id}");
            }
        }

        [Fact]
        public void Ventas_SubdiarioIVA_REGINFO_Y_ActualizacionDeCostos()
        {
            long imp = Id("INSERT INTO \"Impuesto\" (\"Nombre\", \"Tasa\") VALUES ('IVA zz', 21) RETURNING \"IDImpuesto\"");
            long prod = Id("INSERT INTO \"Producto\" (\"Codigo\", \"Nombre\") VALUES ('zzP', 'zz') RETURNING \"IDProducto\"");
            long costo0 = Id("INSERT INTO \"Costo\" (\"IDEmpresa\", \"CostoValor\") VALUES (1, 50) RETURNING \"IDCosto\"");
            long pe = Id($"INSERT INTO \"ProductoEmpresa\" (\"IDProducto\", \"IDEmpresa\", \"IDImpuestoIVA\", \"IDCosto\") VALUES ({prod}, 1, {imp}, {costo0}) RETURNING \"IDProductoEmpresa\"");
            // Invoice A-7 has a total of 242 and a 21% tax line with a base of 200 and a tax of
            // 42. The simulation invoice on the next day must not appear in any result.
            long fac = Id("INSERT INTO \"Factura\" (\"SerieInterna\", \"NumeroInterno\", \"FechaDocumento\", \"IDSucursal\", \"TotalFinalIVAInc\") VALUES ('A', 7, '2031-01-15 10:00', 1, 242) RETURNING \"IDFactura\"");
            Sql($"INSERT INTO \"FacturaImpuesto\" (\"IDFactura\", \"Tasa\", \"Base\", \"Importe\") VALUES ({fac}, 21, 200, 42)");
            long sim = Id("INSERT INTO \"Factura\" (\"SerieInterna\", \"NumeroInterno\", \"FechaDocumento\", \"IDSucursal\", \"EsSimulacion\") VALUES ('S', 1, '2031-01-16', 1, true) RETURNING \"IDFactura\"");
            long lin = Id($"INSERT INTO \"FacturaLinea\" (\"IDFactura\", \"IDProducto\", \"Cantidad\", \"PrecioUnitario\") VALUES ({fac}, {prod}, 2, 121) RETURNING \"IDFacturaLinea\"");
            Sql($"INSERT INTO \"FacturaLinea\" (\"IDFactura\", \"IDProducto\", \"Cantidad\", \"PrecioUnitario\") VALUES ({sim}, {prod}, 1, 100)");
            string dir = Path.Combine(Path.GetTempPath(), "reginfo_" + Guid.NewGuid().ToString("N"));
            try
            {
                DateTime desde = new DateTime(2031, 1, 1), hasta = new DateTime(2031, 1, 31);
                // GetDateCeiling extends the end date to the end of 31 January. Single shows that
                // the simulation invoice is left out.
                var linea = F.GetSubdiarioIVALineas(desde, DateTimeUtil.GetDateCeiling(hasta), null).Single();
                Assert.Equal(242m, linea.Total);
                Assert.Equal(42m, linea.IVA);
                Assert.Equal(200m, linea.Neto);
                Assert.Equal("A-7", linea.Comprobante);
                // A branch filter of -1 matches no branch, while null covers all branches.
                Assert.Empty(F.GetSubdiarioIVALineas(desde, hasta, -1));
                var sucursal = new SucursalSelectionData { ID = 1, Nombre = "Casa Central" };
                Assert.Single(F.GenerarSubDiarioIVAReport(desde, hasta, sucursal, 5).Lineas);
                Assert.Throws<BusinessException>(() => F.GenerarSubDiarioIVAReport(desde, hasta, null, 0));

                // The export directory doesn't exist yet, so the export is refused. It is created
                // before the real run.
                Assert.Throws<BusinessException>(() => F.GenerateVentasMinoristasReport(desde, hasta, dir));
                Directory.CreateDirectory(dir);
                F.GenerateVentasMinoristasReport(desde, DateTimeUtil.GetDateCeiling(hasta), dir);
                string cbte = File.ReadAllLines(Path.Combine(dir, "REGINFO_CV_VENTAS_CBTE.txt")).Single();
                // The line starts with the date 20310115, then the series "A" padded with spaces,
                // then 7 zero-padded to 20 digits. The total 242.00 appears as 24200 in 15 digits.
                Assert.StartsWith("20310115A    " + "7".PadLeft(20, '0'), cbte);
                Assert.Contains("000000000024200", cbte);
                // Tax line: a base of 200.00 as 000000000020000, the rate 21.00 as 2100 and the
                // tax of 42.00 as 000000000004200.
                Assert.EndsWith("000000000020000" + "2100" + "000000000004200", File.ReadAllLines(Path.Combine(dir, "REGINFO_CV_VENTAS_ALICUOTAS.txt")).Single());

                string costo() => Convert.ToString(F.ExecuteSelectSQL($"SELECT \"Costo\" FROM \"FacturaLinea\" WHERE \"IDFacturaLinea\" = {lin}").Rows[0][0]);
                // The first update writes the product's cost of 50 into at least one invoice line.
                Assert.True(F.ActualizarCostosFacturas(desde, true) >= 1);
                Assert.Equal(50m, decimal.Parse(costo()));
                Sql($"UPDATE \"Costo\" SET \"CostoValor\" = 60 WHERE \"IDCosto\" = {costo0}");
                F.ActualizarCostosFacturas(desde, true);
                // With true, a line that already has a cost keeps 50 after the product's cost
                // becomes 60. With false, the line is overwritten to 60.
                Assert.Equal(50m, decimal.Parse(costo()));
                F.ActualizarCostosFacturas(desde, false);
                Assert.Equal(60m, decimal.Parse(costo()));
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
                Sql($"DELETE FROM \"Factura\" WHERE \"IDFactura\" IN ({fac}, {sim})");
                Sql($"DELETE FROM \"ProductoEmpresa\" WHERE \"IDProductoEmpresa\" = {pe}");
                Sql($"DELETE FROM \"Producto\" WHERE \"IDProducto\" = {prod}");
                Sql($"DELETE FROM \"Impuesto\" WHERE \"IDImpuesto\" = {imp}");
            }
        }

        [Fact]
        public void Ventas_NotaCreditoRestaYSuspendidaNoEsVenta()
        {
            // The 'N' invoice is a credit note because of its document type. The suspended 'U'
            // invoice of 50 must not count as a sale.
            long tipo = Id($"INSERT INTO \"TipoDocumento\" (\"Codigo\", \"Tipo\") VALUES ('zzNC', {(int)TipoDoc.NotaCrédito}) RETURNING \"IDTipoDocumento\"");
            long nc = Id($"INSERT INTO \"Factura\" (\"SerieInterna\", \"NumeroInterno\", \"FechaDocumento\", \"IDSucursal\", \"TotalFinalIVAInc\", \"IDTipoDocumento\") VALUES ('N', 1, '2033-04-10', 1, 122, {tipo}) RETURNING \"IDFactura\"");
            Sql($"INSERT INTO \"FacturaImpuesto\" (\"IDFactura\", \"Tasa\", \"Base\", \"Importe\") VALUES ({nc}, 22, 100, 22)");
            long sus = Id("INSERT INTO \"Factura\" (\"SerieInterna\", \"NumeroInterno\", \"FechaDocumento\", \"IDSucursal\", \"TotalFinalIVAInc\", \"Suspendida\") VALUES ('U', 1, '2033-04-11', 1, 50, true) RETURNING \"IDFactura\"");
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "reginfo_" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                // The end date runs to 23:59:59 instead of using GetDateCeiling.
                DateTime desde = new DateTime(2033, 4, 1), hasta = new DateTime(2033, 4, 30, 23, 59, 59);
                var linea = Assert.Single(F.GetSubdiarioIVALineas(desde, hasta, null));
                // The credit note's stored positive amounts are read as negative: 122, 22 and 100
                // become -122, -22 and -100.
                Assert.Equal((-122m, -22m, -100m), (linea.Total, linea.IVA, linea.Neto));
                F.GenerateVentasMinoristasReport(desde, hasta, dir);
                // The negative total is written as a minus sign and 14 digits: -122.00 becomes
                // -00000000012200.
                Assert.EndsWith("-00000000012200" + "1", File.ReadAllLines(Path.Combine(dir, "REGINFO_CV_VENTAS_CBTE.txt")).Single());
                // The base and the tax are negative as well, while the rate stays 2200 for 22.00.
                Assert.EndsWith("-00000000010000" + "2200" + "-00000000002200", File.ReadAllLines(Path.Combine(dir, "REGINFO_CV_VENTAS_ALICUOTAS.txt")).Single());
            }
            finally
            {
                Directory.Delete(dir, true);
                Sql($"DELETE FROM \"Factura\" WHERE \"IDFactura\" IN ({nc}, {sus})");
                Sql($"DELETE FROM \"TipoDocumento\" WHERE \"IDTipoDocumento\" = {tipo}");
            }
        }

        [Fact]
        public void ConfiguracionApp_ConnectionStringItemsAndTry()
        {
            // The key lookup ignores case: "initial catalog" finds Initial Catalog. A missing key
            // gives null.
            Assert.Equal("db", StringUtils.GetItemFromConnectionString("Data Source=srv;Initial Catalog=db", "initial catalog"));
            Assert.Null(StringUtils.GetItemFromConnectionString("Data Source=srv", "Password"));
            // BELDEVIK_CONNECTION must hold a connection string that opens the test database.
            Assert.True(CommonFacade.TryConnectionString(Environment.GetEnvironmentVariable("BELDEVIK_CONNECTION"), out string ok));
            // Nothing listens on port 1 and Timeout=2 keeps the wait short, so the attempt fails
            // and the message is filled in.
            Assert.False(CommonFacade.TryConnectionString("Host=127.0.0.1;Port=1;Database=x;Username=y;Timeout=2", out string error));
            Assert.NotEmpty(error);
            // A wrapped string with a non-numeric port makes the method return false rather than
            // throw.
            Assert.False(CommonFacade.TryConnectionString("provider connection string=\"Data Source=127.0.0.1,abc;Initial Catalog=x\"", out error));

            // What the connection screen saves (its ConnectionString format) opens the database, and reads back as it was typed.
            var pg = new Npgsql.NpgsqlConnectionStringBuilder(Environment.GetEnvironmentVariable("BELDEVIK_CONNECTION"));
            // The screen saves an EF-style string whose inner part uses SqlClient keys, with host
            // and port joined as "Data Source=host,port". It runs once with a user and password,
            // and once with integrated security.
            foreach (string security in new[] { $"Integrated Security=False;User id={pg.Username};Password={pg.Password}", "Integrated Security=True" })
            {
                string screen = "metadata=res://*/EFModel.csdl|res://*/EFModel.ssdl|res://*/EFModel.msl;provider=System.Data.SqlClient;provider connection string=\"" +
                    $"Data Source={pg.Host},{pg.Port};Initial Catalog={pg.Database};{security};Connection Timeout=10;MultipleActiveResultSets=True\"";
                Assert.Equal($"{pg.Host},{pg.Port}", StringUtils.GetItemFromConnectionString(screen, "Data Source"));
                // With a user and password, the SqlClient-style string still opens the PostgreSQL
                // database, so the facade translates it into an Npgsql string.
                if (security.Contains("False")) Assert.True(CommonFacade.TryConnectionString(screen, out string message), message);
                else Assert.Null(new Npgsql.NpgsqlConnectionStringBuilder(CommonFacade.NpgsqlConnectionString(screen)).Username);
            }
            // The status bar reads a plain Npgsql string too.
            Assert.Equal(pg.Database, StringUtils.GetItemFromConnectionString(pg.ConnectionString, "Initial Catalog"));
            // A plain Npgsql string is read with the SqlClient key names too: Host and Port come
            // back as "host,port" under Data Source.
            Assert.Equal($"{pg.Host},{pg.Port}", StringUtils.GetItemFromConnectionString(pg.ConnectionString, "Data Source"));
            Assert.Equal("False", StringUtils.GetItemFromConnectionString(pg.ConnectionString, "Integrated Security"));
        }

        [Fact]
        public void Seed_WhatTheFirstScreensRead()
        {
            GrupoComercial grupo = F.GetAllEmptyObject<GrupoComercial>().First();
            Sucursal sucursal = F.GetAllEmptyObject<Sucursal>().First();
            // The main window's mail settings and the invoice search's branch parameters: read with no null check.
            foreach (string c in new[] { ParametrosCodes.MAIL_CONFIG_ADDRESS, ParametrosCodes.MAIL_CONFIG_FROM_DISPLAY_NAME, ParametrosCodes.MAIL_CONFIG_SMTP_SERVER,
                ParametrosCodes.MAIL_CONFIG_SMTP_PORT, ParametrosCodes.MAIL_CONFIG_SSL, ParametrosCodes.MAIL_CONFIG_PASSWORD })
                Assert.NotNull(F.GetValorParametro(grupo, c, true));
            // Builds the main window's mail configuration from the seeded values and requires
            // ValidateConfig to accept it.
            new IPoint.Common.Utils.MailConfig { Address = F.GetValorParametro(grupo, ParametrosCodes.MAIL_CONFIG_ADDRESS, true).GetString(),
                SMTPServer = F.GetValorParametro(grupo, ParametrosCodes.MAIL_CONFIG_SMTP_SERVER, true).GetString(),
                SMTPPort = F.GetValorParametro(grupo, ParametrosCodes.MAIL_CONFIG_SMTP_PORT, true).GetInt() }.ValidateConfig();
            foreach (string c in new[] { ParametrosCodes.FACTURACION_SUCURSAL_FACTURA_SUSPENDIDA, ParametrosCodes.FACTURACION_POS_FACTURA_SUSPENDIDA, ParametrosCodes.NOMBRE_SISTEMA_AUTORIZACION_TC_EXTERNA })
                Assert.NotNull(F.GetValorParametro(sucursal, c, true));
            // Finds the seeded Admin user by name and the MD5 of its password, then loads its
            // employee record to check it is enabled.
            Usuario admin = F.GetObjectByID<Usuario>(F.GetUsuario("Admin", StringUtils.EncryptMD5("TEST")).ID, null, true, x => x.Empleado);
            Assert.True(admin.Empleado.EmpleadoHabilitado);
            // Only Funcion entries directly under each root group are collected.
            var funciones = F.GetAllFuncionAgrupadorRoot(null).SelectMany(g => g.Hijos.OfType<Funcion>()).Select(f => f.Nombre).ToList();
            Assert.Contains(FuncionesSeguridadCodes.VER_COSTOS, funciones);
            Assert.Contains(FuncionesSeguridadCodes.CAMBIAR_LISTA_PRECIO_BASE, funciones);
            Assert.NotEmpty(F.GetAllEmptyObject<Rol>());
            Assert.NotEmpty(F.GetAllEmptyObject<Area>());
            // The first daily sales plan configuration must have a product category with a name.
            Assert.NotNull(F.GetPlanVentaDiarioConfig(null).First().Categoria_Producto.Nombre);
            // Branch 1 must have an address.
            Assert.NotNull(F.GetSucursal(1).Direccion);
        }
    }
}
