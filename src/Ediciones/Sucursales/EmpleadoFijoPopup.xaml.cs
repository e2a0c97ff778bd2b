/*
 * Dialog that edits one SucursalEmpleadosFijos entry: a new instance, or the result of Clone() on
 * the one passed in. It uses the caller's QueryHelper when one is given and disposes its context
 * on close only when it had to create its own. The TipoEmpleado lookup is filled from the facade
 * at construction, and employees are found either by code through a filter or through a selection
 * window. Accepting sets CasoResult to true and closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.Utils;
using DevExpress.Xpf.Grid;
using System.Windows.Data;
using IPoint.Commons.UI;
using IPoint.Commons.UI.Controls;
using IPoint.Entities;
using IPoint.Common.BL.Utils;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Busquedas;

namespace BeldeVik.Ediciones.Sucursales {
    public partial class EmpleadoFijoPopup : CasoUso {
        public SucursalEmpleadosFijos EmpleadoFijo { get; set; }

        public EmpleadoFijoPopup(IIPointApp app, SucursalEmpleadosFijos empleadoFijo, QueryHelper qHelper = null) : base(app) {

            _QueryHelper = qHelper;
            // The context is disposed on close only when no QueryHelper was supplied, because then
            // the popup does not share the caller's context.
            DisposeContextOnClosed = qHelper == null;

            // A null argument gives a new entry. Otherwise the popup edits what Clone() returns,
            // cast to SucursalEmpleadosFijos.
            EmpleadoFijo = (empleadoFijo == null) ? new SucursalEmpleadosFijos() : empleadoFijo.Clone() as SucursalEmpleadosFijos;

            InitializeComponent();
            UIHelper.FocusFirstEnabledControl(Content as Visual);

            (Resources["tipoEmpleadoLookup"] as CollectionViewSource).Source = Facade.GetAllObject<TipoEmpleado>(_QueryHelper);
        }

        protected override Visual ModificationControlContainer {
            get { return null; }
        }

        public override FrameworkElement ContentTitleElement {
            get { return null; }
        }
        private void BtnAccept_Click(object sender, RoutedEventArgs e) {
            try {
                using (var wait = WaitCursor()) {
                    // CasoResult is set before Close so the caller reads true after the dialog
                    // ends.
                    CasoResult = true;
                    Close(wait);
                }
            }
            catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private object SearchEmpleadoByCode(string code, WaitCursorHelper wait) {
            // The first employee matching the code filter is reloaded by ID through _QueryHelper,
            // or null when nothing matches.
            var selection = Facade.GetEmpleadosByFilter(code).FirstOrDefault();
            return selection == null ? null : Facade.GetObjectByID<Empleado>(selection.ID, QueryHelper: _QueryHelper);
        }

        public object SearchEmpleadoClick(IPoint.Commons.Utils.WaitCursorHelper wait) {
            var win = SingletonEntitySelectionWindow<Cliente, EmpleadoSelection>.GetSingle(App, wait);
            // An Empleado is returned only when ShowPopup returns true and an item is selected.
            // Otherwise the result is null.
            return win.ShowPopup(ContainerWindow, wait) && win.SelectedItem != null ? Facade.GetObjectByID<Empleado>(win.SelectedItem.ID, QueryHelper: _QueryHelper) : null;
        }

    } //class
}
