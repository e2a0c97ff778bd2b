using System.Windows;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public partial class CasoUso
    {
        /// <summary>Shows the screen in a window of its own over the owner and returns at once.</summary>
        public void ShowNonModalPopup(Window owner, WaitCursorHelper wait = null)
        {
            var win = PopupWindow(owner);
            win.Closed += (s, e) => { win.Content = null; if (_popupWindow == win) _popupWindow = null; };
            win.Show();
        }
    }
}
