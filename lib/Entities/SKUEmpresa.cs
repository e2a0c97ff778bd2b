using System.Linq;

namespace IPoint.Entities
{
    public enum EstadoSKU { Activo = 0, Bloqueado = 1, BloqueadoVenta = 2 }

    /// <summary>A SKU (product, size) in one quality as sold by a company, with its bar codes.</summary>
    public partial class SKUEmpresa : EntityBase
    {
        bool _esSaldo, _activo = true, _contabilizaStock = true;
        EstadoSKU _estadoSKU;

        public long IDSKUEmpresa { get => ID; set => ID = value; }
        public ProductoEmpresa ProductoEmpresa { get => Ref<ProductoEmpresa>(); set => Ref(value); }
        public SKU SKU { get => Ref<SKU>(); set => Ref(value); }
        public long? IDSKU { get => Fk(); set => Fk(value); }
        public Calidad Calidad { get => Ref<Calidad>(); set => Ref(value); }
        public long? IDCalidad { get => Fk(); set => Fk(value); }
        public bool EsSaldo { get => _esSaldo; set => Set(ref _esSaldo, value); }
        public bool Activo { get => _activo; set => Set(ref _activo, value); }
        public bool ContabilizaStock { get => _contabilizaStock; set => Set(ref _contabilizaStock, value); }
        public EstadoSKU EstadoSKU { get => _estadoSKU; set => Set(ref _estadoSKU, value); }
        public TrackableCollection<PrecioSKU> Precios { get; } = new TrackableCollection<PrecioSKU>();
        public TrackableCollection<CodigoBarra> CodigosBarras { get; } = new TrackableCollection<CodigoBarra>();

        /// <summary>The internal bar code of the SKU (the one marked EsInterno).</summary>
        public CodigoBarra CodigoInterno => CodigosBarras.FirstOrDefault(x => x.EsInterno && x.ChangeTracker.State != ObjectState.Deleted);
        /// <summary>The SKU's code, as the invoice grids show it.</summary>
        public string Codigo => SKU?.Codigo;
        /// <summary>The product's name and the SKU's size, as the invoice grids show the article.</summary>
        public string Descripcion => (SKU?.Producto?.Nombre + " " + SKU?.Talle?.Nombre).Trim();
    }
}
