using System.Linq;

namespace IPoint.Entities
{
    public partial class Factura : EntityBase
    {
        public TrackableCollection<FacturaLinea> Lineas { get; } = new TrackableCollection<FacturaLinea>();
        /// <summary>The invoice discount given by promotion rules.</summary>
        public double DescuentoPromoReglas { get; set; }
        public double Total => Lineas.Sum(x => x.Importe);
    }
}
