using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IPoint.Commons.UI.Util.XtraReportPreview
{
    // Shows the progress while the chosen layout is filled with the data and sent to print; true once printed.
    public partial class PrintingStatus : Window
    {
        readonly ReportHelper.SelectReportSelectionData _selection;
        IEnumerable _data;

        public PrintingStatus(ReportHelper.SelectReportSelectionData selection)
        {
            _selection = selection;
            Title = selection?.Layout?.Nombre;
            Width = 320; Height = 120;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new TextBlock { Text = "Imprimiendo...", Margin = new Thickness(20) };
            Loaded += (s, e) =>
            {
                var report = ReportHelper.GetXtraReport(_selection?.Layout);
                if (report == null) { DialogResult = false; return; }
                report.DataSource = _data;
                report.CreateDocument();
                report.ShowPreviewDialog();
                DialogResult = true;
            };
        }

        // A dictionary maps each item to its number of copies.
        public void SetData(IEnumerable data) => _data = data is IDictionary d
            ? d.Keys.Cast<object>().SelectMany(k => Enumerable.Repeat(k, Convert.ToInt32(d[k]))).ToList() : data;
    }
}
