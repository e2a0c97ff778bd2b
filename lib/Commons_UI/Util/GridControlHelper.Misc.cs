using System.Linq;
using DevExpress.Xpf.Grid;

namespace IPoint.Commons.UI.Util
{
    public static partial class GridControlHelper
    {
        public static TableView GetTableView(this GridControl grid) => grid?.View as TableView;

        /// <summary>The value of the first grouping column on the focused row, as T.</summary>
        public static T GetFocusedGroup<T>(this GridControl grid) where T : class
        {
            var col = grid?.Columns.FirstOrDefault(c => c.GroupIndex == 0);
            return col == null || grid.View == null ? null : grid.GetCellValue(grid.View.FocusedRowHandle, col) as T;
        }
    }
}
