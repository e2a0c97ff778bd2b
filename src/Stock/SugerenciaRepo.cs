/*
 * A suggested replenishment quantity for a SKU at a branch, identified only by SKU and branch ID,
 * so equal pairs count as one in hash-based collections.
 */
namespace BeldeVik.Stock
{
    public class SugerenciaRepo
    {
        public long IDSucursal;
        public double Cantidad;
        public long IDSKU;

        public override bool Equals(object obj)
        {
            return this.IDSKU == ((SugerenciaRepo)obj).IDSKU && this.IDSucursal == ((SugerenciaRepo)obj).IDSucursal;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines both IDs using the multiplier 397, matching Equals, which also ignores
                // Cantidad.
                return (this.IDSKU.GetHashCode() * 397) ^ this.IDSucursal.GetHashCode();
            }
        }

    }
}
