using IPoint.Entities;

namespace IPoint.Common.BL.ParamObjects
{
    public partial class SKUPrecioEdit
    {
        public SKUEmpresaSelectionData SKU { get; set; }
    }
}
