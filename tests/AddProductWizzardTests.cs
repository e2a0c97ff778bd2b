/*
 * Replays against the shared database the facade calls the wizard's save makes, in its order. The
 * product is saved first and read back by its code. It is then saved again with prices and an
 * image, and incoming orders put stock into a deposit. Datos supplies the supplier, currency, tax
 * and price list. Nuevo builds the unsaved product as the wizard's steps leave it. NewUbicacion
 * gives a location that is its own deposit's default, and Orden wraps received quantities in an
 * order with one delivery. The last test checks the combination counts, the next automatic code
 * number and the order checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL.ParamObjects;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>AddProductWizzard's save (btnSave_Click): the facade calls it makes, in its order.</summary>
    [Collection("db")]
    public class AddProductWizzardTests
    {
        readonly ServerFacade F;
        public AddProductWizzardTests(DbFixture db) { F = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        // The product as the wizard's Set* steps build it.
        Producto Nuevo(Proveedor prov, Moneda moneda, Impuesto iva, ValorCategoria valor)
        {
            // Only the management unit, type and unit are saved here. The product itself stays
            // unsaved so that each test chooses how the first SaveProducto runs.
            var ug = new UnidadGestion { Codigo = U(), Nombre = "UG " + U(), Nivel = 1 };
            F.SaveUnidadGestion(ug);
            var tipo = new TipoProducto { Codigo = U(), Nombre = "Tipo" };
            var unidad = new Unidad { Codigo = U(), Nombre = "Unidad" };
            F.SaveObject(tipo);
            F.SaveObject(unidad);
            var p = new Producto { Nombre = "Remera " + U(), CodigoInterno = "AW" + U(), CodigoOrigen = "ORIG1", CambiarPrecio = true,
                ContabilizaStockDefecto = true, IDTipoProducto = tipo.ID, IDUnidadGestion = ug.ID, UnidadGestion = ug,
                IDUnidadMedida = unidad.ID, IDUnidadStockDefecto = unidad.ID, IDUnidadVtaDefecto = unidad.ID,
                Temporalidad = TemporalidadProducto.NORMAL, TemporadaANivelProducto = true, DescripcionCompleta = "Remera de algodón" };
            // LstProductCategories: one entry per category combo, null for an optional one left blank.
            if (valor != null) p.ValoresCategoria = new TrackableCollection<ValorCategoria> { valor, null };
            // One company record for company 1, carrying the tax, the supplier and a cost of 40 in
            // the given currency. The plain-product test reads these back.
            p.ProductosEmpresa = new TrackableCollection<ProductoEmpresa>();
            p.ProductosEmpresa.Add(new ProductoEmpresa { Producto = p, IDEmpresa = 1, Impuesto = iva, IDProveedor = prov.ID });
            p.ProductosEmpresa[0].Costo = new Costo { IDMoneda = moneda.ID, IDEmpresa = 1, CostoValor = 40m };
            return p;
        }

        (Proveedor, Moneda, Impuesto, ListaPrecio) Datos()
        {
            var prov = new Proveedor { Codigo = U(), Nombre = "Prov" };
            F.SaveProveedor(prov);
            // Uses whichever currency the seed lists first, so at least one Moneda must exist.
            var moneda = F.GetAllEmptyObject<Moneda>().First();
            // The 22% rate matches the price arithmetic later: 122 / 1.22 = 100 is the price
            // before tax.
            var iva = new Impuesto { Codigo = U(), Nombre = "IVA", Tasa = 22 };
            F.SaveObject(iva);
            var lista = new ListaPrecio { Codigo = U(), Nombre = "Venta", Moneda = moneda, Activa = true };
            F.SaveObject(lista);
            return (prov, moneda, iva, lista);
        }

        DepositoUbicacion NewUbicacion()
        {
            // The location, its deposit and its branch are new objects saved in one SaveObject
            // call. Only afterwards is the location made its deposit's default, and the deposit
            // saved again.
            var u = new DepositoUbicacion { CodigoBarras = U(), Deposito = new Deposito { Codigo = U(), Nombre = "Dep", Sucursal = new Sucursal { Codigo = U(), Nombre = "Suc", IDEmpresa = 1 } } };
            F.SaveObject(u);
            u.Deposito.UbicacionDefault = u;
            F.SaveObject(u.Deposito);
            return u;
        }

        // GenerateOrder: an incoming order with one partial delivery received now.
        static Orden Orden(Proveedor prov, DepositoUbicacion u, string nro, Dictionary<long, double> cantidades)
        {
            // Each dictionary entry becomes an order line and a delivery line whose delivered and
            // estimated quantities both equal the value. For example { sku: 5 } gives Cantidad 5
            // and CantEntregada 5, which the plain-product test later reads as 5 in stock at the
            // location.
            var orden = new Orden { TipoOrden = TipoOrden.INGRESO, Proveedor = prov, SucursalRecepcion = u.Deposito.Sucursal, NroOrdenProveedor = nro,
                FechaCreacion = DateTime.Now, Fecha = DateTime.Now };
            orden.SKUs = new TrackableCollection<OrdenSKU>();
            var parcial = new OrdenEntregaParcial { FechaRecepcionReal = DateTime.Now, FechaDocProveedor = DateTime.Now, FechaEstimadaEntrega = DateTime.Now,
                DepositoUbicacionIngreso = u, NroDocProveedor = nro };
            parcial.SKUs = new TrackableCollection<OrdenEntregaParcialSKU>();
            foreach (var c in cantidades)
            {
                orden.SKUs.Add(new OrdenSKU { IDSKUEmpresa = c.Key, Cantidad = c.Value });
                parcial.SKUs.Add(new OrdenEntregaParcialSKU { IDSKUEmpresa = c.Key, CantEntregada = c.Value, CantEstimada = c.Value });
            }
            orden.EntregasParciales.Add(parcial);
            return orden;
        }

        /// <summary>
        /// listAll is true and the filter is only the product ID, so every SKU of the product is
        /// listed.
        /// </summary>
        List<SKUEmpresaSelectionData> SKUs(long idProducto)
            => F.GetSKUsEmpresaByFilter(prodNew: new ProductoFilterParam { IDProducto = idProducto }, listAll: true);

        [Fact]
        public void Save_PlainProduct_WithPriceImageAndStock()
        {
            var (prov, moneda, iva, lista) = Datos();
            var cat = new CategoriaProducto { Codigo = U(), Nombre = "Marca " + U() };
            var valor = new ValorCategoria { Codigo = "M1", Valor = "Marca 1", Categoria = cat };
            cat.Valores.Add(valor);
            F.SaveObject(cat);
            var p = Nuevo(prov, moneda, iva, valor);

            // SaveProduct: a plain product makes its one SKU, with its company record.
            F.SaveProducto(p, null, false, null, true);
            // With true as the last argument, this save gives the plain product exactly one SKU.
            // The sizes test's first save passes false and gets none.
            var skus = SKUs(p.ID);
            Assert.Single(skus);
            // Prices and later changes are saved on the product as read back by its code, not on
            // the object built by Nuevo.
            var desdeDb = F.GetProductoByCodigo(p.CodigoInterno);
            // 122m / 1.22m is exactly 100, the value asserted for the stored price.
            var precio = new SKUPrecioEdit { IDListaPrecio = lista.ID, IDSKUEmpresa = skus.First().ID, Precio = 122m / 1.22m };
            F.SaveProducto(desdeDb, new List<SKUPrecioEdit> { precio }, false, null, false);

            // SaveImagenes: the picture is stored and becomes the main one.
            var img = new ImagenSelectionData { Img = new byte[] { 1, 2, 3 }, Nombre = "frente", Thumbnail = new byte[] { 1 } };
            F.SaveImagen(img);
            var imagen = F.GetEmptyObjectByID<Imagen>(img.ID);
            // The picture is linked as image number 1 and also set as the main image before the
            // one-argument save.
            desdeDb.Imagenes.Add(new ProductoImagen { Imagen = imagen, NroImagen = 1, Producto = desdeDb, IDImagen = imagen.ID });
            desdeDb.ImagenPrincipal = imagen;
            F.SaveProducto(desdeDb);

            // SaveNewOrders: the stock table's quantities enter the chosen deposit.
            var u = NewUbicacion();
            var nro = "OC" + U();
            // Receives 5 units of the single SKU into the new location.
            F.SaveOrden(Orden(prov, u, nro, new Dictionary<long, double> { { skus[0].ID, 5 } }));

            var leido = F.GetProductoForEdit(new EntityID<Producto>(p.ID), true);
            Assert.Equal("ORIG1", leido.CodigoOrigen);
            Assert.Equal("Remera de algodón", leido.DescripcionCompleta);
            Assert.Equal(TemporalidadProducto.NORMAL, leido.Temporalidad);
            // Nuevo passed { valor, null }, but only the chosen value comes back, so the blank
            // optional entry is not stored.
            Assert.Equal(valor.ID, leido.ValoresCategoria.Single().ID);
            Assert.Equal(img.ID, leido.IDImagenPrincipal);
            Assert.Single(leido.Imagenes);
            // The company record is looked up and then loaded again by ID so that its cost and tax
            // can be checked.
            var pe = F.GetObjectByID<ProductoEmpresa>(F.GetProductoEmpresa(new EntityID<Producto>(p.ID), null).ID);
            Assert.Equal(prov.ID, pe.IDProveedor);
            Assert.Equal(iva.ID, pe.Impuesto.ID);
            Assert.Equal(40m, F.GetObjectByID<Costo>(pe.Costo.ID).CostoValor);
            // The plain product's SKU counts stock, following ContabilizaStockDefecto.
            Assert.True(F.GetObjectByID<SKUEmpresa>(skus[0].ID).ContabilizaStock);
            Assert.Equal(100m, F.GetAllEmptyObject<PrecioSKU>().Single(x => x.IDSKUEmpresa == skus[0].ID).Precio);
            // The stock at location u equals the 5 units the order delivered.
            Assert.Equal(5d, F.GetStockSKUsEmpresa(new List<long> { skus[0].ID }, u.ID)[skus[0].ID]);
            // The saved order is found among the supplier's incoming orders by its number.
            Assert.Contains(F.GetOrdenesByFilter(null, TipoOrden.INGRESO, false, new EntityID<Proveedor>(prov.ID), null, null), o => o.NroOrdenProveedor == nro);
        }

        [Fact]
        public void Save_SizesAndColours_OneSKUPerCombination()
        {
            var (prov, moneda, iva, lista) = Datos();
            // Two sizes with random codes, so the generated SKU codes differ between runs.
            var talleria = new TalleriaProducto { Codigo = U(), Nombre = "Tallería" };
            talleria.Talles.Add(new Talle { Codigo = "S" + U(), Nombre = "S", Orden = 1 });
            talleria.Talles.Add(new Talle { Codigo = "M" + U(), Nombre = "M", Orden = 2 });
            F.SaveTalleriaProducto(talleria);
            var color = new CategoriaProducto { Codigo = U(), Nombre = "Color " + U() };
            color.Valores.Add(new ValorCategoria { Codigo = "R", Valor = "Rojo", Categoria = color });
            color.Valores.Add(new ValorCategoria { Codigo = "A", Valor = "Azul", Categoria = color });
            F.SaveObject(color);
            var p = Nuevo(prov, moneda, iva, null);
            p.RequiereTalle = true;
            p.Talleria = talleria;

            // First save without SKUs; then the variations, with prices for each new SKU.
            F.SaveProducto(p, null, false, null, false);
            // A first save with false as the last argument creates no SKU for a product that
            // requires sizes.
            Assert.Empty(SKUs(p.ID));
            var ultimo = F.GetProductoByCodigo(p.CodigoInterno);
            var valores = talleria.Talles.Cast<ISTEntity>().Concat(color.Valores).ToList();
            // 2 sizes × 2 colours gives the 4 combinations passed as the first argument. The
            // second argument is 2 here and 1 in the sizes-only call, one per group of values.
            // Every generated SKU gets season 1.
            foreach (var s in F.GenerateSKUsFromCombinations(4, 2, valores, false, new EntityID<Temporada>(1)))
                ultimo.SKUs.Add(s);
            F.SaveProducto(ultimo, null, false, null, true);
            var skus = SKUs(p.ID);
            // Each of the four new SKUs gets a price of 50 in the test's own list.
            F.SaveProducto(F.GetProductoByCodigo(p.CodigoInterno), skus.Select(x => new SKUPrecioEdit { IDListaPrecio = lista.ID, IDSKUEmpresa = x.ID, Precio = 50m }).ToList());

            Assert.Equal(4, skus.Count);
            var leidos = skus.Select(x => F.GetEmptyObjectByID<SKUEmpresa>(x.ID, null, false, y => y.SKU.Valores, y => y.SKU.Talle)).ToList();
            // These generated SKUs don't count stock, although the product's
            // ContabilizaStockDefecto is true.
            Assert.All(leidos, x => Assert.False(x.ContabilizaStock));
            // Each SKU has a different size and colour pair.
            Assert.Equal(4, leidos.Select(x => x.SKU.Talle.ID + "/" + x.SKU.Variante.ID).Distinct().Count());
            var rojoS = leidos.Single(x => x.SKU.Talle.Nombre == "S" && x.SKU.Variante.Valor == "Rojo");
            // The SKU code is the product code, the size code and the colour code joined by
            // hyphens. For product "AWx", size "Sy" and Rojo it is "AWx-Sy-R".
            Assert.Equal(p.CodigoInterno + "-" + rojoS.SKU.Talle.Codigo + "-R", rojoS.SKU.Codigo);
            Assert.Equal(1, rojoS.SKU.IDTemporada);
            // The price list is new in this test, so exactly the four prices saved above are in
            // it.
            Assert.Equal(4, F.GetAllEmptyObject<PrecioSKU>().Count(x => x.IDListaPrecio == lista.ID));
        }

        [Fact]
        public void Rules_Combinations_Codes_Orders()
        {
            // Only sizes, only colours, or the count the page expects.
            var t = new List<ISTEntity> { new Talle { Codigo = "S" }, new Talle { Codigo = "M" }, new Talle { Codigo = "L" } };
            // Three sizes alone with an expected count of 3 give three SKUs.
            Assert.Equal(3, F.GenerateSKUsFromCombinations(3, 1, t, true, null).Count);
            // No values and a count of 0 give an empty list rather than an error.
            Assert.Empty(F.GenerateSKUsFromCombinations(0, 0, new List<ISTEntity>(), true, null));
            // An expected count of 2 for three sizes is refused.
            Assert.Throws<BusinessException>(() => F.GenerateSKUsFromCombinations(2, 1, t, true, null));

            // The automatic code number follows the highest one used after the prefix.
            var prefijo = "Z" + U().Substring(0, 5);
            // The prefix is random, so no product uses it yet and the next number is "1".
            Assert.Equal("1", F.GetNextNumeroProducto(prefijo));
            var (prov, moneda, iva, lista) = Datos();
            var p = Nuevo(prov, moneda, iva, null);
            p.CodigoInterno = prefijo + "0041";
            F.SaveProducto(p, null, false, null, true);
            // After "0041" is saved under the prefix, the next number is 41 + 1 = "42", with the
            // leading zeros dropped.
            Assert.Equal("42", F.GetNextNumeroProducto(prefijo));

            // An order needs quantities and a location to receive them into.
            var sku = SKUs(p.ID).Single().ID;
            var u = NewUbicacion();
            // An order with a quantity of 0 is refused.
            Assert.Throws<BusinessException>(() => F.SaveOrden(Orden(prov, u, "X", new Dictionary<long, double> { { sku, 0 } })));
            var sinUbicacion = Orden(prov, u, "X", new Dictionary<long, double> { { sku, 1 } });
            sinUbicacion.EntregasParciales[0].DepositoUbicacionIngreso = null;
            Assert.Throws<BusinessException>(() => F.SaveOrden(sinUbicacion));
            // No order numbered "X" exists for this supplier, so neither refused order left a row.
            Assert.DoesNotContain(F.GetOrdenesByFilter("X", TipoOrden.INGRESO, false, new EntityID<Proveedor>(prov.ID), null, null), o => true);
        }
    }
}
