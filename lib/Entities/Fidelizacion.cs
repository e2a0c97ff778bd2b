/*
 * A customer's loyalty card is tied to a card type and holds a point balance. Each change of
 * points gets its own record with a date, a flag for manual entry, the user and notes. The
 * selection row shows the card by customer name and card number.
 */
using System;

namespace IPoint.Entities
{
    /// <summary>A customer's loyalty card of one card type, with its point balance.</summary>
    public partial class FidelizacionCliente : EntityBase
    {
        /// <summary>
        /// An alias of ID, so both always hold the same value.
        /// </summary>
        public long IDFidelizacionCliente { get => ID; set => ID = value; }
        public long Numero { get; set; }
        public decimal Puntos { get; set; }
        public ClienteRetail ClienteRetail { get => Ref<ClienteRetail>(); set => Ref(value); }
        public TarjetaFidelizacion TarjetaFidelizacion { get => Ref<TarjetaFidelizacion>(); set => Ref(value); }
    }

    /// <summary>A change of a loyalty card's points.</summary>
    public partial class MovimientoFidelizacion : EntityBase
    {
        public DateTime Fecha { get; set; }
        public decimal Puntos { get; set; }
        public bool Manual { get; set; }
        public string Observaciones { get; set; }
        public FidelizacionCliente FidelizacionCliente { get => Ref<FidelizacionCliente>(); set => Ref(value); }
        public Usuario Usuario { get => Ref<Usuario>(); set => Ref(value); }
    }

    public partial class FidelizacionClienteSelectionData : EntitySelectionData<FidelizacionCliente>
    {
        public string Cliente { get; set; }
        public long NumeroTarjeta { get; set; }
        public decimal Puntos { get; set; }
    }
}
