/*
 * Exercises the product card end to end against the shared "db" collection database. Each test
 * first calls Nuevo, which stores a fresh two-level unit, categories, a product with a red and a
 * blue SKU, a substitute/related product and a branch, all under random codes. The test then reads
 * that data back through the facade and compares it with what the card should show. G stores the
 * data and does most reads. F runs the company-scoped reads: the product's company row, that row
 * for the card, and SKU prices. The four tests cover the product read, category order, stock by
 * branch and inherited prices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The product card: a stored product read back as the card shows it, its stock by branch, its prices.</summary>
    [Collection("db")]
    public class FichaProductoTests
    {
        /// <summary>
        /// Facade shared by the fixture; Nuevo saves everything through it, so IDs read from Datos
        /// come from these saves.
        /// </summary>
        readonly ServerFacade G;
        /// <summary>
        /// Second facade opened as "Admin" for the company with ID 1; it serves the company-scoped
        /// calls GetProductoEmpresaID, GetProductoEmpresaForFicha and GetPreciosSKU.
        /// </summary>
        readonly ServerFacade F;

        public FichaProductoTests(DbFixture db)
        {
            G = db.Facade;
            // G must be assigned first, because the company passed to F is read through it.
            F = new ServerFacade("Admin", StringUtils.EncryptMD5("TEST"), G.GetObjectByID<Empresa>(1), null, false, null);
        }

        /// <summary>
        /// First eight hex characters of a new GUID, so codes and names stored by one run differ
        /// from those already in the shared database.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Holds what Nuevo built so a test can compare read-back values with the originals: P is
        /// the card's product, Otro its substitute and related product, PE the company-1 row with
        /// S1 (red) and S2 (blue), and Suc a branch of company 1.
        /// </summary>
        class Datos { public Producto P, Otro; public ProductoEmpresa PE; public CategoriaProducto Color, Linea; public ValorCategoria Rojo, Azul; public SKUEmpresa S1, S2; public Sucursal Suc; }

        // A product in a sub-unit whose parent carries "Linea" and itself "Color": two SKUs (red, blue), a related product.
        Datos Nuevo()
        {
            var d = new Datos();
            d.Linea = new CategoriaProducto { Codigo = U(), Nombre = "Linea" };
            d.Color = new CategoriaProducto { Codigo = U(), Nombre = "Color" };
            var verano = new ValorCategoria { Codigo = "V", Valor = "Verano", Categoria = d.Linea };
            d.Rojo = new ValorCategoria { Codigo = "R", Valor = "Rojo", Categoria = d.Color };
            d.Azul = new ValorCategoria { Codigo = "A", Valor = "Azul", Categoria = d.Color };
            // The values are saved before the product and SKUs that point at them.
            foreach (var v in new[] { verano, d.Rojo, d.Azul }) G.SaveObject(v);
            var padre = new UnidadGestion { Codigo = U(), Nombre = "Ropa", Nivel = 1, UsaTalles = true };
            G.SaveObject(padre);
            var hija = new UnidadGestion { Codigo = U(), Nombre = "Remeras", Nivel = 2, UnidadGestionPadre = padre };
            G.SaveObject(hija);
            // The parent unit's structure lists Linea and the child's lists Color;
            // GetCategoriasDeUnidadGestion reads this back as Color, then Linea.
            G.SaveObject(new EstructuraUnidadGestion { UnidadGestion = padre, Categoria = d.Linea, OrdenDespliegue = 1 });
            G.SaveObject(new EstructuraUnidadGestion { UnidadGestion = hija, Categoria = d.Color, OrdenDespliegue = 1 });
            d.Otro = new Producto { Codigo = "O" + U(), Nombre = "Sustituto", UnidadGestion = hija };
            // Otro is saved before P, which refers to it as substitute and as related product.
            G.SaveObject(d.Otro);
            d.P = new Producto { Codigo = "F" + U(), Nombre = "Remera " + U(), UnidadGestion = hija, ProductoSustituto = d.Otro, DatosTecnicos = "<FlowDocument/>" };
            // Only the product carries a Linea value; each SKU carries only a Color value, so
            // reading Linea from a SKU has to fall back to the product's Verano.
            d.P.ValoresCategoria.Add(verano);
            d.P.ProductosRelacionadosOrigen.Add(new ProductoRelacionado { ProductoDestino = d.Otro, Descripcion = "combina" });
            var rojo = new SKU { Codigo = d.P.Codigo + "R", Producto = d.P };
            rojo.Valores.Add(d.Rojo);
            var azul = new SKU { Codigo = d.P.Codigo + "A", Producto = d.P };
            azul.Valores.Add(d.Azul);
            d.P.SKUs.Add(rojo);
            d.P.SKUs.Add(azul);
            // The company row and its two SKU rows are attached to P's collections and go in with
            // the single save of P below; later tests use their IDs (PE.ID, S1.ID, S2.ID).
            d.PE = new ProductoEmpresa { IDEmpresa = 1 };
            d.S1 = new SKUEmpresa { SKU = rojo };
            d.S2 = new SKUEmpresa { SKU = azul };
            d.PE.SKUsEmpresa.Add(d.S1);
            d.PE.SKUsEmpresa.Add(d.S2);
            d.P.ProductosEmpresa.Add(d.PE);
            G.SaveObject(d.P);
            d.Suc = new Sucursal { Codigo = U().Substring(0, 6), Nombre = "Centro", IDEmpresa = 1 };
            G.SaveObject(d.Suc);
            return d;
        }

        [Fact]
        public void Ficha_ReadsProductAsTheCardShowsIt()
        {
            var d = Nuevo();
            // GetProductoForFicha reads through G; the company row is checked separately through F
            // at the end of this test.
            var p = G.GetProductoForFicha(d.P.GetEntityID());
            Assert.Equal((d.P.Nombre, "<FlowDocument/>", "Sustituto"), (p.Nombre, p.DatosTecnicos, p.ProductoSustituto.Nombre));
            Assert.Equal("Verano", p.GetValorCategoria(d.Linea.GetEntityID()).Valor);
            // Sorted so the comparison does not depend on the order the SKUs come back in.
            Assert.Equal(new[] { "Azul", "Rojo" }, p.SKUs.Select(s => s.GetValorCategoria(d.Color).Valor).OrderBy(x => x));
            // A SKU without its own value of a category shows the product's.
            Assert.Equal("Verano", p.SKUs.First().GetValorCategoria(d.Linea).Valor);
            // The relation was added on P's ProductosRelacionadosOrigen; the card exposes it as
            // ProductosRelacionadosDestino, holding Otro.
            Assert.Equal(new[] { d.Otro.ID }, p.ProductosRelacionadosDestino.Select(x => x.ID));
            Assert.Empty(p.Imagenes); // pictures are read when their tab opens
            Assert.Equal(d.PE.ID, F.GetProductoEmpresaID(d.P.GetEntityID()).ID);
        }

        [Fact]
        public void Ficha_CategoriasDeUnidadGestion_OwnThenParents()
        {
            var d = Nuevo();
            var p = G.GetProductoForFicha(d.P.GetEntityID());
            // The child unit's own category comes first, then its parent's, each in
            // OrdenDespliegue order.
            Assert.Equal(new[] { "Color", "Linea" }, G.GetCategoriasDeUnidadGestion(p.UnidadGestion.GetEntityID()).Select(c => c.Nombre));
        }

        [Fact]
        public void Ficha_ConsultaStock_ByBranch_AndProjected()
        {
            var d = Nuevo();
            // A location in a deposit of branch Suc; stock moved into it counts for Suc.
            var u = new DepositoUbicacion { CodigoBarras = "U", Deposito = new Deposito { Codigo = "D", Nombre = "Dep", Sucursal = d.Suc } };
            G.SaveObject(u);
            var tipo = new TipoMovimientoStock { Codigo = U().Substring(0, 6), Descripcion = "Alta", Signo = Signo.Positivo };
            G.SaveTipoMovimientoStock(tipo);
            // Enters 7 units of S1 at that location today with the positive movement type.
            G.CreateMovimientosStock(new Dictionary<long, double> { { d.S1.ID, 7 } }, tipo.GetEntityID(), u.GetEntityID(), null, DateTime.Today, null);
            var otra = new Sucursal { Codigo = U().Substring(0, 6), Nombre = "Norte", IDEmpresa = 1 };
            G.SaveObject(otra);
            // A pending order asks branch Norte to send Suc 3 units of S1.
            var ped = new Pedido { Fecha = DateTime.Today, EstadoPedido = EstadoPedido.Pendiente, SucursalOrigen = otra, SucursalDestino = d.Suc };
            ped.Lineas.Add(new PedidoLinea { IDSKUEmpresa = d.S1.ID, Cantidad = 3 });
            G.SaveObject(ped);

            // With false the query gives real stock for Suc only: one row per company SKU, so S2
            // appears with its zero stock.
            var real = G.GetConsultaStockProducto(d.PE.ID, false, new List<long> { d.Suc.ID });
            Assert.Equal(2, real.Count);
            var r1 = real.Single(x => x.SKUEmpresaData.ID == d.S1.ID);
            // Real stock ignores the pending order: 7 in deposit, 0 ordered, 7 theoretical.
            Assert.Equal((7d, 0d, 7d, d.Suc.ID), (r1.CantidadDeposito, r1.CantidadPedida, r1.CantidadTeorica, r1.Sucursal.ID));
            Assert.Equal("Rojo", r1.SKUEmpresaData.GetValorCategoria(d.Color.ID).Valor);

            // With true the pending order is projected over both branches.
            var teo = G.GetConsultaStockProducto(d.PE.ID, true, new List<long> { d.Suc.ID, otra.ID });
            var dest = teo.Single(x => x.SKUEmpresaData.ID == d.S1.ID && x.Sucursal.ID == d.Suc.ID);
            var orig = teo.Single(x => x.SKUEmpresaData.ID == d.S1.ID && x.Sucursal.ID == otra.ID);
            // Suc receives 3, so its theoretical stock is 7 + 3 = 10.
            Assert.Equal((3d, 10d), (dest.CantidadPedida, dest.CantidadTeorica));
            // Norte owes 3 without any stock, so 0 − 3 = −3.
            Assert.Equal((3d, -3d), (orig.CantidadARemitir, orig.CantidadTeorica));
        }

        [Fact]
        public void Ficha_PreciosSKU_OwnAndInheritedFromBase()
        {
            var d = Nuevo();
            var bas = new ListaPrecio { Codigo = U(), Nombre = "Base" };
            G.SaveObject(bas);
            // Outlet inherits from Base: Base prices S1 at 100 and S2 at 120, while Outlet has its
            // own 80 for S1 only.
            var lista = new ListaPrecio { Codigo = U(), Nombre = "Outlet", ListaBase = new ListaPrecioBase { ListaPrecio = bas } };
            G.SaveObject(lista);
            G.SaveObject(new PrecioSKU { IDListaPrecio = bas.ID, IDSKUEmpresa = d.S1.ID, Precio = 100 });
            G.SaveObject(new PrecioSKU { IDListaPrecio = bas.ID, IDSKUEmpresa = d.S2.ID, Precio = 120 });
            G.SaveObject(new PrecioSKU { IDListaPrecio = lista.ID, IDSKUEmpresa = d.S1.ID, Precio = 80 });
            var pe = F.GetProductoEmpresaForFicha(d.PE.GetEntityID());
            Assert.Equal(d.P.ID, pe.Producto.ID);
            var skus = pe.SKUsEmpresa.Select(x => (SKUEmpresaSelectionData)new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(x)).ToList();
            // The lists asked for are those of the SKUs' stored prices (Base twice) plus Outlet,
            // which the loop does not reach only through S1's own Outlet price.
            var listas = pe.SKUsEmpresa.SelectMany(s => s.Precios, (s, p) => new EntityID<ListaPrecio>(p.IDListaPrecio)).ToList();
            listas.Add(lista.GetEntityID());
            var precios = F.GetPreciosSKU(skus, listas).Where(x => x.IDListaPrecio == lista.ID).OrderBy(x => x.IDSKUEmpresa).ToList();
            // On Outlet, S1 keeps its own 80 (not inherited), while S2 has no Outlet price and
            // takes Base's 120, flagged as inherited.
            Assert.Equal(new[] { (d.S1.ID, 80m, false), (d.S2.ID, 120m, true) }, precios.Select(x => (x.IDSKUEmpresa, x.Precio, x.EsHeredado)));
        }
    }
}
