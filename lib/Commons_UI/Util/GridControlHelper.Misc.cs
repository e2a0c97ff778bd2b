using DevExpress.Xpf.Grid;

namespace IPoint.Commons.UI.Util
{
    public static partial class GridControlHelper
    {
        public static TableView GetTableView(this GridControl grid) => grid?.View as TableView;
    }
}
