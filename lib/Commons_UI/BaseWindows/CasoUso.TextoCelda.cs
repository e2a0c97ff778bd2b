using System.Windows;
using System.Windows.Documents;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.BaseWindows
{
    public partial class CasoUso
    {
        /// <summary>Shows the whole text of a cell whose link was clicked.</summary>
        protected void TextColumnViewText_Click(object sender, RoutedEventArgs e)
        {
            var text = ((sender as Hyperlink)?.Inlines.FirstInline as Run)?.Text;
            if (!string.IsNullOrEmpty(text)) MessageHandler.ShowInformationMessage(ContainerWindow, text);
        }
    }
}
