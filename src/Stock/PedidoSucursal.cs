/*
 * Records a quantity ordered for one ReposicionClass row and branch ID.
 */
using IPoint.Entities;

namespace BeldeVik.Stock
{
    public class PedidoSucursal
    {
        public ReposicionClass item;
        public double CantidadPedida;

        public long IDSucursal;

    }
}
