/*
 * Covers the start of a session. It tests login and the user check through the session manager,
 * the maintenance window that blocks start-up and updates, and the upgrade of a clear-text
 * password. It also covers the user's gadget pages and notifications. The tests use the seeded
 * admin user and the first seeded company. Rows they add are removed in finally blocks, or have
 * unique names.
 */
using System;
using System.Linq;
using IPoint.Common.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>The start: login behind the licence check, gadget pages, notifications.</summary>
    [Collection("db")]
    public class PrincipalTests
    {
        readonly ServerFacade F;
        public PrincipalTests(DbFixture db) { F = db.Facade; }

        [Fact]
        public void Login_SeededUser_OpensSession()
        {
            Empresa empresa = CommonFacade.GetAllEmpresas().First();
            Sucursal sucursal = empresa.Sucursales.First();
            SessionManager session = SessionManager.GetInstance();
            // CheckUser takes the lower-case "admin" without throwing, so the user name match
            // ignores case. "Test".ToUpper() is "TEST", so both calls pass the same hashed
            // password.
            session.CheckUser("admin", StringUtils.EncryptMD5("TEST"));
            session.Login("Admin", StringUtils.EncryptMD5("Test".ToUpper()), empresa, sucursal);
            Assert.Equal("Admin", session.Usuario.NombreUsuario);
            Assert.Equal(empresa.ID, session.Empresa.ID);
            Assert.Equal(sucursal.ID, session.Sucursal.ID);
            // The session's commercial group is the one the company points to by foreign key.
            Assert.Equal(empresa.GetFK("IDGrupoComercial"), session.GrupoComercial.ID);
            // With a branch chosen, the branch itself is the entity used for security permissions.
            Assert.Same(session.Sucursal, session.GetEntidadParaPermisoSeguridad());
        }

        [Fact]
        public void Login_WrongPassword_RefusedAsLoginCatchesIt()
        {
            SessionManager session = SessionManager.GetInstance();
            // A wrong password is reported as a business rule violation, with no company or branch
            // given.
            var ex = Assert.Throws<BusinessException>(() => session.Login("Admin", StringUtils.EncryptMD5("WRONG"), null, null));
            Assert.Equal(ExceptionType.BusinessRulesViolatedException, ex.ExceptionType);
            // CheckUser expects the hashed form, so the clear "TEST" is refused the same way as a
            // wrong password.
            ex = Assert.Throws<BusinessException>(() => session.CheckUser("Admin", "TEST"));
            Assert.Equal(ExceptionType.BusinessRulesViolatedException, ex.ExceptionType);
        }

        [Fact]
        public void LoginGate_MaintenanceWindowStopsStartAndUpdates()
        {
            Assert.True(ServerFacade.CanStartUpApp());
            // The test runs against a database that is not a branch database.
            Assert.False(CommonFacade.EsSucursalDB());
            // A maintenance row that started a minute ago is active now. RETURNING makes the
            // insert yield a row, so it can run through ExecuteSelectSQL.
            var m = F.ExecuteSelectSQL("INSERT INTO \"MantenimientoSistema\" (\"Desde\", \"Motivo\") VALUES (now() - interval '1 minute', 'test') RETURNING \"IDMantenimientoSistema\"");
            try
            {
                Assert.False(ServerFacade.CanStartUpApp());
                Assert.False(ServerFacade.CanDownloadUpdate());
            }
            finally
            {
                // Deletes every maintenance row, not only the one inserted, so the gate is open
                // again for the final assert and for later tests.
                F.ExecuteSelectSQL("DELETE FROM \"MantenimientoSistema\" RETURNING 1");
            }
            Assert.True(ServerFacade.CanStartUpApp());
        }

        [Fact]
        public void LegacyClearPassword_ChangedToMD5AfterLogin()
        {
            string name = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The user is stored with a clear-text password, which the next facade can still log
            // in with.
            var u = new Usuario { NombreUsuario = name, Clave = "CLAVE" };
            F.SaveObject(u);
            try
            {
                var f = new ServerFacade(name, "CLAVE", null, null, false, null);
                // Changing the clear password to a different value is refused.
                Assert.Throws<BusinessException>(() => f.CambiarClaveUsr("CLAVE", "OTRA"));
                // Saving the same value stores it hashed. After that, CheckUser accepts only the
                // hashed form and refuses the clear one.
                f.CambiarClaveUsr("CLAVE", "CLAVE");
                CommonFacade.CheckUser(name, StringUtils.EncryptMD5("CLAVE"));
                Assert.Throws<BusinessException>(() => CommonFacade.CheckUser(name, "CLAVE"));
            }
            finally
            {
                F.DeleteObject(u);
            }
        }

        [Fact]
        public void GadgetPage_SaveGadgetDeleteGadgetDeletePage()
        {
            var pages = F.GetUserGadegtWindows();
            // The home page is found by its fixed number. A second read returns the same ID, so
            // the page is not created again on each read.
            var home = pages.Single(x => x.Numero == ServerFacade.HomeGadgetWindowNumero);
            Assert.Equal(home.ID, F.GetUserGadegtWindows().Single(x => x.Numero == ServerFacade.HomeGadgetWindowNumero).ID);
            // The home page cannot be deleted.
            Assert.Throws<BusinessException>(() => F.DeleteUserGadegtWindow(home));

            var page = F.CreateNewGadgetWindow();
            // A new page gets a positive number that no existing page uses.
            Assert.True(page.Numero > 0 && pages.All(x => x.Numero != page.Numero));
            page.Nombre = "Ventas";
            F.SaveUserGadegtWindow(page);
            // Once the page is saved, the next new page takes the following number.
            Assert.Equal(page.Numero + 1, F.CreateNewGadgetWindow().Numero);

            var gadget = new GadgetUsuario { ImplGadget = "BeldeVik.Gadgets.Reloj", GadgetWindow = page, Pagina = page.Numero, Settings = "a=1" };
            F.SaveUserGadget(gadget);
            var saved = F.GetUserGadegtWindows().Single(x => x.ID == page.ID);
            // The gadget's settings text is stored and read back through its page.
            Assert.Equal("a=1", saved.GadgetsUsuario.Single().Settings);

            // The window saves its layout on a fresh tracked copy, as Principal2.OnAppClosing does.
            var temp = F.GetEmptyObjectByID<GadgetWindowUsuario>(page.ID);
            // Tracking starts before the edit so the change to Layout is recorded on the copy
            // being saved.
            temp.StartTracking();
            temp.Layout = "<Group />";
            F.SaveUserGadegtWindow(temp);
            Assert.Equal("<Group />", F.GetUserGadegtWindows().Single(x => x.ID == page.ID).Layout);

            F.DeleteUserGadget(gadget.ID);
            Assert.Empty(F.GetUserGadegtWindows().Single(x => x.ID == page.ID).GadgetsUsuario);

            F.SaveUserGadget(new GadgetUsuario { ImplGadget = "X", GadgetWindow = page, Pagina = page.Numero });
            // The page still holds a gadget when it is deleted. Raw SQL confirms that its gadget
            // rows are gone with it.
            F.DeleteUserGadegtWindow(page);
            Assert.DoesNotContain(F.GetUserGadegtWindows(), x => x.ID == page.ID);
            Assert.Empty(F.ExecuteSelectSQL("SELECT 1 FROM \"GadgetUsuario\" WHERE \"IDGadgetWindow\" = " + page.ID).Rows);
        }

        [Fact]
        public void GadgetPage_WithoutName_Refused()
        {
            var page = F.CreateNewGadgetWindow();
            // A name of only a space counts as no name.
            page.Nombre = " ";
            Assert.Throws<BusinessException>(() => F.SaveUserGadegtWindow(page));
        }

        [Fact]
        public void Notifications_LastNNewestFirstAndUnreadCount()
        {
            // The unread count is taken first because the user may already have notifications.
            int before = F.CountNewNotifications();
            // a is five minutes older and unread, and b is newer and already read.
            var a = new Notificacion { Fecha = DateTime.Now.AddMinutes(-5), Titulo = "a", Tipo = TipoNotificacion.PedidosEnEspera, Usuario = F.CallerUser };
            var b = new Notificacion { Fecha = DateTime.Now, Titulo = "b", Leida = true, Usuario = F.CallerUser };
            F.SaveObject(a);
            F.SaveObject(b);
            try
            {
                var last = F.GetLastNNotificaciones(2);
                // Newest first gives b, then a. Only unread a raises the count by one.
                Assert.Equal(new[] { b.ID, a.ID }, last.Select(x => x.ID));
                Assert.Equal(TipoNotificacion.PedidosEnEspera, last[1].Tipo);
                Assert.Equal(before + 1, F.CountNewNotifications());
                // A row holding only a's ID is found in the list, so selection rows compare by ID.
                Assert.Contains(new NotificacionSelectionData { ID = a.ID }, last);
            }
            finally
            {
                F.DeleteObject(a);
                F.DeleteObject(b);
            }
        }
    }
}
