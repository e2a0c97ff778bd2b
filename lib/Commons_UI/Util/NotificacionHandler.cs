using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;

namespace IPoint.Commons.UI.Util
{
    /// <summary>What opening a notification does: marks it read, then opens the screen of its task or shows its message.</summary>
    public static class NotificacionHandler
    {
        public static void DoNotificacionWindowTask(ref NotificacionSelectionData notif, IIPointApp app, bool tomarTarea, PrincipalBase principal, WaitCursorHelper wait)
        {
            if (!notif.Leida)
            {
                ((ServerFacade)app.Facade).MarcarNotificacionLeida(notif.ID);
                notif.Leida = true;
            }
            string menu = ((IPrincipalUtil)principal).GetNotificacionActionMenuName(notif.Tipo);
            if (tomarTarea && !string.IsNullOrEmpty(menu))
                principal.OpenMenuItem(menu, wait);
            else
                MessageHandler.ShowInformationMessage(principal, notif.Titulo + "\n\n" + notif.Mensaje, wait);
        }
    }
}
