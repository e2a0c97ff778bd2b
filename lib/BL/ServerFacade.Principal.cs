using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    // What the login and the main window ask before a user signs in.
    public partial class CommonFacade
    {
        /// <summary>Whether the database is a branch's (iPoint Sales) rather than the central one.</summary>
        public static bool EsSucursalDB()
            => Run(null, q => (bool)Store.Scalar(q, "SELECT EXISTS (SELECT 1 FROM \"GrupoComercial\" WHERE \"EsBaseSucursal\")"));

        /// <summary>Changes the signed-in user's password (stored as Login encodes it).</summary>
        public virtual void CambiarClaveUsr(string claveNueva, string confirmacion)
            => throw new BusinessException("No hay un usuario en la sesión.", ExceptionType.ERROR);

        public void DeleteUserGadget(long idGadgetUsuario)
            => Run(null, q => Store.Execute(q, "DELETE FROM \"GadgetUsuario\" WHERE \"IDGadgetUsuario\" = @p0", idGadgetUsuario));
    }
}

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        public const int HomeGadgetWindowNumero = -1111;

        /// <summary>False while a system maintenance window covers the current time.</summary>
        public static bool CanStartUpApp()
            => !Run(null, q => (bool)Store.Scalar(q, "SELECT EXISTS (SELECT 1 FROM \"MantenimientoSistema\" " +
                                                      "WHERE \"Desde\" <= now() AND (\"Hasta\" IS NULL OR \"Hasta\" > now()))"));

        /// <summary>Updates are not downloaded while the system is under maintenance.</summary>
        public static bool CanDownloadUpdate() => CanStartUpApp();

        public override void CambiarClaveUsr(string claveNueva, string confirmacion)
        {
            if (string.IsNullOrWhiteSpace(claveNueva))
                throw new BusinessException("La clave no puede ser vacía.");
            if (claveNueva != confirmacion)
                throw new BusinessException("La clave y su confirmación no coinciden.");
            Usuario usr = GetEmptyObjectByID<Usuario>(CallerUser.ID, null, true);
            usr.Clave = StringUtils.EncryptMD5(claveNueva.ToUpper());
            SaveObject(usr);
            CallerUser.Clave = usr.Clave;
        }

        #region Gadget pages
        /// <summary>The user's gadget pages with their gadgets and menu image; the home page is created when missing.</summary>
        public List<GadgetWindowUsuario> GetUserGadegtWindows()
        {
            return Run(null, q =>
            {
                var pages = Filter<GadgetWindowUsuario>(q, true, "\"IDUsuario\" = @p0", CallerUser.ID);
                if (!pages.Any(x => x.Numero == HomeGadgetWindowNumero))
                {
                    SaveObject(new GadgetWindowUsuario { Nombre = "Inicio", Numero = HomeGadgetWindowNumero, Usuario = CallerUser }, q);
                    pages = Filter<GadgetWindowUsuario>(q, true, "\"IDUsuario\" = @p0", CallerUser.ID);
                }
                return pages.OrderBy(x => x.Numero).ToList();
            });
        }

        /// <summary>A new (unsaved) page of the user, numbered after the user's last page.</summary>
        public GadgetWindowUsuario CreateNewGadgetWindow()
        {
            int numero = Run(null, q => Convert.ToInt32(Store.Scalar(q,
                "SELECT COALESCE(MAX(\"Numero\"), 0) + 1 FROM \"GadgetWindowUsuario\" WHERE \"IDUsuario\" = @p0 AND \"Numero\" > 0", CallerUser.ID)));
            var page = new GadgetWindowUsuario { Numero = numero, Nombre = "Página " + numero, Usuario = CallerUser };
            page.StartTracking();
            return page;
        }

        public void SaveUserGadegtWindow(GadgetWindowUsuario page)
        {
            if (string.IsNullOrWhiteSpace(page.Nombre))
                throw new BusinessException("La página de gadgets debe tener un nombre.");
            SaveObject(page);
        }

        /// <summary>Deletes the page with its gadgets; the home page stays.</summary>
        public void DeleteUserGadegtWindow(GadgetWindowUsuario page)
        {
            if (page.Numero == HomeGadgetWindowNumero)
                throw new BusinessException("No se puede eliminar la página de inicio.");
            Run(null, q => Store.Execute(q, "DELETE FROM \"GadgetWindowUsuario\" WHERE \"IDGadgetWindowUsuario\" = @p0", page.ID));
        }

        public void SaveUserGadget(GadgetUsuario gadget) => SaveObject(gadget);

        #endregion

        #region Notifications
        /// <summary>The user's last n notifications, newest first.</summary>
        public List<NotificacionSelectionData> GetLastNNotificaciones(int n)
            => Run(null, q => Store.Rows(q, "SELECT \"IDNotificacion\", \"Fecha\", \"Titulo\", \"Mensaje\", \"tTipo\", \"Leida\" FROM \"Notificacion\" " +
                                            "WHERE \"IDUsuario\" = @p0 ORDER BY \"Fecha\" DESC, \"IDNotificacion\" DESC LIMIT @p1", CallerUser.ID, n))
                .Select(r => new NotificacionSelectionData
                {
                    ID = (long)r["IDNotificacion"], Fecha = (DateTime)r["Fecha"], Titulo = r["Titulo"] as string,
                    Mensaje = r["Mensaje"] as string, Tipo = (TipoNotificacion)(int)r["tTipo"], Leida = (bool)r["Leida"]
                }).ToList();

        public int CountNewNotifications()
            => Run(null, q => Convert.ToInt32(Store.Scalar(q, "SELECT count(*) FROM \"Notificacion\" WHERE \"IDUsuario\" = @p0 AND NOT \"Leida\"", CallerUser.ID)));
        #endregion
    }
}
