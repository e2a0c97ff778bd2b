/*
 * Exercises the price-list editor through the same ServerFacade calls its handlers make, against
 * the shared "db" fixture. The Recargo helper saves a list as CostoRecargo on a base list with a
 * chosen rounding. It reloads the list and sets the SKU's percentage only in the loaded data.
 * Later `GetPrecioRealSKUEmpresa` calls read that percentage from memory, not from storage. The
 * tests cover saving and reloading list settings, category values on rows, and adding SKUs and
 * prices from other lists. They also cover the surcharge and rounding rules, including chained
 * surcharge lists and inherited rows.
 */
using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL.ParamObjects;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;
using static BeldeVik.Tests.PreciosTestData;

namespace BeldeVik.Tests
{
    // The price list editor's jobs through the facade paths its handlers take, and the surcharge and rounding rules.
    [Collection("db")]
    public class MtoListaPreciosTests
    {
        readonly ServerFacade F;
        public MtoListaPreciosTests(DbFixture db) { F = db.Facade; }

        // A surcharge list on the base as the editor loads it, with the SKU's percentage set.
        ListaPrecioSelectionData Recargo(ListaPrecio listaBase, SKUEmpresa sku, double porcentaje, TipoRedondeo redondeo)
        {
            // The new list holds the SKU at price 0. Its real price must come from the base plus
            // the percentage.
            var l = Lista(F, listaBase, (sku, 0m));
            l.TipoPreciosLista = TipoPreciosLista.CostoRecargo;
            l.TipoRedondeo = redondeo;
            F.SaveObject(l);
            var data = F.GetListaPreciosWithAllSKUsLoaded(l.ID, true, null, false);
            // The percentage is not saved. Callers must pass this same data object to the facade.
            data.Precios[sku.ID].Porcentaje = porcentaje;
            return data;
        }

        [Fact]
        public void Save_StoresRoundingColoursAndSeasonAndLoadsThemBack()
        {
            var temporada = new Temporada { Codigo = U(), Nombre = "Verano " + U() };
            F.SaveObject(temporada);
            var sku = Sku(F);
            var lista = new ListaPrecio { Codigo = U(), Nombre = "Lista " + U(), IDEmpresa = 1, TipoRedondeo = TipoRedondeo.Decena,
                MediaColorFuente = "#FF112233", MediaColorFondo = "#FFFFFFFF", IDTemporada = temporada.ID };
            // A row with no base price; its price is set directly as the common price.
            var fila = new PrecioSKUObject(new PrecioSKUSelectionData { IDSKUEmpresa = sku.ID }, null);
            fila.SetPrecioComun(80m, true);
            // The final empty ID list means nothing is removed along with the save.
            F.SaveListaPrecios(lista, new List<PrecioSKUObject> { fila }, new List<long>());

            var leida = F.GetListaPreciosByID(lista.ID);
            Assert.Equal(TipoRedondeo.Decena, leida.TipoRedondeo);
            Assert.Equal("#FF112233", leida.MediaColorFuente);
            Assert.Equal(temporada.ID, leida.IDTemporada);
            // The loaded selection data gives the season by name and the row's stored price.
            var data = F.GetListaPreciosWithAllSKUsLoaded(lista.ID, true, null, false);
            Assert.Equal(temporada.Nombre, data.Temporada);
            Assert.Equal("#FFFFFFFF", data.MediaColorFondo);
            Assert.Equal(80m, data.Precios[sku.ID].Precio);
            // a list without season keeps none
            leida.IDTemporada = 0;
            F.SaveListaPrecios(leida, new List<PrecioSKUObject>(), new List<long>());
            Assert.Equal(0, F.GetListaPreciosByID(lista.ID).IDTemporada);
        }

        [Fact]
        public void Load_WithCategoriesGivesEachRowItsSKUAndProductValues()
        {
            var cat = new CategoriaProducto { Codigo = U(), Nombre = "Color" };
            var marca = new CategoriaProducto { Codigo = U(), Nombre = "Marca" };
            F.SaveObject(cat);
            F.SaveObject(marca);
            var rojo = new ValorCategoria { Codigo = U(), Valor = "Rojo", Categoria = cat };
            var acme = new ValorCategoria { Codigo = U(), Valor = "Acme", Categoria = marca };
            F.SaveObject(rojo);
            F.SaveObject(acme);
            var prod = new Producto { Codigo = U(), Nombre = "Prod " + U() };
            prod.ValoresCategoria.Add(acme);
            var pe = new ProductoEmpresa { Producto = prod };
            pe.SetFK("IDEmpresa", 1);
            var s = new SKU { Producto = prod, Codigo = U() };
            s.Valores.Add(rojo);
            var sku = new SKUEmpresa { ProductoEmpresa = pe, SKU = s };
            F.SaveObject(sku);
            var lista = Lista(F, null, (sku, 10m));

            // The last flag asks for category values. Each row then carries the SKU's value tuples
            // and the product's value tuples, keyed by category ID.
            var fila = F.GetListaPreciosWithAllSKUsLoaded(lista.ID, true, null, true).Precios[sku.ID].SKUEmpresa;
            Assert.Equal("Rojo", fila.ValoresSKUTupla.Single(x => x.IDCategoria == cat.ID).Valor);
            Assert.Equal("Acme", fila.ValoresProdcutoTupla.Single(x => x.IDCategoria == marca.ID).Valor);
            // Without that flag the SKU tuples stay empty.
            Assert.Empty(F.GetListaPreciosWithAllSKUsLoaded(lista.ID, true, null, false).Precios[sku.ID].SKUEmpresa.ValoresSKUTupla);
        }

        [Fact]
        public void Edit_PercentageOfASurchargeListPricesTheSKUFromItsBase()
        {
            var sku = Sku(F);
            var data = Recargo(Lista(F, null, (sku, 200m)), sku, 15, TipoRedondeo.Ninguno);
            // the editor's percentage edit (cell, bulk apply, group box) then asks the facade for the real price
            var fila = new PrecioSKUObject(data.Precios[sku.ID], F.GetPrecioRealSKUEmpresa(data.ListaPrecioBase, sku.ID));
            // Raises the stored 15% to 20%.
            fila.SetPorcentaje(fila.Porcentaje + 5, true);
            // Expects 240 = 200 + 20%, so the percentage set on the row is what the facade reads
            // from the data.
            fila.SetPrecioComun(F.GetPrecioRealSKUEmpresa(data, sku.ID), true);
            Assert.Equal(240m, fila.PrecioComun);
            Assert.Equal(200m, fila.PrecioBaseReal);
        }

        [Fact]
        public void Add_NewSKUStartsAtItsBasePrice()
        {
            SKUEmpresa a = Sku(F), b = Sku(F);
            // A child list with no prices of its own, on a base that prices only a.
            var hija = Lista(F, Lista(F, null, (a, 30m)));
            var data = F.GetListaPreciosWithAllSKUsLoaded(hija.ID, true, null, false);
            var skus = F.GetSKUsEmpresaForListaPrecio(new List<long> { a.ID, b.ID });
            Assert.Equal(new[] { a.ID, b.ID }.OrderBy(x => x), skus.Select(x => x.ID).OrderBy(x => x));
            Assert.Equal(30m, F.GetPrecioRealSKUEmpresa(data.ListaPrecioBase, a.ID));
            // b has no price anywhere in the chain, so the facade returns null rather than 0.
            Assert.Null(F.GetPrecioRealSKUEmpresa(data.ListaPrecioBase, b.ID));
        }

        [Fact]
        public void BaseList_FoundByNameAndBySearch()
        {
            var lista = Lista(F, null);
            // The name lookup ignores surrounding spaces and letter case.
            Assert.Equal(lista.ID, F.GetListaPrecioByNombre(" " + lista.Nombre.ToLower() + " ").ID);
            Assert.Null(F.GetListaPrecioByNombre("no existe " + U()));
            // The filter search matches a part of the name, from its seventh character on.
            Assert.Equal(lista.ID, F.GetListasPreciosByFilters(null, lista.Nombre.Substring(6)).Single().ID);
        }

        [Fact]
        public void AddFromOtherList_PricesTimesFactorAreSavedAsOwn()
        {
            SKUEmpresa a = Sku(F), b = Sku(F);
            var otra = Lista(F, null, (a, 200m), (b, 40m));
            var lista = Lista(F, null, (a, 100m));
            var actual = F.GetListaPreciosWithAllSKUsLoaded(lista.ID, true, null, false);
            var filas = actual.Precios.Values.Select(p => new PrecioSKUObject(p, null)).ToList();
            // factor 1.5 without overwriting: only b, not yet in the list, is added
            foreach (var item in F.GetListaPreciosWithAllSKUsLoaded(otra.ID, false, null, false).Precios.Values.Where(x => !actual.Precios.ContainsKey(x.IDSKUEmpresa)))
            {
                // b's new row gets 40 × 1.5 = 60, both as its base value and as its common price.
                var nueva = new PrecioSKUObject(item, item.Precio * 1.5m);
                nueva.SetPrecioComun(item.Precio * 1.5m, true);
                filas.Add(nueva);
            }
            F.SaveListaPrecios(F.GetListaPreciosByID(lista.ID), filas, new List<long>());
            var leida = F.GetListaPreciosWithAllSKUsLoaded(lista.ID, false, null, false);
            Assert.Equal(100m, leida.Precios[a.ID].Precio);
            Assert.Equal(60m, leida.Precios[b.ID].Precio);
            // Copying never changes the source list.
            Assert.Equal(200m, F.GetListaPreciosWithAllSKUsLoaded(otra.ID, false, null, false).Precios[a.ID].Precio);
        }

        [Fact]
        public void SurchargeRule_RoundsAsTheListSays()
        {
            var sku = Sku(F);
            var listaBase = Lista(F, null, (sku, 123.45m));
            // 123.45 + 10% = 135.795. Ninguno rounds it to cents, half away from zero, giving
            // 135.80.
            Assert.Equal(135.80m, F.GetPrecioRealSKUEmpresa(Recargo(listaBase, sku, 10, TipoRedondeo.Ninguno), sku.ID));
            // Unidad gives 136, Decena 140 and Centena 100, each by rounding 135.795 to that
            // place.
            Assert.Equal(136m, F.GetPrecioRealSKUEmpresa(Recargo(listaBase, sku, 10, TipoRedondeo.Unidad), sku.ID));
            Assert.Equal(140m, F.GetPrecioRealSKUEmpresa(Recargo(listaBase, sku, 10, TipoRedondeo.Decena), sku.ID));
            Assert.Equal(100m, F.GetPrecioRealSKUEmpresa(Recargo(listaBase, sku, 10, TipoRedondeo.Centena), sku.ID));
            // a negative percentage discounts
            Assert.Equal(111.11m, F.GetPrecioRealSKUEmpresa(Recargo(listaBase, sku, -10, TipoRedondeo.Ninguno), sku.ID));
        }

        [Fact]
        public void Redondeo_HalvesGoAwayFromZero()
        {
            var l = new ListaPrecioSelectionData { TipoRedondeo = TipoRedondeo.Unidad };
            // 2.5 goes up to 3, but 2.49 goes down to 2.
            Assert.Equal(3m, l.Redondear(2.5m));
            Assert.Equal(2m, l.Redondear(2.49m));
            l.TipoRedondeo = TipoRedondeo.Decena;
            // At tens, 25 rounds to 30; with Ninguno, 0.125 rounds to 0.13.
            Assert.Equal(30m, l.Redondear(25m));
            l.TipoRedondeo = TipoRedondeo.Ninguno;
            Assert.Equal(0.13m, l.Redondear(0.125m));
        }

        [Fact]
        public void SurchargeRule_BranchesOfTheRealPrice()
        {
            SKUEmpresa a = Sku(F), b = Sku(F);
            var abuela = Lista(F, null, (a, 100m), (b, 10m));
            // a surcharge list on a surcharge list: 100 + 10% + 50%
            var madre = Recargo(abuela, a, 10, TipoRedondeo.Ninguno);
            // Saves the middle list's row so it becomes a stored price for the list built on it.
            F.SaveListaPrecios(F.GetListaPreciosByID(madre.ID), madre.Precios.Values.Select(p => new PrecioSKUObject(p, null)).ToList(), new List<long>());
            var hija = Recargo(F.GetListaPreciosByID(madre.ID), a, 50, TipoRedondeo.Ninguno);
            // 100 × 1.10 = 110, then × 1.50 = 165.
            Assert.Equal(165m, F.GetPrecioRealSKUEmpresa(hija, a.ID));
            // an inherited row of a surcharge list is its base price plus its percentage (none until edited)
            Assert.True(hija.Precios[b.ID].EsHeredado);
            // b has no row of its own, so it shows the base's 10. At 20% it becomes 12.
            Assert.Equal(10m, F.GetPrecioRealSKUEmpresa(hija, b.ID));
            hija.Precios[b.ID].Porcentaje = 20;
            Assert.Equal(12m, F.GetPrecioRealSKUEmpresa(hija, b.ID));
            // without its base loaded a surcharge list gives its stored price; a SKU no list prices has none
            var sola = F.GetListaPreciosWithAllSKUsLoaded(hija.ID, false, null, false);
            // The false flag leaves the base unloaded, so a's stored price of 0 is returned.
            Assert.Equal(0m, F.GetPrecioRealSKUEmpresa(sola, a.ID));
            Assert.Null(F.GetPrecioRealSKUEmpresa(hija, Sku(F).ID));
            // a value list keeps its own prices
            hija.TipoPreciosLista = TipoPreciosLista.PorcentajeCosto;
            // Once the list type is no longer a surcharge, the stored 0 is used even though the
            // base is loaded.
            Assert.Equal(0m, F.GetPrecioRealSKUEmpresa(hija, a.ID));
        }
    }
}
