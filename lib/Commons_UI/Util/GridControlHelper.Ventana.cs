using System;
using System.Windows;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.Util
{
    public static partial class GridControlHelper
    {
        // parentWindow is typed object so a null fourth argument still picks the message overload.
        /// <summary>HandleSearch; an error of the search is reported on parentWindow when one is given, else thrown.</summary>
        public static void HandleSearch(this GridControl gridControl, WaitCursorHelper waitCursor, Action<WaitCursorHelper> handleSearchAction, object parentWindow)
        {
            try { HandleSearch(gridControl, waitCursor, handleSearchAction); }
            catch (Exception ex) when (parentWindow is DependencyObject owner) { ExceptionHandler.HandleException(ex, owner); }
        }
    }
}
