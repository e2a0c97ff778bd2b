using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Precios
{
    // Shows a price list as a document (preview) and prints the rows of its grid.
    public static partial class ListaPreciosPreview
    {
        public static void ShowListaPreciosPreview(IIPointApp app, ListaPrecioSelectionData lista, List<PrecioSKUSelectionData> precios, WaitCursorHelper wait)
        {
            var titulo = lista.Nombre + (string.IsNullOrEmpty(lista.Moneda) ? "" : " (" + lista.Moneda + ")");
            var filas = precios.OrderBy(p => p.SKUEmpresa?.Codigo).Select(p => new[]
            {
                p.SKUEmpresa?.Codigo, p.SKUEmpresa?.Nombre, lista.MonedaSimbolo + " " + p.Precio.ToString("N2"), lista.MonedaSimbolo + " " + p.PrecioMasIVA.ToString("N2")
            });
            var doc = Documento(titulo, new[] { "SKU", "Nombre", "Precio", "Precio + IVA" }, filas);
            new Window { Title = titulo, Width = 800, Height = 600, Content = new FlowDocumentReader { Document = doc } }.ShowDialog();
        }

        public static void PrintListaPrecios(TableView view, FrameworkElement owner)
        {
            var grid = view.Grid;
            var cols = grid.Columns.Where(c => c.Visible && !string.IsNullOrEmpty(c.FieldName)).ToList();
            var filas = new List<string[]>();
            for (int i = 0; grid.GetRowHandleByVisibleIndex(i) != DataControlBase.InvalidRowHandle; i++)
            {
                int h = grid.GetRowHandleByVisibleIndex(i);
                if (h >= 0) filas.Add(cols.Select(c => Convert.ToString(grid.GetCellValue(h, c))).ToArray());
            }
            var titulo = Window.GetWindow(owner)?.Title;
            var doc = Documento(titulo, cols.Select(c => Convert.ToString(c.Header ?? c.FieldName)).ToArray(), filas);
            var dlg = new PrintDialog();
            if (dlg.ShowDialog() == true)
                dlg.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator, titulo ?? "");
        }

        static FlowDocument Documento(string titulo, string[] encabezado, IEnumerable<string[]> filas)
        {
            var doc = new FlowDocument { FontSize = 10 };
            doc.Blocks.Add(new Paragraph(new Run(titulo)) { FontSize = 14, FontWeight = FontWeights.Bold });
            var group = new TableRowGroup();
            foreach (var f in new[] { encabezado }.Concat(filas))
            {
                var row = new TableRow { FontWeight = f == encabezado ? FontWeights.Bold : FontWeights.Normal };
                foreach (var c in f) row.Cells.Add(new TableCell(new Paragraph(new Run(c))));
                group.Rows.Add(row);
            }
            var table = new Table();
            table.RowGroups.Add(group);
            doc.Blocks.Add(table);
            return doc;
        }
    }
}
