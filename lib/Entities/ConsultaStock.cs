namespace IPoint.Entities
{
    /// <summary>A SKU's stock at a location, with the quantity the user is about to move.</summary>
    public partial class ConsultaStock
    {
        public SKUEmpresaSelectionData SKUEmpresaData { get; set; }
        public long IDSkuEmpresa => SKUEmpresaData.ID;
        public double Stock { get; set; }
        /// <summary>Stock less what pending orders take out of the branch.</summary>
        public double StockDisponible { get; set; }
        public double CantidadAMover { get; set; }
    }
}
