namespace IPoint.Common.BL.ParamObjects
{
    public partial class SKUPrecioEdit
    {
        /// <summary>The price with the SKU's VAT rate added.</summary>
        public decimal PrecioIVAInc => Precio * (1 + (decimal)(SKU?.ImpuestoTasa ?? 0) / 100);
    }
}
