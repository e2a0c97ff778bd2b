/*
 * Builds a printable view of a ReporteTabla and shows it in a modal window. ShowPreviewDialog puts
 * the title, the header lines and one table into a single FlowDocument. The table has a bold row
 * of column names, then one row per data row. The same document is both shown in the window and
 * printed. The print button sends it through PaginaInicialPaginator, which wraps the document's
 * own paginator and adds a page number to each page, counted from the report's StartPage.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using IPoint.Reports;

namespace IPoint.Commons.Utils
{
    /// <summary>Shows a table report in a window from which it can be printed, pages numbered from its StartPage.</summary>
    public static class ReportePreview
    {
        public static void ShowPreviewDialog(this ReporteTabla reporte)
        {
            // An infinite ColumnWidth keeps the FlowDocument in one column across the page, so
            // text is not split into side-by-side columns.
            var doc = new FlowDocument { FontSize = 11, PagePadding = new Thickness(40), ColumnWidth = double.PositiveInfinity };
            doc.Blocks.Add(new Paragraph(new Run(reporte.Titulo)) { FontSize = 16, FontWeight = FontWeights.Bold });
            foreach (string linea in reporte.Encabezado()) doc.Blocks.Add(new Paragraph(new Run(linea)));
            var table = new Table { CellSpacing = 0 };
            var group = new TableRowGroup();
            table.RowGroups.Add(group);
            // Adds one row to the single row group, with one cell per value. Decimals get two
            // decimals and group separators and are right-aligned. Anything else goes through
            // Convert.ToString and is left-aligned, so a null value gives an empty cell.
            void AddRow(object[] values, bool header)
            {
                var row = new TableRow();
                foreach (object v in values)
                    row.Cells.Add(new TableCell(new Paragraph(new Run(v is decimal d ? d.ToString("N2") : Convert.ToString(v))))
                    { FontWeight = header ? FontWeights.Bold : FontWeights.Normal, TextAlignment = v is decimal ? TextAlignment.Right : TextAlignment.Left, Padding = new Thickness(2) });
                group.Rows.Add(row);
            }
            // Column names are boxed to object so the header row can use the same AddRow as the
            // data rows, only in bold.
            AddRow(reporte.Columnas.Cast<object>().ToArray(), true);
            foreach (object[] fila in reporte.Filas()) AddRow(fila, false);
            doc.Blocks.Add(table);

            var print = new Button { Content = "Imprimir", Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Left };
            print.Click += (s, e) =>
            {
                var dlg = new PrintDialog();
                // ShowDialog returns a nullable bool, so nothing prints when the dialog is
                // cancelled or closed.
                if (dlg.ShowDialog() == true)
                    dlg.PrintDocument(new PaginaInicialPaginator(((IDocumentPaginatorSource)doc).DocumentPaginator, reporte.StartPage), reporte.Titulo);
            };
            var panel = new DockPanel();
            // The button is docked on top; the viewer is added last and fills the rest of the
            // panel, because LastChildFill defaults to true.
            DockPanel.SetDock(print, Dock.Top);
            panel.Children.Add(print);
            panel.Children.Add(new FlowDocumentScrollViewer { Document = doc });
            new Window { Title = reporte.Titulo, Width = 900, Height = 650, Content = panel, WindowStartupLocation = WindowStartupLocation.CenterScreen }.ShowWindowDialog();
        }

        // Prints the page number (from the report's first page) at the foot of each page.
        class PaginaInicialPaginator : DocumentPaginator
        {
            readonly DocumentPaginator _inner;
            readonly int _start;
            public PaginaInicialPaginator(DocumentPaginator inner, int start) { _inner = inner; _start = start; }

            /// <summary>
            /// Wraps the inner page's visual in a new container and adds a TextBlock with the
            /// number. GetPage receives a zero-based index, so with StartPage 5 the first page
            /// reads "Página 5" and the third reads "Página 7". The TextBlock belongs to no visual
            /// tree, so it is measured and arranged by hand. Its box is 90 by 20, with the right
            /// edge 10 units inside the page width and the bottom 10 units above the page bottom.
            /// </summary>
            public override DocumentPage GetPage(int pageNumber)
            {
                DocumentPage page = _inner.GetPage(pageNumber);
                var visual = new System.Windows.Media.ContainerVisual();
                visual.Children.Add(page.Visual);
                var number = new TextBlock { Text = "Página " + (_start + pageNumber), FontSize = 10 };
                number.Measure(page.Size);
                number.Arrange(new Rect(page.Size.Width - 100, page.Size.Height - 30, 90, 20));
                visual.Children.Add(number);
                // Keeps the inner page's size, bleed box and content box, so the added number is
                // the only difference.
                return new DocumentPage(visual, page.Size, page.BleedBox, page.ContentBox);
            }

            /// <summary>
            /// Count, size and source are passed through, so printing uses exactly the pagination
            /// of the wrapped document; setting PageSize sets it on the wrapped paginator.
            /// </summary>
            public override bool IsPageCountValid => _inner.IsPageCountValid;
            public override int PageCount => _inner.PageCount;
            public override Size PageSize { get => _inner.PageSize; set => _inner.PageSize = value; }
            public override IDocumentPaginatorSource Source => _inner.Source;
        }
    }
}
