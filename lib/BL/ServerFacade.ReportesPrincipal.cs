using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using IPoint.BL;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Reports.ReportesLegales;

namespace IPoint.Server.BL
{
    // The reports and the cost update of the main window's menu.
    public partial class ServerFacade
    {
        // Per issued invoice and tax: the invoice's stored total and each of its stored taxes (rate, taxed base, amount); one row with none when it has no tax.
        // Amounts signed by the document type, as the invoice search does: a credit note counts negative.
        const string LineasVentaSql =
            "SELECT f.\"IDFactura\", f.\"FechaDocumento\", f.\"SerieInterna\", f.\"NumeroInterno\", c.\"Nombre\" AS \"Cliente\", s.\"Nombre\" AS \"Sucursal\", " +
            "g.\"Signo\" * f.\"TotalFinalIVAInc\" AS \"Total\", COALESCE(i.\"Tasa\", 0) AS \"Tasa\", g.\"Signo\" * COALESCE(i.\"Base\", f.\"TotalFinalIVAInc\") AS \"Base\", g.\"Signo\" * COALESCE(i.\"Importe\", 0) AS \"Importe\" " +
            "FROM \"Factura\" f JOIN \"Sucursal\" s ON s.\"IDSucursal\" = f.\"IDSucursal\" LEFT JOIN \"Cliente\" c ON c.\"IDCliente\" = f.\"IDCliente\" " +
            "LEFT JOIN \"FacturaImpuesto\" i ON i.\"IDFactura\" = f.\"IDFactura\" LEFT JOIN \"TipoDocumento\" t ON t.\"IDTipoDocumento\" = f.\"IDTipoDocumento\" " +
            "CROSS JOIN LATERAL (SELECT CASE WHEN t.\"Tipo\" = @p3 THEN -1 ELSE 1 END AS \"Signo\") g " +
            "WHERE NOT f.\"EsSimulacion\" AND NOT f.\"Suspendida\" AND f.\"FechaDocumento\" >= @p0 AND f.\"FechaDocumento\" <= @p1 AND (@p2::bigint IS NULL OR f.\"IDSucursal\" = @p2) " +
            "ORDER BY f.\"FechaDocumento\", f.\"IDFactura\", i.\"Tasa\"";

        /// <summary>Sales invoices of the period (and branch, none for all) with their stored total, VAT (the sum of their stored taxes) and net (the rest).</summary>
        public List<SubdiarioIVALinea> GetSubdiarioIVALineas(DateTime desde, DateTime hasta, long? idSucursal)
            => Run(null, q => Store.Rows(q, LineasVentaSql, desde, hasta, (object)idSucursal ?? DBNull.Value, (int)TipoDoc.NotaCrédito))
                .GroupBy(r => (long)r["IDFactura"]).Select(g =>
                {
                    var r = g.First();
                    decimal total = (decimal)r["Total"];
                    decimal iva = g.Sum(x => (decimal)x["Importe"]);
                    return new SubdiarioIVALinea
                    {
                        Fecha = (DateTime)r["FechaDocumento"], Comprobante = $"{r["SerieInterna"]}-{r["NumeroInterno"]}", Cliente = r["Cliente"] as string,
                        Sucursal = r["Sucursal"] as string, Total = total, IVA = iva, Neto = total - iva
                    };
                }).ToList();

        public SubdiarioIVA GenerarSubDiarioIVAReport(DateTime desde, DateTime hasta, SucursalSelectionData sucursal, int startPage)
        {
            if (startPage < 1) throw new BusinessException("La página inicial debe ser mayor que cero.");
            return new SubdiarioIVA(desde, hasta, sucursal?.Nombre, startPage)
            {
                DataSource = GetSubdiarioIVALineas(Commons.Utils.DateTimeUtil.GetDateFloor(desde), Commons.Utils.DateTimeUtil.GetDateCeiling(hasta), sucursal?.ID)
            };
        }

        /// <summary>
        /// Writes the retail sales of the period in the REGINFO layout (fixed-width text): one line per invoice in
        /// REGINFO_CV_VENTAS_CBTE.txt and one per invoice and VAT rate in REGINFO_CV_VENTAS_ALICUOTAS.txt.
        /// </summary>
        public void GenerateVentasMinoristasReport(DateTime desde, DateTime hasta, string rootPath)
        {
            if (!Directory.Exists(rootPath)) throw new BusinessException("No se encontró el directorio: " + rootPath, ExceptionType.ErrorCargaDatos);
            var rows = Run(null, q => Store.Rows(q, LineasVentaSql, desde, hasta, DBNull.Value, (int)TipoDoc.NotaCrédito));
            string Imp(decimal d) => ((long)Math.Round(d * 100)).ToString("000000000000000;-00000000000000", CultureInfo.InvariantCulture);
            string Txt(object o, int n) => (Convert.ToString(o) ?? "").PadRight(n).Substring(0, n);
            var cbte = rows.GroupBy(r => (long)r["IDFactura"]).Select(g =>
            {
                var r = g.First();
                return ((DateTime)r["FechaDocumento"]).ToString("yyyyMMdd") + Txt(r["SerieInterna"], 5) + Convert.ToString(r["NumeroInterno"]).PadLeft(20, '0')
                    + Txt(r["Cliente"] ?? "CONSUMIDOR FINAL", 30) + Imp((decimal)r["Total"]) + g.Count().ToString();
            });
            var alicuotas = rows.Select(r =>
            {
                decimal tasa = (decimal)r["Tasa"], iva = (decimal)r["Importe"];
                return Txt(r["SerieInterna"], 5) + Convert.ToString(r["NumeroInterno"]).PadLeft(20, '0') + Imp((decimal)r["Base"])
                    + ((long)Math.Round(tasa * 100)).ToString().PadLeft(4, '0') + Imp(iva);
            });
            File.WriteAllLines(Path.Combine(rootPath, "REGINFO_CV_VENTAS_CBTE.txt"), cbte);
            File.WriteAllLines(Path.Combine(rootPath, "REGINFO_CV_VENTAS_ALICUOTAS.txt"), alicuotas);
        }

        /// <summary>
        /// Sets the unit cost of the invoice lines from the date on to the current cost of the product in the
        /// invoice branch's company; only lines without a cost when soloSinCostear. Returns the lines updated.
        /// </summary>
        public int ActualizarCostosFacturas(DateTime fechaDesde, bool soloSinCostear)
            => Run(null, q => Store.Execute(q,
                "UPDATE \"FacturaLinea\" fl SET \"Costo\" = c.\"CostoValor\" FROM \"Factura\" f, \"Sucursal\" s, \"ProductoEmpresa\" pe JOIN \"Costo\" c ON c.\"IDCosto\" = pe.\"IDCosto\" " +
                "WHERE fl.\"IDFactura\" = f.\"IDFactura\" AND s.\"IDSucursal\" = f.\"IDSucursal\" AND pe.\"IDProducto\" = fl.\"IDProducto\" " +
                "AND pe.\"IDEmpresa\" = s.\"IDEmpresa\" AND f.\"FechaDocumento\" >= @p0 AND (NOT @p1 OR fl.\"Costo\" IS NULL)",
                fechaDesde.Date, soloSinCostear));
    }
}
