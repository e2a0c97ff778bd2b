using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BeldeVik.Stock;
using IPoint.Entities;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The first commit's stock logic (issue 9) that runs without WPF.</summary>
    public class StockLogicTests
    {
        static readonly DateTime Ene1 = new DateTime(2024, 1, 1);
        static SKUEmpresaSelectionData Sku(DateTime? inicio = null) => new SKUEmpresaSelectionData { ID = 7, IDSKU = 70, IDProducto = 5, FechaInicioVenta = inicio };
        static Sucursal Suc(long id) => new Sucursal { ID = id, Nombre = "S" + id };

        [Fact]
        public void Rotacion_MesesInventario_FromSaldoAndSales()
        {
            // 90 days = 3 months; saldo 10 + 15 - 5 = 20, sold 40 -> 1.5 months.
            var r = new RotacionStockClass(Sku(), Suc(1), 10, 5, 15, Ene1, Ene1.AddDays(90), 40);
            Assert.Equal(3, r.MesesCalculo, 6);
            Assert.Equal(20, r.Saldo);
            Assert.Equal(1.5, r.MesesInventario);
            r.Enviar = 20;
            Assert.Equal(0.4, r.MesesInventario); // saldo 5 -> 0.375
            Assert.Equal(-10, r.StockMenosEnviar);
        }

        [Fact]
        public void Rotacion_MesesInventario_Branches()
        {
            Assert.Null(new RotacionStockClass(Sku(), Suc(1), 0, 0, 0, Ene1, Ene1.AddDays(30)).MesesInventario);
            Assert.Equal(10, new RotacionStockClass(Sku(), Suc(1), 3, 0, 0, Ene1, Ene1.AddDays(30)).MesesInventario);
            Assert.Null(new RotacionStockClass(Sku(), Suc(1), 3, 0, 0, Ene1, Ene1).MesesInventario);
            // First sale after the query start shortens the window: 1 Feb .. 31 Mar = 59 days.
            var r = new RotacionStockClass(Sku(new DateTime(2024, 2, 1)), Suc(1), 3, 0, 0, Ene1, new DateTime(2024, 3, 31), 6);
            Assert.Equal(59 / 30.0, r.MesesCalculo, 6);
            // Every Stock assignment resets StockOriginal.
            r.Stock = 9;
            Assert.Equal(9, r.StockOriginal);
        }

        [Fact]
        public void Rotacion_Serializable_SnapshotAndEnviosByBranchId()
        {
            var r = new RotacionStockClass(Sku(), Suc(1), 10, 4, 0, Ene1, Ene1.AddDays(30), 2);
            r.Envios.Add(Suc(2), 3);
            r.Envios.Add(Suc(3), 1);
            var s = new RotacionStockClassSerializable(r);
            Assert.Equal((70L, 1L, 10d, 4d, 6d), (s.IDSKUEmpresa, s.IDSucursal, s.Stock, s.Enviar, s.Saldo));
            Assert.Equal(new[] { "2=3", "3=1" }, s.EnviosXML.Elements("item").Select(x => x.Attribute("id").Value + "=" + x.Attribute("value").Value));
            r.Enviar = 0;
            Assert.Equal(6, s.Saldo);
            Assert.Empty(new RotacionStockClassSerializable(new RotacionStockClass(Sku(), Suc(1), 1, 0, 0, Ene1, Ene1)).EnviosXML.Elements());
        }

        [Fact]
        public void Rotacion_GuardarMovimientos_XmlRoundTrip()
        {
            var o = new RotacionStockClass(Sku(), Suc(1), 10, 2, 0, Ene1, Ene1.AddDays(30));
            var d = new RotacionStockClass(Sku(), Suc(2), 1, 0, 2, Ene1, Ene1.AddDays(30));
            o.Envios.Add(Suc(2), 2);
            var g = new GuardarMovimientosSerializable();
            g.IDSucursales.AddRange(new long[] { 1, 2 });
            g.IDSKUEmpresa.Add(7);
            g.Movimientos.Add(new RegistroMovimientosSerializable(o, d, 2));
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
            var m = new MovimientosReposicionSerializable { IDSucursalOrigen = 3, ConsultarStockEn = MovimientosReposicionSerializable.ConsultarStock.STOCK_TEORICO };
            Assert.Empty(m.SucursalesDestino);
            m.SucursalesDestino.Add(new MovimientosReposicionSerializable.SucursalOrden(4, 1));
            // SucursalOrden has no parameterless constructor, so the XML serializer refuses the type.
            Assert.Throws<InvalidOperationException>(() => new XmlSerializer(typeof(MovimientosReposicionSerializable)));
        }

        [Fact]
        public void SugerenciaYStockMax_EqualByBranchAndSku()
        {
            Assert.Equal(new SugerenciaRepo { IDSKU = 1, IDSucursal = 2, Cantidad = 5 }, new SugerenciaRepo { IDSKU = 1, IDSucursal = 2, Cantidad = 9 });
            Assert.NotEqual(new SugerenciaRepo { IDSKU = 1, IDSucursal = 2 }, new SugerenciaRepo { IDSKU = 1, IDSucursal = 3 });
            Assert.Contains(new SKUStockMax { IDSKU = 1, IDSucursal = 2, Maximo = 1 }, new[] { new SKUStockMax { IDSKU = 1, IDSucursal = 2, Maximo = 8 } });
            Assert.Throws<InvalidCastException>(() => new SKUStockMax().Equals(new SugerenciaRepo()));
        }

        static T RoundTrip<T>(T o)
        {
            var ser = new XmlSerializer(typeof(T));
            using (var ms = new MemoryStream())
            {
                ser.Serialize(ms, o);
                ms.Position = 0;
                return (T)ser.Deserialize(ms);
            }
        }
    }
}
