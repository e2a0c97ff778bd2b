using System;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.Util
{
    public static partial class GridControlHelper
    {
        /// <summary>Runs a search that refills the grid, keeping its data updates in one batch and refreshing it after.</summary>
        public static void HandleSearch(GridControl grid, WaitCursorHelper wait, Action<WaitCursorHelper> search)
        {
            grid.BeginDataUpdate();
            try
            {
                search(wait);
            }
            finally
            {
                grid.EndDataUpdate();
                grid.RefreshData();
            }
        }
    }
}
