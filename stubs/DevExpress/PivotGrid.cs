// Stand-in for the DevExpress WPF pivot grid (DevExpress.Xpf.PivotGrid): groups DataSource by the row and
// column fields, sums the data fields and shows the table in a plain WPF Grid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Core.ConditionalFormatting;
using DevExpress.Xpf.PivotGrid.Internal;
using R = DevExpress.AUtil;
using DPoint = System.Drawing.Point;

namespace DevExpress.Xpf.PivotGrid
{
    public enum FieldArea { RowArea, ColumnArea, FilterArea, DataArea }
    [Flags] public enum FieldAllowedAreas { None = 0, RowArea = 1, ColumnArea = 2, FilterArea = 4, DataArea = 8, All = 15 }
    public enum FieldSortMode { Default, Value, DisplayText, Custom, None }
    public enum FieldUnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }

    public class PivotGridField : FrameworkContentElement
    {
        public static readonly DependencyProperty VisibleProperty = R.Reg<PivotGridField, bool>("Visible", true, (d, e) => d.Owner?.Queue(true));
        public static readonly DependencyProperty AreaProperty = R.Reg<PivotGridField, FieldArea>("Area", FieldArea.FilterArea, (d, e) => d.Owner?.Queue(true));
        public PivotGridField() { }
        public PivotGridField(string fieldName, FieldArea area) { FieldName = fieldName; Area = area; }
        public bool Visible { get => (bool)GetValue(VisibleProperty); set => SetValue(VisibleProperty, value); }
        public FieldArea Area { get => (FieldArea)GetValue(AreaProperty); set => SetValue(AreaProperty, value); }
        public int AreaIndex { get; set; } = -1;
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public FieldSortMode SortMode { get; set; }
        public DataTemplate CellTemplate { get; set; }
        public FieldUnboundColumnType UnboundType { get; set; }
        public string UnboundFieldName { get; set; }
        /// <summary>
        /// AllowedAreas, AllowExpand, AllowDrag and ShowTotals are only stored here. This stub has
        /// no draggable field headers, no expand or collapse and no per-level subtotals, unlike
        /// DevExpress.
        /// </summary>
        public FieldAllowedAreas AllowedAreas { get; set; } = FieldAllowedAreas.All;
        public bool AllowExpand { get; set; } = true;
        public bool AllowDrag { get; set; } = true;
        public bool ShowTotals { get; set; } = true;
        public double Width { get => width; set { width = value; Owner?.Queue(false); } }
        double width = 80;
        internal PivotGridControl Owner;
        internal bool IsUnbound => UnboundType != FieldUnboundColumnType.Bound;
    }

    public class PivotGridFieldCollection : ObservableCollection<PivotGridField>
    {
        public PivotGridField this[string fieldName] => this.FirstOrDefault(x => x.FieldName == fieldName) ?? this.FirstOrDefault(x => x.Name == fieldName);
    }

    // Colour scale applied to the cells of one data field (MeasureName) between MinValue and MaxValue.
    public class ColorScaleFormatCondition : DependencyObject
    {
        public ColorScaleFormat Format { get; set; }
        /// <summary>
        /// ApplyToSpecificLevel, ColumnName and RowName are never read in this stub. CellBrush
        /// matches only MeasureName and colours every non-total cell of that data field, whereas
        /// DevExpress can limit a condition to one row and column level.
        /// </summary>
        public bool ApplyToSpecificLevel { get; set; }
        public string ColumnName { get; set; }
        public string RowName { get; set; }
        public string MeasureName { get; set; }
        public object MinValue { get; set; }
        public object MaxValue { get; set; }
    }

    public class PivotCellBaseEventArgs : RoutedEventArgs
    {
        internal PivotCellBaseEventArgs(PivotGridControl g, int column, int row) { Grid = g; ColumnIndex = column; RowIndex = row; }
        internal readonly PivotGridControl Grid;
        public int ColumnIndex { get; }
        public int RowIndex { get; }
        public object Value => Grid.GetCellValue(ColumnIndex, RowIndex);
        public PivotGridField DataField => Grid.DataFieldAt(ColumnIndex);
        public PivotGridField RowField => Grid.RowFields.LastOrDefault();
        public PivotGridField[] GetRowFields() => Grid.RowFields.ToArray();
        public object GetFieldValue(PivotGridField field) => Grid.GetFieldValue(field, Grid.RowFields.Contains(field) ? RowIndex : ColumnIndex);
        public object GetCellValue(int columnIndex, int rowIndex) => Grid.GetCellValue(columnIndex, rowIndex);
    }
    public class PivotCellEventArgs : PivotCellBaseEventArgs
    {
        internal PivotCellEventArgs(PivotGridControl g, int column, int row) : base(g, column, row) { }
    }
    public delegate void PivotCellEventHandler(object sender, PivotCellEventArgs e);

    public class PivotFieldDisplayTextEventArgs : RoutedEventArgs
    {
        internal PivotGridControl Grid;
        public PivotGridField Field { get; internal set; }
        public object Value { get; internal set; }
        public int FieldIndex { get; internal set; } = -1;
        public string DisplayText { get; set; }
        public object GetFieldValue(PivotGridField field, int index) => Grid.GetFieldValue(field, index);
    }
    public delegate void PivotFieldDisplayTextEventHandler(object sender, PivotFieldDisplayTextEventArgs e);

    public class PivotCustomFieldSortEventArgs : RoutedEventArgs
    {
        internal PivotGridControl Grid;
        public PivotGridField Field { get; internal set; }
        public object Value1 { get; internal set; }
        public object Value2 { get; internal set; }
        public int ListSourceRowIndex1 { get; internal set; }
        public int ListSourceRowIndex2 { get; internal set; }
        public int Result { get; set; }
        public object GetListSourceColumnValue(int listSourceRowIndex, string fieldName) => R.GetPath(Grid.Rows[listSourceRowIndex], fieldName);
    }
    public delegate void PivotCustomFieldSortEventHandler(object sender, PivotCustomFieldSortEventArgs e);

    public class PivotCustomFieldDataEventArgs : RoutedEventArgs
    {
        internal PivotGridControl Grid;
        public PivotGridField Field { get; internal set; }
        public int ListSourceRowIndex { get; internal set; }
        public object Value { get; set; }
        public object GetListSourceColumnValue(string fieldName) => R.GetPath(Grid.Rows[ListSourceRowIndex], fieldName);
        public object GetListSourceColumnValue(int listSourceRowIndex, string fieldName) => R.GetPath(Grid.Rows[listSourceRowIndex], fieldName);
    }
    public delegate void PivotCustomFieldDataEventHandler(object sender, PivotCustomFieldDataEventArgs e);

    public class PivotMultiSelection { public List<DPoint> SelectedCells { get; } = new List<DPoint>(); }

    public class PivotGridControl : Control
    {
        public static readonly DependencyProperty DataSourceProperty = R.Reg<PivotGridControl, object>("DataSource", null, (d, e) => d.ReloadData());
        public static readonly DependencyProperty CellTemplateProperty = R.Reg<PivotGridControl, DataTemplate>("CellTemplate", null, (d, e) => d.Queue(false));
        public object DataSource { get => GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public DataTemplate CellTemplate { get => (DataTemplate)GetValue(CellTemplateProperty); set => SetValue(CellTemplateProperty, value); }
        public PivotGridFieldCollection Fields { get; } = new PivotGridFieldCollection();
        public PivotMultiSelection MultiSelection { get; } = new PivotMultiSelection();

        public event PivotCellEventHandler CellClick, CellDoubleClick;
        public event RoutedEventHandler CellSelectionChanged, FocusedCellChanged;
        public event PivotCustomFieldSortEventHandler CustomFieldSort;
        public event PivotCustomFieldDataEventHandler CustomUnboundFieldData;
        public event PivotFieldDisplayTextEventHandler FieldValueDisplayText;

        const double RowHeight = 22;
        readonly ScrollableCellsAreaPresenter scroll = new ScrollableCellsAreaPresenter { Name = "PART_Cells", HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Focusable = false };
        readonly List<ColorScaleFormatCondition> formats = new List<ColorScaleFormatCondition>();
        internal IList Rows = new List<object>();
        internal List<PivotGridField> RowFields = new List<PivotGridField>(), ColumnFields = new List<PivotGridField>(), DataFields = new List<PivotGridField>();
        List<object[]> rowKeys = new List<object[]>(), colKeys = new List<object[]>();
        Dictionary<(int, int), decimal?> cells = new Dictionary<(int, int), decimal?>();
        readonly Dictionary<DPoint, ScrollableAreaCell> cellElements = new Dictionary<DPoint, ScrollableAreaCell>();
        DPoint focused;
        bool queued, queuedReload;

        // Coalesces the reloads that field changes ask for into one, after the current work.
        internal void Queue(bool reload)
        {
            queuedReload |= reload;
            if (queued) return;
            queued = true;
            Dispatcher.BeginInvoke(new Action(() => { if (!queued) return; if (queuedReload) ReloadData(); else Render(); }), System.Windows.Threading.DispatcherPriority.DataBind);
        }

        public PivotGridControl()
        {
            Focusable = true;
            AddVisualChild(scroll);
            Fields.CollectionChanged += (s, e) =>
            {
                foreach (PivotGridField f in e.OldItems ?? new PivotGridField[0]) { f.Owner = null; RemoveLogicalChild(f); }
                foreach (PivotGridField f in e.NewItems ?? new PivotGridField[0]) { f.Owner = this; AddLogicalChild(f); }
                Queue(true);
            };
        }
        protected override int VisualChildrenCount => 1;
        protected override Visual GetVisualChild(int index) => scroll;
        protected override Size MeasureOverride(Size s) { scroll.Measure(s); return scroll.DesiredSize; }
        protected override Size ArrangeOverride(Size s) { scroll.Arrange(new Rect(s)); return s; }

        public DPoint FocusedCell
        {
            get => focused;
            set { if (focused == value) return; focused = value; ShowSelection(); FocusedCellChanged?.Invoke(this, new RoutedEventArgs()); }
        }
        public DPoint LeftTopCoord => new DPoint((int)(scroll.HorizontalOffset / ColumnWidth), (int)(scroll.VerticalOffset / RowHeight));
        public void ScrollTo(DPoint p) { scroll.ScrollToHorizontalOffset(Math.Max(0, p.X) * ColumnWidth); scroll.ScrollToVerticalOffset(Math.Max(0, p.Y) * RowHeight); }
        double ColumnWidth => DataFields.Count > 0 ? DataFields.Average(x => x.Width) : 80;

        int DataCount => Math.Max(1, DataFields.Count);
        int ColumnCount => (colKeys.Count + (ColumnFields.Count > 0 ? 1 : 0)) * DataCount;
        int RowCount => rowKeys.Count + (RowFields.Count > 0 ? 1 : 0);
        bool IsTotal(int col, int row) => ColumnFields.Count > 0 && col / DataCount >= colKeys.Count || RowFields.Count > 0 && row >= rowKeys.Count;

        public void AddFormatCondition(ColorScaleFormatCondition c) { formats.Add(c); Queue(false); }
        public void RefreshData() => ReloadData();

        object FieldValue(PivotGridField f, int i)
        {
            if (!f.IsUnbound) return R.GetPath(Rows[i], f.FieldName);
            var a = new PivotCustomFieldDataEventArgs { Grid = this, Field = f, ListSourceRowIndex = i };
            CustomUnboundFieldData?.Invoke(this, a);
            return a.Value;
        }

        // Groups the records by row/column field values and sums the data fields.
        public void ReloadData()
        {
            Rows = R.AsList(DataSource) ?? new List<object>();
            // Fields in FilterArea are left out of the layout, and no record is filtered by them
            // in this stub, unlike DevExpress, where a field's filter values narrow the data.
            List<PivotGridField> area(FieldArea a) => Fields.Where(f => f.Visible && f.Area == a).OrderBy(f => f.AreaIndex < 0 ? int.MaxValue : f.AreaIndex).ToList();
            RowFields = area(FieldArea.RowArea); ColumnFields = area(FieldArea.ColumnArea); DataFields = area(FieldArea.DataArea);
            var rk = new Dictionary<string, (object[] key, int first)>();
            var ck = new Dictionary<string, (object[] key, int first)>();
            var recs = new List<(string r, string c, int i)>();
            for (int i = 0; i < Rows.Count; i++)
            {
                var r = RowFields.Select(f => FieldValue(f, i)).ToArray();
                var c = ColumnFields.Select(f => FieldValue(f, i)).ToArray();
                string rs = KeyText(r), cs = KeyText(c);
                if (!rk.ContainsKey(rs)) rk[rs] = (r, i);
                if (!ck.ContainsKey(cs)) ck[cs] = (c, i);
                recs.Add((rs, cs, i));
            }
            var rowList = Sort(rk.Values.ToList(), RowFields);
            var colList = Sort(ck.Values.ToList(), ColumnFields);
            rowKeys = rowList.Select(x => x.key).ToList();
            colKeys = colList.Select(x => x.key).ToList();
            var rIndex = rowList.Select((x, n) => (KeyText(x.key), n)).ToDictionary(x => x.Item1, x => x.n);
            var cIndex = colList.Select((x, n) => (KeyText(x.key), n)).ToDictionary(x => x.Item1, x => x.n);
            cells = new Dictionary<(int, int), decimal?>();
            int totalRow = RowFields.Count > 0 ? rowKeys.Count : -1, totalCol = ColumnFields.Count > 0 ? colKeys.Count : -1;
            foreach (var (r, c, i) in recs)
                for (int d = 0; d < DataFields.Count; d++)
                {
                    var v = FieldValue(DataFields[d], i);
                    if (v == null) continue;
                    decimal n;
                    // Data values are always summed here, with true as 1, false as 0 and any value
                    // Convert.ToDecimal rejects as 1. This stub has no summary type, while
                    // DevExpress data fields can also give counts, averages and other summaries.
                    try { n = v is bool b ? (b ? 1 : 0) : Convert.ToDecimal(v); } catch { n = 1; }
                    foreach (var row in new[] { rIndex[r], totalRow }.Distinct())
                        foreach (var col in new[] { cIndex[c], totalCol }.Distinct())
                            if (row >= 0 && col >= 0) Add(col * DataCount + d, row, n);
                }
            Render();
        }
        void Add(int col, int row, decimal n) => cells[(col, row)] = (cells.TryGetValue((col, row), out var o) ? o ?? 0 : 0) + n;
        static string KeyText(object[] k) => string.Join("\u0001", k.Select(x => x == null ? "\u0002" : x.GetHashCode() + ":" + x));

        List<(object[] key, int first)> Sort(List<(object[] key, int first)> keys, List<PivotGridField> fields)
        {
            keys.Sort((a, b) =>
            {
                for (int i = 0; i < fields.Count; i++)
                {
                    int r;
                    // SortMode.Value and SortMode.DisplayText both fall through to Compare on the
                    // raw key values, while DevExpress orders DisplayText mode by the text shown.
                    if (fields[i].SortMode == FieldSortMode.Custom && CustomFieldSort != null)
                    {
                        var e = new PivotCustomFieldSortEventArgs { Grid = this, Field = fields[i], Value1 = a.key[i], Value2 = b.key[i], ListSourceRowIndex1 = a.first, ListSourceRowIndex2 = b.first };
                        CustomFieldSort(this, e);
                        r = e.Handled ? e.Result : Compare(a.key[i], b.key[i]);
                    }
                    else r = Compare(a.key[i], b.key[i]);
                    if (r != 0) return r;
                }
                return 0;
            });
            return keys;
        }
        static int Compare(object a, object b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (a is IComparable ca && a.GetType() == b.GetType()) return ca.CompareTo(b);
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }

        internal PivotGridField DataFieldAt(int col) => DataFields.Count == 0 ? null : DataFields[Math.Abs(col) % DataCount];
        public object GetCellValue(int columnIndex, int rowIndex) => cells.TryGetValue((columnIndex, rowIndex), out var v) ? v : null;
        public object GetFieldValue(PivotGridField field, int index)
        {
            int i = RowFields.IndexOf(field);
            if (i >= 0) return index >= 0 && index < rowKeys.Count ? rowKeys[index][i] : null;
            i = ColumnFields.IndexOf(field);
            var c = index / DataCount;
            return i >= 0 && index >= 0 && c < colKeys.Count ? colKeys[c][i] : null;
        }
        public PivotCellBaseEventArgs GetCellInfo(int columnIndex, int rowIndex) => columnIndex < 0 || rowIndex < 0 || rowIndex >= RowCount ? null : new PivotCellBaseEventArgs(this, columnIndex, rowIndex);
        public PivotCellBaseEventArgs GetFocusedCellInfo() => GetCellInfo(focused.X, focused.Y);

        string ValueText(PivotGridField f, object v, int index)
        {
            var a = new PivotFieldDisplayTextEventArgs { Grid = this, Field = f, Value = v, FieldIndex = index, DisplayText = Convert.ToString(v) };
            FieldValueDisplayText?.Invoke(this, a);
            return a.DisplayText;
        }

        // Builds the table: column headers on top, row headers at the left, then the cells.
        internal void Render()
        {
            queued = queuedReload = false;
            cellElements.Clear();
            var g = new System.Windows.Controls.Grid();
            int hr = ColumnFields.Count + (DataFields.Count > 1 || ColumnFields.Count == 0 ? 1 : 0), hc = Math.Max(1, RowFields.Count);
            for (int i = 0; i < hr + RowCount; i++) g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(RowHeight) });
            for (int i = 0; i < hc; i++) g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            for (int c = 0; c < ColumnCount; c++) g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(DataFieldAt(c)?.Width ?? 80) });
            void put(UIElement e, int row, int col, int span = 1) { System.Windows.Controls.Grid.SetRow(e, row); System.Windows.Controls.Grid.SetColumn(e, col); System.Windows.Controls.Grid.SetColumnSpan(e, Math.Max(1, span)); g.Children.Add(e); }
            TextBlock head(string t) => new TextBlock { Text = t, Padding = new Thickness(3, 2, 3, 2), Background = SystemColors.ControlBrush, FontWeight = FontWeights.SemiBold };
            for (int i = 0; i < RowFields.Count; i++) put(head(RowFields[i].Caption ?? RowFields[i].FieldName), hr - 1, i);
            for (int k = 0; k <= colKeys.Count && ColumnFields.Count > 0; k++)
                for (int i = 0; i < ColumnFields.Count; i++)
                {
                    // The column total header reads "Total" in this stub, while DevExpress labels
                    // it "Grand Total".
                    if (k == colKeys.Count) { if (i == 0) put(head("Total"), 0, hc + k * DataCount, DataCount); continue; }
                    if (k > 0 && Enumerable.Range(0, i + 1).All(j => Equals(colKeys[k][j], colKeys[k - 1][j]))) continue;
                    int span = 1;
                    while (k + span < colKeys.Count && Enumerable.Range(0, i + 1).All(j => Equals(colKeys[k + span][j], colKeys[k][j]))) span++;
                    put(head(ValueText(ColumnFields[i], colKeys[k][i], k * DataCount)), i, hc + k * DataCount, span * DataCount);
                }
            if (hr > ColumnFields.Count) for (int c = 0; c < ColumnCount; c++) put(head(DataFieldAt(c)?.Caption ?? DataFieldAt(c)?.FieldName), hr - 1, hc + c);
            for (int r = 0; r < RowCount; r++)
            {
                // The row total header also reads "Total" here, not "Grand Total" as in
                // DevExpress.
                if (r == rowKeys.Count) put(head("Total"), hr + r, 0, hc);
                else for (int i = 0; i < RowFields.Count; i++) put(head(r > 0 && Enumerable.Range(0, i + 1).All(j => Equals(rowKeys[r][j], rowKeys[r - 1][j])) ? "" : ValueText(RowFields[i], rowKeys[r][i], r)), hr + r, i);
                for (int c = 0; c < ColumnCount; c++)
                {
                    var f = DataFieldAt(c);
                    var v = GetCellValue(c, r);
                    var item = new CellsAreaItem { PivotGrid = this, ColumnIndex = c, RowIndex = r, Value = v, DisplayText = v == null ? "" : ((decimal)v).ToString("#,0.##"), IsTotalAppearance = IsTotal(c, r), DataField = f };
                    var cell = new ScrollableAreaCell { Content = item, ContentTemplate = f?.CellTemplate ?? CellTemplate ?? ScrollableAreaCell.DefaultTemplate };
                    cellElements[new DPoint(c, r)] = cell;
                    put(cell, hr + r, hc + c);
                }
            }
            scroll.Content = g;
            ShowSelection();
        }

        // Marks the focused and selected cells without rebuilding the table.
        void ShowSelection()
        {
            foreach (var kv in cellElements)
            {
                var item = (CellsAreaItem)kv.Value.Content;
                item.IsFocused = kv.Key == focused;
                kv.Value.Background = CellBrush(item);
                kv.Value.BorderBrush = item.IsFocused ? SystemColors.HighlightBrush : SystemColors.ControlLightBrush;
            }
        }

        Brush CellBrush(CellsAreaItem item)
        {
            if (MultiSelection.SelectedCells.Contains(new DPoint(item.ColumnIndex, item.RowIndex))) return SystemColors.HighlightBrush;
            var fc = formats.FirstOrDefault(x => x.MeasureName == item.DataField?.Name || x.MeasureName == item.DataField?.FieldName);
            if (fc?.Format == null || item.Value == null || item.IsTotalAppearance) return item.IsTotalAppearance ? SystemColors.ControlBrush : Brushes.Transparent;
            double min = Convert.ToDouble(fc.MinValue ?? 0), max = Convert.ToDouble(fc.MaxValue ?? 1), v = Convert.ToDouble(item.Value);
            var t = max > min ? Math.Max(0, Math.Min(1, (v - min) / (max - min))) : 0;
            Color lerp(Color a, Color b, double x) => Color.FromRgb((byte)(a.R + (b.R - a.R) * x), (byte)(a.G + (b.G - a.G) * x), (byte)(a.B + (b.B - a.B) * x));
            var mid = fc.Format.ColorMiddle;
            return new SolidColorBrush(t < 0.5 ? lerp(fc.Format.ColorMin, mid, t * 2) : lerp(mid, fc.Format.ColorMax, (t - 0.5) * 2));
        }

        internal void CellMouseDown(ScrollableAreaCell cell, MouseButtonEventArgs e)
        {
            if (!(cell.Content is CellsAreaItem item)) return;
            var p = new DPoint(item.ColumnIndex, item.RowIndex);
            // Ctrl and Shift both toggle a single cell in or out of MultiSelection here. In
            // DevExpress, Shift extends the selection over a range of cells.
            if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0) { if (!MultiSelection.SelectedCells.Remove(p)) MultiSelection.SelectedCells.Add(p); }
            else MultiSelection.SelectedCells.Clear();
            FocusedCell = p;
            ShowSelection();
            CellSelectionChanged?.Invoke(this, new RoutedEventArgs());
            if (e.ChangedButton != MouseButton.Left) return;
            (e.ClickCount > 1 ? CellDoubleClick : CellClick)?.Invoke(this, new PivotCellEventArgs(this, item.ColumnIndex, item.RowIndex));
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Handled || e.OriginalSource is TextBox) return;
            int dx = e.Key == Key.Left ? -1 : e.Key == Key.Right ? 1 : 0, dy = e.Key == Key.Up ? -1 : e.Key == Key.Down ? 1 : 0;
            if (dx == 0 && dy == 0) return;
            FocusedCell = new DPoint(Math.Max(0, Math.Min(ColumnCount - 1, focused.X + dx)), Math.Max(0, Math.Min(RowCount - 1, focused.Y + dy)));
            e.Handled = true;
        }
    }
}

namespace DevExpress.Xpf.PivotGrid.Internal
{
    // DataContext of a pivot cell template.
    public class CellsAreaItem
    {
        public PivotGridControl PivotGrid { get; internal set; }
        public int ColumnIndex { get; internal set; }
        public int RowIndex { get; internal set; }
        public object Value { get; internal set; }
        public string DisplayText { get; internal set; }
        public bool IsTotalAppearance { get; internal set; }
        public bool IsFocused { get; internal set; }
        public PivotGridField DataField { get; internal set; }
    }

    // The area that scrolls the cells.
    public class ScrollableCellsAreaPresenter : ScrollViewer { }

    // One cell: a Border around the ContentPresenter that shows the cell template.
    public class ScrollableAreaCell : ContentControl
    {
        static readonly ControlTemplate template = Make();
        static ControlTemplate Make()
        {
            var b = new FrameworkElementFactory(typeof(Border));
            b.SetValue(Border.BorderThicknessProperty, new Thickness(0, 0, 1, 1));
            b.SetBinding(Border.BackgroundProperty, new Binding("Background") { RelativeSource = RelativeSource.TemplatedParent });
            b.SetBinding(Border.BorderBrushProperty, new Binding("BorderBrush") { RelativeSource = RelativeSource.TemplatedParent });
            var cp = new FrameworkElementFactory(typeof(ContentPresenter));
            b.AppendChild(cp);
            return new ControlTemplate(typeof(ScrollableAreaCell)) { VisualTree = b };
        }
        public ScrollableAreaCell()
        {
            Template = template;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            AddHandler(MouseDownEvent, new MouseButtonEventHandler((s, e) => (Content as CellsAreaItem)?.PivotGrid?.CellMouseDown(this, e)), true);
        }
        internal static readonly DataTemplate DefaultTemplate = MakeDefault();
        static DataTemplate MakeDefault()
        {
            var t = new FrameworkElementFactory(typeof(TextBlock));
            t.SetBinding(TextBlock.TextProperty, new Binding("DisplayText"));
            t.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            t.SetValue(TextBlock.PaddingProperty, new Thickness(2, 2, 3, 2));
            return new DataTemplate { VisualTree = t };
        }
    }
}
