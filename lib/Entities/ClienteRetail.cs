namespace IPoint.Entities
{
    /// <summary>A registered retail customer: a person with a first and last name; employees are one.</summary>
    public partial class ClienteRetail : Cliente
    {
        public string Apellido { get; set; }
        public string NumeroDocumento { get; set; }
        public string Celular { get; set; }
        public string NombreApellido => ((Nombre ?? "") + " " + (Apellido ?? "")).Trim();
        public override string ToString() => NombreApellido;
    }
}
