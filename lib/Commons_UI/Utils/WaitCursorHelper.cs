using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace IPoint.Commons.Utils
{
    /// <summary>Shows the wait cursor while alive; nested helpers share it. Dialogs suspend the helpers opened before them.</summary>
    public partial class WaitCursorHelper : IDisposable
    {
        static int _active;
        static readonly Stack<int> _suspensions = new Stack<int>();
        bool _disposed;

        public DependencyObject Owner { get; private set; }

        public WaitCursorHelper(DependencyObject owner)
        {
            Owner = owner;
            _active++;
            Apply();
        }

        /// <summary>Restores the normal cursor while a message or dialog is open; dispose the result to resume.</summary>
        public static IDisposable Suspend(WaitCursorHelper wait)
        {
            _suspensions.Push(_active);
            Apply();
            return new Resumer();
        }

        // Only the helpers opened after the last suspension show the wait cursor.
        static void Apply()
        {
            if (Application.Current == null) return;
            int baseline = _suspensions.Count == 0 ? 0 : _suspensions.Peek();
            Mouse.OverrideCursor = _active > baseline ? Cursors.Wait : null;
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _active--;
            Apply();
        }

        class Resumer : IDisposable
        {
            bool done;
            public void Dispose()
            {
                if (done) return;
                done = true;
                if (_suspensions.Count > 0) _suspensions.Pop();
                Apply();
            }
        }
    }
}
