using System;

namespace IPoint.Entities
{
    /// <summary>A cash movement as the cash reports list it.</summary>
    public partial class MovimientoCajaSelectionData : EntitySelectionData<MovimientoCaja>
    {
        public DateTime Fecha { get; set; }
        public decimal Monto { get; set; }
        public string Sucursal { get; set; }
        public string TipoMovimiento { get; set; }
        public string Moneda { get; set; }
        public string Medio_Pago { get; set; }
        /// <summary>The payment method's kind (TipoMPago) as a number.</summary>
        public int Tipo_Medio_Pago_Medio_Pago { get; set; }
        /// <summary>The movement type's sign: 1 for income, -1 for expenses.</summary>
        public int Signo { get; set; }
    }
}
