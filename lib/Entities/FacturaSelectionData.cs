using System;

namespace IPoint.Entities
{
    public partial class FacturaSelectionData : EntitySelectionData<Factura>
    {
        public DateTime FechaDocumento { get; set; }
        public decimal TotalFinalIVAInc { get; set; }
    }
}
