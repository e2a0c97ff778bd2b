/*
 * Tests product and price imports through the staging table on the shared "db" database. Each test
 * parses a semicolon file into ImportProductoSelectionData lines and copies them to the entry
 * table under a new process number. It then runs the import or price update with positional flags
 * and checks the per-line log from GetImportProductosLog. Stored results are checked with raw
 * SELECTs through Valor. The same staged process can be run again with other flags, as the
 * check-then-update and create-values tests do. Random codes come from PreciosTestData.U, and
 * price lists are made by PreciosTestData.Lista.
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
    /// <summary>Product and price imports through the staging table (ImportProductos).</summary>
    [Collection("db")]
    public class ImportacionesTests
    {
        readonly ServerFacade F;
        public ImportacionesTests(DbFixture db) { F = db.Facade; }

        static string U() => PreciosTestData.U();

        static string Archivo(params string[] lineas)
        {
            var path = Path.Combine(Path.GetTempPath(), "prod" + U() + ".csv");
            File.WriteAllLines(path, lineas);
            return path;
        }

        /// <summary>
        /// Parses the given lines with an ad hoc format of the given type and fields, with no
        /// header line.
        /// </summary>
        List<ImportProductoSelectionData> Parse(DataImportType tipo, string campos, params string[] lineas)
            => F.ParseDataFile(Archivo(lineas), new DataImportFormat { Name = U(), Type = tipo, Fields = campos, FieldSeparator = ";" }).Cast<ImportProductoSelectionData>().ToList();

        /// <summary>
        /// Next process number: one more than the last one staged.
        /// </summary>
        int Proceso() => (int)F.GetImportProductosLastProcessID() + 1;

        /// <summary>
        /// Formats the arguments into the SQL text and returns the first column of the first row,
        /// or null when there are no rows.
        /// </summary>
        object Valor(string sql, params object[] args) => F.ExecuteSelectSQL(string.Format(sql, args)).Rows.Cast<DataRow>().Select(r => r[0]).FirstOrDefault();

        (UnidadGestion ug, Talle talle, ListaPrecio lista) Datos()
        {
            var ug = new UnidadGestion { Codigo = "UG" + U(), Nombre = "UG" };
            var talle = new Talle { Codigo = "T" + U(), Nombre = "M" };
            F.SaveObject(ug);
            F.SaveObject(talle);
            return (ug, talle, PreciosTestData.Lista(F, null));
        }

        [Fact]
        public void ParseProductos_GoodRowsWithCategoryValues_BadRowReported()
        {
            var cat = new CategoriaProducto { Codigo = U(), Nombre = "Color" + U() };
            F.SaveObject(cat);
            // A category value column is named after the category's NombreWithoutSpaces with
            // "_Codigo" appended.
            var campos = "CodigoProducto,Descripcion,CodigoTalle,IndicadorSaldo,PrecioLista1," + cat.NombreWithoutSpaces + "_Codigo";
            var filas = Parse(DataImportType.Productos, campos, "P1;Remera;M;S;100,5;AZ", "P2;Short;;;;");
            // "S" in IndicadorSaldo reads as true, and "100,5" as 100.5.
            Assert.Equal(("P1", "Remera", "M", (bool?)true, (decimal?)100.5m), (filas[0].SkuEmpresa.ProductoCodigo, filas[0].Descripcion, filas[0].SkuEmpresa.TalleCod, filas[0].EsSaldo, filas[0].PrecioLista1));
            Assert.Equal("AZ", filas[0].SkuEmpresa.GetValorCategoria(cat.ID, false).Codigo);
            // Empty fields give nulls, not false or zero.
            Assert.Equal(((bool?)null, (decimal?)null), (filas[1].EsSaldo, filas[1].PrecioLista1));
            Assert.Null(filas[1].SkuEmpresa.GetValorCategoria(cat.ID, false));

            var ex = Assert.Throws<BusinessException>(() => Parse(DataImportType.PreciosSKUs, "CodigoProducto,CodigoTalle,PrecioLista1", "P1;M;10", ";M;10", "P1;M;diez"));
            // The first eight characters of each message line are its "Línea N:" prefix.
            Assert.Equal(new[] { "Línea 2:", "Línea 3:" }, ex.Message.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Select(x => x.Substring(0, 8)));
        }

        [Fact]
        public void ImportProductos_CheckLeavesNothing_UpdateCreatesProductSKUsAndPrices()
        {
            var (ug, talle, lista) = Datos();
            string cod = "P" + U(), otro = "P" + U();
            // Two lines for the same product, one with the size and one without, plus a product
            // whose unit does not exist.
            var lineas = Parse(DataImportType.Productos, "CodigoProducto,Descripcion,CodigoUnidadGestion,CodigoTalle,Costo,PrecioLista1",
                $"{cod};Remera;{ug.Codigo};{talle.Codigo};40;122", $"{cod};Remera;{ug.Codigo};;40;100", $"{otro};Short;NOEXISTE;;;50");
            int proceso = Proceso();
            F.ImportProductos_CopyToEntryTable(lineas.Take(2).ToList(), proceso);
            // Two copies under one process number add to the same staged process, which becomes
            // the last one.
            F.ImportProductos_CopyToEntryTable(lineas.Skip(2).ToList(), proceso);
            Assert.Equal(proceso, F.GetImportProductosLastProcessID());

            // With the fifth flag false the run only checks: nothing is created, but each line
            // gets a log result.
            F.ImporProductosExcecute(proceso, 1, true, false, false, "", false, true, false, false, lista.ID, null, null, null, null, null);
            Assert.Null(Valor("SELECT \"IDProducto\" FROM \"Producto\" WHERE \"Codigo\" = '{0}'", cod));
            var log = F.GetImportProductosLog(proceso).Rows.Cast<DataRow>().Select(r => (string)r["Resultado"]).ToList();
            Assert.StartsWith("Chequeo OK: producto creado", log[0]);
            Assert.StartsWith("Error: no existe la unidad de gestión", log[2]);

            // The same staged process run again with the fifth flag true creates the product.
            F.ImporProductosExcecute(proceso, 1, true, false, true, "", false, true, false, false, lista.ID, null, null, null, null, null);
            // One SKU with the size and one without.
            Assert.Equal(2L, Valor("SELECT count(*) FROM \"SKU\" s JOIN \"Producto\" p USING (\"IDProducto\") WHERE p.\"Codigo\" = '{0}'", cod));
            // 181.97 is 100 + 81.97, i.e. 122 and 100 each divided by 1.22 and rounded to cents.
            Assert.Equal(181.97m, Valor("SELECT sum(\"Precio\") FROM \"PrecioSKU\" WHERE \"IDListaPrecio\" = {0}", lista.ID));
            Assert.Equal(40m, Valor("SELECT max(c.\"CostoValor\") FROM \"Costo\" c JOIN \"SKUEmpresa\" se USING (\"IDCosto\") JOIN \"SKU\" s USING (\"IDSKU\") JOIN \"Producto\" p USING (\"IDProducto\") WHERE p.\"Codigo\" = '{0}'", cod));
            // The line with the unknown unit creates nothing.
            Assert.Null(Valor("SELECT \"IDProducto\" FROM \"Producto\" WHERE \"Codigo\" = '{0}'", otro));
            // The second line's log counts its one SKU and one price.
            Assert.StartsWith("OK: 1 SKU(s), 1 precio(s)", (string)F.GetImportProductosLog(proceso).Rows[1]["Resultado"]);
        }

        /// <summary>Codes given in another case than stored: the size reaches the SKU's cost and price and names the SKU as stored;
        /// the product is the stored one, for the import and the price update.</summary>
        [Fact]
        public void ImportProductos_CodesInAnotherCase_TheStoredSizeAndProduct()
        {
            var (ug, talle, lista) = Datos();
            string cod = "P" + U();
            int proceso = Proceso();
            // The size code is given in lower case.
            F.ImportProductos_CopyToEntryTable(Parse(DataImportType.Productos, "CodigoProducto,CodigoUnidadGestion,CodigoTalle,Costo,PrecioLista1", $"{cod};{ug.Codigo};{talle.Codigo.ToLower()};40;100"), proceso);
            F.ImporProductosExcecute(proceso, 1, true, false, true, "", false, true, false, false, lista.ID, null, null, null, null, null);
            Assert.EndsWith("1 SKU(s), 1 precio(s)", (string)F.GetImportProductosLog(proceso).Rows[0]["Resultado"]);
            // The SKU code is the product code, "-" and the size code as stored.
            Assert.Equal(cod + "-" + talle.Codigo, Valor("SELECT s.\"Codigo\" FROM \"SKU\" s JOIN \"Producto\" p USING (\"IDProducto\") WHERE p.\"Codigo\" = '{0}'", cod));

            proceso = Proceso();
            F.ImportProductos_CopyToEntryTable(Parse(DataImportType.Productos, "CodigoProducto,CodigoUnidadGestion", $"{cod.ToLower()};{ug.Codigo}"), proceso);
            // This overload takes the six price list IDs as an array, all empty here.
            F.ImporProductosExcecute(proceso, 1, true, false, true, "", false, true, false, false, new long?[6]);
            // The lower-case product code matched the stored product, so no second product was
            // created.
            Assert.Equal(1L, Valor("SELECT count(*) FROM \"Producto\" WHERE upper(\"Codigo\") = upper('{0}')", cod));
            proceso = Proceso();
            // A price update by the lower-case product code also reaches the stored product.
            F.UpdatePrecios_CopyToEntryTable(Parse(DataImportType.PreciosProductos, "CodigoProducto,PrecioLista1", $"{cod.ToLower()};80"), proceso);
            F.UpdatePreciosExcecute(proceso, 1, true, true, false, true, false, lista.ID, null, null, null, null, null);
            Assert.StartsWith("OK: ", (string)F.GetImportProductosLog(proceso).Rows[0]["Resultado"]);
        }

        [Fact]
        public void ImportProductos_NewProductWithSize_GetsItsSizeSetTheCompanyVatAndInternalCodes()
        {
            var (ug, talle, _) = Datos();
            // A size set holding the size, which a new product with that size should get.
            var talleria = new TalleriaProducto { Codigo = U(), Nombre = "T" };
            talleria.Talles.Add(talle);
            F.SaveTalleriaProducto(talleria);
            string cod = "P" + U(), p = "FROM \"Producto\" p JOIN \"ProductoEmpresa\" pe USING (\"IDProducto\") WHERE p.\"Codigo\" = '{0}'";
            int proceso = Proceso();
            F.ImportProductos_CopyToEntryTable(Parse(DataImportType.Productos, "CodigoProducto,CodigoUnidadGestion,CodigoTalle", $"{cod};{ug.Codigo};{talle.Codigo}"), proceso);
            F.ImporProductosExcecute(proceso, 1, true, false, true, "", false, true, false, false, new long?[6]);
            Assert.Equal(true, Valor("SELECT p.\"RequiereTalle\" " + p, cod));
            Assert.Equal(talleria.ID, Valor("SELECT p.\"IDTalleria\" " + p, cod));
            Assert.Equal(Valor("SELECT \"IDImpuesto\" FROM \"Empresa\" WHERE \"IDEmpresa\" = 1"), Valor("SELECT pe.\"IDImpuestoIVA\" " + p, cod));
            // The internal barcode of the SKU is the product code, "-" and the size code.
            Assert.Equal(cod + "-" + talle.Codigo, Valor("SELECT cb.\"CodigoBarras\" " + p.Replace("WHERE", "JOIN \"SKUEmpresa\" se USING (\"IDProductoEmpresa\") " +
                "JOIN \"CodigoBarra\" cb USING (\"IDSKUEmpresa\") WHERE cb.\"EsInterno\" AND"), cod));
        }

        [Fact]
        public void ImportProductos_BlockedUnknownSKU_AndCategoryValuesCreatedOnRequest()
        {
            var (ug, talle, lista) = Datos();
            var cat = new CategoriaProducto { Codigo = "C" + U(), Nombre = "Cat" + U() };
            F.SaveObject(cat);
            string cod = "P" + U();
            var campos = "CodigoProducto,CodigoUnidadGestion,CodigoTalle," + cat.NombreWithoutSpaces + "_Codigo";
            int proceso = Proceso();
            // ROJO is not a stored value of the new category.
            F.ImportProductos_CopyToEntryTable(Parse(DataImportType.Productos, campos, $"{cod};{ug.Codigo};;ROJO"), proceso);
            F.ImporProductosExcecute(proceso, 1, true, false, true, "", false, true, false, false, new long?[6]);
            // Without the value-creation flag the line fails naming the missing value.
            Assert.StartsWith("Error: no existe el valor ROJO", (string)F.GetImportProductosLog(proceso).Rows[0]["Resultado"]);
            // The ninth flag set, the same process creates ROJO and gives it to the product.
            F.ImporProductosExcecute(proceso, 1, true, false, true, "", false, true, true, false, new long?[6]);
            Assert.Equal("ROJO", Valor("SELECT v.\"Codigo\" FROM \"ProductoValorCategoria\" pv JOIN \"ValorCategoria\" v USING (\"IDValorCategoria\") JOIN \"Producto\" p USING (\"IDProducto\") WHERE p.\"Codigo\" = '{0}'", cod));

            // The product exists now: with bloquearSKUs a size it lacks is refused.
            proceso = Proceso();
            // A size the product has no SKU for.
            F.ImportProductos_CopyToEntryTable(Parse(DataImportType.Productos, "CodigoProducto,CodigoTalle", $"{cod};{talle.Codigo}"), proceso);
            // With the fourth flag set, the unknown SKU is refused instead of created.
            F.ImporProductosExcecute(proceso, 1, true, true, true, "", false, true, false, false, new long?[6]);
            Assert.Equal("Error: el SKU no existe", F.GetImportProductosLog(proceso).Rows[0]["Resultado"]);
        }

        [Fact]
        public void UpdatePrecios_ByProductAndBySKU_VatTakenOffAndExistingPricesKeptOnRequest()
        {
            var (_, talle, lista) = Datos();
            var prod = new Producto { Codigo = "P" + U(), Nombre = "Prod" };
            var conTalle = PreciosTestData.Sku(F, prod);
            // A second SKU of the same company product, with no size.
            var sinTalle = new SKUEmpresa { ProductoEmpresa = conTalle.ProductoEmpresa, SKU = new SKU { Producto = prod, Codigo = U() } };
            F.SaveObject(sinTalle);
            var imp = new Impuesto { Codigo = U(), Nombre = "IVA", Tasa = 22 };
            F.SaveObject(imp);
            // RETURNING 1 gives the UPDATE a result set for ExecuteSelectSQL to read.
            F.ExecuteSelectSQL($"UPDATE \"SKU\" SET \"IDTalle\" = {talle.ID} WHERE \"IDSKU\" = {conTalle.SKU.ID} RETURNING 1");
            // The product gets a 22% VAT rate.
            F.ExecuteSelectSQL($"UPDATE \"ProductoEmpresa\" SET \"IDImpuestoIVA\" = {imp.ID} WHERE \"IDProducto\" = {prod.ID} RETURNING 1");

            int proceso = Proceso();
            F.UpdatePrecios_CopyToEntryTable(Parse(DataImportType.PreciosProductos, "CodigoProducto,PrecioLista1", $"{prod.Codigo};100", "NOEXISTE;5"), proceso);
            F.UpdatePreciosExcecute(proceso, 1, false, true, false, true, false, lista.ID, null, null, null, null, null);
            // The product price 100 goes to both SKUs: 200 in the list.
            Assert.Equal(200m, Valor("SELECT sum(\"Precio\") FROM \"PrecioSKU\" WHERE \"IDListaPrecio\" = {0}", lista.ID));
            // The unknown product is logged on its own line.
            Assert.Equal("Error: no existe el producto", F.GetImportProductosLog(proceso).Rows[1]["Resultado"]);

            proceso = Proceso();
            F.UpdatePreciosPorSKU_CopyToEntryTable(Parse(DataImportType.PreciosSKUs, "CodigoProducto,CodigoTalle,PrecioLista1", $"{prod.Codigo};{talle.Codigo};50", $"{prod.Codigo};;0"), proceso);
            // With these flags the prices already stored are kept, so the sum stays 200.
            F.UpdatePreciosExcecute(proceso, 1, true, true, true, false, true, lista.ID, null, null, null, null, null);
            Assert.Equal(200m, Valor("SELECT sum(\"Precio\") FROM \"PrecioSKU\" WHERE \"IDListaPrecio\" = {0}", lista.ID));
            F.UpdatePreciosExcecute(proceso, 1, true, true, false, false, false, lista.ID, null, null, null, null, null);
            // With the other flags the sized SKU's 50 loses its 22% VAT: 50 / 1.22 = 40.98.
            Assert.Equal(40.98m, Valor("SELECT \"Precio\" FROM \"PrecioSKU\" WHERE \"IDListaPrecio\" = {0} AND \"IDSKUEmpresa\" = {1}", lista.ID, conTalle.ID));
            // The sizeless SKU keeps its 100 after its staged line with price 0.
            Assert.Equal(100m, Valor("SELECT \"Precio\" FROM \"PrecioSKU\" WHERE \"IDListaPrecio\" = {0} AND \"IDSKUEmpresa\" = {1}", lista.ID, sinTalle.ID));
        }

        [Fact]
        public void MissingValuesQueries_OfTheScreen_RunOnStagedLines()
        {
            // The screen's own queries (ImportProductos), as it formats them with the process number.
            const string temporadas = "SELECT DISTINCT Codigo_TEMPORADA as CodTemporada FROM __Load_Productos_Entry WHERE  Process_ID = {0} AND Codigo_TEMPORADA IS NOT NULL AND dbo.GET_TEMPORADA_BY_CODE(Codigo_TEMPORADA) IS NULL";
            const string talles = "SELECT DISTINCT  ISNULL(Codigo_TALLE ,'-NULL-') AS TalleCOD FROM   __Load_Productos_Entry AS l LEFT OUTER JOIN Talle ON Talle.CODIGO = [Codigo_TALLE] WHERE  Process_ID = {0} AND Talle.ID_Talle IS NULL";
            const string proveedores = "SELECT DISTINCT  dbo.UPPER_TRIMED(ISNULL(Codigo_PROVEEDOR ,'-NULL-')) AS ProveedorCOD  FROM   __Load_Productos_Entry AS l LEFT OUTER JOIN Proveedor ON UPPER(Proveedor.CODIGO) = dbo.UPPER_TRIMED([Codigo_PROVEEDOR]) WHERE  Process_ID = {0} AND Proveedor.ID_Proveedor IS NULL and Codigo_PROVEEDOR is not null ";
            var (_, talle, _) = Datos();
            var temp = new Temporada { Codigo = "V" + U(), Nombre = "Verano" };
            F.SaveTemporada(temp);
            int proceso = Proceso();
            // Line A has a stored season and size, line B unknown ones and a padded supplier, and
            // line C empty fields.
            F.ImportProductos_CopyToEntryTable(Parse(DataImportType.Productos, "CodigoProducto,CodigoTemporada,CodigoTalle,CodigoProveedor",
                $"A;{temp.Codigo};{talle.Codigo};", "B;NUEVA;XX; prov1 ", "C;;;"), proceso);
            // Runs one screen query with this process number and returns the named column sorted.
            List<string> Col(string sql, string col) => F.ExecuteSelectSQL(string.Format(sql, proceso)).Rows.Cast<DataRow>().Select(r => r[col].ToString()).OrderBy(x => x).ToList();
            // Only B's season is missing; C's null season is excluded.
            Assert.Equal(new[] { "NUEVA" }, Col(temporadas, "CodTemporada"));
            // C's empty size shows as "-NULL-", and B's XX matches no size.
            Assert.Equal(new[] { "-NULL-", "XX" }, Col(talles, "TalleCOD"));
            // Codes are trimmed and upper-cased, so " prov1 " becomes PROV1; the null supplier
            // codes are excluded.
            Assert.Equal(new[] { "PROV1" }, Col(proveedores, "ProveedorCOD"));
        }

        [Fact]
        public void ListasPrecios_InheritedFrom()
        {
            var baseL = PreciosTestData.Lista(F, null);
            // A new list with no lists based on it.
            Assert.False(F.ExistsListasPreciosHeredanDe(baseL.GetEntityID()));
            // Creates a list that inherits from baseL.
            PreciosTestData.Lista(F, baseL);
            Assert.True(F.ExistsListasPreciosHeredanDe(baseL.GetEntityID()));
        }
    }
}
