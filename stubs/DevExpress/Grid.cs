// Stand-in for the DevExpress WPF grid (DevExpress.Xpf.Grid): GridControl shows its rows in a plain WPF
// DataGrid hosted by its view. A row handle is the row's index in ItemsSource.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using R = DevExpress.AUtil;

namespace DevExpress.Xpf.Grid
{
    public enum NewItemRowPosition { None, Top, Bottom }
    public enum GridViewNavigationStyle { Row, Cell, None }
    public enum ExceptionMode { DisplayError, ThrowException, NoAction, Ignore }
    public enum AutoGenerateColumnsMode { None, AddNew, KeepOld, RemoveOld }
    public enum MultiSelectMode { None, Row, MultipleRow, Cell }
    public enum AutoFilterCondition { Default, Like, Equals, Contains }

    public class RowHandle { public RowHandle(int value) { Value = value; } public int Value { get; } }

    // Data behind a row (the DataContext of row and cell templates).
    public class RowData
    {
        public object Row { get; set; }
        public RowHandle RowHandle { get; set; }
        public bool IsFocused { get; set; }
        public DataViewBase View { get; set; }
    }

    public class EditGridCellData : INotifyPropertyChanged
    {
        object value;
        public RowData RowData { get; set; }
        public ColumnBase Column { get; set; }
        public DataViewBase View => RowData?.View;
        public object Data => RowData?.Row;
        public object Row => RowData?.Row;
        public event PropertyChangedEventHandler PropertyChanged;
        public object Value
        {
            get => value;
            set { if (Equals(this.value, value)) return; var old = this.value; this.value = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value")); (View as GridViewBase)?.PostCellValue(this, old); }
        }
        internal void Init(object v) => value = v;
    }

    [TypeConverter(typeof(GridColumnWidthConverter))]
    public struct GridColumnWidth
    {
        public GridColumnWidth(double value) { Value = value; IsStar = false; }
        public GridColumnWidth(double value, bool star) { Value = value; IsStar = star; }
        public double Value { get; }
        public bool IsStar { get; }
        public static implicit operator GridColumnWidth(double v) => new GridColumnWidth(v);
        public static implicit operator double(GridColumnWidth w) => w.Value;
        public override string ToString() => IsStar ? Value + "*" : Value.ToString(CultureInfo.InvariantCulture);
    }
    public class GridColumnWidthConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext c, Type t) => t == typeof(string) || base.CanConvertFrom(c, t);
        public override object ConvertFrom(ITypeDescriptorContext c, CultureInfo ci, object v)
        {
            var s = ((string)v).Trim();
            if (s.EndsWith("*")) return new GridColumnWidth(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), true);
            return new GridColumnWidth(s == "Auto" ? double.NaN : double.Parse(s, CultureInfo.InvariantCulture));
        }
    }

    public class BaseColumn : FrameworkContentElement
    {
        public static readonly DependencyProperty VisibleProperty = R.Reg<BaseColumn, bool>("Visible", true, (d, e) => d.Changed(false));
        public static readonly DependencyProperty HeaderProperty = R.Reg<BaseColumn, object>("Header", null, (d, e) => d.Changed(false));
        public bool Visible { get => (bool)GetValue(VisibleProperty); set => SetValue(VisibleProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        internal virtual void Changed(bool rebuild) { }
    }

    public class ColumnBase : BaseColumn
    {
        static void Rebuild(ColumnBase c, DependencyPropertyChangedEventArgs e) => c.Changed(true);
        static void Update(ColumnBase c, DependencyPropertyChangedEventArgs e) => c.Changed(false);
        public static readonly DependencyProperty FieldNameProperty = R.Reg<ColumnBase, string>("FieldName", null, Rebuild);
        public static readonly DependencyProperty AllowEditingProperty = R.Reg<ColumnBase, DefaultBoolean>("AllowEditing", DefaultBoolean.Default, Update);
        public static readonly DependencyProperty ReadOnlyProperty = R.Reg<ColumnBase, bool>("ReadOnly", false, Update);
        public static readonly DependencyProperty WidthProperty = R.Reg<ColumnBase, GridColumnWidth>("Width", new GridColumnWidth(double.NaN), Update);
        public static readonly DependencyProperty CellTemplateProperty = R.Reg<ColumnBase, DataTemplate>("CellTemplate", null, Rebuild);
        public static readonly DependencyProperty EditSettingsProperty = R.Reg<ColumnBase, BaseEditSettings>("EditSettings", null, (c, e) => { c.Adopt(e.OldValue, e.NewValue); c.Changed(true); });
        public static readonly DependencyProperty UnboundTypeProperty = R.Reg<ColumnBase, UnboundColumnType>("UnboundType", UnboundColumnType.Bound, Rebuild);
        public static readonly DependencyProperty AllowSortingProperty = R.Reg<ColumnBase, DefaultBoolean>("AllowSorting", DefaultBoolean.Default, Update);

        public string FieldName { get => (string)GetValue(FieldNameProperty); set => SetValue(FieldNameProperty, value); }
        public DefaultBoolean AllowEditing { get => (DefaultBoolean)GetValue(AllowEditingProperty); set => SetValue(AllowEditingProperty, value); }
        public bool ReadOnly { get => (bool)GetValue(ReadOnlyProperty); set => SetValue(ReadOnlyProperty, value); }
        public GridColumnWidth Width { get => (GridColumnWidth)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public DataTemplate CellTemplate { get => (DataTemplate)GetValue(CellTemplateProperty); set => SetValue(CellTemplateProperty, value); }
        public DataTemplateSelector CellTemplateSelector { get => selector; set { selector = value; Changed(true); } }
        DataTemplateSelector selector;
        public BaseEditSettings EditSettings { get => (BaseEditSettings)GetValue(EditSettingsProperty); set => SetValue(EditSettingsProperty, value); }
        public UnboundColumnType UnboundType { get => (UnboundColumnType)GetValue(UnboundTypeProperty); set => SetValue(UnboundTypeProperty, value); }
        public DefaultBoolean AllowSorting { get => (DefaultBoolean)GetValue(AllowSortingProperty); set => SetValue(AllowSortingProperty, value); }
        // As in DevExpress, a column given a Binding takes its path as FieldName ("RowData.Row.X": the row's X).
        public BindingBase Binding { get => binding; set { binding = value; if (string.IsNullOrEmpty(FieldName) && value is System.Windows.Data.Binding b) FieldName = b.Path?.Path; Changed(true); } }
        BindingBase binding;
        /// <summary>
        /// DisplayTemplate and CellStyle are stored but never applied to the DataGrid cells in this
        /// stub, whereas DevExpress uses them to draw and style each cell.
        /// </summary>
        public ControlTemplate DisplayTemplate { get; set; }
        public Style CellStyle { get; set; }
        public object HeaderToolTip { get; set; }
        public double MinWidth { get; set; }
        public bool FixedWidth { get; set; }
        public bool ShowInColumnChooser { get; set; } = true;
        public AutoFilterCondition AutoFilterCondition { get; set; }
        /// <summary>
        /// SortIndex and SortOrder are plain properties here, so setting them does not re-sort the
        /// rows until SortBy or a GroupIndex change calls ApplySortAndGroups. In DevExpress,
        /// setting either one sorts the grid at once.
        /// </summary>
        public int SortIndex { get; set; } = -1;
        public ColumnSortOrder SortOrder { get; set; }
        public object ActualColumnChooserHeaderCaption => Header ?? FieldName;
        public double ActualDataWidth => Dg?.ActualWidth ?? 0;
        public int VisibleIndex => Owner == null || !Visible ? -1 : Owner.Columns.Where(x => x.Visible).ToList().IndexOf(this as GridColumn);

        public event GridCellValidationEventHandler Validate;
        internal bool RaiseValidate(GridCellValidationEventArgs a) { Validate?.Invoke(this, a); return a.IsValid; }

        internal GridControl Owner;
        internal DataGridColumn Dg;
        internal bool IsUnbound => UnboundType != UnboundColumnType.Bound;
        void Adopt(object o, object n) { if (o != null) RemoveLogicalChild(o); if (n != null) AddLogicalChild(n); }
        internal override void Changed(bool rebuild) => (Owner?.View as GridViewBase)?.ColumnChanged(this as GridColumn, rebuild);
    }

    public class GridColumn : ColumnBase
    {
        public static readonly DependencyProperty GroupIndexProperty = R.Reg<GridColumn, int>("GroupIndex", -1, (d, e) => (d.Owner?.View as GridViewBase)?.ApplySortAndGroups());
        public int GroupIndex { get => (int)GetValue(GroupIndexProperty); set => SetValue(GroupIndexProperty, value); }
    }

    // Columns of a lookup editor's drop-down list.
    public class LookUpColumnCollection : ObservableCollection<GridColumn> { }

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        public GridColumn this[string fieldName] => this.FirstOrDefault(x => x.FieldName == fieldName);
    }

    public class GridSummaryItem : DependencyObject
    {
        public string FieldName { get; set; }
        public SummaryItemType SummaryType { get; set; }
        public string DisplayFormat { get; set; }
        public string ShowInColumn { get; set; }
        public object Key { get; set; }
        public string Name { get; set; }
        public object Value { get; internal set; }
    }
    public class GridSummaryItemCollection : ObservableCollection<GridSummaryItem>
    {
        public GridSummaryItem Add(SummaryItemType type, string fieldName)
        {
            var item = new GridSummaryItem { SummaryType = type, FieldName = fieldName };
            Add(item);
            return item;
        }
    }

    // Style targets of the real grid's row and cell elements.
    public class RowControl : Control { }
    public class LightweightCellEditor : Control { }
    public class CellItemsControl : ItemsControl { }
    public class GridRow : DataGridRow { }

    public abstract class GridMenuInfo { public ColumnBase Column { get; internal set; } }
    public class GridCellMenuInfo : GridMenuInfo { public RowData Row { get; internal set; } public object OriginalRow => Row?.Row; }
    public class GridTotalSummaryMenuInfo : GridMenuInfo { }
    public class GridPopupMenu { public GridMenuInfo MenuInfo { get; internal set; } }
    public class RowValidationError { public object ErrorContent { get; internal set; } public DevExpress.XtraEditors.DXErrorProvider.ErrorType ErrorType { get; internal set; } }

    #region event args
    public class RowEventArgs : RoutedEventArgs
    {
        public RowEventArgs(RoutedEvent ev, DataViewBase view, int rowHandle) : base(ev, view) { RowHandle = rowHandle; Row = view?.DataControl is GridControl g ? g.GetRow(rowHandle) : null; }
        public int RowHandle { get; }
        public object Row { get; protected set; }
    }
    public delegate void RowEventHandler(object sender, RowEventArgs e);

    public class CellValueEventArgs : RowEventArgs
    {
        public CellValueEventArgs(RoutedEvent ev, DataViewBase view, int rowHandle, GridColumn column, object value) : base(ev, view, rowHandle) { Column = column; Value = value; }
        public GridColumn Column { get; }
        public object Value { get; }
    }

    public class CellValueChangedEventArgs : CellValueEventArgs
    {
        public CellValueChangedEventArgs(RoutedEvent ev, GridViewBase view, int rowHandle, GridColumn column, object value, object oldValue) : base(ev, view, rowHandle, column, value) { OldValue = oldValue; }
        public object OldValue { get; }
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class InitNewRowEventArgs : RowEventArgs { public InitNewRowEventArgs(DataViewBase view, int rowHandle) : base(null, view, rowHandle) { } }
    public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);

    public class GridRowValidationEventArgs : ValidationEventArgs
    {
        public GridRowValidationEventArgs(object value, object row, int rowHandle, DataViewBase view) : base(value, CultureInfo.CurrentCulture) { Row = row; RowHandle = rowHandle; Source = view; }
        public object Row { get; }
        public int RowHandle { get; }
    }
    public delegate void GridRowValidationEventHandler(object sender, GridRowValidationEventArgs e);

    public class GridCellValidationEventArgs : GridRowValidationEventArgs
    {
        public GridCellValidationEventArgs(object value, object row, int rowHandle, GridColumn column, DataViewBase view) : base(value, row, rowHandle, view) { Column = column; }
        public GridColumn Column { get; }
    }
    public delegate void GridCellValidationEventHandler(object sender, GridCellValidationEventArgs e);

    public class InvalidRowExceptionEventArgs : RowEventArgs
    {
        public InvalidRowExceptionEventArgs(DataViewBase view, int rowHandle, string errorText) : base(null, view, rowHandle) { ErrorText = errorText; }
        public string ErrorText { get; set; }
        public string WindowCaption { get; set; } = "Error";
        public ExceptionMode ExceptionMode { get; set; }
    }
    public delegate void InvalidRowExceptionEventHandler(object sender, InvalidRowExceptionEventArgs e);

    public class ShowingEditorEventArgs : CellValueEventArgs
    {
        public ShowingEditorEventArgs(DataViewBase view, int rowHandle, GridColumn column, object value) : base(null, view, rowHandle, column, value) { }
        public bool Cancel { get; set; }
    }
    public delegate void ShowingEditorEventHandler(object sender, ShowingEditorEventArgs e);

    public class FocusedRowHandleChangedEventArgs : RoutedEventArgs
    {
        public FocusedRowHandleChangedEventArgs(RowData rowData) { RowData = rowData; }
        public RowData RowData { get; }
    }
    public delegate void FocusedRowHandleChangedEventHandler(object sender, FocusedRowHandleChangedEventArgs e);

    public class FocusedRowChangedEventArgs : RoutedEventArgs
    {
        public FocusedRowChangedEventArgs(object oldRow, object newRow) { OldRow = oldRow; NewRow = newRow; }
        public object OldRow { get; }
        public object NewRow { get; }
    }
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class GridMenuEventArgs : RoutedEventArgs
    {
        public GridMenuInfo MenuInfo { get; internal set; }
        public List<Control> Items { get; } = new List<Control>();
        public BarManagerActionCollection Customizations { get; } = new BarManagerActionCollection();
    }
    public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);

    public class GridColumnDataEventArgs : EventArgs
    {
        public GridControl Source { get; internal set; }
        public GridColumn Column { get; internal set; }
        public int ListSourceRowIndex { get; internal set; }
        public bool IsGetData { get; internal set; }
        public bool IsSetData => !IsGetData;
        public object Value { get; set; }
        public object GetListSourceFieldValue(string fieldName) => R.GetPath(Source.GetRowByListIndex(ListSourceRowIndex), fieldName);
    }
    public delegate void GridColumnDataEventHandler(object sender, GridColumnDataEventArgs e);

    public class RowFilterEventArgs : RoutedEventArgs
    {
        public int ListSourceRowIndex { get; internal set; }
        public bool Visible { get; set; }
    }
    public delegate void RowFilterEventHandler(object sender, RowFilterEventArgs e);

    public class CustomSummaryEventArgs : EventArgs
    {
        public object Item { get; internal set; }
        public bool IsTotalSummary { get; internal set; } = true;
        public CustomSummaryProcess SummaryProcess { get; internal set; }
        public int RowHandle { get; internal set; }
        public object FieldValue { get; internal set; }
        public object TotalValue { get; set; }
    }
    public delegate void CustomSummaryEventHandler(object sender, CustomSummaryEventArgs e);

    public class CustomGroupDisplayTextEventArgs : RoutedEventArgs
    {
        public GridColumn Column { get; internal set; }
        public object Value { get; internal set; }
        public string DisplayText { get; set; }
    }
    public delegate void CustomGroupDisplayTextEventHandler(object sender, CustomGroupDisplayTextEventArgs e);

    public class AutoGeneratingColumnEventArgs : RoutedEventArgs
    {
        public ColumnBase Column { get; internal set; }
        public bool Cancel { get; set; }
    }
    public delegate void AutoGeneratingColumnEventHandler(object sender, AutoGeneratingColumnEventArgs e);
    #endregion

    public static class GridCommands
    {
        public static readonly RoutedCommand MoveNextRow = new RoutedCommand("MoveNextRow", typeof(GridCommands));
        public static readonly RoutedCommand MovePrevRow = new RoutedCommand("MovePrevRow", typeof(GridCommands));
    }

    class ViewCommand : ICommand
    {
        readonly Action run;
        public ViewCommand(Action run) { this.run = run; }
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object p) => true;
        public void Execute(object p) => run();
    }

    public class GridViewCommands
    {
        internal GridViewCommands(DataViewBase v) { MoveNextRow = new ViewCommand(v.MoveNextRow); MovePrevRow = new ViewCommand(v.MovePrevRow); }
        public ICommand MoveNextRow { get; }
        public ICommand MovePrevRow { get; }
    }

    public abstract class DataControlBase : Control
    {
        public const int InvalidRowHandle = int.MinValue;
        public const int NewItemRowHandle = -2147483647;
        public abstract ColumnBase CurrentColumn { get; set; }
    }

    public abstract class GridDataControlBase : DataControlBase { }

    [ContentProperty("Columns")]
    public class GridControl : GridDataControlBase
    {
        public static readonly DependencyProperty ItemsSourceProperty = R.Reg<GridControl, object>("ItemsSource", null, (d, e) => d.OnItemsSourceChanged(e.OldValue));
        public static readonly DependencyProperty ViewProperty = R.Reg<GridControl, DataViewBase>("View", null, (d, e) => d.OnViewChanged((DataViewBase)e.OldValue));
        public static readonly DependencyProperty SelectedItemProperty = R.Reg<GridControl, object>("SelectedItem", null, (d, e) => d.FocusItem(e.NewValue), true);
        public static readonly DependencyProperty CurrentItemProperty = R.Reg<GridControl, object>("CurrentItem", null, (d, e) => d.FocusItem(e.NewValue), true);

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataViewBase View { get => (DataViewBase)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public GridSummaryItemCollection TotalSummary { get; } = new GridSummaryItemCollection();
        /// <summary>
        /// GroupSummary items are kept in this stub but never computed or shown. DevExpress
        /// calculates them for each group and shows them in the group rows.
        /// </summary>
        public GridSummaryItemCollection GroupSummary { get; } = new GridSummaryItemCollection();
        public AutoGenerateColumnsMode AutoGenerateColumns { get; set; }
        public bool AutoPopulateColumns { get; set; }
        public MultiSelectMode SelectionMode { get => selectionMode; set { selectionMode = value; View?.Refresh(); } }
        MultiSelectMode selectionMode;
        /// <summary>
        /// FilterString is only stored here, and setting it just refreshes the rows; rows are
        /// filtered solely through CustomRowFilter. DevExpress instead parses the criteria string
        /// and hides the rows that fail it.
        /// </summary>
        public string FilterString { get => filterString; set { filterString = value; RefreshData(); } }
        string filterString;
        public IList SelectedItems => (View as GridViewBase)?.Data.SelectedItems ?? new List<object>();

        public event GridColumnDataEventHandler CustomUnboundColumnData;
        public event RowFilterEventHandler CustomRowFilter;
        public event CustomSummaryEventHandler CustomSummary;
        public event CustomGroupDisplayTextEventHandler CustomGroupDisplayText;
        public event AutoGeneratingColumnEventHandler AutoGeneratingColumn;

        int updateLock;
        internal bool Syncing;

        public GridControl()
        {
            Columns.CollectionChanged += (s, e) =>
            {
                foreach (GridColumn c in e.OldItems ?? new GridColumn[0]) { c.Owner = null; RemoveLogicalChild(c); }
                foreach (GridColumn c in e.NewItems ?? new GridColumn[0]) { c.Owner = this; AddLogicalChild(c); }
                View?.Refresh();
            };
            TotalSummary.CollectionChanged += (s, e) => UpdateTotalSummary();
        }

        // The view is the single visual child; it draws the rows.
        protected override int VisualChildrenCount => View == null ? 0 : 1;
        protected override Visual GetVisualChild(int index) => View;
        protected override Size MeasureOverride(Size s) { EnsureView(); View.Measure(s); return View.DesiredSize; }
        protected override Size ArrangeOverride(Size s) { View?.Arrange(new Rect(s)); return s; }
        void EnsureView() { if (View == null) View = new TableView(); }

        void OnViewChanged(DataViewBase old)
        {
            if (old != null) { RemoveVisualChild(old); old.DataControl = null; }
            if (View != null) { AddVisualChild(View); View.DataControl = this; View.Refresh(); }
            InvalidateMeasure();
        }

        IList list;
        Dictionary<object, int> index;
        internal IList List => list ?? (list = R.AsList(ItemsSource) ?? new List<object>());
        internal IEnumerable Source => ItemsSource is IListSource ls ? ls.GetList() : ItemsSource as IEnumerable;
        internal void Invalidate() { list = null; index = null; }

        // Row handle (list index) of an item.
        internal int IndexOf(object item)
        {
            if (item == null) return -1;
            if (index == null)
            {
                index = new Dictionary<object, int>(new R.RefEq());
                for (int i = 0; i < List.Count; i++) if (List[i] != null && !index.ContainsKey(List[i])) index[List[i]] = i;
            }
            return index.TryGetValue(item, out var h) ? h : List.IndexOf(item);
        }

        void OnItemsSourceChanged(object old)
        {
            Invalidate();
            if (old is INotifyCollectionChanged o) o.CollectionChanged -= SourceChanged;
            if (ItemsSource is INotifyCollectionChanged n) n.CollectionChanged += SourceChanged;
            if (AutoGenerateColumns != AutoGenerateColumnsMode.None || AutoPopulateColumns) PopulateColumns();
            EnsureView();
            View.Refresh();
        }
        void SourceChanged(object s, NotifyCollectionChangedEventArgs e) { Invalidate(); UpdateTotalSummary(); }

        internal Type ItemType
        {
            get
            {
                var t = ItemsSource?.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
                return t == null || t == typeof(object) ? List.Cast<object>().FirstOrDefault(x => x != null)?.GetType() : t;
            }
        }

        internal void PopulateColumns()
        {
            var names = List is System.Data.DataView dv ? dv.Table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName)
                : ItemType?.GetProperties().Where(p => p.GetIndexParameters().Length == 0).Select(p => p.Name);
            if (names == null) return;
            if (AutoGenerateColumns == AutoGenerateColumnsMode.RemoveOld) Columns.Clear();
            foreach (var n in names.ToList())
            {
                if (Columns.Any(c => c.FieldName == n)) continue;
                var col = new GridColumn { FieldName = n, Header = n };
                var a = new AutoGeneratingColumnEventArgs { Column = col };
                AutoGeneratingColumn?.Invoke(this, a);
                if (!a.Cancel) Columns.Add(col);
            }
        }

        void FocusItem(object item)
        {
            if (Syncing || View == null) return;
            var i = IndexOf(item);
            View.FocusedRowHandle = item == null || i < 0 ? InvalidRowHandle : i;
        }

        public override ColumnBase CurrentColumn
        {
            get => (View as GridViewBase)?.Data.CurrentColumn?.GetValue(GridViewBase.OwnerColumnProperty) as ColumnBase;
            set { if (View is GridViewBase v && value?.Dg != null) { v.Data.CurrentCell = new DataGridCellInfo(v.Data.SelectedItem ?? v.Data.Items.Cast<object>().FirstOrDefault(), value.Dg); } }
        }

        public bool IsValidRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < List.Count;
        public object GetRow(int rowHandle) => IsValidRowHandle(rowHandle) ? List[rowHandle] : rowHandle == NewItemRowHandle ? (View as GridViewBase)?.AddingItem : null;
        public object GetRowByListIndex(int listIndex) => GetRow(listIndex);
        public int GetRowHandleByListIndex(int listIndex) => listIndex;
        public int GetRowVisibleIndexByHandle(int rowHandle) => (View as GridViewBase)?.Data.Items.IndexOf(GetRow(rowHandle)) ?? rowHandle;
        public int GetRowHandleByVisibleIndex(int visibleIndex) => View is GridViewBase v && visibleIndex >= 0 && visibleIndex < v.Data.Items.Count ? IndexOf(v.Data.Items[visibleIndex]) : InvalidRowHandle;
        public object GetFocusedRow() => View == null ? null : GetRow(View.FocusedRowHandle);
        public object GetCellValue(int rowHandle, string fieldName) => Value(GetRow(rowHandle), rowHandle, Columns[fieldName], fieldName);
        public object GetCellValue(int rowHandle, GridColumn column) => Value(GetRow(rowHandle), rowHandle, column, column?.FieldName);
        public object GetFocusedRowCellValue(string fieldName) => GetCellValue(View?.FocusedRowHandle ?? InvalidRowHandle, fieldName);
        public object GetFocusedRowCellValue(GridColumn column) => GetCellValue(View?.FocusedRowHandle ?? InvalidRowHandle, column);
        public void SetCellValue(int rowHandle, string fieldName, object value) => SetCellValue(rowHandle, Columns[fieldName] ?? new GridColumn { FieldName = fieldName }, value);
        public void SetCellValue(int rowHandle, GridColumn column, object value)
        {
            var row = GetRow(rowHandle);
            if (row == null || column == null) return;
            if (column.IsUnbound) RaiseUnbound(column, rowHandle, false, value);
            else R.SetPath(row, column.FieldName, value);
            RefreshRow(rowHandle);
        }

        internal object Value(object row, int listIndex, ColumnBase col, string fieldName)
        {
            if (row == null) return null;
            if (col != null && col.IsUnbound) return RaiseUnbound((GridColumn)col, listIndex, true, null);
            var v = R.GetPath(row, fieldName);
            return col?.Binding is Binding b && b.Converter != null && fieldName == col.FieldName ? b.Converter.Convert(v, typeof(object), b.ConverterParameter, CultureInfo.CurrentCulture) : v;
        }

        internal object RaiseUnbound(GridColumn col, int listIndex, bool get, object value)
        {
            var a = new GridColumnDataEventArgs { Source = this, Column = col, ListSourceRowIndex = listIndex, IsGetData = get, Value = value };
            CustomUnboundColumnData?.Invoke(this, a);
            return a.Value;
        }

        internal bool Filter(object item)
        {
            var h = CustomRowFilter;
            if (h == null) return true;
            var a = new RowFilterEventArgs { ListSourceRowIndex = IndexOf(item), Visible = true };
            h(this, a);
            return a.Visible;
        }

        internal string GroupText(GridColumn col, object value)
        {
            var a = new CustomGroupDisplayTextEventArgs { Column = col, Value = value, DisplayText = Convert.ToString(value) };
            CustomGroupDisplayText?.Invoke(this, a);
            return a.DisplayText;
        }

        public void BeginDataUpdate() => updateLock++;
        public void EndDataUpdate() { if (updateLock > 0 && --updateLock == 0) RefreshData(); }
        public void RefreshData() { Invalidate(); if (updateLock == 0) { (View as GridViewBase)?.RefreshRows(); UpdateTotalSummary(); } }
        public void RefreshRow(int rowHandle) { Invalidate(); (View as GridViewBase)?.RefreshRows(false); UpdateTotalSummary(); }
        public void UnselectAll() => (View as GridViewBase)?.Data.UnselectAll();
        public void SelectItem(int rowHandle) { if (View is GridViewBase v && GetRow(rowHandle) is object r && !v.Data.SelectedItems.Contains(r)) v.Data.SelectedItems.Add(r); }
        /// <summary>
        /// The body is empty in this stub, whereas DevExpress expands every group row. The group
        /// style built in GroupHeader has only a header template and no expander, so groups here
        /// always show their rows.
        /// </summary>
        public void ExpandAllGroups() { }
        public void ClearGrouping() { foreach (var c in Columns) c.GroupIndex = -1; }
        public void GroupBy(string fieldName) => GroupBy(Columns[fieldName]);
        public void GroupBy(string fieldName, bool expand) => GroupBy(Columns[fieldName]);
        public void GroupBy(GridColumn column) { if (column != null) column.GroupIndex = Columns.Max(x => x.GroupIndex) + 1; }
        public void GroupBy(GridColumn column, ColumnSortOrder sortOrder) { if (column != null) column.SortOrder = sortOrder; GroupBy(column); }
        public void GroupBy(GridColumn column, bool ungroupOthers) { if (ungroupOthers) ClearGrouping(); GroupBy(column); }
        public void UngroupBy(string fieldName) => UngroupBy(Columns[fieldName]);
        public void UngroupBy(GridColumn column) { if (column != null) column.GroupIndex = -1; }
        public void SortBy(GridColumn column, ColumnSortOrder sortOrder)
        {
            if (column == null) return;
            column.SortOrder = sortOrder;
            column.SortIndex = sortOrder == ColumnSortOrder.None ? -1 : Columns.Max(x => x.SortIndex) + 1;
            (View as GridViewBase)?.ApplySortAndGroups();
        }

        // Computes the total summaries over the visible rows.
        public void UpdateTotalSummary()
        {
            if (TotalSummary.Count == 0) return;
            var rows = View is GridViewBase v ? v.Data.Items.Cast<object>().Where(x => x != CollectionView.NewItemPlaceholder).ToList() : List.Cast<object>().ToList();
            foreach (var s in TotalSummary)
            {
                var col = Columns[s.FieldName];
                if (s.SummaryType == SummaryItemType.Custom)
                {
                    var a = new CustomSummaryEventArgs { Item = s, SummaryProcess = CustomSummaryProcess.Start };
                    CustomSummary?.Invoke(this, a);
                    foreach (var r in rows)
                    {
                        a.SummaryProcess = CustomSummaryProcess.Calculate; a.RowHandle = IndexOf(r); a.FieldValue = Value(r, a.RowHandle, col, s.FieldName);
                        CustomSummary?.Invoke(this, a);
                    }
                    a.SummaryProcess = CustomSummaryProcess.Finalize;
                    CustomSummary?.Invoke(this, a);
                    s.Value = a.TotalValue;
                    continue;
                }
                // Only numbers count toward these totals. Strings are dropped, and a value that
                // Convert.ToDecimal rejects, such as a DateTime, becomes 0. So Min and Max over a
                // date column give 0 here, while DevExpress returns the earliest and latest date.
                var vals = rows.Select(r => Value(r, IndexOf(r), col, s.FieldName)).Where(x => x != null && !(x is string)).Select(x => { try { return Convert.ToDecimal(x); } catch { return 0m; } }).ToList();
                switch (s.SummaryType)
                {
                    case SummaryItemType.Sum: s.Value = vals.Sum(); break;
                    case SummaryItemType.Count: s.Value = rows.Count; break;
                    case SummaryItemType.Min: s.Value = vals.Count == 0 ? (decimal?)null : vals.Min(); break;
                    case SummaryItemType.Max: s.Value = vals.Count == 0 ? (decimal?)null : vals.Max(); break;
                    case SummaryItemType.Average: s.Value = vals.Count == 0 ? (decimal?)null : vals.Average(); break;
                    default: s.Value = null; break;
                }
            }
            (View as GridViewBase)?.ShowSummaries();
        }
    }

    // Common part of the views: focus, navigation, menus. The view is the control that draws the rows.
    public abstract class DataViewBase : Control
    {
        public static readonly DependencyProperty FocusedRowHandleProperty = R.Reg<DataViewBase, int>("FocusedRowHandle", DataControlBase.InvalidRowHandle, (d, e) => d.OnFocusedRowHandleChanged((int)e.OldValue, (int)e.NewValue), true);
        public static readonly DependencyProperty AllowEditingProperty = R.Reg<DataViewBase, bool>("AllowEditing", true, (d, e) => d.Refresh());
        /// <summary>
        /// ShowGroupPanel is stored but no group panel is ever drawn in this stub. DevExpress shows
        /// a panel above the headers where columns can be dropped to group by them.
        /// </summary>
        public static readonly DependencyProperty ShowGroupPanelProperty = R.Reg<DataViewBase, bool>("ShowGroupPanel", true);
        public int FocusedRowHandle { get => (int)GetValue(FocusedRowHandleProperty); set => SetValue(FocusedRowHandleProperty, value); }
        public bool AllowEditing { get => (bool)GetValue(AllowEditingProperty); set => SetValue(AllowEditingProperty, value); }
        public bool ShowGroupPanel { get => (bool)GetValue(ShowGroupPanelProperty); set => SetValue(ShowGroupPanelProperty, value); }
        public bool AutoWidth { get; set; }
        /// <summary>
        /// NavigationStyle is stored but never read by this stub. In DevExpress, Row stops cells
        /// from taking focus and None stops rows from being focused.
        /// </summary>
        public GridViewNavigationStyle NavigationStyle { get; set; }
        public BarManagerActionCollection RowCellMenuCustomizations { get; } = new BarManagerActionCollection();
        public GridPopupMenu GridMenu { get; } = new GridPopupMenu();
        public GridViewCommands Commands { get; }
        public FrameworkElement ActiveEditor { get; internal set; }
        public DataControlBase DataControl { get; internal set; }
        public GridControl Grid => DataControl as GridControl;
        public IEnumerable<GridColumn> VisibleColumns => Grid?.Columns.Where(x => x.Visible).ToList() ?? new List<GridColumn>();
        public RowData FocusedRowData => new RowData { Row = Grid?.GetRow(FocusedRowHandle), RowHandle = new RowHandle(FocusedRowHandle), IsFocused = true, View = this };
        public RowValidationError ValidationError { get; internal set; }

        public event FocusedRowHandleChangedEventHandler FocusedRowHandleChanged;
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event GridMenuEventHandler ShowGridMenu;

        protected FrameworkElement Inner;
        protected DataViewBase()
        {
            Commands = new GridViewCommands(this);
            RowCellMenuCustomizations.CollectionChanged += (s, e) => { foreach (var x in e.NewItems ?? new object[0]) if (x is FrameworkContentElement || x is FrameworkElement) AddLogicalChild(x); };
            CommandBindings.Add(new CommandBinding(GridCommands.MoveNextRow, (s, e) => MoveNextRow()));
            CommandBindings.Add(new CommandBinding(GridCommands.MovePrevRow, (s, e) => MovePrevRow()));
        }
        protected void Host(FrameworkElement e) { Inner = e; AddVisualChild(e); }
        protected override int VisualChildrenCount => Inner == null ? 0 : 1;
        protected override Visual GetVisualChild(int index) => Inner;
        protected override Size MeasureOverride(Size s) { Inner.Measure(s); return Inner.DesiredSize; }
        protected override Size ArrangeOverride(Size s) { Inner.Arrange(new Rect(s)); return s; }

        internal abstract void Refresh();
        protected abstract void ShowFocusedRow();
        protected virtual int NeighbourHandle(int handle, int step)
        {
            var n = Grid?.List.Count ?? 0;
            var h = handle == DataControlBase.InvalidRowHandle ? (step > 0 ? 0 : n - 1) : handle + step;
            return h >= 0 && h < n ? h : DataControlBase.InvalidRowHandle;
        }

        void OnFocusedRowHandleChanged(int oldH, int newH)
        {
            var g = Grid;
            if (g != null)
            {
                g.Syncing = true;
                g.SelectedItem = g.CurrentItem = g.GetRow(newH);
                g.Syncing = false;
            }
            ShowFocusedRow();
            var row = g?.GetRow(newH);
            FocusedRowHandleChanged?.Invoke(this, new FocusedRowHandleChangedEventArgs(new RowData { Row = row, RowHandle = new RowHandle(newH), IsFocused = true, View = this }));
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(g?.GetRow(oldH), row));
        }

        public void MoveFirstRow() => FocusedRowHandle = NeighbourHandle(DataControlBase.InvalidRowHandle, 1);
        public void MoveLastRow() => FocusedRowHandle = NeighbourHandle(DataControlBase.InvalidRowHandle, -1);
        public void MoveFocusedRow(int visibleIndex) => FocusedRowHandle = Grid?.GetRowHandleByVisibleIndex(visibleIndex) ?? DataControlBase.InvalidRowHandle;
        public int GetRowHandleByMouseEventArgs(MouseEventArgs e) => GetRowElementByMouseEventArgs(e) is GridRow r && Grid != null && Grid.IndexOf(r.Item) is int i && i >= 0 ? i : DataControlBase.InvalidRowHandle;
        public void MoveNextRow() { var h = NeighbourHandle(FocusedRowHandle, 1); if (h != DataControlBase.InvalidRowHandle) FocusedRowHandle = h; }
        public void MovePrevRow() { var h = NeighbourHandle(FocusedRowHandle, -1); if (h != DataControlBase.InvalidRowHandle) FocusedRowHandle = h; }
        public virtual void CloseEditor() { }
        public virtual void ShowEditor() { }
        public virtual void BestFitColumns() { }
        public FrameworkElement GetRowElementByMouseEventArgs(MouseEventArgs e) => Up<GridRow>(e.OriginalSource as DependencyObject);

        internal static T Up<T>(DependencyObject d) where T : DependencyObject
        {
            while (d != null && !(d is T)) d = d is Visual || d is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
            return d as T;
        }

        // Builds the context menu from RowCellMenuCustomizations, lets ShowGridMenu change it and opens it.
        protected bool OpenMenu(GridMenuInfo info, UIElement target)
        {
            if (ShowGridMenu == null && RowCellMenuCustomizations.Count == 0) return false;
            var a = new GridMenuEventArgs { MenuInfo = info, Source = this };
            GridMenu.MenuInfo = info;
            if (info is GridCellMenuInfo) foreach (var x in RowCellMenuCustomizations) Apply(a.Items, x);
            ShowGridMenu?.Invoke(this, a);
            foreach (var x in a.Customizations) Apply(a.Items, x);
            if (a.Items.Count == 0) return false;
            var menu = new ContextMenu { PlacementTarget = target };
            foreach (var i in a.Items) menu.Items.Add(i);
            return menu.IsOpen = true;
        }
        static void Apply(List<Control> items, object x)
        {
            if (x is RemoveBarItemLinkAction r) { if (r.ItemLinkIndex >= 0 && r.ItemLinkIndex < items.Count) items.RemoveAt(r.ItemLinkIndex); return; }
            if (x is BarItemLinkSeparator) { items.Add(new Separator()); return; }
            if (!(x is BarItem b) || !b.IsVisible) return;
            var m = new MenuItem { Header = b.Content, IsEnabled = b.IsEnabled, Icon = b.Glyph == null ? null : new Image { Source = b.Glyph, Width = 16, Height = 16 } };
            m.Click += (s, e) => b.PerformClick();
            items.Add(m);
        }
    }

    // Table views: the rows are shown in a WPF DataGrid, totals below it.
    public abstract class GridViewBase : DataViewBase
    {
        internal static readonly DependencyProperty OwnerColumnProperty = DependencyProperty.RegisterAttached("OwnerColumn", typeof(ColumnBase), typeof(GridViewBase));
        public static readonly DependencyProperty ShowTotalSummaryProperty = R.Reg<GridViewBase, bool>("ShowTotalSummary", false, (d, e) => d.ShowSummaries());
        public static readonly DependencyProperty NewItemRowPositionProperty = R.Reg<GridViewBase, NewItemRowPosition>("NewItemRowPosition", NewItemRowPosition.None, (d, e) => d.Refresh());
        public bool ShowTotalSummary { get => (bool)GetValue(ShowTotalSummaryProperty); set => SetValue(ShowTotalSummaryProperty, value); }
        public NewItemRowPosition NewItemRowPosition { get => (NewItemRowPosition)GetValue(NewItemRowPositionProperty); set => SetValue(NewItemRowPositionProperty, value); }
        public DataTemplate GroupValueTemplate { get; set; }
        public IEnumerable<GridColumn> GroupedColumns => Grid?.Columns.Where(x => x.GroupIndex >= 0).OrderBy(x => x.GroupIndex).ToList() ?? new List<GridColumn>();

        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event InitNewRowEventHandler InitNewRow;
        /// <summary>Raises InitNewRow for a row added by code, as the new-item row does for a typed one.</summary>
        public void RaiseInitNewRow(int rowHandle) => InitNewRow?.Invoke(this, new InitNewRowEventArgs(this, rowHandle));
        public event GridRowValidationEventHandler ValidateRow;
        public event InvalidRowExceptionEventHandler InvalidRowException;
        public event RowEventHandler RowUpdated;
        public event RowEventHandler RowCanceled;
        public event ShowingEditorEventHandler ShowingEditor;

        class InnerGrid : DataGrid { protected override DependencyObject GetContainerForItemOverride() => new GridRow(); }

        internal readonly DataGrid Data = new InnerGrid { AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false, HeadersVisibility = DataGridHeadersVisibility.Column, GridLinesVisibility = DataGridGridLinesVisibility.All };
        readonly WrapPanel footer = new WrapPanel { Visibility = Visibility.Collapsed };
        bool syncing;

        protected GridViewBase()
        {
            var dp = new DockPanel();
            DockPanel.SetDock(footer, Dock.Bottom);
            dp.Children.Add(footer);
            dp.Children.Add(Data);
            Host(dp);
            Data.SelectionChanged += (s, e) =>
            {
                if (syncing || Grid == null || e.OriginalSource != Data) return;
                var item = Data.SelectedItem;
                syncing = true;
                FocusedRowHandle = item == null ? DataControlBase.InvalidRowHandle : Handle(item);
                syncing = false;
            };
            Data.BeginningEdit += (s, e) =>
            {
                var col = e.Column.GetValue(OwnerColumnProperty) as GridColumn;
                if (ShowingEditor == null || col == null) return;
                var h = Handle(e.Row.Item);
                var a = new ShowingEditorEventArgs(this, h, col, Grid.Value(e.Row.Item, h, col, col.FieldName));
                ShowingEditor(this, a);
                e.Cancel = a.Cancel;
            };
            Data.CellEditEnding += OnCellEditEnding;
            Data.RowEditEnding += OnRowEditEnding;
            Data.InitializingNewItem += (s, e) => InitNewRow?.Invoke(this, new InitNewRowEventArgs(this, DataControlBase.NewItemRowHandle));
            Data.PreviewMouseRightButtonUp += (s, e) =>
            {
                var cell = Up<DataGridCell>(e.OriginalSource as DependencyObject);
                var row = Up<DataGridRow>(e.OriginalSource as DependencyObject);
                var col = cell?.Column?.GetValue(OwnerColumnProperty) as ColumnBase ?? Up<DataGridColumnHeader>(e.OriginalSource as DependencyObject)?.Column?.GetValue(OwnerColumnProperty) as ColumnBase;
                var h = row == null ? DataControlBase.InvalidRowHandle : Handle(row.Item);
                if (row != null) FocusedRowHandle = h;
                e.Handled = OpenMenu(new GridCellMenuInfo { Column = col, Row = row == null ? null : new RowData { Row = row.Item, RowHandle = new RowHandle(h), IsFocused = true, View = this } }, Data);
            };
            footer.PreviewMouseRightButtonUp += (s, e) => e.Handled = OpenMenu(new GridTotalSummaryMenuInfo { Column = (e.OriginalSource as FrameworkElement)?.DataContext is GridSummaryItem si ? Grid?.Columns[si.FieldName] : null }, footer);
        }

        internal object AddingItem => ((IEditableCollectionView)Data.Items).CurrentAddItem;
        int Handle(object item) => item == CollectionView.NewItemPlaceholder || item == null || Grid == null ? DataControlBase.InvalidRowHandle
            : ReferenceEquals(item, AddingItem) ? DataControlBase.NewItemRowHandle : Grid.IndexOf(item) is int i && i >= 0 ? i : DataControlBase.InvalidRowHandle;

        // Group rows show "Column: value (count)", or the GroupValueTemplate with the group value as Value.
        DataTemplate GroupHeader()
        {
            var f = new FrameworkElementFactory(GroupValueTemplate == null ? typeof(TextBlock) : typeof(ContentPresenter));
            if (GroupValueTemplate == null) f.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            else f.SetValue(ContentPresenter.ContentTemplateProperty, GroupValueTemplate);
            f.SetBinding(GroupValueTemplate == null ? TextBlock.TextProperty : ContentPresenter.ContentProperty, new Binding() { Converter = new GroupTextConverter(this) });
            return new DataTemplate { VisualTree = f };
        }
        class GroupTextConverter : IValueConverter
        {
            readonly GridViewBase v;
            public GroupTextConverter(GridViewBase v) { this.v = v; }
            public object Convert(object value, Type t, object p, CultureInfo c)
            {
                if (!(value is CollectionViewGroup g)) return value;
                if (v.GroupValueTemplate != null) { var d = new EditGridCellData { RowData = new RowData { Row = First(g), View = v } }; d.Init(g.Name); return d; }
                var col = v.GroupedColumns.FirstOrDefault(x => g.Items.Count > 0 && !(g.Items[0] is CollectionViewGroup) && Equals(R.GetPath(g.Items[0], x.FieldName), g.Name)) ?? v.GroupedColumns.FirstOrDefault();
                return $"{col?.Header ?? col?.FieldName}: {v.Grid?.GroupText(col, g.Name) ?? g.Name} ({g.ItemCount})";
            }
            public object ConvertBack(object value, Type t, object p, CultureInfo c) => throw new NotSupportedException();
            static object First(CollectionViewGroup g) => g.Items.Count == 0 ? null : g.Items[0] is CollectionViewGroup s ? First(s) : g.Items[0];
        }

        internal override void Refresh()
        {
            var g = Grid;
            if (g == null) return;
            if (!Commit()) Data.CancelEdit();
            if (Data.ItemsSource != g.Source) Data.ItemsSource = g.Source;
            // Every mode but None maps to extended row selection, so Cell selects whole rows in
            // this stub. In DevExpress, Cell mode selects individual cells.
            Data.SelectionMode = g.SelectionMode == MultiSelectMode.None ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;
            // The WPF DataGrid keeps its new-item placeholder after the last row, so Top behaves
            // like Bottom here. DevExpress shows a Top new-item row above the data rows.
            Data.CanUserAddRows = NewItemRowPosition != NewItemRowPosition.None && AllowEditing;
            Data.ColumnWidth = AutoWidth ? new DataGridLength(1, DataGridLengthUnitType.Star) : DataGridLength.Auto;
            OnRefresh(Data);
            Data.GroupStyle.Clear();
            Data.GroupStyle.Add(new GroupStyle { HeaderTemplate = GroupHeader() });
            Data.Columns.Clear();
            foreach (var c in g.Columns) { c.Dg = null; ColumnChanged(c, true); }
            ApplySortAndGroups();
            g.UpdateTotalSummary();
            if (g.IsValidRowHandle(FocusedRowHandle)) ShowFocusedRow(); else MoveFirstRow();
        }

        // Ends a pending row edit; false when the row stays in edit (e.g. it is invalid).
        bool Commit()
        {
            IEditableCollectionView ev = Data.Items;
            if (ev.IsAddingNew || ev.IsEditingItem) Data.CommitEdit(DataGridEditingUnit.Row, true);
            return !(ev.IsAddingNew || ev.IsEditingItem);
        }
        protected virtual void OnRefresh(DataGrid dg) { }

        // Set while CellValueChanged is raised from inside the cell's commit: a refresh asked for then is recorded
        // (refreshAsked holds its commit flag) and done once, after the commit is over.
        bool inCellCommit;
        bool? refreshAsked;
        internal void RefreshRows(bool commit = true)
        {
            if (inCellCommit) { refreshAsked = refreshAsked == true || commit; return; }
            IEditableCollectionView ev = Data.Items;
            if (Data.ItemsSource == null || (commit ? !Commit() : ev.IsAddingNew || ev.IsEditingItem)) return;
            if (Data.Items.CanFilter && Grid != null) Data.Items.Filter = Grid.Filter;
            Data.Items.Refresh();
            syncing = true;
            var h = Grid == null ? DataControlBase.InvalidRowHandle : Grid.IndexOf(Data.SelectedItem);
            syncing = false;
            if (h != FocusedRowHandle) FocusedRowHandle = h < 0 ? DataControlBase.InvalidRowHandle : h;
        }

        internal void ApplySortAndGroups()
        {
            var g = Grid;
            if (g == null || Data.ItemsSource == null || !Commit()) return;
            var view = Data.Items;
            using (view.DeferRefresh())
            {
                view.GroupDescriptions?.Clear();
                if (view.CanGroup) foreach (var c in GroupedColumns) view.GroupDescriptions.Add(c.IsUnbound ? new PropertyGroupDescription(null, new UnboundConverter(g, c)) : new PropertyGroupDescription(c.FieldName));
                if (view.CanSort)
                {
                    view.SortDescriptions.Clear();
                    foreach (var c in GroupedColumns.Concat(g.Columns.Where(x => x.SortIndex >= 0 && x.GroupIndex < 0).OrderBy(x => x.SortIndex)).Where(x => !x.IsUnbound))
                        view.SortDescriptions.Add(new SortDescription(c.FieldName, c.SortOrder == ColumnSortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending));
                }
                if (view.CanFilter) view.Filter = g.Filter;
            }
        }

        // Creates (or updates) the DataGrid column that shows a GridColumn.
        internal void ColumnChanged(GridColumn c, bool rebuild)
        {
            var g = Grid;
            if (g == null || c == null || !g.Columns.Contains(c)) return;
            if (rebuild || c.Dg == null)
            {
                var old = c.Dg;
                c.Dg = CreateColumn(g, c);
                c.Dg.SetValue(OwnerColumnProperty, c);
                int i = old == null ? -1 : Data.Columns.IndexOf(old);
                if (i >= 0) Data.Columns[i] = c.Dg;
                else Data.Columns.Insert(Math.Min(Data.Columns.Count, g.Columns.Where(x => x.Dg != null && x != c).Count(x => g.Columns.IndexOf(x) < g.Columns.IndexOf(c))), c.Dg);
            }
            var d = c.Dg;
            d.Header = c.Header ?? c.FieldName;
            d.Visibility = c.Visible ? Visibility.Visible : Visibility.Collapsed;
            d.IsReadOnly = c.ReadOnly || (c.AllowEditing == DefaultBoolean.Default ? !AllowEditing : c.AllowEditing == DefaultBoolean.False);
            d.CanUserSort = c.AllowSorting != DefaultBoolean.False && !c.IsUnbound;
            d.CanUserResize = !c.FixedWidth;
            if (c.MinWidth > 0) d.MinWidth = c.MinWidth;
            if (!double.IsNaN(c.Width.Value)) d.Width = new DataGridLength(c.Width.Value, c.Width.IsStar ? DataGridLengthUnitType.Star : DataGridLengthUnitType.Pixel);
            if (c.HeaderToolTip != null) d.HeaderStyle = new Style(typeof(DataGridColumnHeader)) { Setters = { new Setter(ToolTipProperty, c.HeaderToolTip) } };
        }

        DataGridColumn CreateColumn(GridControl g, GridColumn c)
        {
            BindingBase bind = c.IsUnbound ? new Binding { Converter = new UnboundConverter(g, c), Mode = BindingMode.OneWay }
                : (BindingBase)new Binding(R.RowPath(c.FieldName) ?? "") { Mode = Writable(g, c.FieldName) ? BindingMode.TwoWay : BindingMode.OneWay, Converter = (c.Binding as Binding)?.Converter };
            if (c.CellTemplate != null || c.CellTemplateSelector != null) return new DataGridTemplateColumn { CellTemplate = CellTemplate(c) };
            var s = c.EditSettings;
            if (s is ComboBoxEditSettings cs)
            {
                var cc = new DataGridComboBoxColumn { ItemsSource = cs.ItemsSource as IEnumerable, DisplayMemberPath = cs.DisplayMember, SelectedValuePath = cs.ValueMember };
                if (cs.Items.Count > 0) cc.ItemsSource = cs.Items;
                if (string.IsNullOrEmpty(cs.ValueMember)) cc.SelectedItemBinding = bind; else cc.SelectedValueBinding = bind;
                return cc;
            }
            var pt = PropType(g, c.FieldName);
            if (s is CheckEditSettings || c.UnboundType == UnboundColumnType.Boolean || s == null && (pt == typeof(bool) || pt == typeof(bool?)))
                return new DataGridCheckBoxColumn { Binding = bind };
            if (bind is Binding b)
            {
                var f = s is TextEditSettings ts ? ts.DisplayFormat ?? (ts.MaskUseAsDisplayFormat ? ts.Mask : null)
                    : s is DateEditSettings ds ? ds.DisplayFormat ?? (ds.MaskUseAsDisplayFormat ? ds.Mask : null) : null;
                if (!string.IsNullOrEmpty(f)) b.StringFormat = f.Contains("{") ? f : "{0:" + f + "}";
            }
            return new DataGridTextColumn { Binding = bind };
        }

        static Type PropType(GridControl g, string path)
        {
            path = R.RowPath(path);
            if (g.List is System.Data.DataView dv && path != null) return dv.Table.Columns[path]?.DataType;
            var t = g.ItemType;
            if (t == null || string.IsNullOrEmpty(path)) return null;
            foreach (var p in path.Split('.')) { t = t?.GetProperty(p)?.PropertyType; }
            return t;
        }
        static bool Writable(GridControl g, string path)
        {
            var t = g.ItemType;
            path = R.RowPath(path);
            if (string.IsNullOrEmpty(path)) return false;
            if (t == null || t == typeof(System.Data.DataRowView)) return true;
            var parts = path.Split('.');
            for (int i = 0; i < parts.Length - 1; i++) t = t?.GetProperty(parts[i])?.PropertyType;
            var pi = t?.GetProperty(parts.Last());
            return pi == null || pi.CanWrite && pi.GetSetMethod() != null;
        }

        // The cell template gets an EditGridCellData (RowData.Row, Value) like the real grid; an editor named
        // PART_Editor in it edits the cell value.
        DataTemplate CellTemplate(GridColumn c)
        {
            var f = new FrameworkElementFactory(typeof(ContentPresenter));
            f.SetBinding(ContentPresenter.ContentProperty, new Binding { Converter = new CellDataConverter(this, c) });
            f.SetValue(ContentPresenter.ContentTemplateProperty, c.CellTemplate);
            if (c.CellTemplateSelector != null) f.SetValue(ContentPresenter.ContentTemplateSelectorProperty, c.CellTemplateSelector);
            f.AddHandler(LoadedEvent, new RoutedEventHandler((s, e) =>
            {
                var cp = (ContentPresenter)s;
                if (cp.ContentTemplate?.FindName("PART_Editor", cp) is BaseEdit ed && cp.Content is EditGridCellData cd)
                {
                    // The value typed is posted to the cell once, when the editor is left (Enter, or the focus goes elsewhere).
                    ed.SetBinding(BaseEdit.EditValueProperty, new Binding("Value") { Source = cd, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.Explicit });
                    ed.GotKeyboardFocus += (s2, e2) => { ActiveEditor = ed; FocusedRowHandle = Handle(cd.Row); };
                    ed.IsKeyboardFocusWithinChanged += (s2, e2) => { if (!(bool)e2.NewValue) PostEditor(ed); };
                    ed.KeyDown += (s2, e2) => { if (e2.Key == Key.Enter) PostEditor(ed); };
                }
            }));
            return new DataTemplate { VisualTree = f };
        }

        class CellDataConverter : IValueConverter
        {
            readonly GridViewBase v; readonly GridColumn c;
            public CellDataConverter(GridViewBase v, GridColumn c) { this.v = v; this.c = c; }
            public object Convert(object row, Type t, object p, CultureInfo ci)
            {
                var h = v.Handle(row);
                var d = new EditGridCellData { Column = c, RowData = new RowData { Row = row, RowHandle = new RowHandle(h), View = v, IsFocused = h == v.FocusedRowHandle } };
                d.Init(v.Grid?.Value(row, h, c, c.FieldName));
                return d;
            }
            public object ConvertBack(object value, Type t, object p, CultureInfo ci) => throw new NotSupportedException();
        }

        class UnboundConverter : IValueConverter
        {
            readonly GridControl g; readonly GridColumn c;
            public UnboundConverter(GridControl g, GridColumn c) { this.g = g; this.c = c; }
            public object Convert(object row, Type t, object p, CultureInfo ci) => row == null || row == CollectionView.NewItemPlaceholder ? null : g.RaiseUnbound(c, g.IndexOf(row), true, null);
            public object ConvertBack(object value, Type t, object p, CultureInfo ci) => throw new NotSupportedException();
        }

        // A value written by a cell template editor.
        internal void PostCellValue(EditGridCellData d, object old)
        {
            var c = (GridColumn)d.Column;
            var h = Handle(d.Row);
            var a = new GridCellValidationEventArgs(d.Value, d.Row, h, c, this);
            if (!c.RaiseValidate(a)) return;
            if (c.IsUnbound) Grid.RaiseUnbound(c, h, false, d.Value); else R.SetPath(d.Row, c.FieldName, d.Value);
            RaiseCellValueChanged(new CellValueChangedEventArgs(null, this, h, c, d.Value, old));
        }
        // Posts a cell template editor's value (ActiveEditor: the one last edited, as leaving it does).
        static void PostEditor(FrameworkElement ed) => (ed as BaseEdit)?.GetBindingExpression(BaseEdit.EditValueProperty)?.UpdateSource();

        void RaiseCellValueChanged(CellValueChangedEventArgs a)
        {
            if (inCellCommit) { CellValueChanged?.Invoke(this, a); return; }
            inCellCommit = true;
            try { CellValueChanged?.Invoke(this, a); }
            finally
            {
                inCellCommit = false;
                if (refreshAsked is bool commit) { refreshAsked = null; Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => RefreshRows(commit))); }
            }
        }

        void OnCellEditEnding(object s, DataGridCellEditEndingEventArgs e)
        {
            var c = e.Column.GetValue(OwnerColumnProperty) as GridColumn;
            if (e.EditAction != DataGridEditAction.Commit || c == null || Grid == null) return;
            var row = e.Row.Item;
            var h = Handle(row);
            var old = Grid.Value(row, h, c, c.FieldName);
            object v = e.EditingElement is TextBox tb ? (object)tb.Text : e.EditingElement is CheckBox cb ? cb.IsChecked
                : e.EditingElement is ComboBox co ? (string.IsNullOrEmpty(co.SelectedValuePath) ? co.SelectedItem : co.SelectedValue) : old;
            if (v is string str) v = R.ChangeType(str, old?.GetType() ?? PropType(Grid, c.FieldName));
            CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(null, this, h, c, v, old));
            var a = new GridCellValidationEventArgs(v, row, h, c, this);
            if (!c.RaiseValidate(a))
            {
                e.Cancel = true;
                if (e.EditingElement is Control ec) { ec.ToolTip = a.ErrorContent; ec.BorderBrush = Brushes.Red; }
                return;
            }
            // The value is posted and CellValueChanged raised at once, as the real grid does, so a save that commits the cell
            // has the value and its handlers before it goes on; a converted value, or one the property can't take, is left to the binding.
            if (c.IsUnbound) Grid.RaiseUnbound(c, h, false, v);
            else if (Writable(Grid, c.FieldName) && (c.Binding as Binding)?.Converter == null)
                try { R.SetPath(row, c.FieldName, v); } catch (Exception x) when (x is ArgumentException || x is System.Reflection.TargetInvocationException) { return; }
            RaiseCellValueChanged(new CellValueChangedEventArgs(null, this, h, c, Grid.Value(row, h, c, c.FieldName), old));
            Grid.UpdateTotalSummary();
        }

        void OnRowEditEnding(object s, DataGridRowEditEndingEventArgs e)
        {
            var h = Handle(e.Row.Item);
            if (e.EditAction == DataGridEditAction.Cancel) { RowCanceled?.Invoke(this, new RowEventArgs(null, this, h)); return; }
            var a = new GridRowValidationEventArgs(e.Row.Item, e.Row.Item, h, this);
            ValidateRow?.Invoke(this, a);
            ValidationError = a.IsValid ? null : new RowValidationError { ErrorContent = a.ErrorContent, ErrorType = a.ErrorType };
            if (!a.IsValid)
            {
                var x = new InvalidRowExceptionEventArgs(this, h, Convert.ToString(a.ErrorContent));
                InvalidRowException?.Invoke(this, x);
                if (x.ExceptionMode == ExceptionMode.Ignore) { Dispatcher.BeginInvoke(new Action(() => Data.CancelEdit(DataGridEditingUnit.Row))); return; }
                e.Cancel = true;
                if (x.ExceptionMode == ExceptionMode.DisplayError) MessageBox.Show(x.ErrorText, x.WindowCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                else if (x.ExceptionMode == ExceptionMode.ThrowException) throw new InvalidOperationException(x.ErrorText);
                return;
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Grid?.Invalidate();
                syncing = true; FocusedRowHandle = Handle(Data.SelectedItem); syncing = false;
                RowUpdated?.Invoke(this, new RowEventArgs(null, this, Handle(e.Row.Item)));
            }));
        }

        protected override void ShowFocusedRow()
        {
            if (syncing || Grid == null) return;
            syncing = true;
            var item = Grid.GetRow(FocusedRowHandle);
            Data.SelectedItem = item;
            if (item != null) { Data.CurrentItem = item; if (Data.IsLoaded) Data.ScrollIntoView(item); }
            syncing = false;
        }

        protected override int NeighbourHandle(int handle, int step)
        {
            var items = Data.Items.Cast<object>().Where(x => x != CollectionView.NewItemPlaceholder).ToList();
            var i = handle == DataControlBase.InvalidRowHandle ? (step > 0 ? 0 : items.Count - 1) : items.IndexOf(Grid?.GetRow(handle)) + step;
            return i >= 0 && i < items.Count && Grid != null ? Grid.IndexOf(items[i]) : DataControlBase.InvalidRowHandle;
        }

        public override void CloseEditor() { PostEditor(ActiveEditor); Data.CommitEdit(DataGridEditingUnit.Cell, true); }
        /// <summary>Ends the cell and row being edited; false when the row stays in edit.</summary>
        public bool CommitEditing() { PostEditor(ActiveEditor); return Commit(); }
        /// <summary>Adds a new row, as the new-item row does (its handle is NewItemRowHandle until it is committed), and focuses it.</summary>
        public void AddNewRow()
        {
            IEditableCollectionView ev = Data.Items;
            if (!Commit() || !ev.CanAddNew) return;
            var item = ev.AddNew();
            InitNewRow?.Invoke(this, new InitNewRowEventArgs(this, DataControlBase.NewItemRowHandle));
            FocusedRowHandle = DataControlBase.NewItemRowHandle;
            var col = Data.Columns.FirstOrDefault(c => c.Visibility == Visibility.Visible && !c.IsReadOnly);
            if (col != null) Data.CurrentCell = new DataGridCellInfo(item, col);
        }
        public void CancelRowEdit() => Data.CancelEdit(DataGridEditingUnit.Row);
        public override void ShowEditor() => Data.BeginEdit();
        public override void BestFitColumns() { foreach (var c in Data.Columns) c.Width = DataGridLength.Auto; }

        internal void ShowSummaries()
        {
            var g = Grid;
            footer.Children.Clear();
            footer.Visibility = ShowTotalSummary && g != null && g.TotalSummary.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            if (footer.Visibility != Visibility.Visible) return;
            foreach (var s in g.TotalSummary)
            {
                var f = string.IsNullOrEmpty(s.DisplayFormat) ? "{0}" : s.DisplayFormat;
                var col = g.Columns[s.ShowInColumn ?? s.FieldName];
                string text;
                try { text = string.Format(f.Contains("{") ? f : "{0:" + f + "}", s.Value); } catch (FormatException) { text = Convert.ToString(s.Value); }
                footer.Children.Add(new TextBlock { Text = $"{col?.Header ?? s.FieldName}: {text}", Margin = new Thickness(4, 2, 12, 2), DataContext = s });
            }
        }
    }

    public class TableView : GridViewBase
    {
        public static readonly DependencyProperty RowDetailsTemplateProperty = R.Reg<TableView, DataTemplate>("RowDetailsTemplate", null, (d, e) => d.Refresh());
        public DataTemplate RowDetailsTemplate { get => (DataTemplate)GetValue(RowDetailsTemplateProperty); set => SetValue(RowDetailsTemplateProperty, value); }
        public DataGridRowDetailsVisibilityMode RowDetailsVisibilityMode { get; set; } = DataGridRowDetailsVisibilityMode.VisibleWhenSelected;
        /// <summary>
        /// RowStyle and DataRowTemplate are stored but never handed to the DataGrid in this stub,
        /// whereas DevExpress applies them to every data row.
        /// </summary>
        public Style RowStyle { get; set; }
        public DataTemplate DataRowTemplate { get; set; }
        protected override void OnRefresh(DataGrid dg)
        {
            dg.RowDetailsTemplate = RowDetailsTemplate;
            dg.RowDetailsVisibilityMode = RowDetailsVisibilityMode;
        }
    }

    public class TreeListNodeEventArgs : RoutedEventArgs
    {
        public TreeListNodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
    }
    public delegate void TreeListNodeEventHandler(object sender, TreeListNodeEventArgs e);

    public class TreeListNode : TreeList.TreeListNodeBase
    {
        internal TreeListView View;
        bool? isChecked = false;
        public TreeListNode ParentNode { get; internal set; }
        public ObservableCollection<TreeListNode> Nodes { get; } = new ObservableCollection<TreeListNode>();
        public string Text => Convert.ToString(R.GetPath(Content, View?.Grid?.Columns.FirstOrDefault()?.FieldName));
        public bool? IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
                if (View == null) return;
                View.NodeChecked(this);
                if (View.AllowRecursiveNodeChecking && value != null) foreach (var n in Nodes) n.IsChecked = value;
                if (View.AllowRecursiveNodeChecking && ParentNode != null)
                {
                    var states = ParentNode.Nodes.Select(x => x.IsChecked).Distinct().ToList();
                    ParentNode.IsCheckedFromChild(states.Count == 1 ? states[0] : null);
                }
            }
        }
        void IsCheckedFromChild(bool? v) { if (isChecked == v) return; isChecked = v; OnPropertyChanged(nameof(IsChecked)); View.NodeChecked(this); }
    }

    // Tree list: rows linked by KeyFieldName/ParentFieldName, shown in a WPF TreeView.
    public class TreeListView : DataViewBase
    {
        readonly TreeView tree = new TreeView();
        public string KeyFieldName { get; set; }
        public string ParentFieldName { get; set; }
        public bool ShowCheckboxes { get; set; }
        public bool AllowRecursiveNodeChecking { get; set; }
        public ObservableCollection<TreeListNode> Nodes { get; } = new ObservableCollection<TreeListNode>();
        public event TreeListNodeEventHandler NodeCheckStateChanged;

        public TreeListView()
        {
            tree.ItemsSource = Nodes;
            tree.SelectedItemChanged += (s, e) => { if (Grid != null) FocusedRowHandle = Grid.IndexOf((e.NewValue as TreeListNode)?.Content) is int i && i >= 0 ? i : DataControlBase.InvalidRowHandle; };
            Host(tree);
        }

        internal void NodeChecked(TreeListNode n) => NodeCheckStateChanged?.Invoke(this, new TreeListNodeEventArgs(n));

        internal override void Refresh()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            if (ShowCheckboxes)
            {
                var cb = new FrameworkElementFactory(typeof(CheckBox));
                cb.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsChecked") { Mode = BindingMode.TwoWay });
                cb.SetValue(ToggleButton.IsThreeStateProperty, false);
                panel.AppendChild(cb);
            }
            // Each node shows only the text of the first column's field, through
            // TreeListNode.Text. DevExpress's TreeListView shows every visible column for each
            // node.
            var tb = new FrameworkElementFactory(typeof(TextBlock));
            tb.SetBinding(TextBlock.TextProperty, new Binding("Text"));
            panel.AppendChild(tb);
            tree.ItemTemplate = new HierarchicalDataTemplate { ItemsSource = new Binding("Nodes"), VisualTree = panel };
            Nodes.Clear();
            // The tree is rebuilt only when Refresh runs, for instance on an ItemsSource or
            // Columns change. Items added to or removed from the source collection therefore stay
            // out of the tree until then, unlike in DevExpress, which updates its nodes on
            // collection notifications.
            var rows = Grid?.List.Cast<object>().ToList() ?? new List<object>();
            var nodes = rows.Select(r => new TreeListNode { Content = r, View = this }).ToList();
            var byKey = new Dictionary<object, TreeListNode>();
            foreach (var n in nodes) { var k = R.GetPath(n.Content, KeyFieldName); if (k != null && !byKey.ContainsKey(k)) byKey[k] = n; }
            foreach (var n in nodes)
            {
                var p = R.GetPath(n.Content, ParentFieldName);
                if (p != null && byKey.TryGetValue(p, out var parent) && parent != n) { n.ParentNode = parent; parent.Nodes.Add(n); }
                else Nodes.Add(n);
            }
        }
        /// <summary>
        /// The body is empty, so focusing a row from code does not select or scroll to its node in
        /// this stub. DevExpress focuses the matching node and brings it into view.
        /// </summary>
        protected override void ShowFocusedRow() { }
    }
}

namespace DevExpress.Xpf.Grid.TreeList
{
    public class TreeListNodeBase : INotifyPropertyChanged
    {
        object content;
        public object Content { get => content; set { content = value; OnPropertyChanged(nameof(Content)); } }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    // Editor settings of grid columns: the grid picks a DataGrid column kind and format from them.
    public abstract class BaseEditSettings : FrameworkContentElement
    {
        protected void Changed() { if (Parent is Grid.ColumnBase c) c.Changed(true); }
        public string DisplayFormat { get; set; }
        /// <summary>
        /// HorizontalContentAlignment is never read in this stub, whereas DevExpress aligns the
        /// cell's content by it.
        /// </summary>
        public HorizontalAlignment HorizontalContentAlignment { get; set; }
    }
    public class TextEditSettings : BaseEditSettings
    {
        public static readonly DependencyProperty MaskProperty = R.Reg<TextEditSettings, string>("Mask", null, (d, e) => d.Changed());
        public string Mask { get => (string)GetValue(MaskProperty); set => SetValue(MaskProperty, value); }
        /// <summary>
        /// MaskType is ignored, and Mask only serves as a display format when
        /// MaskUseAsDisplayFormat is set. In DevExpress, the mask also restricts what can be typed
        /// into the cell.
        /// </summary>
        public MaskType MaskType { get; set; }
        public bool MaskUseAsDisplayFormat { get; set; }
    }
    public class DateEditSettings : TextEditSettings { }
    public class SpinEditSettings : TextEditSettings
    {
        public decimal Increment { get; set; } = 1;
        public bool IsFloatValue { get; set; } = true;
        public decimal MinValue { get; set; }
        /// <summary>
        /// Spin columns become plain text columns here, so Increment, MinValue and MaxValue are
        /// stored but never applied. DevExpress's spin editor steps by Increment and keeps the
        /// value within the range.
        /// </summary>
        public decimal MaxValue { get; set; }
    }
    public class CheckEditSettings : BaseEditSettings { }
    [ContentProperty("Items")]
    public class ComboBoxEditSettings : BaseEditSettings
    {
        public static readonly DependencyProperty ItemsSourceProperty = R.Reg<ComboBoxEditSettings, object>("ItemsSource", null, (d, e) => d.Changed());
        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        public string SeparatorString { get; set; }
        public bool IsTextEditable { get; set; }
        public BaseEditStyleSettings StyleSettings { get; set; }
        public IValueConverter DisplayTextConverter { get; set; }
        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();
    }
}
