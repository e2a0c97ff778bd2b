namespace IPoint.Entities
{
    /// <summary>A cash register of a branch.</summary>
    public partial class Caja : EntityBase
    {
        public long IDCaja { get => ID; set => ID = value; }
        public string NombreCaja { get; set; }
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
    }
}
