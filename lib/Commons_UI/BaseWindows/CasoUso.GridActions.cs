using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.Utils;
using Microsoft.Win32;

namespace IPoint.Commons.UI.BaseWindows
{
    // The list actions of a screen's bar (print preview, export, extra column) act on the bar
    // item's own grid.
    public abstract partial class CasoUso
    {
        // The item's own grid: under the nearest part that holds the item (or the inline toolbar
        // listing it) and a shown grid, the topmost shown one.
        protected GridControl GridOfBarItem(object sender)
        {
            DependencyObject d = sender as DependencyObject;
            if (d != null && LogicalTreeHelper.GetParent(d) == null)
                d = Logical(this).OfType<ToolBarControl>().FirstOrDefault(t => t.Items.Contains(sender as BarItem)) ?? d;
            for (; d != null; d = d == this ? null : LogicalTreeHelper.GetParent(d))
            {
                var shown = Logical(d).OfType<GridControl>().Where(g => g.IsVisible).ToList();
                if (shown.Count > 0) return shown.OrderBy(g => g.TranslatePoint(new Point(), this).Y).First();
            }
            return Find(this);
        }

        static IEnumerable<DependencyObject> Logical(DependencyObject root) =>
            new[] { root }.Concat(LogicalTreeHelper.GetChildren(root).OfType<DependencyObject>().SelectMany(Logical));

        static GridControl Find(DependencyObject root)
        {
            if (root is GridControl g) return g;
            foreach (var child in LogicalTreeHelper.GetChildren(root).OfType<DependencyObject>())
                if (Find(child) is GridControl found) return found;
            return null;
        }

        protected void PrintPreviewGrid_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var grid = GridOfBarItem(sender);
                var dlg = new PrintDialog();
                if (grid != null && dlg.ShowDialog() == true) dlg.PrintVisual(grid, Titulo ?? "");
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        /// <summary>Writes the grid's visible columns and rows to a CSV file that Excel opens.</summary>
        protected void ExportExcelGrid_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var grid = GridOfBarItem(sender);
                if (grid == null) return;
                var dlg = new SaveFileDialog { Filter = "CSV (*.csv)|*.csv", FileName = (Titulo ?? "Export") + ".csv" };
                if (dlg.ShowDialog() != true) return;
                using (WaitCursor())
                {
                    var cols = grid.Columns.Where(c => c.Visible && !string.IsNullOrEmpty(c.FieldName)).ToList();
                    string Cell(object v) => "\"" + Convert.ToString(v)?.Replace("\"", "\"\"") + "\"";
                    var sb = new StringBuilder();
                    sb.AppendLine(string.Join(";", cols.Select(c => Cell(c.Header ?? c.FieldName))));
                    for (int i = 0; grid.GetRowHandleByVisibleIndex(i) != DataControlBase.InvalidRowHandle; i++)
                    {
                        int h = grid.GetRowHandleByVisibleIndex(i);
                        sb.AppendLine(string.Join(";", cols.Select(c => Cell(grid.GetCellValue(h, c)))));
                    }
                    File.WriteAllText(dlg.FileName, sb.ToString(), Encoding.UTF8);
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        /// <summary>Adds an editable text column, named by the user, that is not stored.</summary>
        protected void AddUnboundColumn_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var grid = GridOfBarItem(sender);
                if (grid == null) return;
                const string nombre = "Nombre";
                var popup = new MessageInputPopup(Titulo ?? "", null, true, true);
                popup.AddTextField(nombre, null, true);
                if (popup.ShowWindowDialog() != true) return;
                var header = popup.GetFieldValue(nombre).ToString();
                grid.Columns.Add(new GridColumn { FieldName = "Unbound" + grid.Columns.Count, Header = header, UnboundType = DevExpress.Data.UnboundColumnType.String });
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }
    }
}
