namespace IPoint.Entities
{
    public partial class ProductoEmpresa
    {
        /// <summary>The product's current unit cost in the company.</summary>
        public decimal? Costo { get; set; }
    }

    public partial class FacturaLinea
    {
        /// <summary>The unit cost of the product when sold (set by the cost update).</summary>
        public decimal? Costo { get; set; }
    }
}
