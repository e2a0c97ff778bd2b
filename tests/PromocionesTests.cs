/*
 * Tests promotion and commission rules against the CI database and the rule engine: saving and
 * compiling rule texts, running them on an in-memory invoice, and the unit-conversion and
 * code-mapping lists. Rules are built by one helper and run by another that sets up the engine's
 * object container as the rule screens do, so the expected discounts can be traced by hand from a
 * fixed invoice of 500. Tests that write to the database remove what they create, and where one
 * row refers to another the referring row is removed first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Promociones.Commons;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>Rules, categories, conversions and code mappings, on the CI PostgreSQL.</summary>
    [Collection("db")]
    public class PromocionesTests
    {
        readonly ServerFacade F;
        /// <summary>
        /// The facade comes from the fixture shared by the "db" collection.
        /// </summary>
        public PromocionesTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// Eight hex characters of a new GUID give each rule, unit or system a code that does not
        /// clash across runs.
        /// </summary>
        static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

        // Two shirts at 100 and one pair of trousers at 300: total 500.
        static Factura TestFactura()
        {
            var f = new Factura();
            // InvoiceArticleID "1" is the shirt line; the actions below report their line by this
            // ID.
            f.Lineas.Add(new FacturaLinea { InvoiceArticleID = "1", Producto = new Producto { Codigo = "CAM", Nombre = "Camisa" }, Cantidad = 2, PrecioUnitario = 100 });
            f.Lineas.Add(new FacturaLinea { InvoiceArticleID = "2", Producto = new Producto { Codigo = "PAN", Nombre = "Pantalón" }, Cantidad = 1, PrecioUnitario = 300 });
            return f;
        }

        /// <summary>
        /// Rules are enabled and have no CADA text unless one is passed; the type defaults to
        /// promotions.
        /// </summary>
        static Promocion Regla(string cond, string cada, string accion, TipoPromocionComision tipo = TipoPromocionComision.PROMOCIONES)
            => new Promocion { Codigo = U(), Nombre = "Regla", TextoCondicion = cond, TextoCADA = cada, TextoAccion = accion, Habilitada = true, TipoPromocionComision = tipo };

        // As the rule screens run one rule: in a one-member group, with DateFunctions in the container.
        static List<PromoAction> Ejecutar(Promocion p, Factura f)
        {
            // Besides the invoice, the container gets one named value of 400; the rule in
            // Promocion_AppliedToTestInvoice reads it as TopePromo.
            var fields = ProcesadorReglas.getInstance().CreateContenedorObjetos(f, new[] { new { Nombre = "Tope Promo", ValorNum = (decimal?)400 } });
            // Conditions that read DateFunctions.Anio fail at run time without this entry.
            fields.setProperty("DateFunctions", new DateFunctions());
            return ProcesadorReglas.getInstance().ExcecutePromo(p, f, fields);
        }

        [Fact]
        public void ReglaPromocion_SavedAndReadBack_AndUsedByGroup()
        {
            var p = Regla("Factura.Total > 100", "", "Descuento(10)");
            F.SaveReglaPromocion(p);
            // Reading by ID checks that the condition, action and type were stored as entered.
            var leida = F.GetObjectByID<Promocion>(p.ID);
            Assert.Equal(("Factura.Total > 100", "Descuento(10)", TipoPromocionComision.PROMOCIONES), (leida.TextoCondicion, leida.TextoAccion, leida.TipoPromocionComision));
            Assert.False(F.IsReglaPromocionUtilizada(p.GetEntityID()));

            var g = new PromocionesGrupo { Codigo = U(), Nombre = "Grupo" };
            g.PromocionesEnGrupo.Add(new PromocionEnGrupo { Promocion = p, Orden = 1 });
            F.SaveGrupoPromociones(g);
            // Adding the rule to a saved group is enough for it to count as used.
            Assert.True(F.IsReglaPromocionUtilizada(p.GetEntityID()));
            Assert.Single(F.GetObjectByID<PromocionesGrupo>(g.ID).PromocionesEnGrupo, x => x.IDPromocion == p.ID);
            // A rule in a group is not deleted.
            Assert.Throws<BusinessException>(() => F.DeletePromocion(p.GetEntityID()));
            F.DeleteObject(g);
            F.DeletePromocion(p.GetEntityID());
            Assert.Null(F.GetObjectByID<Promocion>(p.ID));
        }

        [Fact]
        public void ReglaPromocion_ThatDoesNotCompile_IsNotSaved()
        {
            var p = Regla("Factura.Total >", "", "Descuento(10)");
            Assert.Throws<BusinessException>(() => F.SaveReglaPromocion(p));
            // ID still 0 shows the failed compile stopped the save before anything was written.
            Assert.Equal(0, p.ID);
        }

        [Theory]
        [InlineData("Factura.Total > 100 AND NOT (Cantidad(Articulo.Producto.Codigo = \"CAM\") < 2)", "", "Descuento(10); Mensaje()", true)]
        [InlineData("1=1", "CADA(3, Articulo.PrecioUnitario > 0)", "NaDa()", true)]
        [InlineData("1=1", "ForEachSame(2, 1=1)", " Mensaje ", true)]
        [InlineData("Max(Factura.Total, 5) >= Redondear(2.5 * 2, 0) OR Contiene(\"abc\", \"B\")", "", "PrecioFijo(50)", true)]
        [InlineData("Factura.Total >", "", "Descuento(10)", false)]
        [InlineData("(Factura.Total > 1", "", "Descuento(10)", false)]
        [InlineData("Factura.Total > 1 1", "", "Descuento(10)", false)]
        [InlineData("Desconocida(1) = 1", "", "Descuento(10)", false)]
        [InlineData("1=1", "Max(1, 2)", "Descuento(10)", false)]
        [InlineData("1=1", "", "Descuento(10, 2)", false)]
        [InlineData("1=1", "", "\"sin cerrar", false)]
        [InlineData("1=1", "", "Max(1, 2)", false)]
        public void Parser_ValidAndInvalidRules(string cond, string cada, string accion, bool valida)
        {
            var p = Regla(cond, cada, accion);
            // Passing true also checks that each ACCION statement is an action. The failing rows
            // cover a dangling operator, an unclosed bracket, two operands with no operator, an
            // unknown function, a plain function as CADA text, an action with too many arguments,
            // an unclosed string and a function used as an action. The passing rows accept mixed
            // case (NaDa) and a bare, space-padded Mensaje.
            if (valida) F.CompilarPromocion(p, true);
            else Assert.Throws<BusinessException>(() => F.CompilarPromocion(p, true));
        }

        [Fact]
        public void Parser_ConditionPopupDoesNotCheckOperations()
        {
            // The ACCION popup alone checks that each statement is an action.
            F.CompilarPromocion(Regla("1=1", "", "Max(1, 2)"), false);
            // The editor's lists keep actions and functions apart: Descuento is an action with no
            // entry among the functions.
            Assert.Contains(F.GetPromocionesAcciones(), x => x.Codigo == "DescuentoLinea" && x.Param1 == "porcentaje");
            Assert.DoesNotContain(F.GetPromocionesFunciones(), x => x.Codigo == "Descuento");
            Assert.Contains("<>", F.GetPromocionesOperacionesValidas());
        }

        [Fact]
        public void Promocion_AppliedToTestInvoice()
        {
            var f = TestFactura();
            // The total is 500, so it passes the 400 limit; Descuento(10) is 10 % of 500, which
            // gives 50.
            var acciones = Ejecutar(Regla("Factura.Total >= TopePromo AND DateFunctions.Anio > 2000", "", "Descuento(10); Mensaje()"), f);
            Assert.Equal(50m, acciones.Single(x => x.Action == PromoActionsEnum.Descuento).Discount);
            Assert.Contains(acciones, x => x.ShowMessage);

            // A false condition gives no action; an empty action text gives none at all.
            Assert.Empty(Ejecutar(Regla("Factura.Total > 1000", "", "Descuento(10)"), f));
            // An empty action text returns null rather than an empty list, so a caller must tell
            // the two cases apart.
            Assert.Null(Ejecutar(Regla("1=1", "", ""), f));
        }

        [Fact]
        public void Promocion_Cada_TakesTheCheapestUnitOfEachGroup()
        {
            // 3 units: one group of 3, the cheapest unit (a shirt, 100) is free.
            var acciones = Ejecutar(Regla("1=1", "CADA(3, Articulo.Cantidad > 0)", "DescuentoLinea(100)"), TestFactura());
            // Two shirts and one pair of trousers make 3 units, one group of 3; its cheapest unit
            // is a shirt at 100, and DescuentoLinea(100) frees it in full on line "1".
            var a = acciones.Single(x => x.Discount > 0);
            Assert.Equal((PromoActionsEnum.DescuentoLinea, 100m, "1"), (a.Action, a.Discount, a.InvoiceArticleID));

            // Only the shirts count: 2 units make no group of 3, nothing is selected.
            Assert.Empty(Ejecutar(Regla("1=1", "CADA(3, Articulo.Producto.Codigo = \"CAM\")", "DescuentoLinea(100)"), TestFactura()));

            // Without CADA a line action takes every line: fixed price 80 on each unit.
            var fijos = Ejecutar(Regla("1=1", "", "PrecioFijo(80)"), TestFactura());
            // Shirts: (100 - 80) × 2 = 40; trousers: (300 - 80) × 1 = 220.
            Assert.Equal(new[] { ("1", 40m), ("2", 220m) }, fijos.Select(x => (x.InvoiceArticleID, x.Discount)).OrderBy(x => x.Item1));
        }

        [Fact]
        public void Promocion_CadaMismosYSumaImporte_BareActionAndSynonyms()
        {
            // Three shirts at 100 and the trousers at 300: CADA(2) frees two shirts; the same article in pairs frees one.
            var f = TestFactura();
            f.Lineas[0].Cantidad = 3;
            // Four units (100, 100, 100, 300) form two groups of 2; the cheapest unit of each is a
            // shirt, so 2 × 100 = 200.
            Assert.Equal(200m, Ejecutar(Regla("1=1", "CADA(2, 1=1)", "DescuentoLinea(100)"), f).Sum(x => x.Discount));
            // Pairs form only within the same article: 3 shirts give one pair and a free shirt of
            // 100, and the single trousers give none.
            Assert.Equal(100m, Ejecutar(Regla("1=1", "CadaMismos(2, 1=1)", "DescuentoLinea(100)"), f).Sum(x => x.Discount));
            // Every 250 of a 500 invoice: the two cheapest units.
            var a = Ejecutar(Regla("1=1", "ForEachAmountSum(250, 1=1)", "RebajaArticulo(1000); Mensaje"), TestFactura());
            // Both shirts sit on line "1", so one action carries the whole 200.
            Assert.Equal(("1", 200m), (a.Single(x => x.Discount > 0).InvoiceArticleID, a.Sum(x => x.Discount)));
            Assert.Contains(a, x => x.ShowMessage);
            // Synonyms: what the rule screen gives is what the group test reads.
            Assert.Equal(PromoActionsEnum.PrecioFijo, a.First().Action);
            var t = Ejecutar(Regla("1=1", "", "DescuentoTransaccion(50)"), TestFactura()).Single();
            // DescuentoTransaccion comes back as Descuento; 50 % of 500 = 250.
            Assert.Equal((PromoActionsEnum.Descuento, 250m), (t.Action, t.Discount));
            // A half cent of discount rounds away from zero, as the invoice totals do.
            Assert.Equal(0.01m, Ejecutar(Regla("1=1", "", "Descuento(0.001)"), TestFactura()).Single().Discount);
        }

        [Fact]
        public void ReglaComision_SavedOnlyWithCommissionActions()
        {
            var c = Regla("Factura.Total > 0", "", "Comision(3)");
            // Saving through the commission path stores COMISIONES even though the helper built
            // the rule as PROMOCIONES.
            F.SaveReglaComsion(c);
            Assert.Equal(TipoPromocionComision.COMISIONES, F.GetObjectByID<Promocion>(c.ID).TipoPromocionComision);
            Assert.Throws<BusinessException>(() => F.SaveReglaComsion(Regla("1=1", "", "Descuento(10)")));
            // Compiling a commission with false skips the action check, so the Descuento that the
            // save refused is accepted.
            F.CompilarComision(Regla("1=1", "", "Descuento(10)"), false);
            F.DeletePromocion(c.GetEntityID());
        }

        [Fact]
        public void Comision_AppliedToTestInvoice()
        {
            // Only the trousers line has a unit price of at least 300, so the Importe condition is
            // 300 > 0 and holds.
            var regla = Regla("Importe(Articulo.PrecioUnitario >= 300) > 0", "", "Comision(2); GastosVendedor(5)", TipoPromocionComision.COMISIONES);
            var acciones = Ejecutar(regla, TestFactura());
            // 10 matches 2 % of the invoice's 500, not of the 300 line that the condition picked.
            Assert.Equal(10m, acciones.Single(x => x.Action == PromoActionsEnum.Comision).Discount);
            Assert.Equal(5m, acciones.Single(x => x.Action == PromoActionsEnum.GastosVendedor).Discount);
        }

        [Fact]
        public void Regla_RuntimeErrors_AreBusinessExceptions()
        {
            // Each error arises only when the rule runs: an unknown property, division by zero, a
            // condition that is not a boolean, and a CADA group size of 0.
            Assert.Throws<BusinessException>(() => Ejecutar(Regla("Factura.NoExiste = 1", "", "Descuento(1)"), TestFactura()));
            Assert.Throws<BusinessException>(() => Ejecutar(Regla("Factura.Total / 0 > 1", "", "Descuento(1)"), TestFactura()));
            Assert.Throws<BusinessException>(() => Ejecutar(Regla("Factura.Total + 1", "", "Descuento(1)"), TestFactura()));
            Assert.Throws<BusinessException>(() => Ejecutar(Regla("1=1", "CADA(0, 1=1)", "Descuento(1)"), TestFactura()));
        }

        [Fact]
        public void ConversionUnidades_SavedReadBackAndDeleted()
        {
            var kg = new Unidad { Codigo = U(), Nombre = "Kilo" };
            var g = new Unidad { Codigo = U(), Nombre = "Gramo" };
            F.SaveUnidad(kg);
            F.SaveUnidad(g);
            var c = new ConversionUnidad { UnidadOrigen = kg, UnidadDestino = g, Conversion = 1000 };
            // The first list holds conversions to save and the second holds those to delete.
            F.SaveConversionUnidadList(new List<ConversionUnidad> { c }, new List<ConversionUnidad>());
            var leida = F.GetAllObject<ConversionUnidad>().Single(x => x.ID == c.ID);
            Assert.Equal((kg.ID, g.ID, 1000m), (leida.UnidadOrigen.ID, leida.UnidadDestino.ID, leida.Conversion));

            // The same pair the other way round is a duplicate; a unit to itself is refused.
            var inversa = new ConversionUnidad { UnidadOrigen = g, UnidadDestino = kg, Conversion = 0.001m };
            // Kilo to gram together with gram to kilo in one batch counts as the same pair twice.
            Assert.Throws<BusinessException>(() => F.SaveConversionUnidadList(new List<ConversionUnidad> { c, inversa }, new List<ConversionUnidad>()));
            Assert.Throws<BusinessException>(() => F.SaveConversionUnidadList(new List<ConversionUnidad> { new ConversionUnidad { UnidadOrigen = g, UnidadDestino = g } }, new List<ConversionUnidad>()));

            // The conversion is deleted by passing it in the second list.
            F.SaveConversionUnidadList(new List<ConversionUnidad>(), new List<ConversionUnidad> { c });
            Assert.DoesNotContain(F.GetAllObject<ConversionUnidad>(), x => x.ID == c.ID);
        }

        [Fact]
        public void MapeoCodigosSistema_SavedReadBackAndDeleted()
        {
            var sis = new SistemaExterno { Codigo = U(), Nombre = "ERP" };
            F.SaveSistemaExterno(sis);
            var m = new MapeoCodigosSistema { SistemaExterno = sis, Entidad = MapeCodigosSistemaTipoEntidad.Bancos, CodigoExterno = "B01", CodigoIPoint = "BCO" };
            // The mapping links external code B01 to the system's code BCO for the bank entity of
            // the new external system.
            F.SaveMapeoCodigosSistemaList(new List<MapeoCodigosSistema> { m }, new List<MapeoCodigosSistema>());
            var leido = F.GetAllObject<MapeoCodigosSistema>().Single(x => x.ID == m.ID);
            Assert.Equal((sis.ID, MapeCodigosSistemaTipoEntidad.Bancos, "B01", "BCO"), (leido.SistemaExterno.ID, leido.Entidad, leido.CodigoExterno, leido.CodigoIPoint));
            F.SaveMapeoCodigosSistemaList(new List<MapeoCodigosSistema>(), new List<MapeoCodigosSistema> { m });
            Assert.DoesNotContain(F.GetAllObject<MapeoCodigosSistema>(), x => x.ID == m.ID);
        }

        [Fact]
        public void PropiedadesDelEditor_SeEvaluanEnLaFactura()
        {
            // Every value the rule editor offers reads on the test invoice: invoice names in the
            // condition, line names inside an aggregate over the lines.
            var factura = F.GetPromocionesPorpiedadesFactura();
            var linea = F.GetPromocionesPorpiedadesArticulo();
            // Walks the property tree recursively and collects the Codigo of every enabled node at
            // any depth.
            IEnumerable<string> Hojas(IPoint.Commons.BL.Parser.Elements.ReglaPropiedad p)
                => (p.IsEnabled ? new[] { p.Codigo } : new string[0]).Concat(p.Hijos.SelectMany(Hojas));
            Assert.Contains("Factura.Total", Hojas(factura));
            Assert.Contains("Linea.Producto.Codigo", Hojas(linea));
            foreach (var h in Hojas(factura))
                Assert.Empty(Ejecutar(Regla(h + " = " + h + " AND 1 = 2", "", "NaDa()"), TestFactura()));
            foreach (var h in Hojas(linea))
                Assert.Empty(Ejecutar(Regla("Cantidad(" + h + " = " + h + ") = 3 AND 1 = 2", "", "NaDa()"), TestFactura()));
        }
    }
}
