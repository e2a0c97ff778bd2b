namespace IPoint.Entities
{
    public enum EstadoCFE { Pendiente, Enviado, Autorizado, Rechazado }

    /// <summary>The electronic receipt (CFE) of an invoice as the tax authority knows it.</summary>
    public partial class CFEData
    {
        public EstadoCFE Estado { get; set; }
        public string TipoCFE { get; set; }
        public string EstadoCFEDescripcion => Estado.ToString();
        public string TipoCFEDescripcion => TipoCFE;
    }
}
