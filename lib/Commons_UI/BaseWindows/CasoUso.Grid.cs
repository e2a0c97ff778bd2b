using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Utils;
using Microsoft.Win32;

namespace IPoint.Commons.UI.BaseWindows
{
    // Handlers that list bars wire to print, export and extend the grid beside them.
    public abstract partial class CasoUso
    {
        // The grid in the bar manager that holds the clicked item (else the screen's first grid).
        GridControl GridOf(object sender)
        {
            var root = (sender is FrameworkContentElement fce ? LogicalTreeHelper.GetParent(fce) : null) as DependencyObject ?? this;
            return Find<GridControl>(root) ?? Find<GridControl>(this);
        }

        static T Find<T>(DependencyObject d) where T : DependencyObject
        {
            if (d is T t) return t;
            var hijos = LogicalTreeHelper.GetChildren(d).OfType<DependencyObject>().ToList();
            if (d is Visual) for (int i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++) hijos.Add(VisualTreeHelper.GetChild(d, i));
            return hijos.Select(Find<T>).FirstOrDefault(x => x != null);
        }

        protected void PrintPreviewGrid_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var grid = GridOf(sender);
                var dlg = new PrintDialog();
                if (grid != null && dlg.ShowDialog() == true) dlg.PrintVisual(grid, Name);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        /// <summary>Writes the grid's visible rows and columns to a CSV file that Excel opens.</summary>
        protected void ExportExcelGrid_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var grid = GridOf(sender);
                var dlg = new SaveFileDialog { Filter = "CSV (*.csv)|*.csv", DefaultExt = ".csv" };
                if (grid == null || dlg.ShowDialog() != true) return;
                using (WaitCursor())
                {
                    var cols = grid.Columns.Where(c => c.Visible).ToList();
                    var lineas = new List<string> { string.Join(";", cols.Select(c => Csv(c.Header ?? c.FieldName))) };
                    for (int i = 0, h; (h = grid.GetRowHandleByVisibleIndex(i)) != DataControlBase.InvalidRowHandle; i++)
                        lineas.Add(string.Join(";", cols.Select(c => Csv(grid.GetCellValue(h, c)))));
                    File.WriteAllLines(dlg.FileName, lineas, System.Text.Encoding.UTF8);
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        static string Csv(object v) => "\"" + (v?.ToString() ?? "").Replace("\"", "\"\"") + "\"";

        /// <summary>Adds an editable text column whose values the screen keeps per row.</summary>
        protected void AddUnboundColumn_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var grid = GridOf(sender);
                if (grid == null) return;
                var valores = new Dictionary<object, object>();
                var n = grid.Columns.Count(c => c.FieldName.StartsWith("UNBOUND_USR_")) + 1;
                var col = new GridColumn { FieldName = "UNBOUND_USR_" + n, Header = "Columna " + n, UnboundType = UnboundColumnType.String };
                grid.CustomUnboundColumnData += (s, a) =>
                {
                    if (a.Column != col) return;
                    var row = grid.GetRowByListIndex(a.ListSourceRowIndex);
                    if (row == null) return;
                    if (a.IsGetData) a.Value = valores.TryGetValue(row, out var v) ? v : null;
                    else valores[row] = a.Value;
                };
                grid.Columns.Add(col);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }
    }
}
