namespace IPoint.Entities
{
    /// <summary>Any stored document (invoice, voucher...), named by its key.</summary>
    public partial class Documento : EntityBase { }
}
