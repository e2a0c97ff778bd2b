namespace IPoint.Entities
{
    /// <summary>A point of sale of a branch.</summary>
    public partial class POS : CodigoNombreEntity
    {
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
        /// <summary>The background image the point of sale shows.</summary>
        public Imagen ImagenFondo { get => Ref<Imagen>(); set => Ref(value); }
        public long? IDSucursal { get => Fk(); set => Fk(value); }
        public int Numero { get; set; }
        /// <summary>The register the point of sale's takings accumulate in.</summary>
        public Caja CajaAcumula { get => Ref<Caja>(); set => Ref(value); }
        public long? IDCajaAcumula { get => Fk(); set => Fk(value); }
    }

    public partial class Sucursal
    {
        public TrackableCollection<POS> POSs { get; } = new TrackableCollection<POS>();
    }
}
