using System;

namespace IPoint.Entities
{
    /// <summary>A row of the SKU queries: one SKU of a company with its product and size (issue 4 writes the full class).</summary>
    public partial class SKUEmpresaSelectionData : EntitySelectionData<SKUEmpresa>
    {
        public long IDSKU { get; set; }
        public long IDProducto { get; set; }
        public long? IDTalle { get; set; }
        public DateTime? FechaInicioVenta { get; set; }
    }
}
