/*
 * A dialog that picks an aisle, a Lado and an Orden, with itself as DataContext for the XAML
 * bindings. The constructor takes the aisle and side chosen by the caller and proposes the next
 * free Orden among that aisle's Estanterias. The lookup handler repeats that calculation.
 * Accepting only sets DialogResult, and the caller then reads Pasillo, Lado and Orden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Entities;
using IPoint.Commons.Utils;
using IPoint.Commons.UI;
using DevExpress.Xpf.Grid;

namespace BeldeVik.Ediciones.Sucursales {
    /// <summary>
    /// Interaction logic for DepositoEstanteriaPopup.xaml
    /// </summary>
    public partial class DepositoEstanteriaPopup : Window {

        public List<DepositoPasillo> Pasillos { get; set; }
        public DepositoPasillo Pasillo { get; set; }
        /// <summary>
        /// One more than the highest Orden in Pasillo.Estanterias, or 1 when it has none; orders 3
        /// and 4 give 5. It stays 0 while Pasillo is null.
        /// </summary>
        public Int32 Orden { get; set; }
        public Lado Lado { get; set; }

        public DepositoEstanteriaPopup(Deposito deposito, DepositoPasillo pasillo, Lado lado) {
            // ToList gives the lookup its own list of the warehouse's aisles.
            this.Pasillos = deposito.Pasillos.ToList();
            this.Pasillo = pasillo;
            this.Lado = lado;
            if (Pasillo != null) this.Orden = (Pasillo.Estanterias.Any() ? Pasillo.Estanterias.Max(x => x.Orden) + 1 : 1);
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

        private void LookupEditExtended_SelectedIndexChanged(object sender, RoutedEventArgs e) {
            try {
                // Recomputes the proposed Orden from the Pasillo that is bound at this moment.
                if (Pasillo != null) this.Orden = (Pasillo.Estanterias.Any() ? Pasillo.Estanterias.Max(x => x.Orden) + 1 : 1);
            } catch (Exception exception) {
                ExceptionHandler.HandleException(exception, this);
            }
        }
    }
}
