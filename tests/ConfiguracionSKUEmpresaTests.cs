/*
 * Tests SKU company configuration through the facade. Nuevo builds a product with a fresh
 * management unit, three SKUs and one company row for company 1, with a SKUEmpresa per SKU. Each
 * test loads those rows, changes cost, properties, components, barcodes, stock or the owning
 * product, saves through the facade and reads back to check what was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>SKU configuration (ConfiguracionSKUEmpresa): cost, properties and components saved and reloaded.</summary>
    [Collection("db")]
    public class ConfiguracionSKUEmpresaTests
    {
        readonly ServerFacade G;
        public ConfiguracionSKUEmpresaTests(DbFixture db) { G = db.Facade; }

        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        // A product with three company SKUs.
        (List<SKU> skus, List<SKUEmpresa> se) Nuevo()
        {
            // Nivel is set to 1 on each new unit.
            var ug = new UnidadGestion { Codigo = U(), Nombre = "Kits", Nivel = 1 };
            G.SaveObject(ug);
            var p = new Producto { Codigo = "K" + U(), Nombre = "Kit", UnidadGestion = ug };
            var skus = Enumerable.Range(0, 3).Select(i => new SKU { Codigo = p.Codigo + i, Producto = p }).ToList();
            var pe = new ProductoEmpresa { IDEmpresa = 1 };
            var se = skus.Select(s => new SKUEmpresa { SKU = s }).ToList();
            skus.ForEach(p.SKUs.Add); se.ForEach(pe.SKUsEmpresa.Add);
            p.ProductosEmpresa.Add(pe);
            // One save of the product stores its SKUs, its company row and the SKU company rows
            // added to its collections; the tests then use their IDs.
            G.SaveObject(p);
            return (skus, se);
        }

        [Fact]
        public void SaveSKUEmpresa_SavesConfigurationAndComponentList()
        {
            var (_, se) = Nuevo();
            // Loaded with the third argument true, as before every edit in these tests.
            var kit = G.GetObjectByID<SKUEmpresa>(se[0].ID, null, true);
            kit.Costo = new Costo { CostoValor = 12.5m, IDEmpresa = 1 };
            kit.Propiedades.Add(new PropiedadProducto { Nombre = "Peso", Valor = "2" });
            // The component list is the whole working list: se[0] becomes a kit of two se[1] and
            // one se[2].
            G.SaveSKUEmpresa(kit, new List<SKUComponente> { new SKUComponente { Componente = se[1], Cantidad = 2 }, new SKUComponente { Componente = se[2], Cantidad = 1 } });

            var back = G.GetObjectByID<SKUEmpresa>(se[0].ID, null, true);
            Assert.Equal(12.5m, back.Costo.CostoValor);
            Assert.Equal("2", back.Propiedades.Single().Valor);
            // Compared after ordering by ID, so the stored order does not matter.
            Assert.Equal(new[] { se[1].ID, se[2].ID }, back.Componentes.Select(x => x.IDComponente.Value).OrderBy(x => x));
            // As the screen reads it: the supplier price comes with its supplier and currency.
            var moneda = G.GetAllEmptyObject<Moneda>().First();
            // The supplier is new and unsaved; it is stored together with the price.
            back.PreciosProveedores.Add(new PrecioProveedor { Proveedor = new Proveedor { Codigo = Guid.NewGuid().ToString("N").Substring(0, 8), Nombre = "Prov" }, Fecha = DateTime.Today, Moneda = moneda, Costo = 9m });
            // Passing the current components unchanged keeps both rows.
            G.SaveSKUEmpresa(back, back.Componentes.ToList());
            var pp = G.GetProductoForEditSKUs(back.IDProductoEmpresa.Value).SKUsEmpresa.Single(x => x.ID == se[0].ID).PreciosProveedores.Single();
            Assert.Equal((moneda.ID, "Prov"), (pp.Moneda.ID, pp.Proveedor.Nombre));

            // Dropping a component from the working list deletes its row.
            G.SaveSKUEmpresa(back, back.Componentes.Where(x => x.IDComponente == se[2].ID).ToList());
            Assert.Equal(se[2].ID, G.GetObjectByID<SKUEmpresa>(se[0].ID).Componentes.Single().IDComponente);
        }

        [Fact]
        public void DeleteSKU_RefusedWithStock_ElseDeleted_AndStockTotal()
        {
            var (skus, se) = Nuevo();
            var suc = new Sucursal { Codigo = U().Substring(0, 6), Nombre = "S", DescripcionAbreviada = "S", IDEmpresa = 1 };
            // Branch, warehouse and location are built together and stored by saving the location.
            var u = new DepositoUbicacion { CodigoBarras = "U", Deposito = new Deposito { Codigo = "D", Nombre = "Dep", Sucursal = suc } };
            G.SaveObject(u);
            // Positive sign, so the movement adds the 7 units to stock.
            var tipo = new TipoMovimientoStock { Codigo = U().Substring(0, 6), Descripcion = "Alta", Signo = Signo.Positivo };
            G.SaveTipoMovimientoStock(tipo);
            G.CreateMovimientosStock(new Dictionary<long, double> { { se[1].ID, 7 } }, tipo.GetEntityID(), u.GetEntityID(), null, DateTime.Today, null);

            Assert.Equal(7d, G.GetStockTotalSKUEmpresa(se[1].GetEntityID()));
            // se[1] holds stock, so deleting its SKU is refused. se[2] has none, so its SKU and
            // company row are both removed.
            Assert.Throws<BusinessException>(() => G.DeleteSKU(skus[1].GetEntityID()));
            G.DeleteSKU(skus[2].GetEntityID());
            Assert.Null(G.GetObjectByID<SKU>(skus[2].ID));
            Assert.Null(G.GetObjectByID<SKUEmpresa>(se[2].ID));
        }

        [Fact]
        public void UpateCodigoBarrasInterno_MovesTheInternalMark()
        {
            var (_, se) = Nuevo();
            var sku = G.GetObjectByID<SKUEmpresa>(se[0].ID, null, true);
            sku.CodigosBarras.Add(new CodigoBarra { CodigoBarras = "I" + U(), EsInterno = true });
            sku.CodigosBarras.Add(new CodigoBarra { CodigoBarras = "P" + U() });
            G.SaveObject(sku);
            sku = G.GetObjectByID<SKUEmpresa>(se[0].ID, null, true);
            sku.CodigosBarras.StartCollectionTrackings();
            var ant = sku.CodigosBarras.Single(x => x.EsInterno);
            var nuevo = sku.CodigosBarras.Single(x => !x.EsInterno);
            // The internal mark moves from the old barcode to the new one; both are handed to
            // UpateCodigoBarrasInterno.
            ant.EsInterno = false; nuevo.EsInterno = true;
            G.UpateCodigoBarrasInterno(ant, nuevo);
            // The product's CodigoInterno now resolves to the barcode that had none.
            Assert.Equal(nuevo.ID, G.GetObjectByID<SKUEmpresa>(se[0].ID).CodigoInterno.ID);
        }

        [Fact]
        public void GetProductoForEditSKUs_AndChangeProductoOFSKU_MovesTheSKU()
        {
            var (a, sa) = Nuevo();
            var (b, sb) = Nuevo();
            var peA = G.GetObjectByID<SKUEmpresa>(sa[0].ID).IDProductoEmpresa.Value;
            var peB = G.GetObjectByID<SKUEmpresa>(sb[0].ID).IDProductoEmpresa.Value;
            Assert.Equal(3, G.GetProductoForEditSKUs(peA).SKUsEmpresa.Count);
            // Moves SKU a[0] to B's company product: A goes from 3 to 2 rows, and B's new row
            // points to B's product.
            G.ChangeProductoOFSKU(a[0].ID, peB);
            Assert.Equal(2, G.GetProductoForEditSKUs(peA).SKUsEmpresa.Count);
            var pb = G.GetProductoForEditSKUs(peB);
            Assert.Contains(pb.SKUsEmpresa, x => x.ID == sa[0].ID && x.SKU.Producto.ID == pb.IDProducto);
        }
            [Fact]
        public void CodigoBarra_AddedWithSupplier_FoundByGetProductoByCodigo_ThenRemoved()
        {
            var (_, se) = Nuevo();
            var prov = new Proveedor { Codigo = U(), Nombre = "Prov" };
            G.SaveObject(prov);
            var sku = G.GetProductoForEditSKUs(G.GetObjectByID<SKUEmpresa>(se[0].ID).IDProductoEmpresa.Value).SKUsEmpresa.Single(x => x.ID == se[0].ID);
            var codigo = "CB" + U();
            // The barcode is tied to the supplier saved above.
            sku.CodigosBarras.Add(new CodigoBarra { CodigoBarras = codigo, IDProveedor = prov.ID });
            G.SaveSKUEmpresa(sku, sku.Componentes.ToList());
            Assert.Equal(se[0].SKU.Producto.ID, G.GetProductoByCodigo(codigo).ID);
            Assert.Equal(prov.ID, G.GetObjectByID<SKUEmpresa>(se[0].ID).CodigosBarras.Single().IDProveedor);

            sku = G.GetObjectByID<SKUEmpresa>(se[0].ID, null, true);
            // RemoveWithDelete makes the next save delete the barcode row, so the lookup then
            // returns null.
            sku.CodigosBarras.RemoveWithDelete(sku.CodigosBarras.Single());
            G.SaveSKUEmpresa(sku, sku.Componentes.ToList());
            Assert.Null(G.GetProductoByCodigo(codigo));
        }

        [Fact]
        public void AddSKUs_SaveProductoGivesNewSKUsCompanyRowsWithSaldoAndCost()
        {
            var (skus, se) = Nuevo();
            var pe = G.GetProductoForEditSKUs(G.GetObjectByID<SKUEmpresa>(se[0].ID).IDProductoEmpresa.Value);
            var p = pe.Producto;
            p.SKUs.Add(new SKU { Codigo = p.CodigoInterno + "-N", Producto = p });
            var moneda = G.GetAllEmptyObject<Moneda>().First();
            // Cost 7 in the first currency. The new SKU gets a company row marked EsSaldo with
            // that cost for company 1, and the three older rows stay non-saldo.
            G.SaveProducto(p, null, true, new Costo { CostoValor = 7m, Moneda = moneda }, true, null);

            var back = G.GetProductoForEditSKUs(pe.ID);
            Assert.Equal(4, back.SKUsEmpresa.Count);
            var nueva = back.SKUsEmpresa.Single(x => x.SKU.Codigo == p.CodigoInterno + "-N");
            Assert.True(nueva.EsSaldo);
            Assert.Equal((7m, 1L), (nueva.Costo.CostoValor, nueva.Costo.IDEmpresa.Value));
            Assert.All(back.SKUsEmpresa.Where(x => x.ID != nueva.ID), x => Assert.False(x.EsSaldo));
        }

        [Fact]
        public void QuickFindProductos_ByCodeOrName_Limited()
        {
            var (a, _) = Nuevo();
            var (b, _) = Nuevo();
            var codigo = a[0].Producto.CodigoInterno;
            // Drops the leading K and lowercases the code, so a partial, case-insensitive match
            // must still find just this product.
            var porCodigo = G.QuickFindProductos(codigo.Substring(1).ToLower(), null, 20, null).Result;
            Assert.Equal(codigo, porCodigo.Single().Producto.CodigoInterno);
            // Many products are named Kit after two calls to Nuevo, and the limit of 2 caps the
            // result.
            Assert.Equal(2, G.QuickFindProductos("Kit", null, 2, null).Result.Count);
            // Restricting to b's unit leaves out a's product.
            Assert.Empty(G.QuickFindProductos(codigo, new List<UnidadGestion> { b[0].Producto.UnidadGestion }, 20, null).Result);
        }
    }
}
