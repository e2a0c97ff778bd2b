/*
 * Extends notifications with task fields: a state, the assigned and creating users, an area, a
 * company, and origin and destination branches. NotificacionAccion logs each action taken on a
 * notification with its date, kind, comment and user. Enum-typed properties are views over int
 * fields, so the ints are what these classes hold.
 */
using System;

namespace IPoint.Entities
{
    /// <summary>
    /// Members map to ints by position, so Abierta is 0, Asignada 1 and Cerrada 2. A tEstado of 5
    /// still casts, but to an unnamed value.
    /// </summary>
    public enum EstadoNotificacion { Abierta = 0, Asignada, Cerrada }

    public enum TipoAccionNotificacion { AsignarUsuario = 0, DesasignarNotificacion, CerrarNotificacion, ReabrirNotificacion }

    // Task data of a notification (task manager).
    public partial class Notificacion
    {
        public int tEstado { get; set; }
        public EstadoNotificacion Estado { get => (EstadoNotificacion)tEstado; set => tEstado = (int)value; }
        public Usuario UsuarioAsignado { get => Ref<Usuario>(); set => Ref(value); }
        public Usuario UsuarioCreacion { get => Ref<Usuario>(); set => Ref(value); }
        public Area Area { get => Ref<Area>(); set => Ref(value); }
        public Empresa Empresa { get => Ref<Empresa>(); set => Ref(value); }
        public Sucursal SucursalOrigen { get => Ref<Sucursal>(); set => Ref(value); }
        public Sucursal SucursalDestino { get => Ref<Sucursal>(); set => Ref(value); }
    }

    // One action taken on a notification (assign, close...), with its comment.
    public partial class NotificacionAccion : EntityBase
    {
        public DateTime Fecha { get; set; }
        public int tTipoAccion { get; set; }
        /// <summary>
        /// Uses the same int-backed scheme as Estado, running from AsignarUsuario as 0 to
        /// ReabrirNotificacion as 3.
        /// </summary>
        public TipoAccionNotificacion TipoAccion { get => (TipoAccionNotificacion)tTipoAccion; set => tTipoAccion = (int)value; }
        public string Comentario { get; set; }
        public Notificacion Notificacion { get => Ref<Notificacion>(); set => Ref(value); }
        public Usuario Usuario { get => Ref<Usuario>(); set => Ref(value); }
    }

    public partial class NotificacionSelectionData
    {
        public EstadoNotificacion EstadoNotificacion { get; set; }
        public string UsuarioAsignado { get; set; }
        public string UsuarioCreacion { get; set; }
        public string Area { get; set; }
        public string Empresa { get; set; }
        public string SucursalOrigen { get; set; }
        public string SucursalDestino { get; set; }
    }
}

namespace IPoint.Entities
{
    public partial class Area
    {
        /// <summary>
        /// IDArea is another name for ID, so setting either one changes both.
        /// </summary>
        public long IDArea { get => ID; set => ID = value; }
    }
}
