namespace IPoint.Entities
{
    /// <summary>A registered retail customer.</summary>
    public partial class ClienteRetail : EntityBase
    {
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        public string NumeroDocumento { get; set; }
        public string Celular { get; set; }
        public string NombreApellido => (Nombre + " " + Apellido).Trim();
        public override string ToString() => NombreApellido;
    }
}
