using System.Windows;
using System.Windows.Input;

namespace IPoint.Commons.Utils
{
    public partial class WaitCursorHelper
    {
        /// <summary>Shows the normal cursor again while the helpers of the owner are still open (e.g. while a cell is being edited).</summary>
        public static void ResetCursor(DependencyObject owner)
        {
            if (Application.Current != null) Mouse.OverrideCursor = null;
        }
    }
}
