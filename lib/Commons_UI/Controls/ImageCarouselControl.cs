/*
 * Shows a product's pictures one at a time from a list of image byte arrays, with a position label
 * and previous and next buttons that wrap around. SetDataSource fills in missing image rows
 * through the facade of the enclosing CasoUso, keeps the non-empty images ordered by NroImagen,
 * and shows the first one. Show decodes the bytes at the wrapped index into a bitmap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using IPoint.Entities;

namespace IPoint.Commons.UI.Controls
{
    /// <summary>Shows a product's pictures one at a time, in NroImagen order, with previous/next buttons.</summary>
    public class ImageCarouselControl : UserControl
    {
        readonly Image _img = new Image { Stretch = System.Windows.Media.Stretch.Uniform };
        readonly TextBlock _pos = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
        /// <summary>
        /// Holds only images that have at least one byte; it is empty when there is nothing to
        /// show.
        /// </summary>
        List<byte[]> _images = new List<byte[]>();
        int _index;

        public ImageCarouselControl()
        {
            var prev = new Button { Content = "<", Width = 30 };
            var next = new Button { Content = ">", Width = 30 };
            prev.Click += (s, e) => Show(_index - 1);
            next.Click += (s, e) => Show(_index + 1);
            var bar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            bar.Children.Add(prev); bar.Children.Add(_pos); bar.Children.Add(next);
            var dock = new DockPanel();
            DockPanel.SetDock(bar, Dock.Bottom);
            dock.Children.Add(bar); dock.Children.Add(_img);
            Content = dock;
        }

        public void SetDataSource(IEnumerable<ProductoImagen> imagenes)
        {
            // Pictures whose image row was not read are read through the screen's facade.
            var facade = FindCasoUso()?.Facade;
            foreach (var x in imagenes ?? Enumerable.Empty<ProductoImagen>())
                if (x.Imagen == null && x.IDImagen != 0 && facade != null) x.Imagen = facade.GetObjectByID<Imagen>(x.IDImagen);
            // Pictures whose Imagen is still null, or whose bytes are empty, are dropped, so the
            // count shown can be lower than the number of rows given.
            _images = (imagenes ?? Enumerable.Empty<ProductoImagen>()).OrderBy(x => x.NroImagen)
                .Select(x => x.Imagen?.Img).Where(x => x != null && x.Length > 0).ToList();
            Show(0);
        }

        BaseWindows.CasoUso FindCasoUso()
        {
            DependencyObject d = this;
            while (d != null && !(d is BaseWindows.CasoUso)) d = LogicalTreeHelper.GetParent(d) ?? System.Windows.Media.VisualTreeHelper.GetParent(d);
            return d as BaseWindows.CasoUso;
        }

        void Show(int index)
        {
            if (_images.Count == 0) { _img.Source = null; _pos.Text = "0 / 0"; return; }
            // Wraps the index; e.g. with 3 images, -1 gives (-1+3)%3 = 2 and 3 gives 0. This holds
            // for any index down to -Count, which the buttons' single steps respect.
            _index = (index + _images.Count) % _images.Count;
            var bmp = new BitmapImage();
            bmp.BeginInit();
            // OnLoad reads the whole stream during EndInit, so the bitmap does not depend on the
            // stream afterwards.
            bmp.CacheOption = BitmapCacheOption.OnLoad;
            bmp.StreamSource = new MemoryStream(_images[_index]);
            bmp.EndInit();
            _img.Source = bmp;
            _pos.Text = (_index + 1) + " / " + _images.Count;
        }
    }
}
