using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace IPoint.Commons.UI.Util.XtraReportPreview
{
    // Shows the progress while the chosen layout is filled with the data and sent to print; true once printed.
    public partial class PrintingStatus : Window
    {
        readonly ReportHelper.ReportSelectionData _selection;
        IEnumerable _data;

        public PrintingStatus(ReportHelper.ReportSelectionData selection)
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

        public void SetData(IEnumerable data) => _data = data;
    }
}
