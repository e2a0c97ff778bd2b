using System;
using System.Windows;
using IPoint.Commons.Exceptions;

namespace IPoint.Commons.Utils
{
    /// <summary>Shows an exception caught in a handler: rule breaks as warnings, anything else as a logged error.</summary>
    public static class ExceptionHandler
    {
        public static void HandleException(this Exception ex, DependencyObject owner, WaitCursorHelper wait = null)
        {
            if (ex == null) return;
            Exception e = ex;
            while (e is System.Reflection.TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            Window window = owner as Window ?? (owner != null ? Window.GetWindow(owner) : null);
            if (e is BusinessException)
            {
                MessageHandler.ShowWarningMessage(window, e.Message, wait);
                return;
            }
            try { LogHelper.LogError(e); } catch { }
            MessageHandler.ShowErrorMessage(window, e.Message, wait);
        }

        public static void KillApplication()
        {
            if (Application.Current != null) Application.Current.Shutdown();
            Environment.Exit(0);
        }
    }
}
