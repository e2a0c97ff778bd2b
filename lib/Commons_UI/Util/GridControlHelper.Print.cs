using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Util
{
    public static partial class GridControlHelper
    {
        static readonly Style EditableCellStyle = new Style { Setters = { new Setter(Control.BackgroundProperty, Brushes.LightYellow) } };

        /// <summary>Marks the columns the user may edit (editable view, column not read only) with the editable cell style.</summary>
        public static void ReloadTableViewEditableColumnsStyle(GridControl grid)
        {
            bool viewEditable = grid.View?.AllowEditing ?? false;
            foreach (var c in grid.Columns)
                c.CellStyle = viewEditable && !c.ReadOnly && c.AllowEditing != DefaultBoolean.False ? EditableCellStyle : null;
        }

        /// <summary>Prints the grid of the bar item's BarManager as a table headed by title, branch, user, date and filter.</summary>
        public static void PrintGridPreview(BarItem item, Window owner, Sucursal sucursal, Usuario usuario, string titulo, WaitCursorHelper wait, string filtro)
        {
            DependencyObject d = item;
            while (d != null && !(d is BarManager)) d = LogicalTreeHelper.GetParent(d);
            var grid = FindGrid(d);
            if (grid == null) return;
            var doc = new FlowDocument { FontSize = 10 };
            doc.Blocks.Add(new Paragraph(new Run(titulo)) { FontSize = 14, FontWeight = FontWeights.Bold });
            doc.Blocks.Add(new Paragraph(new Run(string.Join("  ", sucursal?.Nombre, usuario?.NombreUsuario, DateTime.Now.ToString("g")) + Environment.NewLine + filtro)));
            var cols = grid.Columns.Where(c => c.Visible && !string.IsNullOrEmpty(c.FieldName)).ToList();
            var group = new TableRowGroup();
            var header = new TableRow { FontWeight = FontWeights.Bold };
            cols.ForEach(c => header.Cells.Add(new TableCell(new Paragraph(new Run(Convert.ToString(c.Header ?? c.FieldName))))));
            group.Rows.Add(header);
            for (int i = 0; grid.GetRowHandleByVisibleIndex(i) != DataControlBase.InvalidRowHandle; i++)
            {
                int h = grid.GetRowHandleByVisibleIndex(i);
                var row = new TableRow();
                cols.ForEach(c => row.Cells.Add(new TableCell(new Paragraph(new Run(Convert.ToString(grid.GetCellValue(h, c)))))));
                group.Rows.Add(row);
            }
            var table = new Table();
            table.RowGroups.Add(group);
            doc.Blocks.Add(table);
            var dlg = new PrintDialog();
            if (dlg.ShowDialog() == true)
                dlg.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator, titulo ?? "");
        }

        /// <summary>HandleSearch, then the message (when given) if the search found no rows.</summary>
        public static void HandleSearch(this GridControl grid, WaitCursorHelper wait, Action<WaitCursorHelper> search, string mensajeSinResultados)
        {
            HandleSearch(grid, wait, search);
            if (mensajeSinResultados != null && grid.GetRowHandleByVisibleIndex(0) == DataControlBase.InvalidRowHandle)
                MessageHandler.ShowInformationMessage(Window.GetWindow(grid), mensajeSinResultados, wait);
        }

        static GridControl FindGrid(DependencyObject root)
        {
            if (root == null || root is GridControl) return root as GridControl;
            foreach (var child in LogicalTreeHelper.GetChildren(root).OfType<DependencyObject>())
                if (FindGrid(child) is GridControl g) return g;
            return null;
        }
    }
}
