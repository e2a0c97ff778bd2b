/*
 * A supplier invoice keeps its date, series, optional number, supplier name as text and total,
 * with currency and branch held as references. The selection row repeats the date and total and
 * carries the currency as text.
 */
using System;

namespace IPoint.Entities
{
    /// <summary>A supplier's invoice.</summary>
    public partial class FacturaCompra : EntityBase
    {
        public DateTime Fecha { get; set; }
        public string Serie { get; set; }
        public long? Numero { get; set; }
        public string ProveedorNombre { get; set; }
        public decimal Total { get; set; }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
    }

    public partial class FacturaCompraSelectionData : EntitySelectionData<FacturaCompra>
    {
        public DateTime Fecha { get; set; }
        public string Moneda { get; set; }
        public decimal Total { get; set; }
    }
}
