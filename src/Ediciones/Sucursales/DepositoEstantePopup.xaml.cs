/*
 * A dialog that collects an aisle, a DepositoEstanteria and an Orden, binding its own public
 * properties to the XAML by using itself as DataContext. The constructor copies the warehouse's
 * aisles for the lookup, preselects the given estanteria and its aisle, and proposes the next
 * Orden. The lookup handler recomputes that Orden. Accepting sets only DialogResult, so the caller
 * reads the properties afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Entities;
using IPoint.Commons.Utils;
using IPoint.Commons.UI;

namespace BeldeVik.Ediciones.Sucursales {
    /// <summary>
    /// Interaction logic for DepositoEstantePopup.xaml
    /// </summary>
    public partial class DepositoEstantePopup : Window {

        public List<DepositoPasillo> Pasillos { get; set; }
        public DepositoPasillo Pasillo { get; set; }
        public DepositoEstanteria Estanteria { get; set; }
        /// <summary>
        /// Proposed position: one more than the highest Orden in Estanteria.Estantes, or 1 when
        /// that list is empty; orders 1, 2 and 5 give 6.
        /// </summary>
        public Int32 Orden { get; set; }

        public DepositoEstantePopup(Deposito deposito, DepositoEstanteria estanteria) {
            this.Pasillos = deposito.Pasillos.ToList();
            // With a null estanteria, Pasillo and Estanteria stay null and Orden stays 0.
            if (estanteria != null) {
                this.Pasillo = estanteria.Pasillo;
                this.Estanteria = estanteria;
                if (Estanteria != null) this.Orden = (Estanteria.Estantes.Any() ? Estanteria.Estantes.Max(x => x.Orden) + 1 : 1);
            }
            // The properties are filled before DataContext is set, so the bindings find the
            // prepared values when they first resolve.
            this.InitializeComponent();
            this.DataContext = this;
        }

        private void BtnAccept_Click(object sender, RoutedEventArgs e) {
            try {
                // For a window opened with ShowDialog, this closes it and makes ShowDialog return
                // true.
                this.DialogResult = true;
            } catch (Exception exception) {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        private void LookupEditExtended_SelectedIndexChanged(object sender, RoutedEventArgs e) {
            try {
                // Uses the same max-plus-one rule as the constructor, applied to whatever
                // Estanteria is bound now.
                if (Estanteria != null) this.Orden = (Estanteria.Estantes.Any() ? Estanteria.Estantes.Max(x => x.Orden) + 1 : 1);
            } catch (Exception exception) {
                ExceptionHandler.HandleException(exception, this);
            }
        }
    }
}
