namespace IPoint.Entities
{
    /// <summary>A SKU that is part of a composed SKU, in a quantity.</summary>
    public partial class SKUComponente : EntityBase
    {
        double _cantidad;
        public long IDSKUComponente { get => ID; set => ID = value; }
        /// <summary>The composed SKU (column IDCompuesto).</summary>
        public SKUEmpresa Compuesto { get => Ref<SKUEmpresa>(); set => Ref(value); }
        public long? IDCompuesto { get => Fk(); set => Fk(value); }
        public SKUEmpresa Componente { get => Ref<SKUEmpresa>(); set => Ref(value); }
        public long? IDComponente { get => Fk(); set => Fk(value); }
        public double Cantidad { get => _cantidad; set => Set(ref _cantidad, value); }
    }
}
