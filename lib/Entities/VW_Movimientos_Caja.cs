/*
 * A flat shape of a cash movement row, using the view's underscore column names. Also extra
 * members of the cash movement entity: its register, the opening count of its session, a manual
 * flag, and plain keys to a document and to an invoice payment.
 */
using System;

namespace IPoint.Entities
{
    /// <summary>One cash movement as the cash-movements query lists it.</summary>
    public partial class VW_Movimientos_Caja
    {
        public long ID_Movimiento_Caja { get; set; }
        public DateTime Fecha_Hora { get; set; }
        public decimal Monto { get; set; }
        public long ID_Caja { get; set; }
        public long ID_Moneda { get; set; }
        public long ID_Tipo_Medio_Pago { get; set; }
        /// <summary>
        /// The nullable keys are null when the movement lacks that link.
        /// </summary>
        public long? ID_Tipo_Movimiento_Caja { get; set; }
        public long? ID_Arqueo_Apertura { get; set; }
        public long? ID_Documento { get; set; }
        public long? ID_Factura_Medio_Pago { get; set; }
        public bool Manual { get; set; }
    }

    public partial class MovimientoCaja
    {
        public Caja Caja { get => Ref<Caja>(); set => Ref(value); }
        /// <summary>The opening count of the register session the movement belongs to.</summary>
        public ArqueoCaja ArqueoApertura { get => Ref<ArqueoCaja>(); set => Ref(value); }
        public bool Manual { get; set; }
        public long? IDDocumento { get; set; }
        public long? IDFacturaMedioPago { get; set; }
    }
}
