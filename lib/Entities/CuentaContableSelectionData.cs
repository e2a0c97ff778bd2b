/*
 * Extends account selection data with a description and an optional company ID.
 */
namespace IPoint.Entities
{
    public partial class CuentaContableSelectionData : EntitySelectionData<CuentaContable>
    {
        public string Descripcion { get; set; }
        public long? IDEmpresa { get; set; }
    }
}
