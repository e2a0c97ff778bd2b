/*
 * Exercises voucher issuing and customer selection through the server facade on the shared
 * database. Each test makes a fresh customer and voucher document type with Datos, issues vouchers
 * singly or from a parsed file, and reads them back with GetVales to check numbering, flags, the
 * issuing invoice and rejected input. GUID-based names and prefixes keep each test's rows apart
 * from other tests, so filters by customer or prefix see only the rows that test made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IPoint.Common.BL.Model;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>CancelacionVales jobs beyond listing and cancelling: issuing vouchers singly and from a file, picking customers.</summary>
    [Collection("db")]
    public class CancelacionValesTests
    {
        /// <summary>
        /// Facade from the shared fixture; every test in the db collection uses this instance and
        /// database.
        /// </summary>
        readonly ServerFacade F;
        public CancelacionValesTests(DbFixture db) { F = db.Facade; }

        (Cliente, TipoDocumento) Datos(bool contado = true)
        {
            // The GUID in the name lets name searches and customer filters match only this
            // customer; contado false gives the credit customer the selection test needs.
            var c = new Cliente { Nombre = "Cli " + Guid.NewGuid().ToString("N"), Contado = contado };
            // The random six-character prefix is what GetVales filters by, so a fresh type starts
            // its numbering at 1.
            var t = new TipoDocumento { Nombre = "Vale", Tipo = TipoDoc.VALE, ModoImpresion = ModoImpresion.VENTA, Prefijo = Guid.NewGuid().ToString("N").Substring(0, 6) };
            // Both are saved before returning so their IDs are set for the EntityID wrappers the
            // tests build.
            F.SaveObject(c);
            F.SaveObject(t);
            return (c, t);
        }

        [Fact]
        public void CrearVale_NumberedInSeries_RulesChecked()
        {
            var (c, t) = Datos();
            // Vouchers of 150 and 80 of the same type should get consecutive numbers; only the
            // first carries a gift card code, the second passes null.
            var a = F.CrearVale(new EntityID<Cliente>(c.ID), new EntityID<Moneda>(1), 150, new EntityID<TipoDocumento>(t.ID), "regalo", "01", "ref", null, 1, "GC1");
            var b = F.CrearVale(new EntityID<Cliente>(c.ID), new EntityID<Moneda>(1), 80, new EntityID<TipoDocumento>(t.ID), "regalo", "01", "ref", null, 1, null);
            // Filters by this customer and this type's prefix, so only the two vouchers above come
            // back.
            var vales = F.GetVales(null, null, false, false, new EntityID<Cliente>(c.ID), null, null, null, null, t.Prefijo, null);
            Assert.Equal(new long[] { 1, 2 }, vales.Select(x => x.Numero).OrderBy(x => x));
            // Vouchers made with CrearVale are flagged manual and carry IDSucursal 1.
            Assert.True(vales.All(x => x.IsValeManual && x.IDSucursal == 1));
            Assert.Equal("GC1", vales.Single(x => x.ID == a.ID).CodigoGiftCard);
            // An amount of zero is rejected with a BusinessException.
            Assert.Throws<BusinessException>(() => F.CrearVale(new EntityID<Cliente>(c.ID), null, 0, new EntityID<TipoDocumento>(t.ID), null, "01", null, null, 1, null));
            // With amount 10 the call still fails once "01" becomes "zz", so that argument is
            // checked too.
            Assert.Throws<BusinessException>(() => F.CrearVale(new EntityID<Cliente>(c.ID), null, 10, new EntityID<TipoDocumento>(t.ID), null, "zz", null, null, 1, null));
        }

        [Fact]
        public void GetVales_BringsTheIssuingInvoice()
        {
            var (c, _) = Datos();
            // Saved first so the voucher can reference it as its issuing document.
            var f = new Factura { SerieInterna = "VV", NumeroInterno = 1, FechaDocumento = DateTime.Today, TotalFinalIVAInc = 50 };
            F.SaveObject(f);
            // IsValeVendido is set, so the invoice is expected under FacturasVendido and not under
            // FacturasAutoGenerado.
            var v = new Vale { Serie = "VV", Numero = 1, Monto = 50, IDCliente = c.ID, IDSucursal = 1, FechaCreacion = DateTime.Now, IsValeVendido = true, DocumentoEmision = f };
            F.SaveObject(v);
            var leido = F.GetVales(v.ID, null, null, null, null, null, null, null, null, null, null).Single();
            Assert.Equal(f.ID, leido.FacturasVendido.Single().ID);
            Assert.Empty(leido.FacturasAutoGenerado);
        }

        [Fact]
        public void ImportarValesCSV_AllOrNone()
        {
            var (c, t) = Datos();
            // Fields follow the file's column order, separated by semicolons.
            var formato = new DataImportFormat { Name = "vales", Type = DataImportType.IMPORTACION_CVS_VALES, Fields = "Cliente,Empresa,Sucursal,Monto,Vencimiento", FieldSeparator = ";" };
            var path = Path.GetTempFileName();
            // The first line is a header; 100,5 uses a comma decimal and parses to 100.5, and the
            // second row leaves the expiry cell empty.
            File.WriteAllLines(path, new[] { "cli;emp;suc;monto;venc", c.ID + ";1;01;100,5;31/12/2030", c.ID + ";1;01;20;" });
            var filas = F.ParseDataFile(path, formato, true).Cast<ValeSelectionData>().ToList();
            // Both parsed rows become vouchers in one call, with currency 1 and the test's type.
            F.CrearValePorCSV(filas, new EntityID<Moneda>(1), new EntityID<TipoDocumento>(t.ID));
            var vales = F.GetVales(null, null, null, null, new EntityID<Cliente>(c.ID), null, null, null, null, null, null);
            Assert.Equal(new[] { 20m, 100.5m }, vales.Select(x => x.Monto).OrderBy(x => x));
            Assert.Equal(new DateTime(2030, 12, 31), vales.Single(x => x.Monto == 100.5m).Vencimiento);

            // A third row with branch code "no" must make the whole batch fail.
            filas.Add(new ValeSelectionData { IDCliente = c.ID, IDEmpresa = 1, CodigoSucursal = "no", Monto = 5 });
            Assert.Throws<BusinessException>(() => F.CrearValePorCSV(filas, null, new EntityID<TipoDocumento>(t.ID)));
            // Still two vouchers: the failed batch, which repeated the two valid rows, added none
            // of them.
            Assert.Equal(2, F.GetVales(null, null, null, null, new EntityID<Cliente>(c.ID), null, null, null, null, null, null).Count);
        }

        [Fact]
        public void ClienteSelection_SoloContado_YPermisoPorCodigo()
        {
            var (contado, _) = Datos();
            var (credito, _) = Datos(false);
            // The shared name prefix matches both customers, but with true only the cash one is
            // returned.
            var nombres = F.GetClientesByFilters("Cli ", true).Select(x => x.ID).ToList();
            Assert.Contains(contado.ID, nombres);
            Assert.DoesNotContain(credito.ID, nombres);
            // With false, credit customers are listed as well.
            Assert.Contains(credito.ID, F.GetClientesByFilters(credito.Nombre, false).Select(x => x.ID));
            Assert.Equal(contado.Nombre, F.GetAllClientesBase(new List<long> { contado.ID }).Single().FullNombre);

            // The answer comes from this list alone: true for the function it holds, false for one
            // it lacks.
            var permisos = new List<PermisoFuncionUsuario> { new PermisoFuncionUsuario { NombreFuncion = FuncionesSeguridadCodes.PAGAR_VALE_POR_CI } };
            Assert.True(F.UsuarioTienePermiso(FuncionesSeguridadCodes.PAGAR_VALE_POR_CI, null, permisos));
            Assert.False(F.UsuarioTienePermiso(FuncionesSeguridadCodes.GENERACION_MASIVA_VALES, null, permisos));
        }
    }
}
