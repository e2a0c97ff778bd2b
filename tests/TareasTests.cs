/*
 * Walks a notification through its task life: create, search by title and state, assign, close,
 * reopen and release. It checks the state each facade call returns and the BusinessException
 * thrown by calls not allowed in the current state. Every accepted state change records one
 * action, and the test deletes its notification at the end.
 */
using System;
using System.Linq;
using IPoint.Common.BL.ParamObjects;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    [Collection("db")]
    public class TareasTests
    {
        readonly ServerFacade F;
        public TareasTests(DbFixture fx) { F = fx.Facade; }

        [Fact]
        public void AdministradorTareas_SearchAssignCloseReopen()
        {
            var admin = F.GetObjectByID<Usuario>(F.CallerUser.ID);
            var titulo = "Tarea " + Guid.NewGuid().ToString("N");
            // Both the recipient and the creator are the session's user; the unique GUID title
            // isolates the search.
            var n = new Notificacion { Fecha = DateTime.Now.AddYears(-1), Titulo = titulo, Mensaje = "m", Usuario = admin, UsuarioCreacion = admin };
            F.SaveObject(n);
            var found = F.SearchNotificaciones(new NotificacionesFilterParam { TituloMensaje = titulo, Estado = EstadoNotificacion.Abierta }).Single();
            Assert.Equal("Admin", found.UsuarioCreacion);
            Assert.Empty(F.SearchNotificaciones(new NotificacionesFilterParam { TituloMensaje = titulo, Estado = EstadoNotificacion.Cerrada }));

            // Assigning an open task moves it to Asignada.
            var asignada = F.NotificationUsuarioAsignadoChanged(found.ID, admin.ID, "toma");
            Assert.Equal(EstadoNotificacion.Asignada, asignada.EstadoNotificacion);
            Assert.Equal("Admin", asignada.UsuarioAsignado);
            Assert.Single(F.SearchNotificaciones(new NotificacionesFilterParam { TituloMensaje = titulo, IDUsuarioAsignado = admin.ID }));

            Assert.Equal(EstadoNotificacion.Cerrada, F.CerrarNotificacion(found.ID, "listo").EstadoNotificacion);
            // Closing twice is refused.
            Assert.Throws<BusinessException>(() => F.CerrarNotificacion(found.ID, "otra vez"));
            // Releasing a closed task is refused.
            Assert.Throws<BusinessException>(() => F.NotificationUsuarioAsignadoChanged(found.ID, null, "x"));
            // Reopening gives back Asignada with the user still set; a second reopen is refused.
            Assert.Equal(EstadoNotificacion.Asignada, F.ReabrirNotificacion(found.ID, "vuelve").EstadoNotificacion);
            Assert.Throws<BusinessException>(() => F.ReabrirNotificacion(found.ID, "x"));
            // Releasing clears the user and returns the task to Abierta.
            var libre = F.NotificationUsuarioAsignadoChanged(found.ID, null, "suelta");
            Assert.Equal(EstadoNotificacion.Abierta, libre.EstadoNotificacion);
            Assert.Null(libre.UsuarioAsignado);
            // Four accepted calls (assign, close, reopen, release) left four actions; refused
            // calls add none.
            Assert.Equal(4, F.GetAllObject<NotificacionAccion>().Count(a => a.Notificacion?.ID == found.ID));
            F.DeleteObject(n);
        }
    }
}
