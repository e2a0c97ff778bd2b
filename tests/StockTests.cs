/*
 * Three test classes. StockLogicTests checks RotacionStockClass arithmetic, its serializable
 * snapshots and XML round trips, and the equality of SugerenciaRepo and SKUStockMax, with no
 * database. StockFacadeTests drives manual movements, transfers, orders from replenishment and
 * rotation, saved grid views and per-branch SKU levels through ServerFacade on the shared fixture.
 * EntradaSalidaTests checks the attendance model view and the facade's record, query, close and
 * delete path. Database tests make fresh SKUs, branches, locations and types per test, so rows
 * never clash.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BeldeVik.Stock;
using IPoint.Entities;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The first commit's stock logic that runs without WPF.</summary>
    public class StockLogicTests
    {
        /// <summary>
        /// Start of the query window shared by the rotation tests. Window lengths are given as days
        /// added to it.
        /// </summary>
        static readonly DateTime Ene1 = new DateTime(2024, 1, 1);
        /// <summary>
        /// The SKU carries ID 7 and IDSKU 70. The snapshot copies IDSKU (70) into its IDSKUEmpresa.
        /// Setting FechaInicioVenta moves the window start.
        /// </summary>
        static SKUEmpresaSelectionData Sku(DateTime? inicio = null) => new SKUEmpresaSelectionData { ID = 7, IDSKU = 70, IDProducto = 5, FechaInicioVenta = inicio };
        static Sucursal Suc(long id) => new Sucursal { ID = id, Nombre = "S" + id };

        [Fact]
        public void Rotacion_MesesInventario_FromSaldoAndSales()
        {
            // 90 days = 3 months; saldo 10 + 15 - 5 = 20, sold 40 -> 1.5 months.
            var r = new RotacionStockClass(Sku(), Suc(1), 10, 5, 15, Ene1, Ene1.AddDays(90), 40);
            // The precision argument 6 allows for floating-point error in 90 / 30.
            Assert.Equal(3, r.MesesCalculo, 6);
            Assert.Equal(20, r.Saldo);
            // Saldo divided by monthly sales: 20 / (40 / 3) = 1.5.
            Assert.Equal(1.5, r.MesesInventario);
            r.Enviar = 20;
            // The exact 0.4 shows the result is rounded to one decimal.
            Assert.Equal(0.4, r.MesesInventario); // saldo 5 -> 0.375
            // StockMenosEnviar is stock minus the amount to send: 10 - 20 = -10.
            Assert.Equal(-10, r.StockMenosEnviar);
        }

        [Fact]
        public void Rotacion_MesesInventario_Branches()
        {
            // No stock and no sales give null.
            Assert.Null(new RotacionStockClass(Sku(), Suc(1), 0, 0, 0, Ene1, Ene1.AddDays(30)).MesesInventario);
            // Saldo 3 with no sales over 30 days gives 10, not null.
            Assert.Equal(10, new RotacionStockClass(Sku(), Suc(1), 3, 0, 0, Ene1, Ene1.AddDays(30)).MesesInventario);
            // A zero-length window (0 months) gives null.
            Assert.Null(new RotacionStockClass(Sku(), Suc(1), 3, 0, 0, Ene1, Ene1).MesesInventario);
            // First sale after the query start shortens the window: 1 Feb .. 31 Mar = 59 days.
            var r = new RotacionStockClass(Sku(new DateTime(2024, 2, 1)), Suc(1), 3, 0, 0, Ene1, new DateTime(2024, 3, 31), 6);
            // With 6 sold over 59/30 months, the window length is what later divides the sales.
            Assert.Equal(59 / 30.0, r.MesesCalculo, 6);
            // Every Stock assignment resets StockOriginal.
            r.Stock = 9;
            Assert.Equal(9, r.StockOriginal);
        }

        [Fact]
        public void Rotacion_Serializable_SnapshotAndEnviosByBranchId()
        {
            // Stock 10 and to send 4 give saldo 6. Two sends are recorded per destination branch.
            var r = new RotacionStockClass(Sku(), Suc(1), 10, 4, 0, Ene1, Ene1.AddDays(30), 2);
            r.Envios.Add(Suc(2), 3);
            r.Envios.Add(Suc(3), 1);
            var s = new RotacionStockClassSerializable(r);
            // IDSKUEmpresa holds 70, the SKU's IDSKU, not its ID 7.
            Assert.Equal((70L, 1L, 10d, 4d, 6d), (s.IDSKUEmpresa, s.IDSucursal, s.Stock, s.Enviar, s.Saldo));
            // Each send becomes an item element with the branch ID and the quantity, in the order
            // they were added.
            Assert.Equal(new[] { "2=3", "3=1" }, s.EnviosXML.Elements("item").Select(x => x.Attribute("id").Value + "=" + x.Attribute("value").Value));
            r.Enviar = 0;
            // Changing the source after the snapshot leaves Saldo at 6, so the snapshot keeps its
            // own values.
            Assert.Equal(6, s.Saldo);
            // With no sends, EnviosXML is still an element, just an empty one.
            Assert.Empty(new RotacionStockClassSerializable(new RotacionStockClass(Sku(), Suc(1), 1, 0, 0, Ene1, Ene1)).EnviosXML.Elements());
        }

        [Fact]
        public void Rotacion_GuardarMovimientos_XmlRoundTrip()
        {
            var o = new RotacionStockClass(Sku(), Suc(1), 10, 2, 0, Ene1, Ene1.AddDays(30));
            // Destination: stock 1 plus the added 2 gives saldo 3. The origin's 10 minus 2 to send
            // gives 8.
            var d = new RotacionStockClass(Sku(), Suc(2), 1, 0, 2, Ene1, Ene1.AddDays(30));
            o.Envios.Add(Suc(2), 2);
            var g = new GuardarMovimientosSerializable();
            g.IDSucursales.AddRange(new long[] { 1, 2 });
            g.IDSKUEmpresa.Add(7);
            g.Movimientos.Add(new RegistroMovimientosSerializable(o, d, 2));
            // The XmlSerializer round trip must keep the ID lists, the nested items and each
            // origin's send XML.
            var back = RoundTrip(g);
            Assert.Equal(new long[] { 1, 2 }, back.IDSucursales);
            var m = back.Movimientos.Single();
            Assert.Equal((2d, 8d, 3d, 2L), (m.Cantidad, m.ItemOrigen.Saldo, m.ItemDestino.Saldo, m.ItemDestino.IDSucursal));
            Assert.Equal("2", m.ItemOrigen.EnviosXML.Element("item").Attribute("id").Value);
        }

        [Fact]
        public void Reposicion_Serializables_XmlRoundTrip()
        {
            var g = RoundTrip(new GuardarSucursalesSerializable { IDSucursales = new[] { 4L, 9L }.ToList() });
            Assert.Equal(new long[] { 4, 9 }, g.IDSucursales);
            // SucursalesDestino starts as an empty list, not null.
            var m = new MovimientosReposicionSerializable { IDSucursalOrigen = 3, ConsultarStockEn = MovimientosReposicionSerializable.ConsultarStock.STOCK_TEORICO };
            Assert.Empty(m.SucursalesDestino);
            m.SucursalesDestino.Add(new MovimientosReposicionSerializable.SucursalOrden(4, 1));
            // SucursalOrden has no parameterless constructor, so the XML serializer refuses the type.
            Assert.Throws<InvalidOperationException>(() => new XmlSerializer(typeof(MovimientosReposicionSerializable)));
        }

        [Fact]
        public void SugerenciaYStockMax_EqualByBranchAndSku()
        {
            // Equality uses IDSKU and IDSucursal only, so a different Cantidad still counts as
            // equal.
            Assert.Equal(new SugerenciaRepo { IDSKU = 1, IDSucursal = 2, Cantidad = 5 }, new SugerenciaRepo { IDSKU = 1, IDSucursal = 2, Cantidad = 9 });
            Assert.NotEqual(new SugerenciaRepo { IDSKU = 1, IDSucursal = 2 }, new SugerenciaRepo { IDSKU = 1, IDSucursal = 3 });
            // Contains relies on the same equality, so Maximo is ignored.
            Assert.Contains(new SKUStockMax { IDSKU = 1, IDSucursal = 2, Maximo = 1 }, new[] { new SKUStockMax { IDSKU = 1, IDSucursal = 2, Maximo = 8 } });
            Assert.Throws<InvalidCastException>(() => new SKUStockMax().Equals(new SugerenciaRepo()));
        }

        /// <summary>
        /// Serializes to memory and reads it back with the same serializer.
        /// </summary>
        static T RoundTrip<T>(T o)
        {
            var ser = new XmlSerializer(typeof(T));
            using (var ms = new MemoryStream())
            {
                ser.Serialize(ms, o);
                // Serialize leaves the stream at its end, so it is rewound before Deserialize
                // reads it.
                ms.Position = 0;
                return (T)ser.Deserialize(ms);
            }
        }
    }
}

namespace BeldeVik.Tests
{
    using System.Collections.Generic;
    using IPoint.Commons.Exceptions;
    using IPoint.Server.BL;

    /// <summary>The stock jobs' facade paths, on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class StockFacadeTests
    {
        readonly ServerFacade F;
        public StockFacadeTests(DbFixture db) { F = db.Facade; }

        [Fact]
        public void AuditoriaHold_RechazoTieneTipoDeResolucion()
        {
            // Rejecting a hold needs a resolution type, which no screen can mark: the seed gives one.
            Assert.Contains(F.GetAllObject<TipoMovimientoStock>(), x => x.Codigo == "RESOLUCION_HOLD" && x.ResolucionHold && x.Signo == Signo.Positivo);
            // The facade lookup returns a type flagged ResolucionHold. The hold tests rely on it.
            Assert.True(F.GetTipoMovimientoResolucionDeHold().ResolucionHold);
        }

        [Fact]
        public void Parametros_LeidosAlAbrir_TienenValor()
        {
            // StockMovimientoManual and EntradaSalida read these on opening without a null check.
            Assert.Equal(0, F.GetValorParametro(F.GetObjectByID<Empresa>(1), IPoint.Commons.Properties.ParametrosCodes.CANTIDAD_DECIMALES_AL_FACTURAR).GetInt());
            var suc = F.GetObjectByID<Sucursal>(1);
            // Both branch-level flags read false for branch 1.
            Assert.False(F.GetValorParametro(suc, IPoint.Commons.Properties.ParametrosCodes.CARGAR_HORA_ACTUAL_ENTRADA_SALIDA, true).GetBoolean());
            Assert.False(F.GetValorParametro(suc, IPoint.Commons.Properties.ParametrosCodes.PEDIR_AUTORIZACION_CONTROL_HORARIO, true).GetBoolean());
        }

        /// <summary>
        /// Creates a product with a GUID code and links it to company 1 through the foreign key.
        /// One save stores the SKU, product and product-company, and the ID it returns is the new
        /// SKUEmpresa's.
        /// </summary>
        long NewSku()
        {
            var prod = new Producto { Codigo = Guid.NewGuid().ToString("N"), Nombre = "Prod" };
            var pe = new ProductoEmpresa { Producto = prod };
            pe.SetFK("IDEmpresa", 1);
            var sku = new SKUEmpresa { ProductoEmpresa = pe, SKU = new SKU { Producto = prod, Codigo = prod.Codigo } };
            F.SaveObject(sku);
            return sku.ID;
        }

        Sucursal NewSucursal()
        {
            // A 6-character random code for each new branch. It belongs to company 1.
            var s = new Sucursal { Codigo = Guid.NewGuid().ToString("N").Substring(0, 6), Nombre = "Suc", IDEmpresa = 1 };
            F.SaveObject(s);
            return s;
        }

        DepositoUbicacion NewUbicacion(Sucursal s)
        {
            // Barcode and deposit code are fixed. Each call still makes its own deposit, and
            // Transferencia makes two for one branch.
            var u = new DepositoUbicacion { CodigoBarras = "U1", Deposito = new Deposito { Codigo = "D", Nombre = "Dep", Sucursal = s } };
            F.SaveObject(u);
            return u;
        }

        TipoMovimientoStock NewTipo(Signo signo, bool requiereDocumento = false)
        {
            // Saved through SaveTipoMovimientoStock. RequiereDocumento stays false unless asked
            // for.
            var t = new TipoMovimientoStock { Codigo = Guid.NewGuid().ToString("N").Substring(0, 6), Descripcion = "Ajuste", Signo = signo, RequiereDocumento = requiereDocumento };
            F.SaveTipoMovimientoStock(t);
            return t;
        }

        [Fact]
        public void MovimientoManual_ChangesStock()
        {
            var u = NewUbicacion(NewSucursal());
            long a = NewSku(), b = NewSku();
            F.CreateMovimientosStock(new Dictionary<long, double> { { a, 5 }, { b, 2.5 } }, NewTipo(Signo.Positivo).GetEntityID(), u.GetEntityID(), null, DateTime.Today, "alta");
            // A negative type subtracts the positive quantity given: a becomes 5 - 2 = 3. A 0 for
            // b next to a nonzero line is accepted and leaves b at 2.5, while a call whose only
            // quantity is 0 throws.
            F.CreateMovimientosStock(new Dictionary<long, double> { { a, 2 }, { b, 0 } }, NewTipo(Signo.Negativo).GetEntityID(), u.GetEntityID(), null, DateTime.Today, "baja");
            var stock = F.GetStockSKUsEmpresa(new List<long> { a, b }, u.ID);
            Assert.Equal((3d, 2.5d), (stock[a], stock[b]));
        }

        /// <summary>StockMovimientoManual's inventory import loads the SKUs of its bar codes ignoring case and spaces.</summary>
        [Fact]
        public void MovimientoManual_InventarioLoadsCodesInAnotherCase()
        {
            var u = NewUbicacion(NewSucursal());
            long a = NewSku();
            var codigo = "CB-" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            F.SaveObject(new CodigoBarra { CodigoBarras = codigo, IDSKUEmpresa = a });
            // The new location has no movements, yet the SKU's row comes back because its bar code
            // matched.
            var filas = F.GetConsultaStockSKUsEmpresaEnUbicacion(new ProductoFilterParam { CodigosBarras = new List<string> { " " + codigo.ToLower() } }, u.ID, null, null);
            Assert.Equal(a, Assert.Single(filas).IDSkuEmpresa);
        }

        [Fact]
        public void Transferencia_MovesBetweenLocations()
        {
            var s = NewSucursal();
            DepositoUbicacion u1 = NewUbicacion(s), u2 = NewUbicacion(s);
            long a = NewSku();
            var tipo = NewTipo(Signo.Positivo);
            F.CreateMovimientosStock(new Dictionary<long, double> { { a, 10 } }, tipo.GetEntityID(), u1.GetEntityID(), null, DateTime.Today, null);
            // Moves 4 of the 10 from u1 to u2 with the same type.
            F.TransferirStockEntreUbicaciones(new Dictionary<long, double> { { a, 4 } }, tipo.GetEntityID(), u1.GetEntityID(), u2.GetEntityID(), null, DateTime.Today, null);
            Assert.Equal(6, F.GetStockSKUsEmpresa(new List<long> { a }, u1.ID)[a]);
            Assert.Equal(4, F.GetStockSKUsEmpresa(new List<long> { a }, u2.ID)[a]);
            // With no location and a list of branch IDs, the stock is the sum over that branch's
            // locations: 6 + 4.
            Assert.Equal(10, F.GetStockSKUsEmpresa(new List<long> { a }, null, new List<long> { s.ID })[a]);
            // A transfer whose source and target are the same location is refused.
            Assert.Throws<BusinessException>(() => F.TransferirStockEntreUbicaciones(new Dictionary<long, double> { { a, 1 } }, tipo.GetEntityID(), u1.GetEntityID(), u1.GetEntityID(), null, DateTime.Today, null));
        }

        [Fact]
        public void MovimientoManual_Rules()
        {
            var u = NewUbicacion(NewSucursal());
            long a = NewSku();
            // A type that needs a document refuses a movement without one, and nothing is stored.
            Assert.Throws<BusinessException>(() => F.CreateMovimientosStock(new Dictionary<long, double> { { a, 1 } }, NewTipo(Signo.Positivo, true).GetEntityID(), u.GetEntityID(), null, DateTime.Today, null));
            // A zero quantity is refused, and so is a call with no movement type.
            Assert.Throws<BusinessException>(() => F.CreateMovimientosStock(new Dictionary<long, double> { { a, 0 } }, NewTipo(Signo.Positivo).GetEntityID(), u.GetEntityID(), null, DateTime.Today, null));
            Assert.Throws<BusinessException>(() => F.CreateMovimientosStock(new Dictionary<long, double> { { a, 1 } }, null, u.GetEntityID(), null, DateTime.Today, null));
            // Stock still 0 shows none of the three refused calls stored a movement.
            Assert.Equal(0, F.GetStockSKUsEmpresa(new List<long> { a }, u.ID)[a]);
            // The same document-requiring type is accepted once a document number (77) is given.
            F.CreateMovimientosStock(new Dictionary<long, double> { { a, 1 } }, NewTipo(Signo.Positivo, true).GetEntityID(), u.GetEntityID(), 77, DateTime.Today, null);
            Assert.Equal(1, F.GetStockSKUsEmpresa(new List<long> { a }, u.ID)[a]);
        }

        [Fact]
        public void Reposicion_SentProposalBecomesOrders()
        {
            Sucursal o = NewSucursal(), d1 = NewSucursal(), d2 = NewSucursal();
            long a = NewSku(), b = NewSku();
            // Each tuple is SKU, destination branch and quantity, all sent from branch o.
            var lineas = new List<Tuple<long, long, double>> { Tuple.Create(a, d1.ID, 3d), Tuple.Create(b, d1.ID, 1d), Tuple.Create(a, d2.ID, 2d), Tuple.Create(b, d2.ID, 0d) };
            var pedidos = F.CreatePedidosFromReposicionLocales(o.GetEntityID(), lineas);
            // One order per destination. The 0 line for b to d2 is left out, as saved[1] shows.
            Assert.Equal(2, pedidos.Count);
            Assert.All(pedidos, p => Assert.Equal((o.ID, EstadoPedido.Nuevo), (p.SucursalOrigen.ID, p.EstadoPedido)));
            // New orders start as Nuevo. The test confirms them before saving.
            pedidos.ForEach(p => p.EstadoPedido = EstadoPedido.Confirmado);
            F.SavePedidos(pedidos);
            var saved = F.GetAllObject<Pedido>().Where(x => x.IDSucursalOrigen == o.ID).OrderBy(x => x.IDSucursalDestino).ToList();
            Assert.Equal(new[] { d1.ID, d2.ID }, saved.Select(x => x.IDSucursalDestino.Value));
            Assert.All(saved, p => Assert.Equal(EstadoPedido.Confirmado, p.EstadoPedido));
            // Lines are sorted by quantity from high to low so that a (3) comes before b (1).
            Assert.Equal(new[] { (a, 3d), (b, 1d) }, saved[0].Lineas.OrderBy(x => x.Cantidad).Reverse().Select(x => (x.IDSKUEmpresa, x.Cantidad)));
            Assert.Equal(new[] { (a, 2d) }, saved[1].Lineas.Select(x => (x.IDSKUEmpresa, x.Cantidad)));
            // Saving assigns IDs to the same order objects the facade returned.
            Assert.Equal(saved.Select(x => x.ID).OrderBy(x => x), pedidos.Select(x => x.ID).OrderBy(x => x));
        }

        [Fact]
        public void Rotacion_MovesBecomeOneOrderPerOriginAndDestination()
        {
            Sucursal s1 = NewSucursal(), s2 = NewSucursal(), s3 = NewSucursal();
            long a = NewSku(), b = NewSku();
            // Builds a movement tuple of SKU, origin branch, destination branch and quantity.
            Func<long, Sucursal, Sucursal, double, Tuple<EntityID<SKUEmpresa>, EntityID<Sucursal>, EntityID<Sucursal>, double>> mv =
                (sku, from, to, n) => Tuple.Create(new EntityID<SKUEmpresa>(sku), from.GetEntityID(), to.GetEntityID(), n);
            var pedidos = F.CreatePedidosFromRotacionStock(new List<Tuple<EntityID<SKUEmpresa>, EntityID<Sucursal>, EntityID<Sucursal>, double>>
                { mv(a, s1, s2, 2), mv(a, s1, s2, 1), mv(b, s1, s3, 4), mv(a, s2, s3, 5) });
            // Moves with the same origin and destination are merged: the two a moves from s1 to s2
            // sum to 3. Orders come out in order of first appearance.
            Assert.Equal(new[] { (s1.ID, s2.ID, 3d), (s1.ID, s3.ID, 4d), (s2.ID, s3.ID, 5d) },
                pedidos.Select(p => (p.SucursalOrigen.ID, p.SucursalDestino.ID, p.Lineas.Single().Cantidad)));
            // Each line's Pedido text matches its order's ToString.
            Assert.Equal(pedidos[0].ToString(), pedidos[0].Lineas[0].Pedido);
            F.SavePedidos(pedidos);
            Assert.Equal(3, F.GetAllObject<Pedido>().Count(x => x.IDSucursalOrigen == s1.ID || x.IDSucursalOrigen == s2.ID));
        }

        [Fact]
        public void Pedidos_Rules()
        {
            var s = NewSucursal();
            // An origin that is also the destination is refused.
            Assert.Throws<BusinessException>(() => F.CreatePedidosFromReposicionLocales(s.GetEntityID(), new List<Tuple<long, long, double>> { Tuple.Create(1L, s.ID, 1d) }));
            var vacio = new PedidoSelectionData { SucursalOrigen = s, SucursalDestino = NewSucursal() };
            // An order without lines is refused, and its ID stays 0, so nothing was stored.
            Assert.Throws<BusinessException>(() => F.SavePedidos(new List<PedidoSelectionData> { vacio }));
            Assert.Equal(0, vacio.ID);
        }

        [Fact]
        public void GridViews_PublicOrOwn()
        {
            // A random case name keeps this test's views apart from other runs.
            var caso = "Preview." + Guid.NewGuid().ToString("N");
            var otro = new Usuario { NombreUsuario = "gv" + Guid.NewGuid().ToString("N").Substring(0, 6) };
            F.SaveObject(otro);
            F.SaveCasoUsoGridView(new CasoUsoGridView { Caso = caso, Nombre = "mia", Layout = "Pedido|True|0|NaN", IDUsuario = 1 });
            // A view of another user that isn't public must stay hidden from user 1.
            var ajena = new CasoUsoGridView { Caso = caso, Nombre = "ajena", IDUsuario = otro.ID };
            F.SaveCasoUsoGridView(ajena);
            Assert.Equal(new[] { "mia" }, F.GetCasoUsoGridViews(caso, 1).Select(x => x.Nombre));
            ajena.Publica = true;
            F.SaveCasoUsoGridView(ajena);
            // Once public, the other user's view is listed for user 1 alongside user 1's own.
            Assert.Equal(new[] { "ajena", "mia" }, F.GetCasoUsoGridViews(caso, 1).Select(x => x.Nombre));
            F.DeleteCasoUsoGridView(ajena);
            // After the delete, the other user sees nothing (user 1's view is private) and user 1
            // sees only its own: one in total.
            Assert.Single(F.GetCasoUsoGridViews(caso, otro.ID).Concat(F.GetCasoUsoGridViews(caso, 1)));
        }

        [Fact]
        public void SKUsSucursal_ReadsLevelsOfTheBranches()
        {
            Sucursal s1 = NewSucursal(), s2 = NewSucursal();
            long a = NewSku();
            F.SaveObject(new SKUSucursal { IDSKUEmpresa = a, IDSucursal = s1.ID, StockMinimo = 2, StockMaximo = 9, PuntoPedido = 4 });
            F.SaveObject(new SKUSucursal { IDSKUEmpresa = a, IDSucursal = s2.ID, StockMaximo = 5 });
            // Filtering by branch s1 returns only that branch's row, with its minimum, maximum and
            // reorder point.
            var l = F.GetSKUsSucursal(new List<long> { a }, new List<long> { s1.ID });
            Assert.Equal((2d, 9d, 4d), (l.Single().StockMinimo, l.Single().StockMaximo, l.Single().PuntoPedido));
        }
    }
}

namespace BeldeVik.Tests
{
    using System.Collections.Generic;
    using BeldeVik.Busquedas;
    using IPoint.Commons.Exceptions;
    using IPoint.Server.BL;

    /// <summary>Entries and exits: the first commit's summary rows and the facade path on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class EntradaSalidaTests
    {
        readonly ServerFacade F;
        public EntradaSalidaTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// The fixed day that every attendance record in these tests is offset from.
        /// </summary>
        static readonly DateTime D = new DateTime(2024, 3, 4);

        static Usuario U() => new Usuario { ID = 3, NombreUsuario = "ana", Empleado = new Empleado { ID = 4, Nombre = "Ana", Apellido = "Paz", NumeroEmpleado = 12, TipoEmpleado = new TipoEmpleado { ID = 1, Nombre = "Vendedor" } } };

        /// <summary>
        /// Entry and exit are hours after D. A null exit leaves the record open. The record ID is
        /// the entry hour cut to a whole number, so 17.5 gives 17.
        /// </summary>
        static EntradaSalida R(Usuario u, double desde, double? hasta, string c = null)
            => new EntradaSalida { ID = (long)desde, Usuario = u, Entrada = D.AddHours(desde), Salida = hasta.HasValue ? D.AddHours(hasta.Value) : (DateTime?)null, ComentariosRegistro = c };

        [Fact]
        public void ModelView_OneRecord()
        {
            var v = new EntradaSalidaModelView(R(U(), 8, 12.5));
            // The name joins Nombre and Apellido. Hours worked are 12.5 - 8 = 4.5.
            Assert.Equal(("Ana Paz", 12L, "Vendedor", 4.5), (v.NombreEmpleado, v.NumeroEmpleado, v.PuestoEmpleado, v.HorasTrabajadas.Value));
            Assert.Null(new EntradaSalidaModelView(R(U(), 8, null)).HorasTrabajadas);
        }

        [Fact]
        public void ModelView_DaySummary_BreaksAndWorkedTime()
        {
            var u = U();
            // Records are passed out of order. Sorted by entry they are 8-12, 13-17 and 17.5-open,
            // so the breaks are 12-13 and 17-17.5.
            var v = new EntradaSalidaModelView(new List<EntradaSalida> { R(u, 13, 17, "tarde"), R(u, 8, 12, "mañana"), R(u, 17.5, null) });
            Assert.Equal(2, v.CantidadDescansos);
            Assert.Equal(D.AddHours(8), v.Entrada);
            Assert.Null(v.Salida);
            // Only the two closed spans count: 4 + 4 hours. The open record adds nothing.
            Assert.Equal(TimeSpan.FromHours(8), v.TiempoTrabajado);
            Assert.Equal(new TimeSpan(1, 30, 0), v.TiempoDescanso);
            // The first break starts at 12:00, given as a time on the default date.
            Assert.Equal(new DateTime().AddHours(12), v.PrimerDescanso);
            // Comments keep the order the records were passed in, and the null comment is dropped.
            // IDs do the same.
            Assert.Equal(new[] { "tarde", "mañana" }, v.Comentarios.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            Assert.Equal(new long[] { 13, 8, 17 }, v.IDs);
            // An empty list has no records to summarize and throws.
            Assert.Throws<ArgumentNullException>(() => new EntradaSalidaModelView(new List<EntradaSalida>()));

            // A day whose first record was left open still gives its row, with no first break.
            v = new EntradaSalidaModelView(new List<EntradaSalida> { R(u, 8, null), R(u, 13, 17) });
            // The open first record is counted as a break but gives no start and no break time.
            Assert.Equal((1, (DateTime?)null, (TimeSpan?)TimeSpan.Zero), (v.CantidadDescansos, v.PrimerDescanso, v.TiempoDescanso));
        }

        [Fact]
        public void Facade_EntradaSalida_RecordQueryCloseDelete()
        {
            var usr = new Usuario { NombreUsuario = "es" + Guid.NewGuid().ToString("N").Substring(0, 6) };
            F.SaveObject(usr);
            var suc = new Sucursal { Codigo = "ES", Nombre = "Sucursal ES", IDEmpresa = 1 };
            F.SaveObject(suc);
            var puesto = new TipoEmpleado { Nombre = "Cajero" };
            F.SaveObject(puesto);
            // Records 8 to 12 with a job type and a comment. The next day's record has exit equal
            // to entry, which is accepted, while an exit before entry is refused.
            F.SaveEntrada(usr.GetEntityID(), suc.GetEntityID(), D.AddHours(8), D.AddHours(12), puesto.GetEntityID(), "ok");
            F.SaveEntrada(usr.GetEntityID(), suc.GetEntityID(), D.AddDays(1).AddHours(9), D.AddDays(1).AddHours(9), null, null);
            Assert.Throws<BusinessException>(() => F.SaveEntrada(usr.GetEntityID(), suc.GetEntityID(), D.AddHours(8), D.AddHours(7), null, null));

            // The query for day D alone returns only the first record, with 4 hours worked.
            var dia = F.GetEntradasSalidas(suc.GetEntityID(), usr.GetEntityID(), D, D.AddHours(23));
            var r = dia.Single();
            Assert.Equal((usr.NombreUsuario, "Cajero", "ok", 4d), (r.Usuario.NombreUsuario, r.TipoEmpleado.Nombre, r.ComentariosRegistro, r.TiempoTrabajado.Value.TotalHours));
            // A null branch searches every branch, so both records of the user come back.
            Assert.Equal(2, F.GetEntradasSalidas(null, usr.GetEntityID(), D, D.AddDays(2)).Count);

            var ultimos = F.GetUltimosRegistrosEntradaSalida(usr.GetEntityID(), suc.GetEntityID(), 10, null);
            // The latest records come newest first.
            Assert.Equal(new[] { D.AddDays(1).AddHours(9), D.AddHours(8) }, ultimos.Select(x => x.Entrada));
            // Closing sets a new exit (17:00) on the record that had exit equal to entry, giving 8
            // hours.
            F.SaveSalida(ultimos[0].GetEntityID(), D.AddDays(1).AddHours(17), "cierre");
            // An exit before the record's entry is refused.
            Assert.Throws<BusinessException>(() => F.SaveSalida(ultimos[0].GetEntityID(), D, null));
            var cerrado = F.GetUltimosRegistrosEntradaSalida(usr.GetEntityID(), suc.GetEntityID(), 1, null).Single();
            Assert.Equal((8d, "cierre"), (cerrado.TiempoTrabajado.Value.TotalHours, cerrado.ComentariosRegistro));

            F.EliminarEntradaSalida(cerrado.GetEntityID());
            Assert.Single(F.GetUltimosRegistrosEntradaSalida(usr.GetEntityID(), suc.GetEntityID(), 10, null));
            // A second delete of the same record is refused.
            Assert.Throws<BusinessException>(() => F.EliminarEntradaSalida(cerrado.GetEntityID()));
        }
    }
}
