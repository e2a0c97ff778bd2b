using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL.ParamObjects
{
    /// <summary>A price edited in bulk: the SKU's price in a list, and the stored row it was read from.</summary>
    public partial class SKUPrecioEdit
    {
        public long IDPrecioSKU { get; set; }
        public long IDListaPrecio { get; set; }
        public long IDSKUEmpresa { get; set; }
        public decimal Precio { get; set; }
        /// <summary>The price was read from the list's base, so IDPrecioSKU is the base's row.</summary>
        public bool EsHeredado { get; set; }
        public TipoListaPrecios TipoListaPrecio { get; set; }
        public string SimboloMoneda { get; set; }
        /// <summary>The SKU the price belongs to, as the price grids show it.</summary>
        public SKUEmpresaSelectionData SKU { get; set; }
    }
}
