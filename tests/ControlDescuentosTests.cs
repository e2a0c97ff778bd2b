/*
 * Saves invoices with different kinds of discount on one random day at branch 1. It then checks
 * the document and article lists of the discount control, and how auditing adds documents to or
 * removes them from the unaudited view. The random day keeps these invoices apart from rows saved
 * by other tests or earlier runs.
 */
using System;
using System.Linq;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>ControlDescuentos: discounted invoices and lines are listed by kind, and manual ones audited.</summary>
    [Collection("db")]
    public class ControlDescuentosTests
    {
        readonly ServerFacade F;
        public ControlDescuentosTests(DbFixture db) { F = db.Facade; }

        /// <summary>
        /// One shared generator for invoice numbers and days, so repeated calls do not produce the
        /// same sequence.
        /// </summary>
        static readonly Random Rnd = new Random();

        Factura NuevaFactura(DateTime dia, params FacturaLinea[] lineas)
        {
            // A random internal number keeps the invoice series and number from repeating across
            // runs.
            var f = new Factura { SerieInterna = "CD", NumeroInterno = Rnd.Next(1, 1000000), FechaDocumento = dia, TotalFinalIVAInc = 100 };
            f.SetFK("IDSucursal", 1);
            foreach (var l in lineas) f.Lineas.Add(l);
            F.SaveObject(f);
            return f;
        }

        [Fact]
        public void Descuentos_PorDocumentoYArticulo_Auditados()
        {
            var dia = new DateTime(2040, 1, 1).AddDays(Rnd.Next(0, 3000));
            var manual = NuevaFactura(dia, new FacturaLinea { Cantidad = 1, PrecioUnitario = 50, DtoUsuario = 5 }, new FacturaLinea { Cantidad = 1, PrecioUnitario = 50 });
            var promo = NuevaFactura(dia, new FacturaLinea { Cantidad = 2, PrecioUnitario = 10, DtoPromocion = 3 });
            var tarjeta = NuevaFactura(dia, new FacturaLinea { Cantidad = 1, PrecioUnitario = 10, DtoTarjeta = 1 });
            // An invoice with no discount, which none of the queries below should return.
            NuevaFactura(dia, new FacturaLinea { Cantidad = 1, PrecioUnitario = 10 });
            var suc = new EntityID<Sucursal>(1);

            // The last three flags choose the kinds: manual, promotion and card. With all three
            // set, every discounted invoice is returned.
            var todos = F.GetDocumentosForControlDescuentos(suc, dia, dia, false, true, true, true);
            Assert.Equal(new[] { manual.ID, promo.ID, tarjeta.ID }.OrderBy(x => x), todos.Select(x => x.IDDocumento).OrderBy(x => x));
            Assert.Equal(5m, todos.Single(x => x.IDDocumento == manual.ID).DtoUsuario);
            // With only the card flag set, only the card-discounted invoice comes back.
            Assert.Equal(tarjeta.ID, F.GetDocumentosForControlDescuentos(suc, dia, dia, false, false, false, true).Single().IDDocumento);

            // Marks the manual invoice as audited. The facade's user name is recorded as the
            // auditor.
            F.AuditarControlDescuento(new EntityID<Documento>(manual.ID), true);
            var auditado = F.GetDocumentosForControlDescuentos(suc, dia, dia, false, true, false, false).Single();
            Assert.Equal("Admin", auditado.UsuarioAudiatado);
            // Setting the fourth flag keeps only unaudited documents, so the audited one drops
            // out. It comes back once the audit is removed.
            Assert.Empty(F.GetDocumentosForControlDescuentos(suc, dia, dia, true, true, false, false));
            F.AuditarControlDescuento(new EntityID<Documento>(manual.ID), false);
            Assert.Equal(manual.ID, F.GetDocumentosForControlDescuentos(suc, dia, dia, true, true, false, false).Single().IDDocumento);

            // Two falses on the article tab mean no kind filter: every discounted line.
            Assert.Equal(3, F.GetArticulosForControlArticulos(suc, dia, dia, false, false).Count);
            // Setting the second flag keeps only promotion-discounted lines.
            Assert.Equal(promo.ID, F.GetArticulosForControlArticulos(suc, dia, dia, false, true).Single().IDDocumento);
            // Starting the day after, with no end date, nothing is found.
            Assert.Empty(F.GetArticulosForControlArticulos(suc, dia.AddDays(1), null, true, true));
        }
    }
}
