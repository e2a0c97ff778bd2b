using System;

namespace IPoint.Entities
{
    public partial class PlanPagos
    {
        /// <summary>The card of the plan.</summary>
        public string Nombre => TarjetaCredito?.Nombre;
        /// <summary>The interest (%) left to the customer once the bank and the company absorb their parts.</summary>
        public double InteresPagaCliente => Interes * PorcentajeInteresAbsorcionCliente / 100;
    }

    public partial class PromocionFinanciera
    {
        /// <summary>In force today.</summary>
        public bool IsVigente => VigenciaDesde.Date <= DateTime.Today && (VigenciaHasta == null || VigenciaHasta.Value.Date >= DateTime.Today);
        /// <summary>In force today or later (not ended yet).</summary>
        public bool IsVigenteAFuturo => VigenciaHasta == null || VigenciaHasta.Value.Date >= DateTime.Today;
        /// <summary>
        /// The plan's interest (%) left to the customer once the bank, the company (the plan's parts
        /// where the promotion gives none) and the promotion absorb their parts.
        /// </summary>
        public double InteresPagaCliente => (PlanPagos?.Interes ?? 0) * Math.Max(0, 100
            - (PorcentajeInteresAbsorcionBanco ?? PlanPagos?.PorcentajeInteresAbsorcionBanco ?? 0)
            - (PorcentajeInteresAbsorcionEmpresa ?? PlanPagos?.PorcentajeInteresAbsorcionEmpresa ?? 0) - (PorcentajeAbosrcionPromo ?? 0)) / 100;
    }
}
