/*
 * Models a supplier's cost for a company's product on a given date, in a given currency. Its
 * scalar values go through Set.
 */
using System;

namespace IPoint.Entities
{
    /// <summary>A supplier's cost of a product on a date.</summary>
    public partial class PrecioProveedor : EntityBase
    {
        DateTime _fecha;
        decimal _costo;
        public long IDPrecioProveedor { get => ID; set => ID = value; }
        /// <summary>
        /// IDProductoEmpresa may be null and is read and written through Fk.
        /// </summary>
        public long? IDProductoEmpresa { get => Fk(); set => Fk(value); }
        public Proveedor Proveedor { get => Ref<Proveedor>(); set => Ref(value); }
        public DateTime Fecha { get => _fecha; set => Set(ref _fecha, value); }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
        public decimal Costo { get => _costo; set => Set(ref _costo, value); }
    }
}
