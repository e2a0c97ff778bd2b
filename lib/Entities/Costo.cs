/*
 * Holds a company's cost of a product in a currency, with a financial cost, two percentages and an
 * optional validity date, plus the cost, currency and document of the last purchase.
 */
using System;

namespace IPoint.Entities
{
    /// <summary>A company's cost of a product, and the data of its last purchase.</summary>
    public partial class Costo : EntityBase
    {
        decimal _costoValor, _costoFinanciero;
        double _porcentajePrevisionObs, _porcetajeCostoSegunda;
        DateTime? _vigencia;
        public long IDCosto { get => ID; set => ID = value; }
        public long? IDEmpresa { get => Fk(); set => Fk(value); }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
        public decimal CostoValor { get => _costoValor; set => Set(ref _costoValor, value); }
        public decimal CostoFinanciero { get => _costoFinanciero; set => Set(ref _costoFinanciero, value); }
        /// <summary>
        /// Percentages are doubles while money values are decimals, so arithmetic that mixes them
        /// needs an explicit conversion.
        /// </summary>
        public double PorcentajePrevisionObs { get => _porcentajePrevisionObs; set => Set(ref _porcentajePrevisionObs, value); }
        public double PorcetajeCostoSegunda { get => _porcetajeCostoSegunda; set => Set(ref _porcetajeCostoSegunda, value); }
        public DateTime? Vigencia { get => _vigencia; set => Set(ref _vigencia, value); }
        /// <summary>
        /// The last-purchase fields are plain auto-properties holding raw IDs; unlike the fields
        /// above, they do not go through Set or Ref.
        /// </summary>
        public decimal? UltimaCompraCosto { get; set; }
        public long? UltimaCompraIDMoneda { get; set; }
        public long? UltimaCompraIDDocumento { get; set; }
    }
}
