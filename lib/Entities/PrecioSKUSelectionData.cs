using System;

namespace IPoint.Entities
{
    public partial class PrecioSKUSelectionData
    {
        /// <summary>The VAT rate (percent) of the SKU's product.</summary>
        public decimal TasaIVA { get; set; }
        public decimal PrecioMasIVA => Math.Round(Precio * (1 + TasaIVA / 100), 2);
    }
}
