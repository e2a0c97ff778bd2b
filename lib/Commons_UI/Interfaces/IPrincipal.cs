using IPoint.Commons.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.Interfaces
{
    /// <summary>A screen as the main window sees it.</summary>
    public interface ICasoUso
    {
        string Titulo { get; }
    }

    /// <summary>What notifications ask of the main window.</summary>
    public interface IPrincipalUtil
    {
        /// <summary>Name of the menu item that handles the notification type; "" when none.</summary>
        string GetNotificacionActionMenuName(TipoNotificacion tipoNotificacion);
        void OpenNotificacionTask(NotificacionSelectionData notif, bool tomarTarea, WaitCursorHelper wait);
    }
}

namespace IPoint.Commons.UI.Interfaces
{
    /// <summary>The main window that holds the screens as documents.</summary>
    public interface IPrincipal
    {
        /// <summary>Closes the document of a screen that failed, without asking to save.</summary>
        void CloseCasoUsoOnError(ICasoUso casoUso);
    }
}

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso : ICasoUso { }
}
