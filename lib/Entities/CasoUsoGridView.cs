namespace IPoint.Entities
{
    /// <summary>A named layout of a screen's grid (columns shown, widths, grouping), private to a user or public.</summary>
    public partial class CasoUsoGridView : NombreEntity
    {
        public string Caso { get; set; }
        public string Layout { get; set; }
        public bool Publica { get; set; }
        public long? IDUsuario { get => Fk(); set => Fk(value); }
    }
}
