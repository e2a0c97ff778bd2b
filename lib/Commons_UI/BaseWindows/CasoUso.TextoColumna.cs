using System.Linq;
using System.Windows;
using System.Windows.Documents;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class CasoUso
    {
        /// <summary>A link in a grid cell: shows the cell's whole text in a message.</summary>
        protected void TextColumnViewText_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var texto = string.Concat((sender as Hyperlink)?.Inlines.OfType<Run>().Select(r => r.Text) ?? new string[0]);
                if (!string.IsNullOrEmpty(texto)) MessageHandler.ShowInformationMessage(ContainerWindow, texto, null);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
