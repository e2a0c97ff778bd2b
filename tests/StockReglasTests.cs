/*
 * Runs the server facade's stock and product rules against the shared database fixture. It covers
 * held stock movements at a location that are rejected or confirmed, a child management unit that
 * takes its parent's SKU-defining category, and seller commissions regenerated from a promotion
 * whose condition reads category values on invoice lines. Each test builds its own rows with
 * random short codes, so repeated runs on one database don't collide. F is the facade taken from
 * the fixture, and every call in a test goes through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>Held movements at a location, structures inherited by a unit, commissions recalculated by category values.</summary>
    [Collection("db")]
    public class StockReglasTests
    {
        readonly ServerFacade F;
        public StockReglasTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// The first 8 hex characters of a new GUID, used for codes that must not repeat between
        /// runs on the same database.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void MovHold_RechazarYConfirmar_MuevenElStockDeLaUbicacion()
        {
            // One SaveObject on the location stores it together with its new deposit and a new
            // branch of company 1.
            var u = new DepositoUbicacion { CodigoBarras = U(), Deposito = new Deposito { Codigo = U(), Nombre = "Dep", Sucursal = new Sucursal { Codigo = U(), Nombre = "Suc", IDEmpresa = 1 } } };
            F.SaveObject(u);
            var sku = PreciosTestData.Sku(F);
            // Builds and saves at once a movement type with AuditoriaHold set and the given sign,
            // so each call gives a distinct type.
            TipoMovimientoStock Tipo(Signo s) { var t = new TipoMovimientoStock { Codigo = U(), Descripcion = U(), Signo = s, AuditoriaHold = true }; F.SaveObject(t); return t; }
            var robo = Tipo(Signo.Negativo);
            // Starting stock: 5 units of the SKU at location u. Later checks count down from this
            // 5.
            F.CreateMovimientosStock(new Dictionary<long, double> { { sku.ID, 5 } }, Tipo(Signo.Positivo).GetEntityID(), u.GetEntityID(), null, DateTime.Today, null);
            MovimientoStock Hold()
            {
                // A hold of -2 using the negative type. The check that follows shows a hold lowers
                // the location's stock right away (5 becomes 3).
                var m = new MovimientoStock { Fecha = DateTime.Now, Cantidad = -2, EsHold = true, IDSKUEmpresa = sku.ID, IDDepositoUbicacion = u.ID, Deposito = u.Deposito, TipoMovimientoStock = robo };
                F.SaveObject(m);
                return m;
            }
            // Reads the SKU's stock at location u only, taken from the dictionary keyed by SKU ID.
            double Stock() => F.GetStockSKUsEmpresa(new List<long> { sku.ID }, u.ID)[sku.ID];

            var h = Hold();
            Assert.Equal(3d, Stock());
            // "Hasta = today" lists today's holds.
            Assert.Contains(F.GetAllMovimientosHoldSinAuditar(null, DateTime.Today, u.Deposito.GetEntityID(), null), x => x.ID == h.ID);
            // Rejecting the hold gives the 2 back, so stock returns to 5.
            F.RechazarFaltanteHold(h.GetEntityID(), "no faltaba");
            Assert.Equal(5d, Stock());

            // Confirmed with a type: the hold is given back (+2) and the type takes the 2 out, both at the hold's location.
            h = Hold();
            F.ConfirmarFaltanteHold(h.GetEntityID(), robo.GetEntityID(), "robo");
            // The movements created by confirming are found through their IDMovimientoHold foreign
            // key pointing at the hold.
            var hijos = F.GetAllEmptyObject<MovimientoStock>().Where(x => x.GetFK("IDMovimientoHold") == h.ID).ToList();
            // Sorted by quantity: -2 with the confirming type, then +2 with the hold-resolution
            // type. From 5, the hold's -2, the +2 and the -2 leave 3.
            Assert.Equal(new[] { (-2m, robo.ID), (2m, F.GetTipoMovimientoResolucionDeHold().ID) },
                hijos.Select(x => (x.Cantidad, x.GetFK("IDTipoMovimientoStock").Value)).OrderBy(x => x.Item1));
            Assert.All(hijos, x => Assert.Equal(u.ID, x.IDDepositoUbicacion));
            Assert.Equal(3d, Stock());
        }

        [Fact]
        public void ConfiguracionStocks_UnidadHeredaLaEstructuraDelPadre()
        {
            var color = new CategoriaProducto { Codigo = U(), Nombre = "Color" };
            F.SaveObject(color);
            // The parent has one structure on Color with DefineSKU set. The child saved next has
            // no structures of its own.
            var padre = new UnidadGestion { Codigo = U(), Nombre = "Ropa", Nivel = 1 };
            padre.EstructurasUnidadesGestion.Add(new EstructuraUnidadGestion { Categoria = color, DefineSKU = true, TodosValores = true, OrdenDespliegue = 1 });
            F.SaveUnidadGestion(padre);
            var hija = new UnidadGestion { Codigo = U(), Nombre = "Camisas", Nivel = 2, UnidadGestionPadre = padre };
            F.SaveUnidadGestion(hija);

            // The flat list the main window loads for the screen.
            var est = CommonFacade.GetAllEstructurasDeUnidadGestion(hija.GetEntityID(), F.GetAllEstructurasDeUnidadGestionConValores());
            Assert.Equal(color.ID, Assert.Single(est, x => x.DefineSKU).Categoria.ID);
        }

        [Fact]
        public void ComisionesRegeneradas_LeenLosValoresDeCategoriaDeLasLineas()
        {
            // A random category name makes the field names in the promotion condition unique to
            // this run.
            var cat = new CategoriaProducto { Codigo = U(), Nombre = "Col" + U() };
            var rojo = new ValorCategoria { Codigo = "R", Valor = "Rojo", Categoria = cat };
            // The fabric category's name is "Tela" plus the colour category's name, which the
            // condition reaches as Linea.Tela<name>_Valor.
            var lino = new ValorCategoria { Codigo = "L", Valor = "Lino", Categoria = new CategoriaProducto { Codigo = U(), Nombre = "Tela" + cat.Nombre } };
            F.SaveObject(rojo); F.SaveObject(lino);
            // The colour on the SKU, the fabric on its product.
            var sku = PreciosTestData.Sku(F);
            sku.SKU.Valores.Add(rojo);
            sku.SKU.Producto.ValoresCategoria.Add(lino);
            F.SaveObject(sku.SKU);
            F.SaveObject(sku.SKU.Producto);
            var tipo = new TipoEmpleado { Nombre = "Vend " + U(), PuedeSerVendedorFactura = true };
            var vendedor = new Usuario { NombreUsuario = "v" + U(), Empleado = new Empleado { Nombre = "Emp " + U(), TipoEmpleado = tipo } };
            F.SaveObject(vendedor);
            var suc = F.GetObjectByID<Sucursal>(1);
            // A random day in a span of 3000 days, so this run's commission group and invoice
            // don't share a date with earlier runs.
            var dia = new DateTime(2003, 1, 1).AddDays(new Random().Next(3000));
            var g = new PromocionesGrupo { Codigo = U(), Nombre = "Grupo " + U(), TipoPromocionComision = TipoPromocionComision.COMISIONES, VigenciaDesde = dia };
            g.Sucursales.Add(suc);
            // The condition needs a line whose colour is Rojo and whose product fabric is Lino.
            // The action pays 5 for the employee type set as seller.
            g.PromocionesEnGrupo.Add(new PromocionEnGrupo { Orden = 1, TipoEmpleado = tipo, Promocion = new Promocion { Codigo = U(), Nombre = "Com " + U(),
                TextoCondicion = "Cantidad(Linea." + cat.Nombre + "_Valor = \"Rojo\" AND Linea.Tela" + cat.Nombre + "_Valor = \"Lino\") > 0", TextoAccion = "Comision(5)", Habilitada = true, TipoPromocionComision = TipoPromocionComision.COMISIONES } });
            F.SaveObject(g);
            var f = new Factura { FechaDocumento = dia.AddHours(15), Vendedor = vendedor, Sucursal = suc };
            // One line of 2 at 100, so the invoice amount is 200.
            f.Lineas.Add(new FacturaLinea { InvoiceArticleID = "1", Cantidad = 2, PrecioUnitario = 100, SKUEmpresa = sku });
            F.SaveObject(f);

            // 5% of 200.
            Assert.Equal(10m, F.ReGenerateComisionVendedor(dia, dia.AddDays(1), vendedor.GetEntityID(), null, null).Single().Comision);
            // Removes the group this test created for branch 1.
            F.DeletePromocionesGrupo(g.GetEntityID());
        }
    }
}
