using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace IPoint.Commons.UI.Misc
{
    /// <summary>Shows a picture (its bytes, else its address) with an optional title and subtitle.</summary>
    public class ImageViewer : Window
    {
        public ImageViewer(byte[] img, string titulo = null, string subtitulo = null, string url = null)
        {
            Title = titulo ?? "";
            Width = 800;
            Height = 600;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var panel = new DockPanel { Margin = new Thickness(8) };
            foreach (string t in new[] { subtitulo, titulo })
                if (!string.IsNullOrEmpty(t))
                {
                    var tb = new TextBlock { Text = t, FontSize = 14, Margin = new Thickness(0, 0, 0, 4) };
                    DockPanel.SetDock(tb, Dock.Top);
                    panel.Children.Insert(0, tb);
                }
            panel.Children.Add(new Image { Source = Load(img, url), Stretch = System.Windows.Media.Stretch.Uniform });
            Content = panel;
        }

        static BitmapImage Load(byte[] img, string url)
        {
            if ((img == null || img.Length == 0) && string.IsNullOrEmpty(url)) return null;
            var b = new BitmapImage();
            b.BeginInit();
            if (img != null && img.Length > 0) { b.StreamSource = new MemoryStream(img); b.CacheOption = BitmapCacheOption.OnLoad; }
            else b.UriSource = new System.Uri(url, System.UriKind.RelativeOrAbsolute);
            b.EndInit();
            return b;
        }
    }
}
