/*
 * Carries one customer statement row as plain values: date, document text, and debit, credit and
 * balance amounts, with no computation.
 */
using System;

namespace IPoint.Entities
{
    /// <summary>A line of a customer's account statement.</summary>
    public partial class EstadoCuentaClienteItem
    {
        public DateTime Fecha { get; set; }
        public string Documento { get; set; }
        public decimal Debe { get; set; }
        public decimal Haber { get; set; }
        public decimal Saldo { get; set; }
    }
}
