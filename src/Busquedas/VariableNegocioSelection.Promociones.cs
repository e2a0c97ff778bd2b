/*
 * Shows a business variable row's full promotions text in an information message when its grid
 * column link is clicked.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace BeldeVik.Busquedas
{
    public partial class VariableNegocioSelection
    {
        // Shows the whole text of the row's promotions column.
        private void TextColumnViewText_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked element's data context is the grid cell. A row of another type, or
                // one with no text, does nothing.
                var data = ((sender as FrameworkContentElement)?.DataContext as EditGridCellData)?.Row as VariableNegocioSelectionData;
                if (data?.Promociones != null)
                    MessageHandler.ShowInformationMessage(this.ContainerWindow, data.Promociones);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
    }
}
