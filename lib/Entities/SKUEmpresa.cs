namespace IPoint.Entities
{
    /// <summary>A SKU (product, size, colour) as sold by a company.</summary>
    public partial class SKUEmpresa : EntityBase
    {
        public ProductoEmpresa ProductoEmpresa { get => Ref<ProductoEmpresa>(); set => Ref(value); }
        public CodigoBarrasSKU CodigoInterno { get => Ref<CodigoBarrasSKU>(); set => Ref(value); }
    }
}
