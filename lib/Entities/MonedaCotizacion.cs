using System;

namespace IPoint.Entities
{
    /// <summary>The buy and sell rate of a currency on a day at a branch.</summary>
    public partial class MonedaCotizacion : EntityBase
    {
        public DateTime Fecha { get; set; }
        public decimal Compra { get; set; }
        public decimal Venta { get; set; }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
    }
}
