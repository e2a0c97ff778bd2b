using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IPoint.Commons.Utils
{
    public static partial class ImageHelper
    {
        /// <summary>The picture drawn at the given size; null for none.</summary>
        public static BitmapSource ScaleImage(this BitmapSource image, int width, int height)
            => image == null ? null : new TransformedBitmap(image, new ScaleTransform((double)width / image.PixelWidth, (double)height / image.PixelHeight));

        /// <summary>Shows the dialog over this window.</summary>
        public static bool? ShowWindowDialog(this Window owner, Window dialog, WaitCursorHelper wait = null)
        {
            if (owner != null && owner.IsLoaded) dialog.Owner = owner;
            return dialog.ShowWindowDialog(wait);
        }
    }
}
