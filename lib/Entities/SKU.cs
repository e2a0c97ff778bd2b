namespace IPoint.Entities
{
    /// <summary>A variant of a product: one size (and the product's category values).</summary>
    public partial class SKU : EntityBase
    {
        string _codigo;
        public long IDSKU { get => ID; set => ID = value; }
        public string Codigo { get => _codigo; set => Set(ref _codigo, value); }
        public Producto Producto { get => Ref<Producto>(); set => Ref(value); }
        public Talle Talle { get => Ref<Talle>(); set => Ref(value); }
        public long? IDTalle { get => Fk(); set => Fk(value); }
        public Temporada Temporada { get => Ref<Temporada>(); set => Ref(value); }
        /// <summary>The values of the categories that make the SKU (join table SKUValorCategoria).</summary>
        public TrackableCollection<ValorCategoria> Valores { get; } = new TrackableCollection<ValorCategoria>();
        public override string ToString() => Codigo ?? base.ToString();
    }
}
