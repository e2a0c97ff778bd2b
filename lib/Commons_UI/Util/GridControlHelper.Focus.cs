using DevExpress.Xpf.Grid;

namespace IPoint.Commons.UI.Util
{
    public static partial class GridControlHelper
    {
        /// <summary>Posts the pending edit of the focused row: the focus leaves the row and comes back.</summary>
        public static void ChangeFocusedRowAndSetBack(GridControl grid)
        {
            var view = grid?.View;
            if (view == null) return;
            view.CloseEditor();
            int handle = view.FocusedRowHandle;
            view.FocusedRowHandle = DataControlBase.InvalidRowHandle;
            view.FocusedRowHandle = handle;
        }
    }
}
