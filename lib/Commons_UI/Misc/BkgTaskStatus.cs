using System.Windows;
using System.Windows.Controls;

namespace IPoint.Commons.UI.Misc
{
    /// <summary>A small window that shows how far a background task went (processed of total).</summary>
    public partial class BkgTaskStatus : Window
    {
        readonly ProgressBar _barra = new ProgressBar { Height = 18, Margin = new Thickness(0, 6, 0, 6) };
        readonly TextBlock _procesadas = new TextBlock();
        readonly string _lblProcesadas;
        readonly int _total;

        public BkgTaskStatus(string titulo, string lblProcesadas, string lblProcesando, int total, bool topMost, bool mostrarProgreso)
        {
            Title = titulo;
            Topmost = topMost;
            _lblProcesadas = lblProcesadas;
            _total = total;
            Width = 400;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _barra.IsIndeterminate = !mostrarProgreso || total <= 0;
            _barra.Maximum = total > 0 ? total : 1;
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = lblProcesando });
            panel.Children.Add(_barra);
            panel.Children.Add(_procesadas);
            Content = panel;
            ReportProcess(0);
        }

        public void ReportProcess(int procesadas)
        {
            _barra.Value = procesadas;
            _procesadas.Text = _lblProcesadas + ": " + procesadas + (_total > 0 ? " / " + _total : "");
        }
    }
}
