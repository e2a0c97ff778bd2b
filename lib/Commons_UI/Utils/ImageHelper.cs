using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace IPoint.Commons.Utils
{
    public static partial class ImageHelper
    {
        /// <summary>The picture stored in the bytes (png, jpg, bmp, gif...); null when there are none.</summary>
        public static BitmapSource ToBitmapSource(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            var image = new BitmapImage();
            using (var stream = new MemoryStream(data))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }
    }

    public static class WindowExtensions
    {
        /// <summary>Stops in the debugger, when one is attached, at a state that should not happen.</summary>
        public static void BreakIntoDebugger()
        {
            if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
        }

        /// <summary>Shows the window as a dialog over the active window, with the wait cursor suspended.</summary>
        public static bool? ShowWindowDialog(this Window window, WaitCursorHelper cursor = null)
        {
            if (window.Owner == null)
            {
                Window owner = Application.Current?.MainWindow;
                foreach (Window w in Application.Current?.Windows ?? new WindowCollection())
                    if (w.IsActive && w != window) owner = w;
                if (owner != null && owner != window && owner.IsLoaded) window.Owner = owner;
            }
            using (WaitCursorHelper.Suspend(cursor))
                return window.ShowDialog();
        }
    }
}
