/*
 * A supplier: a code-and-name entity whose key maps onto ID.
 */
namespace IPoint.Entities
{
    public partial class Proveedor : CodigoNombreEntity
    {
        public long IDProveedor { get => ID; set => ID = value; }
    }
}
