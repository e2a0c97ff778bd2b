/*
 * Checks category maintenance through the facade: parent and child categories, values whose codes
 * are limited by the category's digit count, parent values required in child categories, merging
 * of values, and management unit structures that restrict a category's values. Nueva makes each
 * category with a random code, a name suffix and three digits, so tests do not collide on the
 * shared database. Broken rules and blocked deletions are expected to raise BusinessException, and
 * reads after each change confirm what was stored.
 */
using System;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>MtoCategorias and MtoCategoriaValores through the facade, on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class CategoriasTests
    {
        readonly ServerFacade F;
        public CategoriasTests(DbFixture db) { F = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        CategoriaProducto Nueva(string nombre, CategoriaProducto padre = null)
        {
            // Three digits caps value codes at three characters, which the rules theory relies on.
            var c = new CategoriaProducto { Codigo = U(), Nombre = nombre + U(), CantidadDigitos = 3 };
            // A child category points to its parent by ID.
            if (padre != null) c.IDCatProdpadre = padre.ID;
            F.SaveCategoria(c);
            return c;
        }

        [Fact]
        public void Categorias_TreeWithValues_ReadBack()
        {
            var color = Nueva("Color");
            var tono = Nueva("Tono", color);
            // The fourth argument is the parent value and the last one the RGB color, read back as
            // ColorRGB.
            var rojo = F.AddValorToCategoria(color.GetEntityID(), "R", "Rojo", null, 0xFF0000);
            // The child category's value hangs under Rojo.
            var claro = F.AddValorToCategoria(tono.GetEntityID(), "RC", "Rojo claro", rojo.ID, null);

            // Read with true, parents and children are linked as the same instances, which the
            // Same check relies on.
            var todas = F.GetAllCategoriaProducto(true);
            var leida = todas.Single(x => x.ID == color.ID);
            Assert.Equal(new[] { tono.ID }, leida.CategoriasHijas.Select(x => x.ID));
            Assert.Same(leida, todas.Single(x => x.ID == tono.ID).CategoriaPadre);
            Assert.Equal(("R", "Rojo", (int?)0xFF0000), leida.Valores.Select(x => (x.Codigo, x.Valor, x.ColorRGB)).Single());
            Assert.Equal(rojo.ID, F.GetValoCategoriaByID(claro.ID).ValorPadre.ID);
            // The values screen of Tono lists its values under Color's values, read with the list.
            Assert.Equal(new[] { claro.ID }, todas.Single(x => x.ID == tono.ID).CategoriaPadre.Valores.Single().ValoresHijos.Select(x => x.ID));

            // A category with children is not deleted; a value with children is not either.
            Assert.Throws<BusinessException>(() => F.DeleteCategoria(color.GetEntityID()));
            Assert.Throws<BusinessException>(() => F.DeleteValorCategoria(rojo.GetEntityID()));

            // Deleting a value marks it deleted; then its parent can go too.
            F.DeleteValorCategoria(claro.GetEntityID());
            // The value still reads back after deletion, with Borrado set.
            Assert.True(F.GetValoCategoriaByID(claro.ID).Borrado);
            F.DeleteValorCategoria(rojo.GetEntityID());
            F.DeleteCategoria(tono.GetEntityID());
            F.DeleteCategoria(color.GetEntityID());
            // The read with false no longer lists either deleted category.
            Assert.DoesNotContain(F.GetAllCategoriaProducto(false), x => x.ID == color.ID || x.ID == tono.ID);
        }

        [Fact]
        public void Categoria_UpdateOnlyThePopupFields_NumericNeedsNumbers()
        {
            var talle = Nueva("Talle");
            F.AddValorToCategoria(talle.GetEntityID(), "001", "38", null, null);
            // Renames, sets four digits and turns on both flags; Talle holds only the numeric code
            // 001, so the numeric switch is allowed.
            F.UpdateCategoria(talle.GetEntityID(), talle.Codigo, "Talle numérico", 4, true, true);
            var leida = F.GetObjectByID<CategoriaProducto>(talle.ID);
            Assert.Equal(("Talle numérico", 4, true, true), (leida.Nombre, leida.CantidadDigitos, leida.EsNumerico, leida.PermiteRepetirCodigos));

            var marca = Nueva("Marca");
            F.AddValorToCategoria(marca.GetEntityID(), "A", "Acme", null, null);
            // Marca holds the code A, so making it numeric fails.
            Assert.Throws<BusinessException>(() => F.UpdateCategoria(marca.GetEntityID(), marca.Codigo, marca.Nombre, 3, true, false));
            // An unknown ID raises EntityNotFoundException rather than BusinessException.
            Assert.Throws<EntityNotFoundException>(() => F.DeleteCategoria(new EntityID<CategoriaProducto>(-1)));
        }

        [Theory]
        [InlineData("1234", "Largo", false)]   // more than the 3 digits of the category
        [InlineData("A", "Repetido", false)]   // code already used
        [InlineData("B", "", false)]           // no value
        [InlineData("B", "Beta", true)]
        public void ValorCategoria_Rules(string codigo, string valor, bool valido)
        {
            // Every case starts from a category that already holds code A, so A collides.
            var c = Nueva("Linea");
            F.AddValorToCategoria(c.GetEntityID(), "A", "Alfa", null, null);
            // A valid value gets a nonzero ID once saved.
            if (valido) Assert.NotEqual(0, F.AddValorToCategoria(c.GetEntityID(), codigo, valor, null, null).ID);
            else Assert.Throws<BusinessException>(() => F.AddValorToCategoria(c.GetEntityID(), codigo, valor, null, null));
        }

        [Fact]
        public void ValorCategoria_ChildCategoryNeedsParentValue_AndUpdate()
        {
            var padre = Nueva("Rubro");
            var hija = Nueva("Subrubro", padre);
            // A value in a child category with no parent value is rejected.
            Assert.Throws<BusinessException>(() => F.AddValorToCategoria(hija.GetEntityID(), "X", "Sin padre", null, null));
            var v = F.AddValorToCategoria(padre.GetEntityID(), "P", "Prendas", null, null);
            // Updates name and color; 255 reads back as ColorRGB.
            F.UpdateValorCategoria(v.GetEntityID(), "P", "Prendas de vestir", 255, false);
            Assert.Equal(("Prendas de vestir", (int?)255), (F.GetValoCategoriaByID(v.ID).Valor, F.GetValoCategoriaByID(v.ID).ColorRGB));
        }

        [Fact]
        public void UnificarValores_MovesReferencesAndDeletesTheRemovedValue()
        {
            var padre = Nueva("Grupo");
            var hija = Nueva("Subgrupo", padre);
            var queda = F.AddValorToCategoria(padre.GetEntityID(), "Q", "Queda", null, null);
            var sale = F.AddValorToCategoria(padre.GetEntityID(), "S", "Sale", null, null);
            var hijo = F.AddValorToCategoria(hija.GetEntityID(), "H", "Hijo", sale.ID, null);

            // The first ID is kept and the second merged into it.
            F.UnificarValroresCategorias(queda.ID, sale.ID);
            // The merged value no longer reads back at all, unlike a deleted value, which stays
            // with Borrado set.
            Assert.Null(F.GetValoCategoriaByID(sale.ID));
            // Children of the merged value now point to the kept one.
            Assert.Equal(queda.ID, F.GetValoCategoriaByID(hijo.ID).ValorPadre.ID);
            // Merging a value into itself is rejected.
            Assert.Throws<BusinessException>(() => F.UnificarValroresCategorias(queda.ID, queda.ID));
        }

        [Fact]
        public void Estructuras_SavedWithTheUnit_ValuesInheritedFromTheParent()
        {
            var color = Nueva("Color");
            var rojo = F.AddValorToCategoria(color.GetEntityID(), "R", "Rojo", null, null);
            var azul = F.AddValorToCategoria(color.GetEntityID(), "A", "Azul", null, null);
            var padre = new UnidadGestion { Codigo = U(), Nombre = "Ropa", Nivel = 1 };
            // The parent structure allows only Rojo and defaults to it.
            var est = new EstructuraUnidadGestion { Categoria = color, ValorDefecto = rojo, TodosValores = false, OrdenDespliegue = 1 };
            est.Valores.Add(rojo);
            padre.EstructurasUnidadesGestion.Add(est);
            F.SaveUnidadGestion(padre);
            // The child unit allows Azul in its own structure and sits under the parent.
            var hija = new UnidadGestion { Codigo = U(), Nombre = "Camisas", Nivel = 2, UnidadGestionPadre = padre };
            var estHija = new EstructuraUnidadGestion { Categoria = color, TodosValores = false, OrdenDespliegue = 1 };
            estHija.Valores.Add(azul);
            hija.EstructurasUnidadesGestion.Add(estHija);
            F.SaveUnidadGestion(hija);

            // As MtoEstructuras and UnidadGestionSelection read the units.
            var unidades = F.GetAllObject<UnidadGestion>(null, true, x => x.EstructurasUnidadesGestion[0].Categoria.Valores,
                x => x.EstructurasUnidadesGestion[0].ValorDefecto, x => x.EstructurasUnidadesGestion[0].Valores);
            var leida = unidades.Single(x => x.ID == hija.ID).EstructurasUnidadesGestion.Single();
            // ValoresReales holds the unit's own values, and ValoresHeredados those of the
            // parent's structure for the same category.
            Assert.Equal(new[] { "Azul" }, leida.ValoresReales.Select(x => x.Valor));
            Assert.Equal(new[] { "Rojo" }, leida.ValoresHeredados.Select(x => x.Valor));
            Assert.Equal(rojo.ID, unidades.Single(x => x.ID == padre.ID).EstructurasUnidadesGestion.Single().ValorDefecto.ID);

            // Merging Azul into Rojo: the child's structure now allows Rojo, once.
            F.UnificarValroresCategorias(rojo.ID, azul.ID);
            // Azul is replaced by Rojo in the child's structure.
            Assert.Equal(new[] { rojo.ID }, F.GetObjectByID<EstructuraUnidadGestion>(estHija.ID).Valores.Select(x => x.ID));
            estHija.Valores.Clear();
            // The child unit is deleted before its parent, the reverse of the save order.
            F.DeleteUnidadGestion(hija);
            F.DeleteUnidadGestion(padre);
        }
    }
}
