using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace IPoint.Commons.Utils
{
    /// <summary>A popup that stays above its own window only, not above other programs' windows.</summary>
    public class PopupNonTopmost : Popup
    {
        [DllImport("user32.dll")]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        const uint SWP_NOSIZE = 0x1, SWP_NOMOVE = 0x2, SWP_NOACTIVATE = 0x10;
        static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            if (Child != null && PresentationSource.FromVisual(Child) is HwndSource src)
                SetWindowPos(src.Handle, HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
        }
    }
}
