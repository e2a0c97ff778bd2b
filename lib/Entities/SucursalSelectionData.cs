/*
 * Branch search row carrying its company's name as text.
 */
namespace IPoint.Entities
{
    public partial class SucursalSelectionData : EntitySelectionData<Sucursal>
    {
        public string Empresa { get; set; }
    }
}
