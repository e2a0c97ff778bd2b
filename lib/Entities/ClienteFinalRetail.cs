namespace IPoint.Entities
{
    /// <summary>A retail end customer.</summary>
    public partial class ClienteFinalRetail : Cliente
    {
        public string Apellido { get; set; }
        public string DocumentoIdentidad { get; set; }
        public string NumeroRegistroImpositivo { get; set; }
    }
}
