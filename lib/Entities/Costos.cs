namespace IPoint.Entities
{
    public partial class FacturaLinea
    {
        /// <summary>The unit cost of the product when sold (set by the cost update).</summary>
        public decimal? Costo { get; set; }
    }
}
