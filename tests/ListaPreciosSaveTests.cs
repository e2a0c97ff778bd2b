/*
 * Exercises saving in the price list editor. Rows are loaded for a child list, wrapped as
 * PrecioSKUObject with the base list's real price, and edited. They are then handed to
 * SaveListaPrecios together with the IDs of deleted prices, and the stored list is read back. A
 * second test checks a row's conversion from a price with tax to a price without it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL.ParamObjects;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    // The price list editor's save: changed and added prices written, inherited unchanged ones left inherited, deleted ones removed.
    [Collection("db")]
    public class ListaPreciosSaveTests
    {
        readonly ServerFacade F;
        public ListaPreciosSaveTests(DbFixture db) { F = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Builds and saves a SKU of a new product for company 1. One SaveObject on the SKUEmpresa
        /// gives the test the ID it uses.
        /// </summary>
        SKUEmpresa Sku()
        {
            var prod = new Producto { Codigo = U(), Nombre = "Prod " + U() };
            var pe = new ProductoEmpresa { Producto = prod };
            pe.SetFK("IDEmpresa", 1);
            var s = new SKUEmpresa { ProductoEmpresa = pe, SKU = new SKU { Producto = prod, Codigo = U() } };
            F.SaveObject(s);
            return s;
        }

        [Fact]
        public void MtoListaPrecios_SaveWritesChangedAndNewPricesAndRemovesDeleted()
        {
            SKUEmpresa a = Sku(), b = Sku(), c = Sku(), d = Sku();
            var padre = new ListaPrecio { Codigo = U(), Nombre = "Padre " + U(), IDEmpresa = 1 };
            F.SaveObject(padre);
            // padre prices b at 50 and c at 70. hija, based on padre, prices a at 100 and d at 10,
            // so loading hija yields a and d as own rows and b and c as inherited.
            F.SaveObject(new PrecioSKU { IDListaPrecio = padre.ID, IDSKUEmpresa = b.ID, Precio = 50m });
            F.SaveObject(new PrecioSKU { IDListaPrecio = padre.ID, IDSKUEmpresa = c.ID, Precio = 70m });
            var hija = new ListaPrecio { Codigo = U(), Nombre = "Hija " + U(), IDEmpresa = 1, ListaBase = new ListaPrecioBase { ListaPrecio = padre } };
            F.SaveObject(hija);
            F.SaveObject(new PrecioSKU { IDListaPrecio = hija.ID, IDSKUEmpresa = a.ID, Precio = 100m });
            F.SaveObject(new PrecioSKU { IDListaPrecio = hija.ID, IDSKUEmpresa = d.ID, Precio = 10m });

            var data = F.GetListaPreciosWithAllSKUsLoaded(hija.ID, true);
            // Each row gets the base list's price for its SKU, the value an inherited row shows.
            var rows = data.Precios.Values.Select(p => new PrecioSKUObject(p, F.GetPrecioRealSKUEmpresa(data.ListaPrecioBase, p.IDSKUEmpresa))).ToList();
            rows.Single(r => r.Precio.IDSKUEmpresa == a.ID).SetPrecioComun(110m, true);
            // b was inherited, so giving it a price makes it a new own price of hija.
            rows.Single(r => r.Precio.IDSKUEmpresa == b.ID).SetPrecioComun(55m, true);
            var borrado = rows.Single(r => r.Precio.IDSKUEmpresa == d.ID);
            // d's row is dropped from the rows, and its stored price ID goes into the deletion
            // list.
            rows.Remove(borrado);
            F.SaveListaPrecios(F.GetListaPreciosByID(hija.ID), rows, new List<long> { borrado.Precio.ID });

            var otra = F.GetListaPreciosWithAllSKUsLoaded(hija.ID, false);
            Assert.Equal(110m, otra.Precios[a.ID].Precio);
            Assert.False(otra.Precios[b.ID].EsHeredado);
            Assert.Equal(55m, otra.Precios[b.ID].Precio);
            // c was left untouched, so it stays inherited rather than being written as an own
            // price.
            Assert.True(otra.Precios[c.ID].EsHeredado);
            Assert.False(otra.Precios.ContainsKey(d.ID));
            // Pricing b in hija leaves padre's 50 unchanged.
            Assert.Equal(50m, F.GetListaPreciosWithAllSKUsLoaded(padre.ID, false).Precios[b.ID].Precio);
        }

        [Fact]
        public void PrecioSKUObject_PriceWithTaxSetsPriceWithoutTax()
        {
            var row = new PrecioSKUObject(new PrecioSKUSelectionData { Precio = 10m, OriginalPrecio = 10m, TasaIVA = 22 }, null);
            // With a 22% tax, 122 with tax is 122 / 1.22 = 100 without it. Passing false leaves
            // the row not marked as modified.
            row.SetPrecioMasIVA(122m, false);
            Assert.Equal(100m, row.PrecioComun);
            Assert.False(row.Modificado);
            // A null price leaves the previous 100 in place.
            row.SetPrecioComun(null, true);
            Assert.Equal(100m, row.PrecioComun);
        }
    }
}
