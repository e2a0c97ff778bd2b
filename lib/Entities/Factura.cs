using System;
using System.Linq;

namespace IPoint.Entities
{
    /// <summary>A sales invoice; a simulated one is only computed, never issued.</summary>
    public partial class Factura : EntityBase
    {
        public string SerieInterna { get; set; }
        public long NumeroInterno { get; set; }
        public DateTime FechaDocumento { get; set; }
        public bool EsSimulacion { get; set; }
        public decimal TotalFinalIVAInc { get; set; }
        public string Observaciones { get; set; }
        public Cliente Cliente { get => Ref<Cliente>(); set => Ref(value); }
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
        public TrackableCollection<FacturaLinea> Lineas { get; } = new TrackableCollection<FacturaLinea>();
        /// <summary>The invoice discount given by promotion rules.</summary>
        public double DescuentoPromoReglas { get; set; }
        public TipoDocumento TipoDocumento { get => Ref<TipoDocumento>(); set => Ref(value); }
        public bool Suspendida { get; set; }
        public long? IDCliente { get => Fk(); set => Fk(value); }
        public long? IDCaja { get => Fk(); set => Fk(value); }
        public long? IDSucursalFactura { get => GetFK("IDSucursal"); set => SetFK("IDSucursal", value); }
        /// <summary>Free data field; holds the order number of an order sent to the OMS.</summary>
        public string Dato5 { get; set; }
        public POS POS { get => Ref<POS>(); set => Ref(value); }
        /// <summary>The register the invoice's payments accumulate in.</summary>
        public Caja Caja { get => Ref<Caja>(); set => Ref(value); }
        public ArqueoCaja ArqueoApertura { get => Ref<ArqueoCaja>(); set => Ref(value); }
        public string SeriePreImpresa { get; set; }
        public long? NumeroPreImpreso { get; set; }
        public string CanalVenta { get; set; }
        public DateTime? PeriodoFacturacion { get; set; }
        public Usuario Vendedor { get => Ref<Usuario>(); set => Ref(value); }
        public bool EsContado { get; set; } = true;
        /// <summary>What is still owed on a credit invoice; null on cash ones.</summary>
        public decimal? ImportePendiente { get; set; }
        public TrackableCollection<FacturaMedioPago> MediosPago { get; } = new TrackableCollection<FacturaMedioPago>();
        public TrackableCollection<FacturaVencimiento> Vencimientos { get; } = new TrackableCollection<FacturaVencimiento>();
        public TrackableCollection<FacturaTerminoPago> TerminosPago { get; } = new TrackableCollection<FacturaTerminoPago>();
        public TrackableCollection<FacturaImpuesto> Impuestos { get; } = new TrackableCollection<FacturaImpuesto>();
    }
}
