/*
 * Tests stock documents through the facade. It covers remitos that move quantity between deposits,
 * receipt of partial supplier delivery orders into a location, the month-by-month availability
 * projection, location stock with the manual movement types, and parsing an inventory file.
 * Helpers build every piece fresh with random codes: SKUs on company 1, deposits with their own
 * branch and an optional default location, signed movement types, and remito document types
 * linking an exit and an entry type. Stock is always read at a deposit's default location, so that
 * location is what ties a deposit to its stock figures.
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
    /// <summary>Remitos, receipts of supplier deliveries and availability: the facade paths of RemitoEdit, RecepcionOrdenEntregaParcial and Disponible.</summary>
    [Collection("db")]
    public class StockDocumentosTests
    {
        readonly ServerFacade F;
        public StockDocumentosTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// The first 8 hex characters of a new GUID serve as a code that no other test reuses.
        /// </summary>
        static string Cod() => Guid.NewGuid().ToString("N").Substring(0, 8);

        long NewSku() => NewSku(out _);

        /// <summary>
        /// Saves the SKU together with its new product and company product, which share one code;
        /// the product id is handed back because the availability and stock queries filter by
        /// product.
        /// </summary>
        long NewSku(out long idProducto)
        {
            var prod = new Producto { Codigo = Cod(), Nombre = "Prod" };
            var pe = new ProductoEmpresa { Producto = prod };
            pe.SetFK("IDEmpresa", 1);
            var sku = new SKUEmpresa { ProductoEmpresa = pe, SKU = new SKU { Producto = prod, Codigo = prod.Codigo } };
            F.SaveObject(sku);
            idProducto = prod.ID;
            return sku.ID;
        }

        // A deposit with its default location, or none.
        Deposito NewDeposito(bool conUbicacion = true)
        {
            // The location is saved first along with its new deposit and branch. Only then is it
            // made the deposit's default, and the deposit is saved again; with conUbicacion false
            // the deposit has no default location.
            var s = new Sucursal { Codigo = Cod(), Nombre = "Suc", IDEmpresa = 1 };
            var u = new DepositoUbicacion { CodigoBarras = Cod(), Deposito = new Deposito { Codigo = Cod(), Nombre = "Dep", Sucursal = s } };
            F.SaveObject(u);
            if (conUbicacion) { u.Deposito.UbicacionDefault = u; F.SaveObject(u.Deposito); }
            return u.Deposito;
        }

        TipoMovimientoStock NewTipo(Signo signo)
        {
            var t = new TipoMovimientoStock { Codigo = Cod(), Descripcion = "Remito", Signo = signo };
            F.SaveTipoMovimientoStock(t);
            return t;
        }

        TipoDocumento NewTipoRemito(bool conMovimientos = true)
        {
            var t = new TipoDocumento { Codigo = Cod(), Nombre = "Remito", Tipo = TipoDoc.Remito, MueveStock = true };
            // The exit type is negative and the entry type positive; with conMovimientos false the
            // document type has neither.
            if (conMovimientos) { t.TipoMovimientoStockSalida = NewTipo(Signo.Negativo); t.TipoMovimientoStockEntrada = NewTipo(Signo.Positivo); }
            F.SaveObject(t);
            return t;
        }

        /// <summary>
        /// Builds an unsaved remito with a single line.
        /// </summary>
        Remito NewRemito(Deposito o, Deposito d, TipoDocumento t, long sku, double cant)
        {
            var r = new Remito { Fecha = DateTime.Today, IDTipoDocumento = t.ID, DepositoOrigen = o, DepositoDestino = d };
            r.Lineas.Add(new RemitoLinea { IDSKUEmpresa = sku, Cantidad = cant });
            return r;
        }

        /// <summary>
        /// A deposit without a default location is queried with location -1; the dictionary indexer
        /// throws if the SKU is missing from the result.
        /// </summary>
        double Stock(long sku, Deposito d) => F.GetStockSKUsEmpresa(new List<long> { sku }, d.UbicacionDefault?.ID ?? -1)[sku];

        [Fact]
        public void Remito_SentLeavesOriginAndReceivedEntersDestination()
        {
            Deposito o = NewDeposito(), d = NewDeposito();
            long a = NewSku();
            var r = NewRemito(o, d, NewTipoRemito(), a, 3);
            F.SaveRemito(r, AccionRemito.Editar);
            // Saving with Editar books only the exit: the origin drops to -3 and the destination
            // stays at 0 until the remito is received.
            Assert.Equal((-3d, 0d), (Stock(a, o), Stock(a, d)));
            // Opened to receive it, as OpenRemito does.
            var stored = F.GetObjectByID<Remito>(r.ID);
            Assert.Equal(3, stored.Lineas.Single().Cantidad);
            F.SaveRemito(stored, AccionRemito.Recibir);
            Assert.Equal((-3d, 3d), (Stock(a, o), Stock(a, d)));
            Assert.Equal(EstadoRemito.Recibido, F.GetObjectByID<Remito>(r.ID).EstadoRemito);
            // A received remito does not move stock again.
            F.SaveRemito(stored, AccionRemito.Recibir);
            Assert.Equal(3, Stock(a, d));
        }

        [Fact]
        public void Remito_Rules()
        {
            Deposito o = NewDeposito(), d = NewDeposito();
            long a = NewSku();
            var t = NewTipoRemito();
            // Rejected in turn: origin equal to destination, a zero quantity, and a missing
            // origin.
            Assert.Throws<BusinessException>(() => F.SaveRemito(NewRemito(o, o, t, a, 1), AccionRemito.Editar));
            Assert.Throws<BusinessException>(() => F.SaveRemito(NewRemito(o, d, t, a, 0), AccionRemito.Editar));
            Assert.Throws<BusinessException>(() => F.SaveRemito(NewRemito(null, d, t, a, 1), AccionRemito.Editar));
            // A type without stock movements, or an origin without a default location, stores nothing.
            var sinTipo = NewRemito(o, d, NewTipoRemito(false), a, 1);
            Assert.Throws<BusinessException>(() => F.SaveRemito(sinTipo, AccionRemito.Editar));
            var sinUbicacion = NewRemito(NewDeposito(false), d, t, a, 1);
            Assert.Throws<BusinessException>(() => F.SaveRemito(sinUbicacion, AccionRemito.Editar));
            // Both failed saves leave the IDs at 0 and the origin's stock at 0, so nothing was
            // written.
            Assert.Equal((0L, 0L), (sinTipo.ID, sinUbicacion.ID));
            Assert.Equal(0, Stock(a, o));
        }

        [Fact]
        public void RecepcionEntregaParcial_PutsDeliveredIntoLocation()
        {
            var d = NewDeposito();
            long a = NewSku(), b = NewSku();
            var orden = new OrdenEntregaParcial { FechaEstimadaEntrega = DateTime.Today, NroDocProveedor = "F-1", DepositoUbicacionIngreso = d.UbicacionDefault };
            orden.SKUs.Add(new OrdenEntregaParcialSKU { IDSKUEmpresa = a, CantEstimada = 5, CantEntregada = 0 });
            orden.SKUs.Add(new OrdenEntregaParcialSKU { IDSKUEmpresa = b, CantEstimada = 2, CantEntregada = 0 });
            F.SaveObject(orden);
            var stored = F.GetObjectByID<OrdenEntregaParcial>(orden.ID);
            var tipo = NewTipo(Signo.Positivo).GetEntityID();
            // Receiving while every delivered quantity is still 0 is rejected.
            Assert.Throws<BusinessException>(() => F.RecibirOrdenEntregaParcial(stored, tipo));
            stored.SKUs.First(x => x.IDSKUEmpresa == a).CantEntregada = 4;
            // A missing movement type is rejected even once something has been delivered.
            Assert.Throws<BusinessException>(() => F.RecibirOrdenEntregaParcial(stored, null));
            F.RecibirOrdenEntregaParcial(stored, tipo);
            // Only delivered quantities enter stock: a gets 4, not its estimated 5, and b, with 0
            // delivered, gets nothing.
            Assert.Equal((4d, 0d), (Stock(a, d), Stock(b, d)));
            Assert.True(F.GetObjectByID<OrdenEntregaParcial>(orden.ID).Recibida);
            // A second receipt of the same order throws and leaves stock unchanged.
            Assert.Throws<BusinessException>(() => F.RecibirOrdenEntregaParcial(stored, tipo));
            Assert.Equal(4, Stock(a, d));
        }
    
        /// <summary>
        /// Saves an order from branch o to branch d, pending unless another state is given.
        /// </summary>
        void NewPedido(Sucursal o, Sucursal d, DateTime fecha, long sku, double cant, EstadoPedido estado = EstadoPedido.Pendiente)
        {
            var p = new Pedido { Fecha = fecha, EstadoPedido = estado, IDSucursalOrigen = o.ID, IDSucursalDestino = d.ID };
            p.Lineas.Add(new PedidoLinea { IDSKUEmpresa = sku, Cantidad = cant });
            F.SaveObject(p);
        }

        [Fact]
        public void Disponible_StockPlusPendingEntriesMinusExits()
        {
            var dep = NewDeposito();
            Sucursal s = F.GetObjectByID<Sucursal>(dep.IDSucursal.Value), otra = F.GetObjectByID<Sucursal>(NewDeposito().IDSucursal.Value);
            long a = NewSku(out long idProd);
            DateTime mes = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), prox = mes.AddMonths(1);
            // Current stock is 10 units at the deposit's default location.
            F.CreateMovimientosStock(new Dictionary<long, double> { { a, 10 } }, NewTipo(Signo.Positivo).GetEntityID(), dep.UbicacionDefault.GetEntityID(), null, DateTime.Today, null);
            // Incoming orders to s before this month, this month and six months ahead; the
            // outgoing order next month has a cancelled twin that must be ignored.
            NewPedido(otra, s, mes.AddDays(-3), a, 1);
            NewPedido(otra, s, mes.AddDays(2), a, 4);
            NewPedido(s, otra, prox.AddDays(1), a, 3);
            NewPedido(s, otra, prox.AddDays(1), a, 50, EstadoPedido.Cancelado);
            NewPedido(otra, s, mes.AddMonths(6), a, 50);
            var orden = new OrdenEntregaParcial { FechaEstimadaEntrega = prox.AddDays(5), DepositoUbicacionIngreso = dep.UbicacionDefault };
            orden.SKUs.Add(new OrdenEntregaParcialSKU { IDSKUEmpresa = a, CantEstimada = 5 });
            F.SaveObject(orden);

            // The horizon ends on the last day of the month after next. This leaves out the order
            // six months ahead, which sets no month key and adds none of its 50 units.
            var d = Assert.Single(F.GetSKUsEmpresaDisponible(new ProductoFilterParam { IDProducto = idProd }, s.GetEntityID(), null, mes.AddMonths(3).AddDays(-1), null, false));
            Assert.Equal(10, d.StockActual);
            // Key 0 gathers entries dated before this month; the other keys are month numbers.
            Assert.Equal(new[] { 0, mes.Month, prox.Month, mes.AddMonths(2).Month }, d.Disponible.Keys.ToArray());
            var p = d.Disponible.Select(x => (x.Value.Entradas, x.Value.Salidas, x.Value.Disponible)).ToArray();
            // Traced: 10 plus the 1 unit due before this month gives 11. This month adds 4 for 15.
            // Next month adds the 5 from the delivery order and takes the 3 outgoing units for 17.
            // The month after has no movement and stays at 17.
            Assert.Equal(new[] { (1d, 0d, 11d), (4d, 0d, 15d), (5d, 3d, 17d), (0d, 0d, 17d) }, p);
            Assert.False(d.AreAllZero());
        }
    
        [Fact]
        public void MovimientoManual_ConsultaStockEnUbicacion()
        {
            var dep = NewDeposito();
            Sucursal s = F.GetObjectByID<Sucursal>(dep.IDSucursal.Value), otra = F.GetObjectByID<Sucursal>(NewDeposito().IDSucursal.Value);
            long a = NewSku(out long idProd);
            F.CreateMovimientosStock(new Dictionary<long, double> { { a, 8 } }, NewTipo(Signo.Positivo).GetEntityID(), dep.UbicacionDefault.GetEntityID(), null, DateTime.Today, null);
            NewPedido(s, otra, DateTime.Today, a, 3);
            NewPedido(s, otra, DateTime.Today, a, 9, EstadoPedido.Cancelado);
            var c = Assert.Single(F.GetConsultaStockSKUsEmpresaEnUbicacion(new ProductoFilterParam { IDProducto = idProd }, dep.UbicacionDefault.ID, null, null));
            // Available stock is 8 minus the pending outgoing 3, giving 5; the cancelled order of
            // 9 does not count.
            Assert.Equal((a, 8d, 5d), (c.IDSkuEmpresa, c.Stock, c.StockDisponible));
            // Types that need a document, are the system's own or resolve held movements are not offered by hand.
            var manual = NewTipo(Signo.Positivo);
            var conDoc = new TipoMovimientoStock { Codigo = Cod(), Descripcion = "Doc", Signo = Signo.Positivo, RequiereDocumento = true };
            F.SaveTipoMovimientoStock(conDoc);
            var tipos = F.GetAllTipoMovimientoStockParaMovimientoManual().Select(x => x.ID).ToList();
            Assert.Contains(manual.ID, tipos);
            Assert.DoesNotContain(conDoc.ID, tipos);
            // The check relies on the database already holding at least one type marked
            // InternoSistema.
            var internos = F.GetAllObject<TipoMovimientoStock>().Where(x => x.InternoSistema).ToList();
            Assert.NotEmpty(internos);
            Assert.DoesNotContain(internos, x => tipos.Contains(x.ID));
        }

        [Fact]
        public void MovimientoManual_ImportaInventario()
        {
            var path = System.IO.Path.GetTempFileName();
            // The second line uses a decimal comma, read as 2.5.
            System.IO.File.WriteAllLines(path, new[] { "779001;3", "779002;2,5" });
            try
            {
                var rows = F.ParseDataFile(path, new DataImportFormat { Type = IPoint.Commons.Utils.DataImportType.INVENTARIO, Fields = "CodigoBarras,Cantidad", FieldSeparator = ";" })
                    .Cast<InventarioSKUSelectionData>().Select(x => (x.CodigoBarras, x.CantidadContada)).ToArray();
                Assert.Equal(new[] { ("779001", 3d), ("779002", 2.5d) }, rows);
            }
            finally { System.IO.File.Delete(path); }
        }
    }
}
