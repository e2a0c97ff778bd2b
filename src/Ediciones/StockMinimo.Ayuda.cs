/*
 * Lists, in an information message, the field names of the minimum stock import file, in either
 * the per-SKU or the per-product format depending on the current choice.
 */
using System;
using System.Linq;
using System.Windows;
using IPoint.Commons.Utils;
using IPoint.Entities.Utils.DataImportFormatTypes;

namespace BeldeVik.Ediciones
{
    public partial class StockMinimo
    {
        // Tells which fields a file of the chosen article kind holds.
        private void HelpLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // Both import types are DataImportFormatType, so GetFields lists either one
                    // the same way.
                    DataImportFormatType tipo = IsSKUSeleccionado ? (DataImportFormatType)new StockMinimoSKUImportType() : new StockMinimoProductoImportType();
                    MessageHandler.ShowInformationMessage(ContainerWindow,
                        "Campos del archivo (formato elegido en la lista): " + string.Join(", ", tipo.GetFields().Select(f => f.Nombre)), wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
