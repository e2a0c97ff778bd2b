using System.Windows;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso
    {
        /// <summary>Opens the screen as a document of the main window.</summary>
        public void Open(Window caller, WaitCursorHelper wait) => App.Attach(this, caller, wait);
    }
}
