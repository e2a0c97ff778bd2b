using System;

namespace IPoint.Entities
{
    /// <summary>The commission an invoice gave its seller, by the rule of a commission group.</summary>
    public partial class ComisionGenerada : EntityBase
    {
        public Factura Factura { get => Ref<Factura>(); set => Ref(value); }
        public long? IDFactura { get => Fk(); set => Fk(value); }
        public Usuario Vendedor { get => Ref<Usuario>(); set => Ref(value); }
        public TipoEmpleado TipoEmpleado { get => Ref<TipoEmpleado>(); set => Ref(value); }
        public Promocion Promocion { get => Ref<Promocion>(); set => Ref(value); }
        /// <summary>The recalculation that produced it; null when generated otherwise.</summary>
        public long? IDRecalculoComision { get => Fk(); set => Fk(value); }
        public DateTime Fecha { get; set; }
        public decimal Comision { get; set; }
    }

    public partial class TipoEmpleado
    {
        /// <summary>Whether employees of this type may be an invoice's seller (and earn commissions).</summary>
        public bool PuedeSerVendedorFactura { get; set; }
    }
}
