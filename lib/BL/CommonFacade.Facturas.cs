/*
 * Searches issued invoices through a single parameterised WHERE and shapes the results into
 * selection data with their lines, payments, instalments, terms and taxes. It also makes
 * single-column updates for the invoice row actions, each of which fails with a BusinessException
 * when no row is touched. ToSelectionData resolves SKU codes and payment-method names in batch
 * lookups rather than one per line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    // The invoice search and the changes its row actions make to an invoice.
    public partial class CommonFacade
    {
        /// <summary>
        /// Issued (not simulated) invoices matching the filters given (null ones are ignored), dated between desde and hasta,
        /// with their lines, payments, due dates, terms and taxes. Pendientes keeps those with an amount still owed;
        /// numeroSerieLote keeps those with a line whose lot text contains it.
        /// </summary>
        public List<FacturaSelectionData> GetFacturas(QueryHelper qh, EntityID<Factura> factura, EntityID<ArqueoCaja> apertura, bool? suspendidas,
            TipoDocumento tipoDocumento, Moneda moneda, DateTime desde, DateTime hasta, string serieInterna, long? numeroInterno,
            string seriePreImpresa, long? numeroPreImpreso, EntityID<Sucursal> sucursal, Cliente cliente, POS pos, Caja caja,
            EntityID<Usuario> vendedor, bool pendientes, string numeroSerieLote)
        {
            // Turns blank or whitespace-only text into null so its filter is skipped, and trims
            // the rest. For example, "  A " becomes "A" and "   " becomes null.
            string T(string s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();
            // Each @pN IS NULL test switches off its own filter. @p16 keeps only invoices with
            // ImportePendiente above 0, where a null amount counts as 0. @p17 matches any line
            // whose lot text contains the text, ignoring case. The subquery refers to the outer
            // table by the name "Factura".
            var where = "NOT \"EsSimulacion\" AND \"FechaDocumento\" BETWEEN @p0 AND @p1 AND (@p2::bigint IS NULL OR \"IDFactura\" = @p2) " +
                        "AND (@p3::bigint IS NULL OR \"IDArqueoApertura\" = @p3) AND (@p4::boolean IS NULL OR \"Suspendida\" = @p4) " +
                        "AND (@p5::bigint IS NULL OR \"IDTipoDocumento\" = @p5) AND (@p6::bigint IS NULL OR \"IDMoneda\" = @p6) " +
                        "AND (@p7::text IS NULL OR \"SerieInterna\" = @p7) AND (@p8::bigint IS NULL OR \"NumeroInterno\" = @p8) " +
                        "AND (@p9::text IS NULL OR \"SeriePreImpresa\" = @p9) AND (@p10::bigint IS NULL OR \"NumeroPreImpreso\" = @p10) " +
                        "AND (@p11::bigint IS NULL OR \"IDSucursal\" = @p11) AND (@p12::bigint IS NULL OR \"IDCliente\" = @p12) " +
                        "AND (@p13::bigint IS NULL OR \"IDPOS\" = @p13) AND (@p14::bigint IS NULL OR \"IDCaja\" = @p14) " +
                        "AND (@p15::bigint IS NULL OR \"IDVendedor\" = @p15) AND (NOT @p16 OR coalesce(\"ImportePendiente\", 0) > 0) " +
                        "AND (@p17::text IS NULL OR EXISTS (SELECT 1 FROM \"FacturaLinea\" l WHERE l.\"IDFactura\" = \"Factura\".\"IDFactura\" " +
                        "AND l.\"TextoLote\" ILIKE '%' || @p17 || '%'))";
            return Run(qh, q =>
            {
                // The argument order must match @p0 through @p17 in the WHERE text above. Adding
                // or removing a filter means renumbering both.
                var facturas = Filter<Factura>(q, true, where, desde, hasta, factura?.ID, apertura?.ID, suspendidas, tipoDocumento?.ID, moneda?.ID,
                    T(serieInterna), numeroInterno, T(seriePreImpresa), numeroPreImpreso, sucursal?.ID, cliente?.ID, pos?.ID, caja?.ID, vendedor?.ID,
                    pendientes, T(numeroSerieLote));
                // Invoices are sorted by date and then by ID, so invoices with the same date keep
                // a fixed order.
                return ToSelectionData(q, facturas.OrderBy(x => x.FechaDocumento).ThenBy(x => x.ID).ToList());
            });
        }

        /// <summary>One invoice with its details; null when there is none.</summary>
        public FacturaSelectionData GetFactura(EntityID<Factura> factura, QueryHelper qh = null)
            => Run(qh, q => ToSelectionData(q, Filter<Factura>(q, true, "\"IDFactura\" = @p0", factura.ID)).FirstOrDefault());

        /// <summary>
        /// Maps entities to selection data and keeps lines and payments in ID order, instalments in
        /// Cuota order and terms in Dias order. Lookups that find nothing leave the code or name
        /// null.
        /// </summary>
        List<FacturaSelectionData> ToSelectionData(QueryHelper q, List<Factura> facturas)
        {
            // The lines' SKU codes (internal barcodes) and the payment methods' names are read once for all invoices.
            var skus = facturas.SelectMany(f => f.Lineas).Where(l => l.IDSKUEmpresa.HasValue).Select(l => l.IDSKUEmpresa.Value).Distinct().ToArray();
            // The query is skipped when no line has a SKU. When a SKU has several internal
            // barcodes, min picks one so the dictionary keys stay unique.
            var codigos = skus.Length == 0 ? new Dictionary<long, string>() : Store.Rows(q,
                    "SELECT \"IDSKUEmpresa\", min(\"CodigoBarras\") AS \"Codigo\" FROM \"CodigoBarra\" WHERE \"EsInterno\" AND \"IDSKUEmpresa\" = ANY(@p0) GROUP BY \"IDSKUEmpresa\"", skus)
                .ToDictionary(r => Convert.ToInt64(r["IDSKUEmpresa"]), r => r["Codigo"] as string);
            // Payment-method names are loaded only when some invoice has a payment. Otherwise an
            // empty map is used.
            var medios = facturas.Any(f => f.MediosPago.Any()) ? GetAllEmptyObject<TipoMedioPago>(q).ToDictionary(x => x.ID, x => x.Nombre) : new Dictionary<long, string>();
            return facturas.Select(f => new FacturaSelectionData
            {
                ID = f.ID, Codigo = f.SerieInterna + " " + f.NumeroInterno, Nombre = f.Cliente?.Nombre, FechaDocumento = f.FechaDocumento,
                TipoDocumento = f.TipoDocumento, Sucursal = f.Sucursal, Moneda = f.Moneda, IDCliente = f.IDCliente, Cliente = f.Cliente?.Nombre,
                IDCajaAcumula = f.IDCaja, POSNumero = f.POS?.Numero, SerieInterna = f.SerieInterna, NumeroInterno = (int?)f.NumeroInterno, Observaciones = f.Observaciones,
                Suspendida = f.Suspendida, CanalVenta = f.CanalVenta, PeriodoFacturacion = f.PeriodoFacturacion, VendedorNombreUsuario = f.Vendedor?.NombreUsuario,
                EsContado = f.EsContado, TotalFinalIVAInc = f.TotalFinalIVAInc, ImportePendiente = f.ImportePendiente,
                Lineas = f.Lineas.OrderBy(l => l.ID).Select(l => new FacturaLineaSelectionData
                {
                    CodigoSKU = l.IDSKUEmpresa.HasValue && codigos.TryGetValue(l.IDSKUEmpresa.Value, out var c) ? c : null, Producto = l.Producto?.Nombre,
                    Cantidad = (double)l.Cantidad, PrecioUnitario = (double)l.PrecioUnitario, Importe = (double)l.Importe, TextoLote = l.TextoLote
                }).ToList(),
                AllMediosPago = f.MediosPago.OrderBy(m => m.ID).Select(m => new FacturaMedioPagoSelectionData
                {
                    ID = m.ID, Nombre = m.IDTipoMedioPago.HasValue && medios.TryGetValue(m.IDTipoMedioPago.Value, out var n) ? n : null, Importe = m.Importe, EsVale = m.EsVale,
                    TarjetaCreditoAutorizacionExterna = m.TarjetaCreditoAutorizacionExterna, TarjetaCreditoAutorizacionManual = m.TarjetaCreditoAutorizacionManual
                }).ToList(),
                Vencimientos = f.Vencimientos.OrderBy(v => v.Cuota).Select(v => new FacturaVencimientoSelectionData { ID = v.ID, Cuota = v.Cuota, FechaVencimiento = v.FechaVencimiento, Importe = v.Importe }).ToList(),
                TerminosPago = f.TerminosPago.OrderBy(t => t.Dias).ToList(),
                Impuestos = f.Impuestos.OrderBy(i => i.ID).ToList()
            }).ToList();
        }

        void UpdateFactura(long id, string column, object value)
        {
            if (Run(null, q => Store.Execute(q, "UPDATE \"Factura\" SET " + Store.Q(column) + " = @p1 WHERE \"IDFactura\" = @p0", id, value)) == 0)
                throw new BusinessException("La factura no existe");
        }

        /// <summary>
        /// Each setter changes one column of the invoice row and nothing else.
        /// </summary>
        public void ModificarObservacionesFactura(EntityID<Factura> factura, string observaciones) => UpdateFactura(factura.ID, "Observaciones", observaciones);

        public void SetFacturaCanalVenta(long factura, string canalVenta) => UpdateFactura(factura, "CanalVenta", canalVenta);

        public void SetFacturaPeriodoFacturacion(long factura, DateTime periodo) => UpdateFactura(factura, "PeriodoFacturacion", periodo);

        /// <summary>Makes the user the invoice's seller.</summary>
        public void ModificarVendedor(EntityID<Factura> factura, Usuario vendedor) => UpdateFactura(factura.ID, "IDVendedor", vendedor.ID);

        /// <summary>Moves an instalment's due date.</summary>
        public void CambiarVencimientoFactura(EntityID<FacturaVencimiento> vencimiento, DateTime fecha)
        {
            // A count of zero updated rows means the instalment ID did not match.
            if (Run(null, q => Store.Execute(q, "UPDATE \"FacturaVencimiento\" SET \"FechaVencimiento\" = @p1 WHERE \"IDFacturaVencimiento\" = @p0", vencimiento.ID, fecha)) == 0)
                throw new BusinessException("El vencimiento no existe");
        }

        /// <summary>Switches a card payment authorised by an outside system between that authorisation and a manual voucher.</summary>
        public void ChangeTipoAutorizacionTCExterna(FacturaSelectionData factura, FacturaMedioPagoSelectionData medioPago, bool manual)
        {
            // The check is made on the caller's copy before any database access.
            if (!medioPago.TarjetaCreditoAutorizacionExterna) throw new BusinessException("El medio de pago no tiene autorización externa");
            // The WHERE also requires that the payment belong to the given invoice and still be
            // marked as externally authorised. A mismatch updates nothing and raises the error
            // below.
            if (Run(null, q => Store.Execute(q, "UPDATE \"FacturaMedioPago\" SET \"TarjetaCreditoAutorizacionManual\" = @p2 WHERE \"IDFacturaMedioPago\" = @p0 " +
                                               "AND \"IDFactura\" = @p1 AND \"TarjetaCreditoAutorizacionExterna\"", medioPago.ID, factura.ID, manual)) == 0)
                throw new BusinessException("El medio de pago no existe en la factura");
        }
    }
}
