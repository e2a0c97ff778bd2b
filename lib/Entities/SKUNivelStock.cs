using System.Collections.Generic;

namespace IPoint.Entities
{
    public enum SKUNivelStockType { StockMinimo, PuntoPedido, StockMaximo }

    /// <summary>One stock level (minimum, reorder point or maximum) of a product's SKUs at each branch.</summary>
    public partial class SKUNivelStock
    {
        public SKUNivelStock(SKUNivelStockType type, IEnumerable<Sucursal> sucursales)
        {
            Type = type;
            foreach (var s in sucursales) Data[s] = 0;
        }

        public SKUNivelStockType Type { get; }
        public Dictionary<Sucursal, double> Data { get; } = new Dictionary<Sucursal, double>();
    }
}
