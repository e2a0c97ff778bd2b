/*
 * A dialog for choosing a location: an aisle, one of its estanterias, one of its estantes and a
 * CodigoBarras. It binds to itself and raises PropertyChanged by hand. The constructor can
 * preselect the whole chain from an estante. Changing a higher level clears the levels below it,
 * so the selection never mixes parents and children. Accepting only sets DialogResult, and the
 * caller reads the properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using IPoint.Entities;
using IPoint.Commons.Utils;
using IPoint.Commons.UI;
using DevExpress.Xpf.Grid;

namespace BeldeVik.Ediciones.Sucursales {
    /// <summary>
    /// Interaction logic for DepositoUbicacionPopup.xaml
    /// </summary>
    public partial class DepositoUbicacionPopup : Window, INotifyPropertyChanged {

        public List<DepositoPasillo> Pasillos { get; set; }
        public DepositoPasillo Pasillo { get; set; }
        public DepositoEstanteria Estanteria { get; set; }
        public DepositoEstante Estante { get; set; }
        /// <summary>
        /// Nothing in this class sets it; only the form binding fills it in.
        /// </summary>
        public string CodigoBarras { get; set; }

        public DepositoUbicacionPopup(Deposito deposito, DepositoEstante estante) {
            this.Pasillos = deposito.Pasillos.ToList();
            // If estante is given, its Estanteria must not be null, because its Pasillo is read
            // here before the window is built.
            if (estante != null) {
                this.Pasillo = estante.Estanteria.Pasillo;
                this.Estanteria = estante.Estanteria;
                this.Estante = estante;
            }
            this.InitializeComponent();
            this.DataContext = this;
        }

        private void BtnAccept_Click(object sender, RoutedEventArgs e) {
            try {
                this.DialogResult = true;
            } catch (Exception exception) {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        private void CmbPasillo_SelectedIndexChanged(object sender, RoutedEventArgs e) {
            try {
                // Change events that fire before the window has loaded are ignored, so the
                // preselection made in the constructor is not wiped out while the bindings first
                // load.
                if (!this.IsLoaded) return;
                // A new aisle makes both lower selections invalid. Both are cleared, and all three
                // properties are raised so every dependent combo refreshes.
                this.Estanteria = null;
                this.Estante = null;
                RaisePropertyChanged("Pasillo");
                RaisePropertyChanged("Estanteria");
                RaisePropertyChanged("Estante");
            } catch (Exception exception) {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        private void CmbEstanteria_SelectedIndexChanged(object sender, RoutedEventArgs e) {
            try {
                if (!this.IsLoaded) return;
                // Only the estante depends on the estanteria, so the aisle is kept and just
                // Estante is cleared.
                this.Estante = null;
                RaisePropertyChanged("Pasillo");
                RaisePropertyChanged("Estanteria");
                RaisePropertyChanged("Estante");
            } catch (Exception exception) {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string property) {
            // Does nothing when no one has subscribed to PropertyChanged.
            if (PropertyChanged != null) PropertyChanged.Invoke(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
