using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Utils;
using Microsoft.Win32;

namespace IPoint.Commons.UI.BaseWindows
{
    // The list actions of a screen's bar (print, export, add a column) act on the screen's grid.
    public abstract partial class CasoUso
    {
        protected GridControl FindGrid() => FindGrid(this);

        static GridControl FindGrid(object node)
        {
            if (node is GridControl g) return g;
            if (!(node is DependencyObject d)) return null;
            foreach (var child in LogicalTreeHelper.GetChildren(d))
                if (FindGrid(child) is GridControl found) return found;
            return null;
        }

        protected void PrintPreviewGrid_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var grid = FindGrid();
                var dlg = new PrintDialog();
                if (grid != null && dlg.ShowDialog() == true) dlg.PrintVisual(grid, Titulo ?? "");
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        /// <summary>Saves the grid's visible columns and rows as a CSV file that Excel opens.</summary>
        protected void ExportExcelGrid_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var grid = FindGrid();
                var dlg = new SaveFileDialog { Filter = "CSV (*.csv)|*.csv", FileName = (Titulo ?? "Lista") + ".csv" };
                if (grid == null || dlg.ShowDialog() != true) return;
                using (WaitCursorHelper wait = WaitCursor())
                {
                    var cols = grid.Columns.Where(c => c.Visible && c.FieldName != null).ToList();
                    var sb = new StringBuilder();
                    Func<object, string> cell = v => "\"" + (v?.ToString() ?? "").Replace("\"", "\"\"") + "\"";
                    sb.AppendLine(string.Join(";", cols.Select(c => cell(c.Header ?? c.FieldName))));
                    int n = (grid.ItemsSource as IList)?.Count ?? 0;
                    for (int i = 0; i < n; i++)
                        sb.AppendLine(string.Join(";", cols.Select(c => cell(grid.GetCellValue(i, c)))));
                    File.WriteAllText(dlg.FileName, sb.ToString(), Encoding.UTF8);
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        /// <summary>Offers the row properties that the grid does not show; the one picked becomes a column.</summary>
        protected void AddUnboundColumn_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var grid = FindGrid();
                var row = (grid?.ItemsSource as IEnumerable)?.Cast<object>().FirstOrDefault();
                if (row == null) return;
                var menu = new ContextMenu();
                foreach (var p in row.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0 && grid.Columns[p.Name] == null))
                {
                    var item = new MenuItem { Header = p.Name };
                    item.Click += (s, a) => grid.Columns.Add(new GridColumn { FieldName = p.Name, Header = p.Name });
                    menu.Items.Add(item);
                }
                menu.IsOpen = true;
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }
    }
}
