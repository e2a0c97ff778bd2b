using System;
using System.Windows.Controls;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;

namespace IPoint.Commons.UI.Misc
{
    /// <summary>A web page shown as a document of the main window.</summary>
    public class IPointWebBrowser : CasoUso
    {
        readonly WebBrowser _browser = new WebBrowser();

        public IPointWebBrowser(IIPointApp app, string url, string titulo) : base(app)
        {
            Titulo = titulo;
            Content = _browser;
            _browser.Navigate(new Uri(url));
        }
    }
}
