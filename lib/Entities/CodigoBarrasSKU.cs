namespace IPoint.Entities
{
    /// <summary>A bar code of a SKU; a SKU's internal code is one of them.</summary>
    public partial class CodigoBarrasSKU : EntityBase
    {
        public string CodigoBarras { get; set; }
    }
}
