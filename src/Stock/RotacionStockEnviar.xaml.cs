/*
 * A modal dialog that shows the stock of one origin branch for an article, next to a grid of
 * destination rows. The window is its own DataContext, so the XAML binds to Origen, Articulo and
 * StockOrigen, while the grid is fed StockDestinos directly. Accept closes with DialogResult true.
 * Close, Cancel and Escape close with false. Each handler passes any exception to ExceptionHandler
 * instead of letting it escape the event.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace BeldeVik.Stock
{
    /// <summary>
    /// Interaction logic for RotacionStockEnviar.xaml
    /// </summary>
    public partial class RotacionStockEnviar : Window
    {

        public Sucursal Origen { get; set; }
        public SKUEmpresaSelectionData Articulo { get; set; }
        public string StockOrigen { get; set; }
        public List<RotacionStockClass> StockDestinos { get; set; }

        public RotacionStockEnviar(CasoUso caller, Sucursal origen, SKUEmpresaSelectionData articulo, List<Sucursal> destino, RotacionStockClass stockOrigen, List<RotacionStockClass> stockDestinos)
        {
            InitializeComponent();

            // Bindings in the XAML resolve against this window's public properties.
            this.DataContext = this;

            Origen = origen;
            Articulo = articulo;

            // Builds a one-line summary of the origin row, so stockOrigen must not be null; for
            // example Stock 10 and Enviar 3 give "10 (stock) -  3 (enviar) = 7".
            StockOrigen = stockOrigen.Stock.ToString() + " (stock) -  " + stockOrigen.Enviar.ToString() + " (enviar) = " + stockOrigen.StockMenosEnviar.ToString();
            StockDestinos = stockDestinos;
            // The grid shows the caller's own list object, not a copy.
            grdSucursalEnviar.ItemsSource = StockDestinos;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
                // return this value; WPF throws InvalidOperationException if the window was not
                // shown modally, which the catch then handles.
                this.DialogResult = false;
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Escape behaves exactly like Cancel; other keys are ignored.
                if (e.Key == Key.Escape)
                    this.DialogResult = false;
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The only path that makes ShowDialog return true.
                this.DialogResult = true;
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
