/*
 * Dialog that shows an SKU code and the movement to generate, and collects observations. It binds
 * to its own properties, so the XAML reads and writes CodigoInterno, MovimientoAGenerar and
 * Observaciones directly.
 */
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using System;
using System.Windows;

namespace BeldeVik.Stock
{
    /// <summary>
    /// Lógica de interacción para RechazarMovHoldPopup.xaml
    /// </summary>
    public partial class RechazarMovHoldPopup : Window
    {
        public string MovimientoAGenerar { get; set; }
        public string CodigoInterno { get; set; }

        public string Observaciones { get; set; }

        public RechazarMovHoldPopup(string codigoSKU, string movGenerar)
        {
            // The properties raise no change notifications, so the values are assigned before the
            // bindings are built.
            DataContext = this;
            CodigoInterno = codigoSKU;
            MovimientoAGenerar = movGenerar;
            InitializeComponent();
        }

        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult closes a dialog opened with ShowDialog and returns true to
                // the caller.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
