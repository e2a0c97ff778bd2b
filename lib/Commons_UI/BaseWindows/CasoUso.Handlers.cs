using System;
using System.Windows;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    // Handlers that views wire to their Save and Close buttons.
    public abstract partial class CasoUso
    {
        protected void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                    Save(false, wait);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        protected void Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                    Close(wait);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
