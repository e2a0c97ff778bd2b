using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.Util;

namespace IPoint.Commons.UI.BaseWindows
{
    // Filters, columns, row actions and a detail of the focused row, as a selection window's XAML names them.
    public partial class EntitySelection
    {
        /// <summary>What the detail template binds: the focused row as DataContext (one instance, so the template's controls stay).</summary>
        public class DetailRow : INotifyPropertyChanged
        {
            object _row;
            public object DataContext { get => _row; set { _row = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DataContext))); } }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        ObservableCollection<CustomBarItem> _rowMenu;
        ContentControl _detail;

        public object FilterContent { get => Filters; set => Filters = value; }
        public GridColumnCollection GridColumns => Grid.Columns;

        /// <summary>Row actions; each item joins the grid's row menu.</summary>
        public ObservableCollection<CustomBarItem> RowCellMenuCustomizations
        {
            get
            {
                if (_rowMenu != null) return _rowMenu;
                _rowMenu = new ObservableCollection<CustomBarItem>();
                _rowMenu.CollectionChanged += (s, e) =>
                {
                    foreach (CustomBarItem x in e.NewItems ?? new CustomBarItem[0])
                        if (x.Item != null && Grid.View is DataViewBase v) v.RowCellMenuCustomizations.Add(x.Item);
                };
                return _rowMenu;
            }
        }

        /// <summary>Shown under the grid for the focused row.</summary>
        public DataTemplate DetailTemplate
        {
            get => _detail?.ContentTemplate;
            set
            {
                if (_detail == null)
                {
                    _detail = new ContentControl { Content = new DetailRow(), Margin = new Thickness(0, 6, 0, 0) };
                    var root = (DockPanel)Content;
                    DockPanel.SetDock(_detail, Dock.Bottom);
                    root.Children.Insert(root.Children.Count - 1, _detail);
                    ((DataViewBase)Grid.View).FocusedRowHandleChanged += (s, e) => ((DetailRow)_detail.Content).DataContext = e.RowData?.Row;
                }
                _detail.ContentTemplate = value;
            }
        }
    }
}
