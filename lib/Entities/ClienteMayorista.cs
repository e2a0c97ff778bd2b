/*
 * Gives the wholesale customer a tax registration number besides its name.
 */
namespace IPoint.Entities
{
    /// <summary>A wholesale customer.</summary>
    public partial class ClienteMayorista : NombreEntity
    {
        public string NumeroRegistroImpositivo { get; set; }
    }
}
