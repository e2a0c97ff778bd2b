namespace IPoint.Entities
{
    public partial class TipoMovimientoStock
    {
        public string Nombre { get => Descripcion; set => Descripcion = value; }
        /// <summary>Offered when a held shortage is confirmed.</summary>
        public bool AuditoriaHold { get; set; }
        /// <summary>The type of the movement that undoes a rejected hold.</summary>
        public bool ResolucionHold { get; set; }
    }
}
