/*
 * Holds a maximum quantity for a SKU at a branch; equality compares only the SKU and branch IDs
 * and ignores Maximo.
 */
using IPoint.Entities;

namespace BeldeVik.Stock
{
    public class SKUStockMax
    {
        public long IDSKU;
        public long IDSucursal;
        public double Maximo;

        public override bool Equals(object obj)
        {
            return this.IDSKU == ((SKUStockMax)obj).IDSKU && this.IDSucursal == ((SKUStockMax)obj).IDSucursal;
        }

    }
}
