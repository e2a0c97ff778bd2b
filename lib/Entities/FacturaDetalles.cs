/*
 * Detail rows of an invoice: payments, with the method kept both as a reference and as an ID, plus
 * credit instalments, payment terms and taxes. Each is a plain entity built from auto-properties.
 */
using System;

namespace IPoint.Entities
{
    /// <summary>A payment of an invoice.</summary>
    public partial class FacturaMedioPago : EntityBase
    {
        public TipoMedioPago TipoMedioPago { get => Ref<TipoMedioPago>(); set => Ref(value); }
        public long? IDTipoMedioPago { get => Fk(); set => Fk(value); }
        public decimal Importe { get; set; }
        public bool EsVale { get; set; }
        public bool TarjetaCreditoAutorizacionExterna { get; set; }
        /// <summary>
        /// Nullable, so an unset manual authorization stays apart from false.
        /// </summary>
        public bool? TarjetaCreditoAutorizacionManual { get; set; }
    }

    /// <summary>An instalment of a credit invoice.</summary>
    public partial class FacturaVencimiento : EntityBase
    {
        public int Cuota { get; set; }
        public DateTime FechaVencimiento { get; set; }
        public decimal Importe { get; set; }
    }

    public partial class FacturaTerminoPago : EntityBase
    {
        public string Nombre { get; set; }
        public int Dias { get; set; }
    }

    /// <summary>A tax of an invoice: rate, taxed base and amount.</summary>
    public partial class FacturaImpuesto : EntityBase
    {
        public string Nombre { get; set; }
        public decimal Tasa { get; set; }
        public decimal Base { get; set; }
        public decimal Importe { get; set; }
    }
}
