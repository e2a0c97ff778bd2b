using System.Collections;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class EntitySelectionWindow<T>
    {
        bool _focusHooked;

        /// <summary>The kind of report the window prints its rows with; none by default.</summary>
        public virtual TipoReporte? ReportType => null;

        /// <summary>Whether choosing a row in a view-only window opens the row's view.</summary>
        public bool DoViewOnSelect { get; set; }
        /// <summary>Whether the window closes for good instead of staying as the kept instance.</summary>
        public bool ForceClose { get; set; }

        public GridControl MainGrid => SelectionControl?.Grid;

        /// <summary>Runs the search; with showMessage a search that finds nothing says so.</summary>
        public void ExecuteSearch(WaitCursorHelper wait, bool showMessage)
        {
            Search(wait);
            if (showMessage && MainGrid?.ItemsSource is ICollection c && c.Count == 0)
                MessageHandler.ShowInformationMessage(ContainerWindow, Properties.Labels.Selection_NoResults, wait);
        }

        /// <summary>Called when the grid's focused row changes (hooked when the window loads).</summary>
        public virtual void FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e) { }

        void HookFocusedRow()
        {
            if (_focusHooked || !(SelectionControl?.Grid.View is DataViewBase v)) return;
            _focusHooked = true;
            v.FocusedRowHandleChanged += FocusedRowHandleChanged;
        }
    }

    public partial class EntitySelection
    {
        /// <summary>Puts the new row in the old one's place in the rows shown.</summary>
        public void RefreshDataSourceItem(object oldItem, object newItem)
        {
            if (newItem != null && Grid.ItemsSource is IList list && list.IndexOf(oldItem) is int i && i >= 0) list[i] = newItem;
            Grid.RefreshData();
        }
    }
}
