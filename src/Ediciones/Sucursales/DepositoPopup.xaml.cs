/*
 * A dialog for creating a new Deposito. It builds the entity together with a default location and
 * uses itself as DataContext so the form edits Actual directly. On accept, the ServerFacade is
 * asked for an existing Deposito with the same Codigo and then with the same Nombre. Either match
 * shows an error and keeps the dialog open. Only when both lookups find nothing does it close with
 * DialogResult true, and the caller takes Actual.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;

namespace BeldeVik.Ediciones.Sucursales
{
    /// <summary>
    /// Interaction logic for DepositoPopup.xaml
    /// </summary>
    public partial class DepositoPopup : Window
    {
        private ServerFacade _facade;
        public Deposito Actual { get; set; }
        private IPoint.Common.BL.Utils.QueryHelper _QueryHelper;
        /// <summary>
        /// Being private, this constructor cannot be called from outside the class, so callers must
        /// supply a facade.
        /// </summary>
        private DepositoPopup()
        {
        }

        /// <summary>
        /// qHelper may be null. It is passed unchanged to both duplicate lookups.
        /// </summary>
        public DepositoPopup(Window owner, ServerFacade facade, IPoint.Common.BL.Utils.QueryHelper qHelper=null )
        {
            _QueryHelper = qHelper;
            this.InitializeComponent();
            // This runs after InitializeComponent, because Content only holds the XAML tree once
            // that call has finished.
            UIHelper.FocusFirstEnabledControl(this.Content as System.Windows.Media.Visual);
            // If setting Owner fails, the error is swallowed and the dialog opens without an
            // owner.
            try { this.Owner = owner; }
            catch { }
            this.DataContext = this;
            this.Actual = new Deposito();
            // Builds a default chain of aisle, estanteria and estante, each named DEFAULT with
            // Orden 1. They are linked to each other and to Actual, and a DEFAULT ubicacion
            // pointing at all of them becomes UbicacionDefault.
            var pasillo = new DepositoPasillo() { Nombre = "DEFAULT", Orden = 1, Activo = true, Deposito = this.Actual };
            var estanteria = new DepositoEstanteria() { Nombre = "DEFAULT", Orden = 1, Lado = Lado.Izquierdo, Pasillo = pasillo };
            var estante = new DepositoEstante() { Nombre = "DEFAULT", Orden = 1, Estanteria = estanteria };
            var ubicacion = new DepositoUbicacion() { CodigoBarras = "DEFAULT", Deposito = this.Actual, Estante = estante, Estanteria = estanteria, Pasillo = pasillo };
            this.Actual.UbicacionDefault = ubicacion;
            _facade = facade;
        }

        private void BtnAccept_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The wait cursor is handed to ShowErrorMessage so it can be handled while the
                // error is shown.
                using (var wait = new WaitCursorHelper(this))
                {
                    // The code check runs first, so a form whose code and name both collide
                    // reports only the code.
                    var repetido = _facade.GetDeposito(Actual.Codigo, queryHelper: _QueryHelper);
                    if (repetido != null) 
                    {
                        MessageHandler.ShowErrorMessage(this, BeldeVik.Properties.Labels.DepositoPopup_YaExisteCodigo, wait);
                        return;
                    }
                    var repetido2 = _facade.GetDeposito(nombre: Actual.Nombre, queryHelper: _QueryHelper);
                    if (repetido2 != null)
                    {
                        MessageHandler.ShowErrorMessage(this, BeldeVik.Properties.Labels.DepositoPopup_YaExisteNombre, wait);
                        return;
                    }

                    // DialogResult is set before Close so the caller sees true.
                    this.DialogResult = true;
                    this.Close();
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }
    }
}
