/*
 * Adds an identity document and a tax registration number to the retail customer.
 */
namespace IPoint.Entities
{
    /// <summary>A retail end customer.</summary>
    public partial class ClienteFinalRetail : ClienteRetail
    {
        public string DocumentoIdentidad { get; set; }
        public string NumeroRegistroImpositivo { get; set; }
    }
}
