namespace IPoint.Entities
{
    /// <summary>A SKU of a company; the stock jobs only pass its key.</summary>
    public partial class SKUEmpresa : EntityBase
    {
        public long IDSKUEmpresa { get => ID; set => ID = value; }
    }
}
