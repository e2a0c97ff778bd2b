using System;

namespace IPoint.Entities
{
    /// <summary>A row of the SKU queries: one SKU of a company with its product, size and quality.</summary>
    public partial class SKUEmpresaSelectionData
    {
        public long ID { get; set; }
        public long IDSKU { get; set; }
        public long IDProducto { get; set; }
        public long? IDTalle { get; set; }
        public DateTime? FechaInicioVenta { get; set; }
    }
}
