using DevExpress.Xpf.Grid;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class EntitySelectionWindow<T>
    {
        bool _focusHooked;

        /// <summary>The kind of report the window prints its rows with; none by default.</summary>
        public virtual TipoReporte? ReportType => null;

        /// <summary>Called when the grid's focused row changes (hooked when the window loads).</summary>
        public virtual void FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e) { }

        void HookFocusedRow()
        {
            if (_focusHooked || !(SelectionControl?.Grid.View is DataViewBase v)) return;
            _focusHooked = true;
            v.FocusedRowHandleChanged += FocusedRowHandleChanged;
        }
    }
}
