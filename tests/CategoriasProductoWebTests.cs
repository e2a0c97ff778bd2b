/*
 * Drives the web category grids for products and SKUs through the facade calls the editing screen
 * uses: attribute labels per web, single-row saves, bulk imports from parsed files, and grid reads
 * that return DataTables. Helpers create throwaway products or SKUs of company 1 and random web
 * names, so every read narrows to rows one test wrote. Each save is checked by reading the row
 * back and comparing named columns, including the stock, category value and price figures the
 * grids compute. Bulk imports are expected to write all rows or none, and to keep stored values
 * where a cell is empty.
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
    /// <summary>Web categories of products and SKUs (Ediciones.CategoriasProductoWeb) through the facade path the screen takes.</summary>
    [Collection("db")]
    public class CategoriasProductoWebTests
    {
        readonly ServerFacade F;
        public CategoriasProductoWebTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// Eight hex characters of a new GUID, used to make codes and web names unique on the
        /// shared database.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        Producto Prod()
        {
            // A bare product with a unique code, for the product grid tests.
            var p = new Producto { Codigo = "P" + U(), Nombre = "Prod" };
            F.SaveObject(p);
            return p;
        }

        /// <summary>A SKU of company 1 with an internal bar code.</summary>
        SKUEmpresa Sku(string codigo, Impuesto iva = null)
        {
            var prod = new Producto { Codigo = "P" + U(), Nombre = "Prod" };
            var pe = new ProductoEmpresa { Producto = prod, ImpuestoIVA = iva };
            // Company 1 is the one SkuRow reads the SKU grid for.
            pe.SetFK("IDEmpresa", 1);
            // The SKU and the company product share one Producto, which lets the SKU grid fall
            // back to the product's category values.
            var s = new SKUEmpresa { ProductoEmpresa = pe, SKU = new SKU { Producto = prod, Codigo = U() } };
            // The internal bar code is what SkuRow and the SKU import search by.
            s.CodigosBarras.Add(new CodigoBarra { CodigoBarras = codigo, EsInterno = true });
            // Only the SKUEmpresa is saved; the tests then rely on IDSKU and the product's ID
            // being set from it.
            F.SaveObject(s);
            return s;
        }

        /// <summary>The lines parsed as the screen does, with a saved format of the type.</summary>
        List<EntitySelectionData> Parse(DataImportType tipo, string campos, params string[] lineas)
        {
            // Saved under a unique name and fetched back from the list for its type, so parsing
            // uses the stored format.
            var formato = new DataImportFormat { Name = "CW " + U(), Type = tipo, Fields = campos, FieldSeparator = ";" };
            F.SaveDataImportFormat(formato);
            var path = Path.GetTempFileName();
            File.WriteAllLines(path, lineas);
            // The temporary file is removed whether parsing returns or throws for bad lines.
            try { return F.ParseDataFile(path, F.GetAllDataImportFormats(tipo).Single(x => x.Name == formato.Name)); }
            finally { File.Delete(path); }
        }

        /// <summary>
        /// Single throws unless exactly one row of company 1 matches the code for that web.
        /// </summary>
        DataRow SkuRow(string codigo, string web) => F.GetCategoriasSKUWeb(codigo, web, 1).Rows.Cast<DataRow>().Single();

        [Fact]
        public void ProductoWeb_SaveAndReadBack()
        {
            var web = "W" + U();
            // Atributo_1 gets one label with false and another with true; the product-side read at
            // the end must return only Rubro.
            F.SaveCategoriasWebAtributos(web, "Atributo_1", "Rubro", "ComboBox_1", null, false);
            F.SaveCategoriasWebAtributos(web, "Atributo_1", "Color SKU", "ComboBox_1", null, true);
            var prod = Prod();
            // The row validation looks the product up by its code, then saves by its key.
            var id = F.GetProductoByCodigo(prod.Codigo).IDProducto.ToString();
            // Arguments after the key and web: enabled flag, name, three priorities, e-commerce
            // code, then ten category cells; only the first category is filled.
            Assert.True(F.SaveCategoriasProductosWeb(id, web, true, "Nombre web", 2, 3, 4, "EC1", "Remeras", "", "", "", "", "", "", "", "", ""));
            var row = F.GetCategoriasProductosWeb(null, web).Rows.Cast<DataRow>().Single();
            // The grid reports the product's code rather than its key, and the middle priority, 3,
            // lands in Prioridad_CATEGORIA.
            Assert.Equal((prod.Codigo, "Nombre web", 3, "Remeras"), ((string)row["Codigo_Interno"], (string)row["NOMBRE_PRODUCTO"], (int)row["Prioridad_CATEGORIA"], (string)row["VAL_CAT_1"]));
            // A read with true returns the label that was saved with false.
            Assert.Equal("Rubro", F.GetCategoriasWebProdSKU(web, true).Single().Item2);
        }

        [Fact]
        public void SKUWeb_SaveAndReadBack()
        {
            var web = "W" + U();
            // Only a label saved with true exists for this web, so the read with true at the end
            // comes back empty.
            F.SaveCategoriasWebAtributos(web, "Atributo_1", "Color", "ComboBox_1", null, true);
            var cb = "CB" + U();
            var sku = Sku(cb);
            var idSKU = new EntityID<SKU>(sku.IDSKU.Value);
            // No row for this SKU and web exists before the first save.
            Assert.False(F.ExistsSKUinCategoriasWebSKU(idSKU, web));
            Assert.True(F.SaveCategoriasSKUWeb(sku.IDSKU.ToString(), web, true, "Remera", 0, 0, 0, "", "", "", "", "", "", "", "", "", "", ""));
            Assert.True(F.ExistsSKUinCategoriasWebSKU(idSKU, web));
            // Saving the grid row again replaces the values.
            Assert.True(F.SaveCategoriasSKUWeb(sku.IDSKU.ToString(), web, false, "Remera roja", 5, 6, 7, "V1", "Rojo", "", "", "", "", "", "", "", "", ""));
            var row = SkuRow(cb, web);
            // Of priorities 5, 6 and 7, the middle one is read from Prioridad_SKU_2; HABILITADO
            // follows the latest save.
            Assert.Equal((sku.IDSKU.Value, cb, false, "Remera roja", 6, "V1", "Rojo"), ((long)row["ID_SKU"], (string)row["CodigoSKU"], (bool)row["HABILITADO"],
                (string)row["NOMBRE_SKU"], (int)row["Prioridad_SKU_2"], (string)row["CodeECommerce_Variante"], (string)row["VAL_CAT_1"]));
            // The bulk edit writes the new value into the loaded row before saving it.
            row["VAL_CAT_1"] = "Azul";
            row["HABILITADO"] = true;
            row["Stock_Seguridad"] = 1;
            // A read with false returns the attribute slot and label saved with true.
            Assert.Equal(("Atributo_1", "Color"), (F.GetCategoriasWebProdSKU(web, false).Single().Item1, F.GetCategoriasWebProdSKU(web, false).Single().Item2));
            Assert.Empty(F.GetCategoriasWebProdSKU(web, true));
        }

        [Fact]
        public void ImportacionMasivaProductos_WritesRows()
        {
            var web = "W" + U();
            Producto a = Prod(), b = Prod();
            // Columns are code, web, enabled, home priority and category 2; the second line writes
            // the code in lower case and leaves the last two cells empty.
            var filas = Parse(DataImportType.CategoriasXWeb, "CodigoInterno,Web,Habilitado,PrioridadHome,Categoria2",
                a.Codigo + ";" + web + ";SI;4;Remeras", b.Codigo.ToLower() + ";" + web + ";no;;").Cast<CategoriaWebProductoDTO>().ToList();
            F.MassiveImportProductWeb(filas);
            // Rows are keyed by the stored code, so the lower-cased line is found under the
            // original code.
            var rows = F.GetCategoriasProductosWeb(null, web).Rows.Cast<DataRow>().ToDictionary(r => (string)r["Codigo_Interno"]);
            Assert.Equal((true, 4, "Remeras"), ((bool)rows[a.Codigo]["HABILITADO"], (int)rows[a.Codigo]["Prioridad_HOME"], (string)rows[a.Codigo]["VAL_CAT_2"]));
            // "no" in lower case disables, and the empty priority reads back as 0.
            Assert.Equal((false, 0), ((bool)rows[b.Codigo]["HABILITADO"], (int)rows[b.Codigo]["Prioridad_HOME"]));
        }

        [Fact]
        public void ImportacionMasivaSKUs_WritesRows()
        {
            var web = "W" + U();
            var cb = "CB" + U();
            var sku = Sku(cb);
            // The bar code locates the SKU; Prioridad1 fills Prioridad_SKU_1 and Categoria1 fills
            // VAL_CAT_1.
            var filas = Parse(DataImportType.CategoriasWebSKU, "CodigoBarras,Web,NombreSKU,Prioridad1,Categoria1", cb + ";" + web + ";Remera;2;Rojo")
                .Cast<CategoriaWebSKUDTO>().ToList();
            F.MassiveImportSKUWeb(filas);
            Assert.True(F.ExistsSKUinCategoriasWebSKU(new EntityID<SKU>(sku.IDSKU.Value), web));
            var row = SkuRow(cb, web);
            // HABILITADO is true although the file has no Habilitado column.
            Assert.Equal((true, "Remera", 2, "Rojo"), ((bool)row["HABILITADO"], (string)row["NOMBRE_SKU"], (int)row["Prioridad_SKU_1"], (string)row["VAL_CAT_1"]));
        }

        [Fact]
        public void ImportacionMasiva_EmptyCellsKeepStoredValues()
        {
            var web = "W" + U();
            var prod = Prod();
            // Stored first: disabled, name Nombre, priorities 1, 2, 3, code EC, categories A and
            // B.
            F.SaveCategoriasProductosWeb(prod.ID.ToString(), web, false, "Nombre", 1, 2, 3, "EC", "A", "B", "", "", "", "", "", "", "", "");
            // Only the home priority and category 2 (index 1, zero-based) are set on the import
            // row.
            var fila = new CategoriaWebProductoDTO { CodigoInterno = prod.Codigo, Web = web, PrioridadHome = 9 };
            fila.Categorias[1] = "B2";
            F.MassiveImportProductWeb(new List<CategoriaWebProductoDTO> { fila });
            var row = F.GetCategoriasProductosWeb(prod.Codigo, web).Rows.Cast<DataRow>().Single();
            // Only the filled cells change: home priority 1 becomes 9 and B becomes B2, while the
            // disabled flag, name, category priority, code and category 1 keep their stored
            // values.
            Assert.Equal((false, "Nombre", 9, 2, "EC", "A", "B2"), ((bool)row["HABILITADO"], (string)row["NOMBRE_PRODUCTO"], (int)row["Prioridad_HOME"],
                (int)row["Prioridad_CATEGORIA"], (string)row["CodeECommerce"], (string)row["VAL_CAT_1"], (string)row["VAL_CAT_2"]));
        }

        [Fact]
        public void ImportacionMasiva_UnknownCodeOrNoWeb_WritesNothing()
        {
            var web = "W" + U();
            var prod = Prod();
            // The first row is valid, but the unknown code in the second fails the batch, and the
            // message names that code.
            var ex = Assert.Throws<BusinessException>(() => F.MassiveImportProductWeb(new List<CategoriaWebProductoDTO>
                { new CategoriaWebProductoDTO { CodigoInterno = prod.Codigo, Web = web }, new CategoriaWebProductoDTO { CodigoInterno = "NOEXISTE" + U(), Web = web } }));
            Assert.Contains("NOEXISTE", ex.Message);
            // No row exists for this web, so the valid row was not written either.
            Assert.Equal(0, F.GetCategoriasProductosWeb(null, web).Rows.Count);

            var cb = "CB" + U();
            Sku(cb);
            // A web of a single space fails the SKU batch as a whole, valid first row included.
            Assert.Throws<BusinessException>(() => F.MassiveImportSKUWeb(new List<CategoriaWebSKUDTO>
                { new CategoriaWebSKUDTO { CodigoBarras = cb, Web = web }, new CategoriaWebSKUDTO { CodigoBarras = cb, Web = " " } }));
            Assert.Equal(0, F.GetCategoriasSKUWeb(null, web, null).Rows.Count);
        }

        [Fact]
        public void ImportFile_RequiredFieldsAndBadValues_AreReported()
        {
            // Web is required; Habilitado takes SI/NO; priorities are whole numbers.
            var ex = Assert.Throws<BusinessException>(() => Parse(DataImportType.CategoriasXWeb, "CodigoInterno,Web,Habilitado,PrioridadHome",
                "P1;;SI;1", "P2;W;QUIZAS;1", "P3;W;NO;1.5", "P4;W;S;2"));
            // Errors are gathered for the whole file and reported by line, counted from 1 with no
            // header: missing web, QUIZAS and 1.5 fail, while S on the fourth line is accepted.
            Assert.Contains("Línea 1", ex.Message);
            Assert.Contains("Línea 2", ex.Message);
            Assert.Contains("Línea 3", ex.Message);
            Assert.DoesNotContain("Línea 4", ex.Message);
        }

        [Fact]
        public void SKUGrid_StockByDepositAndCompany()
        {
            var web = "W" + U();
            var cb = "CB" + U();
            var sku = Sku(cb);
            // The SKU needs a grid row for this web before its stock columns can be read.
            F.SaveCategoriasSKUWeb(sku.IDSKU.ToString(), web, true, null, 0, 0, 0, null, null, null, null, null, null, null, null, null, null, null);
            // A new branch of company 1 holds both deposits.
            var suc = new Sucursal { Codigo = U(), Nombre = "Suc", IDEmpresa = 1 };
            F.SaveObject(suc);
            // Only the first deposit has EnvioWeb set, so only its stock counts as web stock.
            DepositoUbicacion uWeb = new DepositoUbicacion { CodigoBarras = "U1", Deposito = new Deposito { Codigo = "D", Nombre = "Web", Sucursal = suc, EnvioWeb = true } },
                uLocal = new DepositoUbicacion { CodigoBarras = "U2", Deposito = new Deposito { Codigo = "D", Nombre = "Local", Sucursal = suc } };
            F.SaveObject(uWeb);
            F.SaveObject(uLocal);
            var tipo = new TipoMovimientoStock { Codigo = U(), Descripcion = "Ajuste", Signo = Signo.Positivo };
            F.SaveTipoMovimientoStock(tipo);
            // Five units go to the web location and three to the local one, keyed by the
            // SKUEmpresa ID.
            F.CreateMovimientosStock(new Dictionary<long, double> { { sku.ID, 5 } }, tipo.GetEntityID(), uWeb.GetEntityID(), null, DateTime.Today, null);
            F.CreateMovimientosStock(new Dictionary<long, double> { { sku.ID, 3 } }, tipo.GetEntityID(), uLocal.GetEntityID(), null, DateTime.Today, null);

            var row = SkuRow(cb, web);
            // Web stock is 5, the company total is 5 + 3 = 8, and nothing is in orders.
            Assert.Equal((5d, 8d, 0d), ((double)row["StkDepositosWeb"], (double)row["StkTotalEmpresa"], (double)row["StkEnOrdenes"]));
            // The SKU code box also finds it by the SKU's own code; another company has no such SKU.
            Assert.Single(F.GetCategoriasSKUWeb(sku.SKU.Codigo, web, null).Rows);
            // Company -1 has no such SKU, so the grid is empty.
            Assert.Empty(F.GetCategoriasSKUWeb(null, web, -1).Rows);
        }

        [Fact]
        public void Grids_CategoryValuesOfProductAndSKU()
        {
            var web = "W" + U();
            // Each value is saved with its category through the Categoria reference.
            CategoriaProducto color = new CategoriaProducto { Codigo = U(), Nombre = "Color" }, tela = new CategoriaProducto { Codigo = U(), Nombre = "Tela" };
            ValorCategoria rojo = new ValorCategoria { Codigo = "R", Valor = "Rojo", Categoria = color }, azul = new ValorCategoria { Codigo = "A", Valor = "Azul", Categoria = color },
                lino = new ValorCategoria { Codigo = "L", Valor = "Lino", Categoria = tela };
            F.SaveObject(rojo); F.SaveObject(azul); F.SaveObject(lino);
            var cb = "CB" + U();
            var sku = Sku(cb);
            // Product and SKU are re-read with their value collections before values are added and
            // saved.
            var prod = F.GetObjectByID<Producto>(sku.SKU.Producto.ID, null, true, x => x.ValoresCategoria);
            prod.ValoresCategoria.Add(azul); prod.ValoresCategoria.Add(lino);
            F.SaveObject(prod);
            var s = F.GetObjectByID<SKU>(sku.IDSKU.Value, null, true, x => x.Valores);
            // The SKU's own Color value is Rojo, against the product's Azul.
            s.Valores.Add(rojo);
            F.SaveObject(s);
            // Both need a grid row for this web before their category columns can be read.
            F.SaveCategoriasProductosWeb(prod.ID.ToString(), web, true, null, 0, 0, 0, null, null, null, null, null, null, null, null, null, null, null);
            F.SaveCategoriasSKUWeb(s.ID.ToString(), web, true, null, 0, 0, 0, null, null, null, null, null, null, null, null, null, null, null);

            var p = F.GetCategoriasProductosWeb(null, web).Rows.Cast<DataRow>().Single();
            // Category columns are named NOM_CAT_ plus the category ID, one per category.
            Assert.Equal(("Azul", "Lino"), ((string)p["NOM_CAT_" + color.ID], (string)p["NOM_CAT_" + tela.ID]));
            // The SKU's own value wins over its product's; the rest come from the product.
            var r = SkuRow(cb, web);
            Assert.Equal(("Rojo", "Lino"), ((string)r["NOM_CAT_" + color.ID], (string)r["NOM_CAT_" + tela.ID]));
        }

        [Fact]
        public void SKUGrid_PriceWithVATOfTheChosenList()
        {
            // A 21 rate is put on both company products, so a price of 100 reads as 121 with tax.
            var iva = new Impuesto { Codigo = U(), Nombre = "IVA", Tasa = 21 };
            F.SaveObject(iva);
            string cb1 = "CB" + U(), cb2 = "CB" + U();
            SKUEmpresa a = Sku(cb1, iva), b = Sku(cb2, iva);
            // Only SKU a gets a price (100) in the list; b has none.
            var lista = PreciosTestData.Lista(F, null, (a, 100m));
            // The screen asks for the grid's SKU codes with prices of the selected list.
            var skus = F.GetSKUsEmpresaByFilter(new ProductoFilterParam(new List<string> { cb1, cb2 }), null, null, false, true, lista.GetEntityID(), false, null, null, false, false);
            // Keyed by CodigoInterno, which is the bar code given to Sku.
            var precios = skus.ToDictionary(x => x.CodigoInterno, x => x.PrecioIVAInc);
            // 100 × 1.21 = 121 for the priced SKU, and null for the one without a price.
            Assert.Equal(121m, precios.GetValue(cb1));
            Assert.Null(precios.GetValue(cb2));
        }

        [Fact]
        public void ValoresCategoriaWebSKU_OnlySKUValues()
        {
            var valor = "V" + U();
            // Inserts two values of category 7 straight into the table, one with EsSKU true and
            // one false; RETURNING 1 gives the select call a result.
            F.ExecuteSelectSQL($"INSERT INTO \"ValorCategoriaWeb\" (\"NumeroCategoria\", \"Valor\", \"EsSKU\") VALUES (7, '{valor}S', true), (7, '{valor}P', false) RETURNING 1");
            // The SKU list holds only the EsSKU value, while the general list also has the other
            // one.
            Assert.Contains(valor + "S", F.GetValoresCategoriaWebSKU(7));
            Assert.DoesNotContain(valor + "P", F.GetValoresCategoriaWebSKU(7));
            Assert.Contains(valor + "P", F.GetValoresCategoriaWeb(7));
        }
    }
}
