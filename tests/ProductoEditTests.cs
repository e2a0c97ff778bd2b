/*
 * Follows the product edit screen's save path. Products are built with or without a size grid,
 * saved through SaveProducto, and read back through GetProductoForEdit or the company read calls.
 * The tests check SKU generation per size, refusal rules, inherited list prices, company cost and
 * price grids, and changes of code and unit. The last test merges category structures between a
 * unit and its parent using in-memory objects only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL.ParamObjects;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>ProductoEdit's save path: SaveProducto then GetProductoForEdit.</summary>
    [Collection("db")]
    public class ProductoEditTests
    {
        readonly ServerFacade G;

        public ProductoEditTests(DbFixture db) { G = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Builds an unsaved product in a freshly saved management unit. With sizes, it also saves
        /// a size grid of L (order 2) and S (order 1) and links the grid by ID. Callers save the
        /// product themselves.
        /// </summary>
        Producto Nuevo(bool conTalles)
        {
            var ug = new UnidadGestion { Codigo = U(), Nombre = "UG " + U(), Nivel = 1 };
            G.SaveUnidadGestion(ug);
            var p = new Producto { CodigoInterno = "PE" + U(), Nombre = "Pantalón " + U(), UnidadGestion = ug, RequiereTalle = conTalles };
            if (conTalles)
            {
                var t = new TalleriaProducto { Codigo = U(), Nombre = "Tallería" };
                t.Talles.Add(new Talle { Codigo = "L" + U(), Nombre = "L", Orden = 2 });
                t.Talles.Add(new Talle { Codigo = "S" + U(), Nombre = "S", Orden = 1 });
                G.SaveTalleriaProducto(t);
                p.IDTalleria = t.ID;
            }
            return p;
        }

        [Fact]
        public void SaveProducto_CreatesSKUsPerSize_AndReadsBack()
        {
            var p = Nuevo(true);
            var rel = Nuevo(false);
            // The related product is saved first, so the relation points at an existing row.
            G.SaveProducto(rel, null, false, null, true, null);
            p.DatosTecnicos = "ficha";
            p.ProductosRelacionadosOrigen.Add(new ProductoRelacionado { ProductoDestino = rel, Descripcion = "Combinación" });
            // The fifth argument asks for SKU generation when the product is new or has no SKUs. p
            // is new, so it is true here.
            G.SaveProducto(p, null, false, null, p.IsNewEntity() || !p.SKUs.Any(), new List<ProductoImagen>());

            var leido = G.GetProductoForEdit(new EntityID<Producto>(p.ID), false);
            Assert.Equal(p.CodigoInterno, leido.CodigoInterno);
            Assert.Equal("ficha", leido.DatosTecnicos);
            Assert.NotNull(leido.FechaCreacion);
            // One SKU per size: L and S give two SKUs, each coded as the product code plus "-".
            Assert.Equal(2, leido.SKUs.Count);
            Assert.All(leido.SKUs, s => Assert.StartsWith(p.CodigoInterno + "-", s.Codigo));
            Assert.Equal(rel.ID, leido.ProductosRelacionadosOrigen.Single().ProductoDestino.ID);
            // The SKU grid reads each SKU's size and its product.
            Assert.Equal(new[] { "L", "S" }, leido.SKUs.Select(s => s.Talle.Nombre).OrderBy(x => x));
            // Each SKU points back at the same product instance that was read.
            Assert.All(leido.SKUs, s => Assert.Same(leido, s.Producto));
        }

        [Fact]
        public void SaveProducto_Rules()
        {
            // Without sizes one SKU with the product's code; saving again adds none.
            var p = Nuevo(false);
            var cat = new CategoriaProducto { Codigo = U(), Nombre = "Color " + U() };
            var rojo = new ValorCategoria { Codigo = "R", Valor = "Rojo", Categoria = cat };
            cat.Valores.Add(rojo);
            G.SaveObject(cat);
            p.ValoresCategoria.Add(rojo);
            // With generation on and no size grid, one SKU is created under the product's own
            // code.
            G.SaveProducto(p, null, false, null, true, null);
            p.SKUs.Single().Valores.Add(rojo);
            // The second save passes false, so no SKU is added and only the new category value on
            // the existing SKU is stored.
            G.SaveProducto(p, null, false, null, false, null);
            var leido = G.GetProductoForEdit(new EntityID<Producto>(p.ID), false);
            Assert.Equal(p.CodigoInterno, leido.SKUs.Single().Codigo);
            Assert.Equal(rojo.ID, leido.ValoresCategoria.Single().ID);
            Assert.Equal("Rojo", G.GetObjectByID<SKU>(leido.SKUs.Single().ID).Valores.Single().Valor);
            Assert.Equal("Rojo", G.GetValoresCategoria(new List<long> { rojo.ID }).Single().Valor);

            // A second product with the same code (any case) is refused.
            var otro = Nuevo(false);
            otro.CodigoInterno = p.CodigoInterno.ToLower();
            // The lower-case copy of a taken code is refused, and ID stays 0, so nothing was
            // inserted.
            Assert.Throws<BusinessException>(() => G.SaveProducto(otro, null, false, null, true, null));
            Assert.Equal(0, otro.ID);

            // Sizes required with no size grid is refused.
            var sinTalleria = Nuevo(false);
            sinTalleria.RequiereTalle = true;
            // RequiereTalle set with no IDTalleria is refused.
            Assert.Throws<BusinessException>(() => G.SaveProducto(sinTalleria, null, false, null, true, null));
        }

        [Fact]
        public void PreciosSKU_OwnInheritedAndEdited()
        {
            var p = Nuevo(false);
            var pe = new ProductoEmpresa { IDEmpresa = 1 };
            p.ProductosEmpresa.Add(pe);
            G.SaveProducto(p, null, false, null, true, null);
            // The company SKU created by the save is read back through its company row.
            var se = G.GetProductoForEditSKUs(pe.ID).SKUsEmpresa.Single();

            var moneda = G.GetAllEmptyObject<Moneda>().First();
            var baseLista = new ListaPrecio { Codigo = U(), Nombre = "Base", Moneda = moneda };
            G.SaveObject(baseLista);
            // The child list takes its prices from baseLista through ListaBase.
            var lista = new ListaPrecio { Codigo = U(), Nombre = "Hija", Moneda = moneda, ListaBase = new ListaPrecioBase { ListaPrecio = baseLista } };
            G.SaveObject(lista);
            // Only the base list has its own price row, 100.
            G.SaveObject(new PrecioSKU { Precio = 100m, IDListaPrecio = baseLista.ID, IDSKUEmpresa = se.ID });

            var sku = new SKUEmpresaSelectionData { ID = se.ID };
            var ids = new List<EntityID<ListaPrecio>> { new EntityID<ListaPrecio>(baseLista.ID), new EntityID<ListaPrecio>(lista.ID) };
            var precios = G.GetPreciosSKU(new List<SKUEmpresaSelectionData> { sku }, ids);
            // The base list's price is its own. The child's price is inherited, shows the same
            // 100, and keeps the very selection object passed in.
            Assert.False(precios.Single(x => x.IDListaPrecio == baseLista.ID).EsHeredado);
            var heredado = precios.Single(x => x.IDListaPrecio == lista.ID);
            Assert.True(heredado.EsHeredado);
            Assert.Equal(100m, heredado.Precio);
            Assert.Same(sku, heredado.SKU);

            // Editing the inherited price gives the list its own row.
            heredado.Precio = 120m;
            // The edited inherited row goes in as a price edit. The child gets its own 120, and
            // the base keeps 100.
            G.SaveProducto(p, new List<SKUPrecioEdit> { heredado }, false, null, false, null);
            var nuevos = G.GetPreciosSKU(new List<SKUEmpresaSelectionData> { sku }, ids);
            Assert.Equal(120m, nuevos.Single(x => x.IDListaPrecio == lista.ID).Precio);
            Assert.False(nuevos.Single(x => x.IDListaPrecio == lista.ID).EsHeredado);
            Assert.Equal(100m, nuevos.Single(x => x.IDListaPrecio == baseLista.ID).Precio);
            // The new child list is listed among the active lists.
            Assert.Contains(G.GetListasPreciosActivas(), l => l.ID == lista.ID);
        }
            [Fact]
        public void SaveProducto_CompanyCost_ReadBack()
        {
            var p = Nuevo(false);
            var moneda = G.GetAllEmptyObject<Moneda>().First();
            // The cost is kept at product level with a value of 12.5. A property, a competitor
            // price and a supplier price are added, and the new supplier is saved with them.
            var pe = new ProductoEmpresa { IDEmpresa = 1, CostoNivelProducto = true, Costo = new Costo { IDEmpresa = 1, Moneda = moneda, CostoValor = 12.5m } };
            pe.Propiedades.Add(new PropiedadProducto { Nombre = "Material", Valor = "Lana" });
            pe.PreciosCompetencia.Add(new PrecioCompetencia { Empresa = "Otra", FechaRelevado = DateTime.Today, Moneda = moneda, Precio = 30m });
            pe.PreciosProveedores.Add(new PrecioProveedor { Proveedor = new Proveedor { Codigo = U(), Nombre = "Prov" }, Fecha = DateTime.Today, Moneda = moneda, Costo = 9m });
            p.ProductosEmpresa.Add(pe);
            G.SaveProducto(p, null, false, null, true, null);

            // The company row read for the grids carries currencies and suppliers. The full entity
            // is read again below for the other values.
            var leida = G.GetProductoEmpresa(new EntityID<Producto>(p.ID), null);
            Assert.True(leida.CostoNivelProducto);
            // The cost and price grids show currencies and suppliers.
            Assert.Equal(moneda.ID, leida.Costo.Moneda.ID);
            Assert.Equal((moneda.ID, "Prov"), (leida.PreciosProveedores.Single().Moneda.ID, leida.PreciosProveedores.Single().Proveedor.Nombre));
            Assert.Equal(moneda.ID, leida.PreciosCompetencia.Single().Moneda.ID);
            // The cost value is checked on the cost row itself.
            Assert.Equal(12.5m, G.GetObjectByID<Costo>(leida.Costo.ID).CostoValor);
            var completa = G.GetObjectByID<ProductoEmpresa>(leida.ID);
            Assert.Equal("Lana", completa.Propiedades.Single().Valor);
            Assert.Equal(30m, completa.PreciosCompetencia.Single().Precio);
            Assert.Equal(9m, completa.PreciosProveedores.Single().Costo);
            Assert.NotNull(G.GetMonedaLocal());
        }
        [Fact]
        public void CambiarCodigoYUnidad()
        {
            var p = Nuevo(true);
            G.SaveProducto(p, null, false, null, true, null);
            var nuevo = "NC" + U();
            // Changing the product code also renames its SKUs, keeping the "-" after the new
            // prefix.
            G.CambiarCodigoInternoProducto(new EntityID<Producto>(p.ID), nuevo);
            var leido = G.GetProductoForEdit(new EntityID<Producto>(p.ID), false);
            Assert.Equal(nuevo, leido.CodigoInterno);
            Assert.All(leido.SKUs, s => Assert.StartsWith(nuevo + "-", s.Codigo));

            var otro = Nuevo(false);
            G.SaveProducto(otro, null, false, null, true, null);
            // A code already used by another product is refused even in another case.
            Assert.Throws<BusinessException>(() => G.CambiarCodigoInternoProducto(new EntityID<Producto>(otro.ID), nuevo.ToLower()));

            var ug = new UnidadGestion { Codigo = U(), Nombre = "Otra", Nivel = 1 };
            G.SaveUnidadGestion(ug);
            // Moving the product to another unit is read back through its unit ID.
            G.CambiarUGProducto(new EntityID<Producto>(p.ID), new EntityID<UnidadGestion>(ug.ID));
            Assert.Equal(ug.ID, G.GetProductoForEdit(new EntityID<Producto>(p.ID), false).IDUnidadGestion);
        }

        [Fact]
        public void Estructuras_OwnThenInherited_SKUOnesInOrder()
        {
            CategoriaProducto Cat(long id) => new CategoriaProducto { ID = id, Nombre = "C" + id };
            // The parent defines color for SKUs (order 2) and marca. The child repeats color with
            // its own entry and adds talle for SKUs (order 1).
            var padre = new UnidadGestion { ID = 1, Nivel = 1 };
            var hija = new UnidadGestion { ID = 2, Nivel = 2, UnidadGestionPadre = padre };
            padre.SubUnidadesGestion.Add(hija);
            var color = Cat(10); var talle = Cat(11); var marca = Cat(12);
            padre.EstructurasUnidadesGestion.Add(new EstructuraUnidadGestion { Categoria = color, DefineSKU = true, OrdenDespliegue = 2 });
            padre.EstructurasUnidadesGestion.Add(new EstructuraUnidadGestion { Categoria = marca });
            var propia = new EstructuraUnidadGestion { Categoria = color, DefineSKU = true, OrdenDespliegue = 2 };
            hija.EstructurasUnidadesGestion.Add(propia);
            hija.EstructurasUnidadesGestion.Add(new EstructuraUnidadGestion { Categoria = talle, DefineSKU = true, OrdenDespliegue = 1 });
            // Only the parent is listed; the child is reached through SubUnidadesGestion.
            var todas = new List<UnidadGestion> { padre };

            var est = IPoint.Common.BL.CommonFacade.GetAllEstructurasDeUnidadGestion(new EntityID<UnidadGestion>(2), todas);
            // For the child, three entries come back: its own color replaces the parent's, talle
            // is its own, and marca is inherited.
            Assert.Equal(3, est.Count);
            Assert.Same(propia, est.Single(x => Equals(x.Categoria, color)));
            // The SKU list keeps only DefineSKU entries, sorted by OrdenDespliegue: talle (1)
            // before color (2).
            Assert.Equal(new[] { talle, color }, IPoint.Common.BL.CommonFacade.GetAllEstructurasUnidadGestionForSKU(new EntityID<UnidadGestion>(2), todas).Select(x => x.Categoria));
            // An ID not found in the tree gives an empty list.
            Assert.Empty(IPoint.Common.BL.CommonFacade.GetAllEstructurasDeUnidadGestion(new EntityID<UnidadGestion>(99), todas));
        }
    }
}
