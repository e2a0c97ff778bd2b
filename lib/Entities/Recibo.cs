/*
 * A receipt entity and its search row. EsCompra separates a payment to a supplier from one
 * received from a customer. The row flattens the currency to text.
 */
using System;

namespace IPoint.Entities
{
    /// <summary>A receipt of a payment: of a customer (sale) or to a supplier (purchase).</summary>
    public partial class Recibo : EntityBase
    {
        public DateTime Fecha { get; set; }
        public string Serie { get; set; }
        public long? Numero { get; set; }
        public bool EsCompra { get; set; }
        public decimal Total { get; set; }
        public Cliente Cliente { get => Ref<Cliente>(); set => Ref(value); }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
    }

    public partial class ReciboSelectionData : EntitySelectionData<Recibo>
    {
        public DateTime Fecha { get; set; }
        /// <summary>
        /// The currency as text for the list, where Recibo itself holds a Moneda reference.
        /// </summary>
        public string Moneda { get; set; }
        public decimal Total { get; set; }
    }
}
