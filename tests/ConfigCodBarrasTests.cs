/*
 * Tests the barcode layout for a management unit and company. GetOrCreateConfiguracionCodBarras
 * returns an unsaved layout (ID 0) unless one exists or the guardar flag is true. Items are added,
 * sized and saved with SaveConfiguracionCodBarras, which refuses a segment that does not fit its
 * maximum length. Other tests cover the category palette built by ConfigCodBarrasItem from
 * first-level categories and a unit's structure, and a parameter read at group level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeldeVik.Misc;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>Barcode layout per company and management unit (ConfiguracionCodBarras).</summary>
    [Collection("db")]
    public class ConfigCodBarrasTests
    {
        readonly ServerFacade F;
        public ConfigCodBarrasTests(DbFixture db) { F = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// LargoMaxCodProd becomes the maximum length of the product-code item of the unit's
        /// layout.
        /// </summary>
        UnidadGestion Unidad(int largoCodigo)
        {
            var ug = new UnidadGestion { Codigo = U(), Nombre = "UG " + U(), LargoMaxCodProd = largoCodigo };
            F.SaveObject(ug);
            return ug;
        }

        [Fact]
        public void Layout_CreatedSavedAndReadBackPerCompany()
        {
            var ug = Unidad(6);
            var cat = new CategoriaProducto { Codigo = U(), Nombre = "Color " + U(), CantidadDigitos = 3 };
            F.SaveObject(cat);
            // No company and no save, so the layout is new with ID 0, and the product-code limit 6
            // comes from the unit.
            var conf = F.GetOrCreateConfiguracionCodBarras(null, ug.GetEntityID(), false, null);
            Assert.Equal(0, conf.ID);
            Assert.Equal(6, conf.LargosMaximos[TipoItemCodigo.CodigoProducto]);

            var prod = new ConfiguracionCodBarrasItem { TipoItemCodigo = TipoItemCodigo.CodigoProducto, Posicion = 1 };
            var color = new ConfiguracionCodBarrasItem { TipoItemCodigo = TipoItemCodigo.Categoria, Categoria = cat, Posicion = 2 };
            // Color is added before product, but OrderedItems follows Posicion, so product (1)
            // comes first.
            conf.AddItem(color);
            conf.AddItem(prod);
            prod.Digitos = 6;
            // Color segment from position 2 with 2 digits; its maximum of 3 comes from the
            // category's CantidadDigitos.
            color.Desde = 2;
            color.Digitos = 2;
            color.Separador = "-";
            Assert.Equal(new[] { prod, color }, conf.OrderedItems);
            F.SaveConfiguracionCodBarras(conf);

            // Reading with EntityID<Empresa>(-1) returns the layout that was saved with no
            // company.
            var leida = F.GetOrCreateConfiguracionCodBarras(new EntityID<Empresa>(-1), ug.GetEntityID(), false, null);
            Assert.Equal(conf.ID, leida.ID);
            // Desde was never set on the product item and reads back as 1. Maximums are 6 from the
            // unit and 3 from the category, and only the category item has an IDCategoriaProducto.
            Assert.Equal(new[] { (TipoItemCodigo.CodigoProducto, 1, 6, 6, (long?)null), (TipoItemCodigo.Categoria, 2, 2, 3, (long?)cat.ID) },
                leida.OrderedItems.Select(x => (x.TipoItemCodigo, x.Desde, x.Digitos, x.MaxLargo, x.IDCategoriaProducto)));
            Assert.Equal("-", leida.OrderedItems[1].Separador);

            // Another company has a layout of its own; with guardar it is stored at once.
            var emp = new EntityID<Empresa>(ServerFacade.GetAllEmpresas().First().ID);
            // With guardar true the empty layout gets an ID at once, so the next read without
            // saving returns the same one.
            var deEmpresa = F.GetOrCreateConfiguracionCodBarras(emp, ug.GetEntityID(), true, null);
            Assert.NotEqual(0, deEmpresa.ID);
            Assert.Empty(deEmpresa.Items);
            Assert.Equal(deEmpresa.ID, F.GetOrCreateConfiguracionCodBarras(emp, ug.GetEntityID(), false, null).ID);

            // A removed item is deleted on save.
            leida.RemoveItem(leida.OrderedItems[1]);
            F.SaveConfiguracionCodBarras(leida);
            Assert.Single(F.GetOrCreateConfiguracionCodBarras(null, ug.GetEntityID(), false, null).Items);
        }

        [Fact]
        public void Save_SegmentOutsideItsLength_Refused()
        {
            // Unit whose product code is at most 4 long.
            var conf = F.GetOrCreateConfiguracionCodBarras(null, Unidad(4).GetEntityID(), false, null);
            var item = new ConfiguracionCodBarrasItem { TipoItemCodigo = TipoItemCodigo.CodigoProducto, Posicion = 1 };
            conf.AddItem(item);
            // Desde 2 with 4 digits would end at position 5, past 4, so the save is refused. Zero
            // digits are refused too, and Desde 2 with 3 digits ends at 4 and is accepted.
            item.Desde = 2;
            item.Digitos = 4;
            Assert.Throws<BusinessException>(() => F.SaveConfiguracionCodBarras(conf));
            item.Digitos = 0;
            Assert.Throws<BusinessException>(() => F.SaveConfiguracionCodBarras(conf));
            // The refused saves did not store the layout.
            Assert.Equal(0, conf.ID);
            item.Digitos = 3;
            F.SaveConfiguracionCodBarras(conf);
            Assert.NotEqual(0, conf.ID);
        }

        [Fact]
        public void Palette_ListsOnlyUndeletedCategoriesOfTheUnitsStructure()
        {
            var ug = Unidad(5);
            var cats = Enumerable.Range(0, 4).Select(i => new CategoriaProducto { Codigo = U(), Nombre = "Cat" + i + U() }).ToList();
            cats.ForEach(c => F.SaveObject(c));
            // cats[1] and cats[2] are children of cats[0], and cats[2] is marked deleted; cats[3]
            // stays a first-level category outside the unit.
            cats[1].CategoriaPadre = cats[0];
            cats[2].CategoriaPadre = cats[0];
            cats[2].Borrado = true;
            cats.ForEach(c => F.SaveObject(c));
            foreach (var c in cats.Take(3))
                ug.EstructurasUnidadesGestion.Add(new EstructuraUnidadGestion { UnidadGestion = ug, Categoria = c, DefineSKU = c == cats[1] });
            F.SaveObject(ug);

            var primeras = F.GetAllFstLevelCategorias(null);
            Assert.Contains(primeras, x => x.ID == cats[0].ID);
            // A child category is not first-level.
            Assert.DoesNotContain(primeras, x => x.ID == cats[1].ID);

            // Palette root for the unit. Of the first-level categories only cats[0] is in the
            // structure, and under it only cats[1], because cats[2] is deleted.
            var raiz = new ConfigCodBarrasItem(primeras, F.GetObjectByID<UnidadGestion>(ug.ID));
            Assert.False(raiz.CanDrag);
            var item = Assert.Single(raiz.ValueList);
            Assert.Equal(cats[0].ID, item.Categoria.ID);
            var hija = Assert.Single(item.ValueList);
            Assert.Equal((cats[1].ID, true, TipoItemCodigo.Categoria), (hija.Categoria.ID, hija.IsCategoriaDefineSKU, hija.Tipo));
        }

        [Fact]
        public void ConfigurationDBValue_ReadFromGroupLevel()
        {
            // No value before a group-level instance exists.
            Assert.Null(F.GetConfigurationDBValue("PERMITIR_SEPARADOR_DE_CODIGOS_BARRA"));
            var gc = ServerFacade.GetCompleteGrupoComercial(false);
            var p = F.GetParametros(null, "PERMITIR_SEPARADOR_DE_CODIGOS_BARRA").Single();
            // Instance at GrupoComercial level with the value true, which reads back as the string
            // "True".
            var inst = new ParametroInst(Entidad.GrupoComercial, gc.ID, p) { ValorGenerico = true };
            F.SaveParametroInstList(new List<ParametroInst> { inst }, new List<ParametroInst>());
            Assert.Equal("True", F.GetConfigurationDBValue("PERMITIR_SEPARADOR_DE_CODIGOS_BARRA"));
            // Deleting the instance through the second list returns the parameter to null for
            // later runs.
            F.SaveParametroInstList(new List<ParametroInst>(), new List<ParametroInst> { inst });
        }
    }
}
