/*
 * Holds the data a single company keeps for a product: active and for-sale flags, clearance and
 * tag flags, VAT, cost, competitor and supplier prices, properties, and the company's own SKUs.
 * Scalars go through Set and references through Ref.
 */
namespace IPoint.Entities
{
    /// <summary>A product as one company sells it, with that company's SKUs.</summary>
    public partial class ProductoEmpresa
    {
        /// <summary>
        /// Activo and HabilitadoVenta start true, so a new ProductoEmpresa is active and for sale
        /// until they are cleared; the other flags start false.
        /// </summary>
        bool _activo = true, _habilitadoVenta = true, _aLiquidar, _saldoNivelProducto, _tagOn;

        public long IDProductoEmpresa { get => ID; set => ID = value; }
        /// <summary>
        /// Both keys may be null; IDProducto and IDEmpresa are read and written through Fk.
        /// </summary>
        public long? IDEmpresa { get => Fk(); set => Fk(value); }
        public long? IDProducto { get => Fk(); set => Fk(value); }
        public bool Activo { get => _activo; set => Set(ref _activo, value); }
        public bool HabilitadoVenta { get => _habilitadoVenta; set => Set(ref _habilitadoVenta, value); }
        public bool ALiquidar { get => _aLiquidar; set => Set(ref _aLiquidar, value); }
        /// <summary>Whether "on clearance" is set once for the product instead of on each SKU.</summary>
        public bool SaldoNivelProducto { get => _saldoNivelProducto; set => Set(ref _saldoNivelProducto, value); }
        public bool TagOn { get => _tagOn; set => Set(ref _tagOn, value); }
        /// <summary>The VAT the company applies to the product.</summary>
        public Impuesto ImpuestoIVA { get => Ref<Impuesto>(); set => Ref(value); }
        /// <summary>
        /// Get-only and created empty, as are the price and property lists below.
        /// </summary>
        public TrackableCollection<SKUEmpresa> SKUsEmpresa { get; } = new TrackableCollection<SKUEmpresa>();
        /// <summary>
        /// These three flags start false, like every bool field without an initializer.
        /// </summary>
        bool _costoNivelProducto, _precioCompetenciaNivelProducto, _precioProveedorNivelProducto;
        public bool CostoNivelProducto { get => _costoNivelProducto; set => Set(ref _costoNivelProducto, value); }
        public bool PrecioCompetenciaNivelProducto { get => _precioCompetenciaNivelProducto; set => Set(ref _precioCompetenciaNivelProducto, value); }
        public bool PrecioProveedorNivelProducto { get => _precioProveedorNivelProducto; set => Set(ref _precioProveedorNivelProducto, value); }
        public Costo Costo { get => Ref<Costo>(); set => Ref(value); }
        public TrackableCollection<PrecioCompetencia> PreciosCompetencia { get; } = new TrackableCollection<PrecioCompetencia>();
        public TrackableCollection<PrecioProveedor> PreciosProveedores { get; } = new TrackableCollection<PrecioProveedor>();
        public TrackableCollection<PropiedadProducto> Propiedades { get; } = new TrackableCollection<PropiedadProducto>();
        /// <summary>
        /// Returns the product's own ToString, or an empty string when no Producto is referenced.
        /// </summary>
        public override string ToString() => Producto?.ToString() ?? "";
    }
}
