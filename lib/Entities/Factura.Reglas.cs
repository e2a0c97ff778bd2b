namespace IPoint.Entities
{
    public partial class Factura
    {
        string _comisionVendedorColor;
        double _comisionVendedor;
        /// <summary>The cashier who issued the invoice.</summary>
        public Usuario Cajero { get => Ref<Usuario>(); set => Ref(value); }
        /// <summary>The seller's commission a commission group gives on the invoice, as the commission group screen shows it (not stored).</summary>
        public double ComisionVendedor { get => _comisionVendedor; set => Set(ref _comisionVendedor, value); }
        /// <summary>The colour ("A;R;G;B") of the commission rule that gave the seller's commission, as the commission group screen shows it (not stored).</summary>
        public string ComisionVendedorColor { get => _comisionVendedorColor; set => Set(ref _comisionVendedorColor, value); }
    }
}
