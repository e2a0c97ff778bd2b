using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso
    {
        /// <summary>The views' help link: opens the link's web address, or says the screen has no help.</summary>
        protected void HelpLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    Uri uri = (sender as Hyperlink)?.NavigateUri;
                    if (uri != null && uri.IsAbsoluteUri && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                        Process.Start(uri.AbsoluteUri);
                    else
                        MessageHandler.ShowInformationMessage(ContainerWindow, "No hay ayuda disponible para esta pantalla.", wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
