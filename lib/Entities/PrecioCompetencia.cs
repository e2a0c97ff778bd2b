/*
 * Models a competitor's price for a company's product, with the survey date, the currency and the
 * amount. Its values go through Set.
 */
using System;

namespace IPoint.Entities
{
    /// <summary>A competitor's price of a product, as surveyed on a date.</summary>
    public partial class PrecioCompetencia : EntityBase
    {
        /// <summary>
        /// Backs Empresa, which is plain text here rather than a reference to an Empresa entity.
        /// </summary>
        string _empresa;
        DateTime? _fechaRelevado;
        decimal _precio;
        public long IDPrecioCompetencia { get => ID; set => ID = value; }
        public long? IDProductoEmpresa { get => Fk(); set => Fk(value); }
        /// <summary>The competitor's name.</summary>
        public string Empresa { get => _empresa; set => Set(ref _empresa, value); }
        public DateTime? FechaRelevado { get => _fechaRelevado; set => Set(ref _fechaRelevado, value); }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
        public decimal Precio { get => _precio; set => Set(ref _precio, value); }
    }
}
