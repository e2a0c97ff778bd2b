using DevExpress.Utils;
using DevExpress.Xpf.Grid;

namespace IPoint.Commons.UI.Util
{
    public static partial class GridControlHelper
    {
        /// <summary>Marks read-only the columns (also those added in code) that the column or its view does not let edit.</summary>
        public static void ReloadTableViewEditableColumnsStyle(GridControl grid)
        {
            bool viewEditable = grid.View?.AllowEditing ?? true;
            foreach (var c in grid.Columns)
                if (c.AllowEditing == DefaultBoolean.False || (c.AllowEditing == DefaultBoolean.Default && !viewEditable)) c.ReadOnly = true;
        }
    }
}
