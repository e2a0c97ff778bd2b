using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Misc
{
    /// <summary>Prints labels of SKUs: the number of copies of each is edited before printing.</summary>
    public partial class ImpresionEtiquetas : CasoUso
    {
        public class Etiqueta
        {
            public SKUEmpresaSelectionData SKU { get; set; }
            public short Cantidad { get; set; }
        }

        readonly List<Etiqueta> _etiquetas;

        public ImpresionEtiquetas(IIPointApp app, Dictionary<SKUEmpresaSelectionData, short> skus) : base(app)
        {
            Titulo = "Impresión de Etiquetas";
            Width = 500; Height = 300;
            _etiquetas = skus.Select(x => new Etiqueta { SKU = x.Key, Cantidad = x.Value }).ToList();
            var grid = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false, ItemsSource = _etiquetas };
            grid.Columns.Add(new DataGridTextColumn { Header = "Código", Binding = new Binding("SKU.CodigoInterno"), IsReadOnly = true });
            grid.Columns.Add(new DataGridTextColumn { Header = "Artículo", Binding = new Binding("SKU.FullNombre"), IsReadOnly = true });
            grid.Columns.Add(new DataGridTextColumn { Header = "Cantidad", Binding = new Binding("Cantidad") });
            var imprimir = new Button { Content = "Imprimir", Margin = new Thickness(0, 5, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(10, 2, 10, 2) };
            imprimir.Click += Imprimir_Click;
            var panel = new DockPanel { Margin = new Thickness(10) };
            DockPanel.SetDock(imprimir, Dock.Bottom);
            panel.Children.Add(imprimir);
            panel.Children.Add(grid);
            Content = panel;
        }

        private void Imprimir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                {
                    var dlg = new PrintDialog();
                    if (dlg.ShowDialog() != true) return;
                    var doc = new FlowDocument { ColumnWidth = 200, PagePadding = new Thickness(20) };
                    foreach (var et in _etiquetas)
                        for (int i = 0; i < et.Cantidad; i++)
                            doc.Blocks.Add(new Paragraph(new Run(et.SKU.FullNombre + Environment.NewLine + et.SKU.CodigoInterno)) { Margin = new Thickness(0, 0, 0, 15) });
                    dlg.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator, Titulo);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
