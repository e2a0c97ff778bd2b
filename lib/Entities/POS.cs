namespace IPoint.Entities
{
    /// <summary>A point of sale of a branch.</summary>
    public partial class POS : CodigoNombreEntity
    {
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
    }
}
