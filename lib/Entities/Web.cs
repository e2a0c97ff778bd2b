namespace IPoint.Entities
{
    /// <summary>A web channel known by name in the web categories.</summary>
    public partial class Web
    {
        public string Nombre { get; set; }
    }
}
