namespace IPoint.Entities
{
    /// <summary>A bar code of a SKU of a company; the internal one is the SKU's own code, others may come from a supplier.</summary>
    public partial class CodigoBarra : EntityBase
    {
        string _codigoBarras;
        bool _esInterno;
        public long IDCodigoBarra { get => ID; set => ID = value; }
        public string CodigoBarras { get => _codigoBarras; set => Set(ref _codigoBarras, value); }
        public bool EsInterno { get => _esInterno; set => Set(ref _esInterno, value); }
        public SKUEmpresa SKUEmpresa { get => Ref<SKUEmpresa>(); set => Ref(value); }
        public long? IDSKUEmpresa { get => Fk(); set => Fk(value); }
        public Proveedor Proveedor { get => Ref<Proveedor>(); set => Ref(value); }
        public long? IDProveedor { get => Fk(); set => Fk(value); }
        public override string ToString() => CodigoBarras;
    }
}
