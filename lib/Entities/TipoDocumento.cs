namespace IPoint.Entities
{
    public enum TipoDoc { None = 0, Vale = 1 }

    /// <summary>A kind of document the company issues (invoices, vouchers, ...).</summary>
    public partial class TipoDocumento : CodigoNombreEntity
    {
        public TipoDoc Tipo { get; set; }
    }
}
