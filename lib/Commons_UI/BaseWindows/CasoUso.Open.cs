using System.Windows;
using DevExpress.Xpf.Bars;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public partial class CasoUso
    {
        /// <summary>Opens the screen as a document of the main window, or as a popup of the owner when there is no main window.</summary>
        /// <returns>true when opened as a document or accepted as a popup.</returns>
        public bool Open(Window owner, WaitCursorHelper wait)
        {
            if (!(Application.Current?.MainWindow is PrincipalBase main)) return ShowPopup(owner, wait);
            main.OpenNewDocument((BarButtonItem)null, this, wait);
            return true;
        }
    }
}
