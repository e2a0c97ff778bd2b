using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;

namespace IPoint.Commons.UI.Util
{
    public static partial class GridControlHelper
    {
        /// <summary>The focused row as T, or null.</summary>
        public static T GetFocusedItem<T>(this GridControl grid) where T : class => grid?.GetFocusedRow() as T;

        /// <summary>A cell edited in a grid of the screen marks the screen as modified.</summary>
        public static void SetModified(this GridControl grid, CellValueChangedEventArgs e, CasoUso casoUso)
        {
            grid.RefreshData();
            casoUso.SetModified(grid);
        }
    }
}
