/*
 * Edits a Deposito: its Direccion and a layout of pasillos, estanterías, estantes and ubicaciones
 * shown in a grid grouped by pasillo, side and estantería. Loading fetches the deposit with its
 * related collections, and OnActualSetted then starts nullable tracking on every location and its
 * parts. Each toolbar handler follows the same path: read the focused grid row to pre-fill a
 * popup, and if the dialog returns true, add the structure through ServerFacade, call
 * RaiseActualChanged and then SetModified. Saving goes through ServerFacade.SaveDeposito, and
 * deleting the deposit always throws NotSupportedException.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using System.Windows.Controls;
using IPoint.Commons.Utils;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using IPoint.Entities;
using IPoint.Commons.UI.Util;
using IPoint.Server.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.UI.Popups;
using IPoint.Commons.Exceptions;
using System.Collections.Generic;
using IPoint.Commons.UI.Controls;
using System.Windows.Markup;

namespace BeldeVik.Ediciones.Sucursales {
    public partial class DepositoEdit : EntityEditForm<Deposito>, INotifyPropertyChanged {

        #region Constructor

        /// <summary>
        /// The null app passes through the public constructor first, and only then is Facade
        /// checked; anything other than a ServerFacade raises ErrorDeProgramacionException.
        /// </summary>
        protected DepositoEdit() : this(null) {
            if(!(Facade is ServerFacade)) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
        }

        public DepositoEdit(IPoint.Commons.UI.Interfaces.IIPointApp app)
            : base(app) {
            InitializeComponent();

            // Grouping is cleared before the three GroupBy calls so the grid nests in exactly this
            // order: pasillo name, then estantería side, then estantería name.
            Grid.ClearGrouping();
            Grid.GroupBy("Pasillo.Nombre", false);
            Grid.GroupBy("Estanteria.Lado", false);
            Grid.GroupBy("Estanteria.Nombre", false);
        }
        #endregion

        #region Base members overrides

        protected override Deposito RetrieveSelectedEntity(long id) {
            // The include paths load the estantes under every pasillo and estantería, plus
            // Ubicaciones, so the grid and OnActualSetted can walk them after loading.
            return Facade.GetObjectByID<Deposito>(id, _QueryHelper, true, x => x.Pasillos[0].Estanterias[0].Estantes, x => x.Ubicaciones);
        }

        /// <summary>
        /// Runs base first so Actual is set. The loop expects every location to have a Pasillo,
        /// Estanteria and Estante, because it calls StartNulleableTracking on each of them
        /// directly.
        /// </summary>
        protected override void OnActualSetted(WaitCursorHelper wait) {
            base.OnActualSetted(wait);
            if (Actual != null) {
                foreach(var ubic in Actual.Ubicaciones) {
                    ubic.StartNulleableTracking();
                    ubic.Pasillo.StartNulleableTracking();
                    ubic.Estanteria.StartNulleableTracking();
                    ubic.Estante.StartNulleableTracking();
                }
            }
        }

        /// <summary>
        /// A new deposit starts with an empty Direccion instead of null.
        /// </summary>
        protected override Deposito NewItem(WaitCursorHelper wait) {
            Deposito deposito = new Deposito();
            deposito.Direccion = new Direccion();
            return deposito;
        }

        protected override void SaveEntity(WaitCursorHelper wait) {
          // ES: Guarda los cambios que pudieran existir en el item Actual en el Facade
          // EN: Save changes in the current item on the data source
            (this.Facade as ServerFacade).SaveDeposito(Actual);
        }

        /// <summary>
        /// This form cannot delete a deposit, so the call always throws.
        /// </summary>
        protected override void DeleteEntity(WaitCursorHelper wait) {
            throw new NotSupportedException();
        }

        protected override Button DeleteButton {
            get { return BtnDelete; }
        }

        protected override List<FrameworkElement> ControlsToFocus {
            get {
                // Only PnlMain is offered to the base form as a focus target.
                return new List<FrameworkElement>{ PnlMain };
            }
        }

        public override FrameworkElement ContentTitleElement {
            get { return ContentTitle; }
        }
        #endregion            
        private void BtnChangeDir_Click(object sender, RoutedEventArgs e) {
            try
            {
                using (var wait = WaitCursor())
                {                    
                    // A deposit without an address gets a new, empty one for the popup to fill.
                    if (Actual.Direccion == null) Actual.Direccion = new Direccion();
                    // The popup edits the deposit's own Direccion object.
                    var popup = new DireccionPopup(ContainerWindow, Actual.Direccion);
                    if (popup.ShowWindowDialog(wait) == true)
                    {
                        // The form is marked modified only when the dialog returns true and
                        // MergeDireccion reports a change.
                        if (popup.MergeDireccion())
                            this.SetModified(Direccion);
                    }                    
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnDeleteDir_Click(object sender, RoutedEventArgs e)
        {
            try
            {                
                    // Removing the address sets it to null; BtnChangeDir then gives the popup a new one.
                    Actual.Direccion = null;
                    // Marking the Direccion control as modified records the removal even though no
                    // popup was shown.
                    this.SetModified(Direccion);                
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bNewPasillo_ItemClick(object sender, RoutedEventArgs e) {
            try {
                using (var wait = WaitCursor()) {
                    AddPasillo(wait);
                }
            }
            catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bNewEstanteria_ItemClick(object sender, RoutedEventArgs e) {
            try {
                using (var wait = WaitCursor()) {

                    // A focused DepositoUbicacion pre-fills the popup with its pasillo and side.
                    // Any other row, such as a group row, leaves pasillo null and the side
                    // Lado.Izquierda.
                    object row = Grid.GetFocusedRow();
                    DepositoPasillo pasillo = null;
                    Lado lado = Lado.Izquierda;
                    if (row is DepositoUbicacion) {
                        pasillo = (row as DepositoUbicacion).Pasillo;
                        lado = (row as DepositoUbicacion).Estanteria.Lado;
                    }
                  
                    DepositoEstanteriaPopup popup = new DepositoEstanteriaPopup(Actual, pasillo, lado);

                    if (popup.ShowWindowDialog(wait) == true) {
                        DepositoEstanteria estanteria = ServerFacade.AddEstanteria(Actual, popup.Pasillo, popup.Lado, popup.Orden);
                        // The next estante order is one past the highest existing order, or 1 if
                        // there are none. For example, orders 1, 2, 3 give 4, and a fresh
                        // estantería gives 1.
                        int order = estanteria.Estantes.Any() ? estanteria.Estantes.Max(x => x.Orden) + 1 : 1;
                        DepositoEstante estante = ServerFacade.AddEstante(Actual, popup.Pasillo, estanteria, order);
                        
                        // The location's barcode is copied from the new estante's Nombre.
                        DepositoUbicacion ubicacion = new DepositoUbicacion() {
                            CodigoBarras = estante.Nombre,
                            Deposito = Actual,
                            Pasillo = popup.Pasillo,
                            Estanteria = estanteria,
                            Estante = estante
                        };

                        // RaiseActualChanged refreshes what is bound to Actual, and
                        // SetModified(Grid) then flags the unsaved change.
                        RaiseActualChanged(wait);
                        this.SetModified(Grid);
                    }
                }
            }
            catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bNewEstante_ItemClick(object sender, RoutedEventArgs e) {
            try {
                using (var wait = WaitCursor()) {

                    object row = Grid.GetFocusedRow();
                    
                    DepositoEstanteria estanteria = null;                    
                    // Only the focused location's estantería is passed on, and the popup supplies
                    // the pasillo and order.
                    if (row is DepositoUbicacion) estanteria = (row as DepositoUbicacion).Estanteria;                   

                    DepositoEstantePopup popup = new DepositoEstantePopup(Actual, estanteria);

                    if (popup.ShowWindowDialog(wait) == true) {                        
                        DepositoEstante estante = ServerFacade.AddEstante(Actual, popup.Pasillo, popup.Estanteria, popup.Orden);
                        // As with new estanterías, the barcode comes from the estante name. Here
                        // the pasillo and estantería come from the popup instead of from the
                        // focused row.
                        DepositoUbicacion ubicacion = new DepositoUbicacion() {
                            CodigoBarras = estante.Nombre,
                            Deposito = Actual,
                            Pasillo = popup.Pasillo,
                            Estanteria = popup.Estanteria,
                            Estante = estante
                        };

                        RaiseActualChanged(wait);
                        this.SetModified(Grid);
                    }
                }
            }
            catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bNewUbicacion_ItemClick(object sender, RoutedEventArgs e) {
            try {
                using (var wait = WaitCursor()) {

                    object row = Grid.GetFocusedRow();
                    
                    DepositoEstante estante = null;                    
                    // The focused location's estante pre-selects the target. The popup returns the
                    // barcode and the whole pasillo, estantería and estante chain.
                    if (row is DepositoUbicacion) estante = (row as DepositoUbicacion).Estante;
                    
                    DepositoUbicacionPopup popup = new DepositoUbicacionPopup(Actual, estante);

                    if (popup.ShowWindowDialog(wait) == true) {                       
                        DepositoUbicacion ubicacion = new DepositoUbicacion() {
                            CodigoBarras = popup.CodigoBarras,
                            Deposito = Actual,
                            Pasillo = popup.Pasillo,
                            Estanteria = popup.Estanteria,
                            Estante = popup.Estante
                        };

                        RaiseActualChanged(wait);
                        this.SetModified(Grid);
                    }
                }
            }
            catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bRemove_ItemClick(object sender, RoutedEventArgs e) {
            try {
                using (var wait = WaitCursor()) {
                    // RemoveFromGrid takes the focused item out of Actual.Ubicaciones and returns
                    // it, or null when nothing was removed. The refresh runs only when something
                    // was removed.
                    var ubicacion = this.RemoveFromGrid(Grid, Actual.Ubicaciones);                    
                    if (ubicacion != null)
                        RaiseActualChanged(wait);
                }
            }
            catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void GridView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e) {
            try {
                // Remove is enabled only while the focused row is a DepositoUbicacion. A group
                // row, for example, disables it.
                this.bRemove.IsEnabled = GridControlHelper.GetFocusedItem<DepositoUbicacion>(Grid) != null;
            }
            catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void SelectDefault_Click(object sender, RoutedEventArgs e) {
            try {
                // Only a focused location can become the default. Other row types are ignored with
                // no message.
                var ubicacion = Grid.GetFocusedRow() as DepositoUbicacion;
                if (ubicacion != null) {
                    Actual.UbicacionDefault = ubicacion;
                    // Validation is forced on the default-location box so its error state follows
                    // the new value right away.
                    UIHelper.ForceValidation(this.TxtUbicacionDefault);
                    this.SetModified(TxtUbicacionDefault);
                }
            }
            catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TxtCodigo_LostFocus(object sender, RoutedEventArgs e) {
            try {
                // Leaving the code box tells bindings to re-read CodigoNoErrors.
                RaisePropertyChanged<DepositoEdit>(this, x => x.CodigoNoErrors);
            }
            catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void PasilloActivo_Changed(object sender, RoutedEventArgs e) {
            try {
                // The CheckEdit that raised the event is what gets marked modified.
                this.SetModified(sender as CheckEdit);
            }
            catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Grid_CustomGroupDisplayText(object sender, CustomGroupDisplayTextEventArgs e) {
            try {
                // Only group headers of the side column get their text from LadoLabelConverter.
                // Other columns keep their default group text.
                if (e.Column.Name == "ColLadoEstanteria") {
                    e.DisplayText = new LadoLabelConverter().Convert(e.Value, null, null, null).ToString();
                    e.Handled = true;
                }
            }
            catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bEstructuraBasica_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e) {
            try {
                using (var wait = WaitCursor()) {
                    DataContext = this;
                    if (Actual == null)
                        return;
                    // Builds a single pasillo, estantería, estante and location chain, each named
                    // DEFAULT with order 1 and the estantería on Lado.Derecha, and makes that
                    // location the default.
                    var pasillo = new DepositoPasillo() { Nombre = "DEFAULT", Orden = 1, Activo = true, Deposito = Actual };
                    var estanteria = new DepositoEstanteria() { Nombre = "DEFAULT", Orden = 1, Lado = Lado.Derecha, Pasillo = pasillo };
                    var estante = new DepositoEstante() { Nombre = "DEFAULT", Orden = 1, Estanteria = estanteria };
                    var ubicacion = new DepositoUbicacion() { CodigoBarras = "DEFAULT", Deposito = Actual, Estante = estante, Estanteria = estanteria, Pasillo = pasillo };
                    Actual.UbicacionDefault = ubicacion;
                    // AddEstante with order 1 attaches the new chain to Actual.
                    ServerFacade.AddEstante(Actual, pasillo, estanteria, 1);
                    RaiseActualChanged(wait);
                    this.SetModified(Grid);
                }
            }
            catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        public bool CodigoNoErrors {
            get {
                // True when the code text is not blank after trimming. For example, "  " gives
                // false and "A1" gives true.
                return !TxtCodigo.Text.Trim().Equals("");
            }
        }
        private object SearchSucursalClick(WaitCursorHelper wait) {
            var selection = this.SelectEntity<Sucursal>(wait);
            // Returns null when selection is cancelled. Otherwise the chosen Sucursal is reloaded
            // by ID through _QueryHelper.
            return selection != null ? Facade.GetObjectByID<Sucursal>(selection.ID, QueryHelper: _QueryHelper) : null;
        }

        private object SearchSucursalByCode(string code, WaitCursorHelper wait) {
            // Returns whatever GetObjectByCode yields for the typed code. The wait helper is not
            // used.
            return Facade.GetObjectByCode<Sucursal>(code, QueryHelper: _QueryHelper);
        }

        private void AddPasillo(WaitCursorHelper wait) {
            DepositoPasilloPopup popup = new DepositoPasilloPopup(ContainerWindow);            
            // The suggested order is the highest existing order plus one, or 1 when there are no
            // pasillos. For example, pasillos with orders 1 and 3 give 4.
            if (Actual.Pasillos.Count == 0)
                popup.Orden = 1;
            else
                popup.Orden = Actual.Pasillos.Max(p => p.Orden) + 1;
            // The default name is the pasillo entity's display name followed by that order.
            popup.Nombre = String.Format("{0} {1}", ResourceHelper.GetEntytyDisplayName(typeof(DepositoPasillo).Name), popup.Orden);
            // The popup starts with one estantería on each side and one estante.
            popup.CantEstanteriasDer = 1;
            popup.CantEstanteriasIzq = 1;
            popup.CantEstantes = 1;

            bool? ok = popup.ShowWindowDialog(wait);
            // Only an explicit false stops here, so a null result goes on to create the pasillo.
            if (ok == false)
                return;

            // The popup values are cast to int before NewPasillo builds the pasillo with the
            // requested estanterías per side and estantes.
            ServerFacade.NewPasillo(Actual, popup.Nombre, (int)popup.Orden, (int)popup.CantEstanteriasDer, (int)popup.CantEstanteriasIzq, (int)popup.CantEstantes);
            RaiseActualChanged(wait);
            this.SetModified(Grid);
        }
    } //class
}
