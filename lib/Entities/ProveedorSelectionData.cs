/*
 * Supplier search row that adds tax registration and accounting numbers.
 */
namespace IPoint.Entities
{
    public partial class ProveedorSelectionData : EntitySelectionData<Proveedor>
    {
        public string NumRegImpositivo { get; set; }
        public string NroContabilidad { get; set; }
    }
}
