/*
 * Checks, against the CI database, what the commission rule editor popup relies on: compiling a
 * promotion's condition text, the offered operation and invoice property lists, business variables
 * resolved by validity date, and external system code mappings. Names carry a fresh random part so
 * stored rows from other runs don't clash.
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
    /// <summary>Commission rule editor popup: the lists it offers and the compile check it saves with.</summary>
    [Collection("db")]
    public class ReglasComisionesTests
    {
        readonly ServerFacade F;
        public ReglasComisionesTests(DbFixture db) { F = db.Facade; }

        [Fact]
        public void MtoReglasComisionesPopup_ListsAndCompile()
        {
            // The popup's condition check: the other parts left empty, no operation check.
            F.CompilarPromocion(new Promocion { TextoCondicion = "Factura.Total > 100", TextoCADA = "", TextoAccion = "" }, false);
            // A comparison missing its right side fails to compile and surfaces as a
            // BusinessException.
            Assert.Throws<BusinessException>(() => F.CompilarPromocion(new Promocion { TextoCondicion = "Factura.Total >", TextoCADA = "", TextoAccion = "" }, false));
            Assert.NotEmpty(F.GetPromocionesOperacionesValidas());
            Assert.Contains(F.GetPromocionesPorpiedadesFactura().Hijos, h => h.Codigo == "Factura.Total");

            // Variables: the value in force today and the latest one.
            var nombre = "VARC_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var hoy = F.GetFechaActual();
            // One variable, two values: 5 valid from two days ago, 7 from three days ahead;
            // nothing is deleted.
            F.SaveValoresVariableNegocio(new List<VariableNegocio>
            {
                new VariableNegocio { Nombre = nombre, Empresa = new Empresa { ID = 1 }, ValorNum = 5, ValidoDesde = hoy.AddDays(-2) },
                new VariableNegocio { Nombre = nombre, Empresa = new Empresa { ID = 1 }, ValorNum = 7, ValidoDesde = hoy.AddDays(3) },
            }, new List<VariableNegocio>());
            var v = F.GetVariablesNegocioByFilters(nombre).Single();
            // Today 5 is in force since 7 starts later; both are compared boxed, so the value must
            // be a decimal too.
            Assert.Equal((object)5m, v.ActualValue);
            Assert.Equal((object)7m, v.LastValue);

            // External systems offer the codes they map.
            var sis = new SistemaExterno { Codigo = "SX" + nombre.Substring(5, 4), Nombre = "Sistema " + nombre };
            F.SaveObject(sis);
            F.SaveObject(new MapeoCodigosSistema { SistemaExterno = sis, Entidad = MapeCodigosSistemaTipoEntidad.Tarjetas, CodigoExterno = "EXT1", CodigoIPoint = "VISA" });
            var nodo = F.GetPromocionesPropiedadesSistemasExternos().Single(n => n.Codigo == sis.Codigo);
            // The mapped code "VISA" is offered wrapped in double quotes.
            Assert.Equal("\"VISA\"", nodo.Hijos.Single().Codigo);
        }
    }
}
