using System;

namespace IPoint.Entities
{
    /// <summary>A sales invoice; a simulated one is only computed, never issued.</summary>
    public partial class Factura : EntityBase
    {
        public string SerieInterna { get; set; }
        public int? NumeroInterno { get; set; }
        public DateTime FechaDocumento { get; set; }
        public bool EsSimulacion { get; set; }
        public decimal TotalFinalIVAInc { get; set; }
        public string Observaciones { get; set; }
        public Cliente Cliente { get => Ref<Cliente>(); set => Ref(value); }
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
    }
}
