using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using IPoint.Entities;

namespace IPoint.Commons.UI.Util
{
    /// <summary>An image (Imagen: its thumbnail, else its picture) or its bytes as a BitmapImage decoded at the thumbnail size.</summary>
    public class BinaryImageConverter : IValueConverter
    {
        public const int imageHeight = 150, imageWidth = 150;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            byte[] data = value is Imagen i ? (i.Thumbnail != null && i.Thumbnail.Length > 0 ? i.Thumbnail : i.Img) : value as byte[];
            if (data == null || data.Length == 0) return null;
            var image = new BitmapImage();
            using (var stream = new MemoryStream(data))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.DecodePixelHeight = imageHeight;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
