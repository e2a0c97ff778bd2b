namespace IPoint.Entities
{
    /// <summary>A person with a first and last name; employees are one.</summary>
    public partial class ClienteRetail : NombreEntity
    {
        public string Apellido { get; set; }
        public string NombreApellido => ((Nombre ?? "") + " " + (Apellido ?? "")).Trim();
    }
}
