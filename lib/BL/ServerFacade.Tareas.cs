/*
 * Searches notifications and handles them as tasks: assign, unassign, close and reopen.
 * AccionNotificacion reads the current state and user, and lets a per-action delegate check them
 * and return the new pair. It then writes that pair, logs the action with the comment and the
 * calling user, and returns the refreshed row. Both searches and actions read rows through
 * QueryNotificaciones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Common.BL.ParamObjects;
using IPoint.Commons.Exceptions;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    // Task manager: notifications handled as tasks (assign, close, reopen), each action logged with its comment.
    public partial class ServerFacade
    {
        /// <summary>
        /// The clause ends in WHERE true so filters can be appended as " AND ...". LEFT JOINs keep
        /// notifications whose user, area, company or branch is unset, with null names.
        /// </summary>
        const string NotifSelect = "SELECT n.\"IDNotificacion\", n.\"Fecha\", n.\"Titulo\", n.\"Mensaje\", n.\"tTipo\", n.\"Leida\", n.\"tEstado\", " +
            "ua.\"NombreUsuario\" AS ua, uc.\"NombreUsuario\" AS uc, a.\"Nombre\" AS area, e.\"Nombre\" AS emp, so.\"Nombre\" AS so, sd.\"Nombre\" AS sd " +
            "FROM \"Notificacion\" n LEFT JOIN \"Usuario\" ua ON ua.\"IDUsuario\" = n.\"IDUsuarioAsignado\" " +
            "LEFT JOIN \"Usuario\" uc ON uc.\"IDUsuario\" = n.\"IDUsuarioCreacion\" LEFT JOIN \"Area\" a ON a.\"IDArea\" = n.\"IDArea\" " +
            "LEFT JOIN \"Empresa\" e ON e.\"IDEmpresa\" = n.\"IDEmpresa\" LEFT JOIN \"Sucursal\" so ON so.\"IDSucursal\" = n.\"IDSucursalOrigen\" " +
            "LEFT JOIN \"Sucursal\" sd ON sd.\"IDSucursal\" = n.\"IDSucursalDestino\" WHERE true";

        /// <summary>
        /// Newest first; the ID breaks ties between equal dates.
        /// </summary>
        List<NotificacionSelectionData> QueryNotificaciones(QueryHelper qh, string where, List<object> args)
            => Store.Rows(qh, NotifSelect + where + " ORDER BY n.\"Fecha\" DESC, n.\"IDNotificacion\" DESC", args.ToArray())
                .Select(r => new NotificacionSelectionData
                {
                    // Type and state are stored as ints and cast back to their enums.
                    ID = (long)r["IDNotificacion"], Fecha = (DateTime)r["Fecha"], Titulo = r["Titulo"] as string, Mensaje = r["Mensaje"] as string,
                    Tipo = (TipoNotificacion)(int)r["tTipo"], Leida = (bool)r["Leida"], EstadoNotificacion = (EstadoNotificacion)(int)r["tEstado"],
                    UsuarioAsignado = r["ua"] as string, UsuarioCreacion = r["uc"] as string, Area = r["area"] as string,
                    Empresa = r["emp"] as string, SucursalOrigen = r["so"] as string, SucursalDestino = r["sd"] as string
                }).ToList();

        /// <summary>Notifications matching the filters, within the session's company / branch (destination).</summary>
        public List<NotificacionSelectionData> SearchNotificaciones(NotificacionesFilterParam f)
        {
            var args = new List<object>();
            var where = "";
            // Null values add neither an argument nor a condition. "@p" is renumbered to the
            // argument's index, so the first filter added becomes @p0 whatever its position in the
            // list. Both placeholders in one condition get the same index.
            void Add(string cond, object v) { if (v == null) return; args.Add(v); where += " AND " + cond.Replace("@p", "@p" + (args.Count - 1)); }
            // The session's company and branch filters apply whenever they are set, on top of the
            // caller's filters.
            Add("n.\"IDEmpresa\" = @p", Empresa?.ID);
            Add("n.\"IDSucursalDestino\" = @p", Sucursal?.ID);
            Add("n.\"IDUsuarioAsignado\" = @p", f.IDUsuarioAsignado);
            Add("n.\"IDUsuarioCreacion\" = @p", f.IDUsuarioCreacion);
            Add("n.\"IDArea\" = @p", f.IDArea);
            Add("n.\"tTipo\" = @p", f.Tipo == null ? null : (object)(int)f.Tipo);
            Add("n.\"tEstado\" = @p", f.Estado == null ? null : (object)(int)f.Estado);
            // Whole days: from 00:00 of the start date up to, but not including, the day after the
            // end date.
            Add("n.\"Fecha\" >= @p", f.FechaCreacionDesde?.Date);
            Add("n.\"Fecha\" < @p", f.FechaCreacionHasta?.Date.AddDays(1));
            Add("n.\"IDSucursalOrigen\" = @p", f.IDSucursalOrigen);
            Add("n.\"IDSucursalDestino\" = @p", f.IDSucursalDestino);
            // A case-insensitive substring match on title or message.
            if (!string.IsNullOrWhiteSpace(f.TituloMensaje))
                Add("(n.\"Titulo\" ILIKE @p OR n.\"Mensaje\" ILIKE @p)", "%" + f.TituloMensaje.Trim() + "%");
            return Run(null, q => QueryNotificaciones(q, where, args));
        }

        // Checks the state, writes the new state / assigned user and logs the action.
        NotificacionSelectionData AccionNotificacion(long id, TipoAccionNotificacion accion, string comentario,
            Func<EstadoNotificacion, long?, (EstadoNotificacion, long?)> cambio)
            => Run(null, q =>
            {
                // Reads the current state and assigned user; an unknown ID throws.
                var r = Store.Rows(q, "SELECT \"tEstado\", \"IDUsuarioAsignado\" FROM \"Notificacion\" WHERE \"IDNotificacion\" = @p0", id).FirstOrDefault()
                        ?? throw new BusinessException("La notificación no existe.");
                // The delegate may throw to refuse the change before anything is written.
                var (estado, usuario) = cambio((EstadoNotificacion)(int)r["tEstado"], r["IDUsuarioAsignado"] as long?);
                // A null user is written as DBNull so the column is cleared.
                Store.Execute(q, "UPDATE \"Notificacion\" SET \"tEstado\" = @p1, \"IDUsuarioAsignado\" = @p2 WHERE \"IDNotificacion\" = @p0",
                    id, (int)estado, (object)usuario ?? DBNull.Value);
                Store.Execute(q, "INSERT INTO \"NotificacionAccion\" (\"tTipoAccion\", \"Comentario\", \"IDNotificacion\", \"IDUsuario\") VALUES (@p0, @p1, @p2, @p3)",
                    (int)accion, (object)comentario ?? DBNull.Value, id, CallerUser.ID);
                // Re-reads the row so the caller gets the joined names.
                return QueryNotificaciones(q, " AND n.\"IDNotificacion\" = @p0", new List<object> { id }).Single();
            });

        /// <summary>
        /// Assigning or closing is refused once a task is closed.
        /// </summary>
        static void NoCerrada(EstadoNotificacion e) { if (e == EstadoNotificacion.Cerrada) throw new BusinessException("La notificación está cerrada."); }

        /// <summary>Assigns the task to a user (null: unassigns it); a closed task cannot change.</summary>
        public NotificacionSelectionData NotificationUsuarioAsignadoChanged(long idNotificacion, long? idUsuario, string comentario)
            => AccionNotificacion(idNotificacion, idUsuario == null ? TipoAccionNotificacion.DesasignarNotificacion : TipoAccionNotificacion.AsignarUsuario, comentario,
                (e, u) => { NoCerrada(e); return (idUsuario == null ? EstadoNotificacion.Abierta : EstadoNotificacion.Asignada, idUsuario); });

        /// <summary>
        /// Closing keeps the assigned user, so a later reopen returns to Asignada.
        /// </summary>
        public NotificacionSelectionData CerrarNotificacion(long idNotificacion, string comentario)
            => AccionNotificacion(idNotificacion, TipoAccionNotificacion.CerrarNotificacion, comentario,
                (e, u) => { NoCerrada(e); return (EstadoNotificacion.Cerrada, u); });

        /// <summary>Reopens a closed task: assigned again if it keeps a user, else open.</summary>
        public NotificacionSelectionData ReabrirNotificacion(long idNotificacion, string comentario)
            => AccionNotificacion(idNotificacion, TipoAccionNotificacion.ReabrirNotificacion, comentario, (e, u) =>
            {
                // Only a closed task can be reopened.
                if (e != EstadoNotificacion.Cerrada) throw new BusinessException("La notificación no está cerrada.");
                return (u == null ? EstadoNotificacion.Abierta : EstadoNotificacion.Asignada, u);
            });
    }
}
