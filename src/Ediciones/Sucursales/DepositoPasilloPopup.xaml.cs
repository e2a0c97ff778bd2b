/*
 * Modal dialog that collects an aisle's name, order and shelf counts, binding its fields to its
 * own properties; accepting closes it with a true DialogResult so the caller can read them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IPoint.Commons.UI;
using IPoint.Commons.Utils;

namespace BeldeVik.Ediciones.Sucursales {
    /// <summary>
    /// Interaction logic for DepositoPasilloPopup.xaml
    /// </summary>
    public partial class DepositoPasilloPopup : Window {
        private DepositoPasilloPopup() : base() {}
        public DepositoPasilloPopup( Window owner ) {
            this.InitializeComponent();
            UIHelper.FocusFirstEnabledControl(this.Content as Visual);
            // Any exception from setting Owner is ignored, so the dialog still opens without an
            // owner.
            try { this.Owner = owner; } catch { }
            this.DataContext = this;
        }

        private void BtnAccept_Click( object sender, RoutedEventArgs e ) {
            try {
                this.DialogResult = true;
                this.Close ( );
            }
            catch ( Exception ex ) {
                ExceptionHandler.HandleException( ex, this );
            }
        }
        public String Nombre { get; set; }
        public decimal Orden { get; set; }
        public decimal CantEstanteriasDer { get; set; }
        public decimal CantEstanteriasIzq { get; set; }
        public decimal CantEstantes { get; set; }
    }
}
