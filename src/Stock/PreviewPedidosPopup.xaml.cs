/*
 * Shows a read-only preview of the lines of several orders, flattened into one grid and grouped by
 * order. The accept button and confirm checkbox appear only when the caller allows them. Closing
 * leaves CasoResult untouched. Accepting sets it to true, but if ConfirmPedidos is false the user
 * must first agree to leave the orders unconfirmed.
 */
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Stock
{

    /// <summary>
    /// Lógica de interacción para PreviewPedidosPopup.xaml
    /// </summary>
    public partial class PreviewPedidosPopup : CasoUso
    {
        /// <summary>
        /// Holds the number of orders passed in; it stays 0 when the list is null.
        /// </summary>
        int CantidadPedidos { get; set; }
        public bool ConfirmPedidos { get; set; }

        public PreviewPedidosPopup(IIPointApp app, List<PedidoSelectionData> pedidos, bool canAcceptAndConfirm)
            : base(app)
        {
            IsModificationControlEnabled = false;
            // Starts as true, so accepting without changing it skips the warning in
            // BtnAccept_Click.
            ConfirmPedidos = true;
            InitializeComponent();
            // When the flag is false these controls keep the visibility set in the XAML.
            if (canAcceptAndConfirm)
            {
                BtnAccept.Visibility = Visibility.Visible;
                ChkConfirm.Visibility = Visibility.Visible;
            }
            if (pedidos != null)
            {
                var lineas = new List<PedidoSelectionData.PedidoLineaSelectionData>();
                // Appends each order's lines in order sequence, so two orders of 3 and 2 lines
                // give one list of 5 rows.
                pedidos.ForEach(x => x.Lineas.ToList().ForEach(linea => lineas.Add(linea)));
                GridData.ItemsSource = lineas;
                CantidadPedidos = pedidos.Count;
            }
            // Clears any existing grouping before grouping by ColPedido, so each line appears
            // under its own order.
            GridData.ClearGrouping();
            GridData.GroupBy(ColPedido, false);
            SetManinGridForCasosUsoGridView(GridData);
        }

        public override FrameworkElement ContentTitleElement { get { return ContentTitle; } }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var ws = WaitCursor())
                {
                    Close(ws);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!ConfirmPedidos)
                {
                    var confirmation = MessageHandler.ShowConfirmationMessage(ContainerWindow,
                        "Está seguro que desea dejar los Pedidos sin confirmar?. Los Pedidos se crearán con estado " +
                        "\"Nuevo\" y por lo tanto deberán ser aceptados en ambas sucursales para poder continuar el proceso");

                    // If the user declines, the popup stays open and CasoResult is not set.
                    if (!confirmation)
                        return;
                }
                using (var ws = WaitCursor())
                {
                    CasoResult = true;
                    Close(ws);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
