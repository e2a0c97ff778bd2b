/*
 * One row of the simulated invoices search. Its identity and codes are copied from the wrapped
 * Factura when it is set, while date, currency and total are read through it on demand.
 */
using System;

namespace IPoint.Entities
{
    /// <summary>A row of the simulated invoices search.</summary>
    public partial class FacturaSimulacionSelectionData : EntitySelectionData<Factura>
    {
        Factura _factura;
        public Factura Factura
        {
            get => _factura;
            set
            {
                _factura = value;
                if (value == null) return;
                ID = value.ID;
                // For example, series "A" and number 15 give "A 15". Setting null returns early
                // and keeps the ID, Codigo and Nombre last copied.
                Codigo = value.SerieInterna + " " + value.NumeroInterno;
                Nombre = value.Cliente?.Nombre;
            }
        }
        public DateTime? FechaDocumento => Factura?.FechaDocumento;
        public string Moneda => Factura?.Moneda?.Nombre;
        public decimal? Total => Factura?.TotalFinalIVAInc;
    }
}
