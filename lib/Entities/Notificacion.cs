/*
 * Defines a notification addressed to a user and the inbox row used to list it. Tipo is an enum
 * view over the int tTipo, and inbox rows compare by ID alone.
 */
using System;

namespace IPoint.Entities
{
    /// <summary>
    /// Members map to ints by position, from Mensaje as 0 to
    /// StockAuditMovimientosPendientesSinConfirmar as 9. Inserting or reordering members therefore
    /// shifts what an existing tTipo number means.
    /// </summary>
    public enum TipoNotificacion
    {
        Mensaje = 0,
        DispatchTransfer,
        CompletedTransferReceived,
        MovimientoStockRecibidoEnAlerta,
        ExportacionMovimientoStockExitosa,
        ErrorActualizacionMovEnTransitoStockCentral,
        ReporteStockSucursalIncosistente,
        PedidosEnEspera,
        ArqueosCaja,
        StockAuditMovimientosPendientesSinConfirmar
    }

    /// <summary>A notification sent to a user.</summary>
    public partial class Notificacion : EntityBase
    {
        public DateTime Fecha { get; set; }
        public string Titulo { get; set; }
        public string Mensaje { get; set; }
        /// <summary>The stored value of Tipo.</summary>
        public int tTipo { get; set; }
        public TipoNotificacion Tipo { get => (TipoNotificacion)tTipo; set => tTipo = (int)value; }
        public bool Leida { get; set; }
        public Usuario Usuario { get => Ref<Usuario>(); set => Ref(value); }
    }

    /// <summary>A notification row of the inbox; two rows are equal when they are the same notification.</summary>
    public partial class NotificacionSelectionData
    {
        public long ID { get; set; }
        public DateTime Fecha { get; set; }
        public string Titulo { get; set; }
        public string Mensaje { get; set; }
        public TipoNotificacion Tipo { get; set; }
        public bool Leida { get; set; }

        /// <summary>
        /// Two rows with ID 7 are equal even if their Leida or Titulo differ. Null or an object of
        /// another type is never equal, and GetHashCode uses the same ID.
        /// </summary>
        public override bool Equals(object obj) => obj is NotificacionSelectionData n && n.ID == ID;
        public override int GetHashCode() => ID.GetHashCode();
    }
}
