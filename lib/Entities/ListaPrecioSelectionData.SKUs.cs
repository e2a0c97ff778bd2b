namespace IPoint.Entities
{
    public partial class PrecioSKUSelectionData
    {
        /// <summary>The priced SKU's row, when the list was loaded with its SKUs.</summary>
        public SKUEmpresaSelectionData SKUEmpresa { get; set; }
    }
}
