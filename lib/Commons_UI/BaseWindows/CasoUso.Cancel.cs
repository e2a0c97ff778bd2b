using System;
using System.Linq.Expressions;
using System.Windows;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso
    {
        /// <summary>Drops the pending edit; false when it was not dropped.</summary>
        protected virtual bool DoCancel(WaitCursorHelper wait)
        {
            IsModified = false;
            return true;
        }

        public bool Cancel(WaitCursorHelper wait) => DoCancel(wait);

        protected void Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                    Cancel(wait);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
