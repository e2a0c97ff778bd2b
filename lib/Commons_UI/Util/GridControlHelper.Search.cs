using System;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.Util
{
    public static partial class GridControlHelper
    {
        /// <summary>Runs the search that fills the grid's list, then shows the rows with the first one focused.</summary>
        public static void HandleSearch(this GridControl grid, WaitCursorHelper wait, Action<WaitCursorHelper> search)
        {
            grid.BeginDataUpdate();
            try { search(wait); }
            finally { grid.EndDataUpdate(); }
            grid.RefreshData();
            int first = grid.GetRowHandleByVisibleIndex(0);
            if (grid.View != null && first != DataControlBase.InvalidRowHandle) grid.View.FocusedRowHandle = first;
        }
    }
}
