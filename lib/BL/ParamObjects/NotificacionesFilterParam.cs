/*
 * Plain holder for the task search filters, carried from the screen to the query with no logic of
 * its own: assignee, creator, area, type, state, a creation date range, origin and destination
 * branches, and title text.
 */
using System;
using IPoint.Entities;

namespace IPoint.Common.BL.ParamObjects
{
    // Filters of the task manager search; null / empty = any.
    public partial class NotificacionesFilterParam
    {
        public long? IDUsuarioAsignado { get; set; }
        public long? IDUsuarioCreacion { get; set; }
        public long? IDArea { get; set; }
        public TipoNotificacion? Tipo { get; set; }
        public EstadoNotificacion? Estado { get; set; }
        public DateTime? FechaCreacionDesde { get; set; }
        public DateTime? FechaCreacionHasta { get; set; }
        public long? IDSucursalOrigen { get; set; }
        public long? IDSucursalDestino { get; set; }
        public string TituloMensaje { get; set; }
    }
}
