using System.Windows;
using DevExpress.Xpf.Bars;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public partial class CasoUso
    {
        /// <summary>Opens the screen as a document of the main window, or as a popup of the owner when there is no main window.</summary>
        public void Open(Window owner, WaitCursorHelper wait)
        {
            if (Application.Current?.MainWindow is PrincipalBase main) main.OpenNewDocument((BarButtonItem)null, this, wait);
            else ShowPopup(owner, wait);
        }
    }
}
