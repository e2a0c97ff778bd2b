using System;

namespace IPoint.Entities
{
    public partial class PrecioSKUSelectionData
    {
        decimal? _tasaIVA;
        /// <summary>The VAT rate (percent) of the SKU's product; until set, the rate its SKU row carries.</summary>
        public decimal TasaIVA { get => _tasaIVA ?? (decimal)(SKUEmpresa?.ImpuestoTasa ?? 0); set => _tasaIVA = value; }
        public decimal PrecioMasIVA => Math.Round(Precio * (1 + TasaIVA / 100), 2);
    }
}
