namespace IPoint.Entities
{
    public partial class SKUEmpresaSelectionData
    {
        /// <summary>The price with VAT in the list the search asked for; null when the list has none for the SKU.</summary>
        public decimal? PrecioIVAInc { get; set; }
    }
}
