namespace IPoint.Entities
{
    // SKU-level data edited by ConfiguracionSKUEmpresa.
    public partial class SKUEmpresa
    {
        string _motivoCambioEstado, _comentario;
        public string MotivoCambioEstado { get => _motivoCambioEstado; set => Set(ref _motivoCambioEstado, value); }
        public string Comentario { get => _comentario; set => Set(ref _comentario, value); }
        /// <summary>The SKU grid's flags: blocked, and no longer active in the company.</summary>
        public bool Bloqueado => EstadoSKU == EstadoSKU.Bloqueado;
        public bool Borrado => !Activo;
        /// <summary>The state by name, as the state box lists it (not stored).</summary>
        public string Estado { get => EstadoSKU.ToString(); set => EstadoSKU = (EstadoSKU)System.Enum.Parse(typeof(EstadoSKU), value); }
        public long? IDEmpresa => ProductoEmpresa?.IDEmpresa;
        /// <summary>The value of the category for this SKU (its SKU's, else its product's).</summary>
        public ValorCategoria GetValorCategoria(CategoriaProducto categoria) => SKU?.GetValorCategoria(categoria);
        public long? IDProductoEmpresa { get => Fk(); set => Fk(value); }
        public Costo Costo { get => Ref<Costo>(); set => Ref(value); }
        public long? IDCosto { get => Fk(); set => Fk(value); }
        public TrackableCollection<PropiedadProducto> Propiedades { get; } = new TrackableCollection<PropiedadProducto>();
        public TrackableCollection<PrecioCompetencia> PreciosCompetencia { get; } = new TrackableCollection<PrecioCompetencia>();
        public TrackableCollection<PrecioProveedor> PreciosProveedores { get; } = new TrackableCollection<PrecioProveedor>();
        /// <summary>The SKUs this SKU is composed of (SKUComponente rows with IDCompuesto = this).</summary>
        public TrackableCollection<SKUComponente> Componentes { get; } = new TrackableCollection<SKUComponente>();
    }

    public partial class SKU
    {
        public long? IDTemporada { get => Fk(); set => Fk(value); }
    }
}
