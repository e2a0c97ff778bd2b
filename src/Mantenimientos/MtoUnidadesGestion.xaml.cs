/*
 * Dialog for creating or editing one UnidadGestion in a parent-child hierarchy. The constructor
 * requires a ServerFacade, picks either a new unit under the given parent or the given unit
 * itself, loads product types and measurement units, and sets the buttons for new or edit mode.
 * Saving sets level and parent for new units, copies the automatic product code check box and
 * closes the dialog. Deleting is refused while the unit still has inventories, security
 * permissions, products or child units.
 */
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Lógica de interacción para MtoUnidadesGestion.xaml
    /// </summary>
    public partial class MtoUnidadesGestion : CasoUso, INotifyPropertyChanged
    {

        /// <summary>
        /// Fixed in the constructor: false creates a new unit under the unidad argument, true edits
        /// the unidad argument itself.
        /// </summary>
        private bool _Edition;

        private UnidadGestion _Actual;
        public UnidadGestion UnidadPadre { get; set; }

        public List<TipoProducto> TiposProductos { get; set; }

        public List<Unidad> UnidadesMedida { get; set; }

        public UnidadGestion Actual
        {
            get { return _Actual; }
            // Raises PropertyChanged so bindings follow Actual when it is replaced or cleared
            // after a delete.
            set { _Actual = value; RaisePropertyChanged(this, m => m.Actual); }
        }

        public MtoUnidadesGestion(IIPointApp app, bool edition, UnidadGestion unidad, IPoint.Common.BL.Utils.QueryHelper qHelper) : base(app)
        {
            // Checked first because DoSave and Delete_Click both cast Facade to ServerFacade.
            if (!(Facade is ServerFacade))
                    throw new IPoint.Commons.Exceptions.ErrorDeProgramacionException("Facade debe ser ServerFacade");

            _Edition = edition;
            if (!_Edition)
            {
                Actual = new UnidadGestion();
                UnidadPadre = unidad;
            }
            else
            {
                Actual = unidad;
                // In edit mode unidad must not be null, since its parent is read here.
                UnidadPadre = unidad.UnidadGestionPadre;

            }
            TiposProductos = Facade.GetAllObject<TipoProducto>(qHelper);
            UnidadesMedida = Facade.GetAllObject<Unidad>(qHelper);
            
            InitializeComponent();

            // Named controls are touched only after InitializeComponent creates them; for a new
            // unit the check box keeps its XAML default.
            if(_Edition)
                ChBxCodProdAuto.IsChecked = unidad.CodigoProducoAutomatico;

            BtnDelete.IsEnabled = _Edition;
            if (!_Edition)
            {
                BtnSave.Style = (Style)Application.Current.Resources["buttonNew"];
                BtnDelete.Visibility = Visibility.Collapsed;
            }
            else
            {
                BtnSave.Style = (Style)Application.Current.Resources["buttonSave"];
                BtnDelete.Visibility = Visibility.Visible;
            }

            TxtCodigo.Focus();

        }

        override protected bool DoSave(bool closing, WaitCursorHelper wait)
        {
            if (!_Edition)
            {
                if (UnidadPadre != null)
                {
                    // Level is one deeper than the parent; for example, a child of a level 2 unit
                    // gets level 3. In edit mode level and parent are kept as loaded.
                    Actual.Nivel = UnidadPadre.Nivel + 1;
                    Actual.UnidadGestionPadre = UnidadPadre;
                }
                else
                    Actual.Nivel = 1;

            }

            // The check box value is copied on every save, in both modes.
            Actual.CodigoProducoAutomatico = (bool)ChBxCodProdAuto.IsChecked;

            ((ServerFacade)Facade).SaveUnidadGestion(Actual);

            base.CasoResult = true;

            // Close is called here only when the save did not start from closing the dialog.
            if (!closing)
                Close(wait);

            return true;
        }


        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {

                    // The checks run in a fixed order and only the first blocking relation is
                    // reported; confirmation is asked only when all four collections are empty.
                    if (Actual.Inventarios.Count > 0)
                        MessageHandler.ShowErrorMessage(ContainerWindow, ResourceHelper.GetExceptionMsg("unidadGestionWithInventarios"), wait);
                    else
                        if (Actual.PermisosSeguridad.Count > 0)
                            MessageHandler.ShowErrorMessage(ContainerWindow, ResourceHelper.GetExceptionMsg("unidadGestionWithPermisosSeguridad"), wait);
                        else
                            if (Actual.Productos.Count > 0)
                                MessageHandler.ShowErrorMessage(ContainerWindow, ResourceHelper.GetExceptionMsg("unidadGestionWithProducto"), wait);
                            else
                                if (Actual.SubUnidadesGestion.Count > 0)
                                    MessageHandler.ShowErrorMessage(ContainerWindow, ResourceHelper.GetExceptionMsg("unidadGestionWithChildren"), wait);
                                else
                                    if (MessageHandler.ShowConfirmDeleteMessage(ContainerWindow, Actual, wait))
                                {
                                    ((ServerFacade)Facade).DeleteUnidadGestion(Actual);

                                    // After a confirmed delete, the dialog reports success through
                                    // CasoResult, drops its reference to the deleted unit and
                                    // closes.
                                    IsModified = false;
                                    base.CasoResult = true;
                                    Actual = null;
                                    Close(wait);
                                }

                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

    }
}
