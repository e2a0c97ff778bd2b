/*
 * Holds an invoice as the search shows it and derives signed totals and filtered or grouped lists
 * from it. Every derived list is recomputed from the stored lists on each read and returned as a
 * new list, so edits to a returned list do not reach Lineas or AllMediosPago. The sign rule makes
 * credit notes negative, so sums over mixed documents net out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    /// <summary>An invoice as the invoice search shows it, with its lines, payments, due dates, terms and taxes.</summary>
    public partial class FacturaSelectionData : EntitySelectionData<Factura>
    {
        public DateTime FechaDocumento { get; set; }
        public TipoDocumento TipoDocumento { get; set; }
        public Sucursal Sucursal { get; set; }
        public Moneda Moneda { get; set; }
        /// <summary>
        /// Null when no branch or currency is set, rather than throwing.
        /// </summary>
        public long? IDSucursal => Sucursal?.ID;
        public long? IDMoneda => Moneda?.ID;
        public long? IDCliente { get; set; }
        public string Cliente { get; set; }
        public long? IDCajaAcumula { get; set; }
        public int? POSNumero { get; set; }
        /// <summary>The invoice's electronic receipt; null for invoices not sent to the tax authority.</summary>
        public CFEData CFEData { get; set; }
        public string SerieInterna { get; set; }
        public int? NumeroInterno { get; set; }
        public string Observaciones { get; set; }
        public bool Suspendida { get; set; }
        public string CanalVenta { get; set; }
        public DateTime? PeriodoFacturacion { get; set; }
        public string VendedorNombreUsuario { get; set; }
        public bool EsContado { get; set; }
        public decimal TotalFinalIVAInc { get; set; }
        public decimal? ImportePendiente { get; set; }
        /// <summary>Returns (credit notes) count negative.</summary>
        public bool TipoDocumentoEsDevolucion => TipoDocumento != null && TipoDocumento.Tipo == TipoDoc.NotaCrédito;
        /// <summary>
        /// -1 only for credit notes; any other type, or no TipoDocumento at all, counts as 1.
        /// </summary>
        decimal Signo => TipoDocumentoEsDevolucion ? -1 : 1;
        public decimal TotalFinalIVAIncConSigno => Signo * TotalFinalIVAInc;
        /// <summary>
        /// Lifted arithmetic keeps a null pending amount null.
        /// </summary>
        public decimal? ImportePendienteConSigno => Signo * ImportePendiente;
        /// <summary>
        /// The paid part is total minus pending, then signed: a total of 100 with 30 pending gives
        /// 70 on an invoice and -70 on a credit note. With no pending figure the result is null,
        /// not the full total.
        /// </summary>
        public decimal? ImportePagoConSigno => ImportePendiente == null ? (decimal?)null : Signo * (TotalFinalIVAInc - ImportePendiente.Value);

        public List<FacturaLineaSelectionData> Lineas { get; set; } = new List<FacturaLineaSelectionData>();
        /// <summary>The lines that sell something (quantity not zero).</summary>
        public List<FacturaLineaSelectionData> LineasReales => Lineas.Where(x => x.Cantidad != 0).ToList();
        /// <summary>
        /// Lines with the same SKU merge: the product name comes from the first line, quantities
        /// and amounts are summed, and lot texts are joined with blanks skipped. For example, qty
        /// 2, amount 20, lot "L1" plus qty 1, amount 10, no lot gives qty 3, amount 30, lot "L1".
        /// PrecioUnitario is left at 0, and lines with no SKU merge under a null key.
        /// </summary>
        public List<FacturaLineaSelectionData> LineasRealesAgrupadasPorProducto => LineasReales.GroupBy(x => x.CodigoSKU)
            .Select(g => new FacturaLineaSelectionData { CodigoSKU = g.Key, Producto = g.First().Producto, Cantidad = g.Sum(x => x.Cantidad), Importe = g.Sum(x => x.Importe),
                                                         TextoLote = string.Join(", ", g.Select(x => x.TextoLote).Where(x => !string.IsNullOrWhiteSpace(x))) })
            .ToList();
        public List<FacturaMedioPagoSelectionData> AllMediosPago { get; set; } = new List<FacturaMedioPagoSelectionData>();
        public List<FacturaMedioPagoSelectionData> MediosPagoSinVale => AllMediosPago.Where(x => !x.EsVale).ToList();
        public List<FacturaVencimientoSelectionData> Vencimientos { get; set; } = new List<FacturaVencimientoSelectionData>();
        public List<FacturaTerminoPago> TerminosPago { get; set; } = new List<FacturaTerminoPago>();
        public List<FacturaImpuesto> Impuestos { get; set; } = new List<FacturaImpuesto>();
    }

    public partial class FacturaLineaSelectionData
    {
        public string CodigoSKU { get; set; }
        public string Producto { get; set; }
        public double Cantidad { get; set; }
        public double PrecioUnitario { get; set; }
        public double Importe { get; set; }
        public string TextoLote { get; set; }
    }

    public partial class FacturaMedioPagoSelectionData
    {
        public long ID { get; set; }
        public string Nombre { get; set; }
        public decimal Importe { get; set; }
        public bool EsVale { get; set; }
        public bool TarjetaCreditoAutorizacionExterna { get; set; }
        public bool? TarjetaCreditoAutorizacionManual { get; set; }
    }

    public partial class FacturaVencimientoSelectionData
    {
        public long ID { get; set; }
        public int Cuota { get; set; }
        public DateTime FechaVencimiento { get; set; }
        public decimal Importe { get; set; }
    }
}
