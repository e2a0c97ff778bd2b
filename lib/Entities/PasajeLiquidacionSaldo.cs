namespace IPoint.Entities
{
    public partial class ProductoEmpresaSelectionData
    {
        public bool ALiquidarOriginal { get; set; }
        /// <summary>A flag differs from the value loaded.</summary>
        public bool Modified => ALiquidar != ALiquidarOriginal || EsSaldo != EsSaldoOriginal;
    }

    public partial class SKUEmpresaSelectionData
    {
        public bool EsSaldoOriginal { get; set; }
        public bool Modified => EsSaldo != EsSaldoOriginal;
    }

    public partial class Calidad
    {
        int _orden;
        /// <summary>Rank of the quality: lower is better.</summary>
        public int Orden { get => _orden; set => Set(ref _orden, value); }
    }
}
