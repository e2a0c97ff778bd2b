/*
 * Reconciles card coupons, shown in GridCupones, against payment records, shown in GridPagos; both
 * lists hold CuponesConciliacion entities loaded through the server facade. The constructor fills
 * the lookups and the branch/POS choices. DoSearch reloads both lists and then matches
 * still-unreconciled coupons automatically, using criteria from strict to loose. Button handlers
 * change entities in memory and set Modified, and bRemoveL queues coupons in CuponesToDelete;
 * GetChanges and DoSave send these to SaveConciliacion. Selecting a row in either grid focuses and
 * highlights its linked row in the other grid, and _ChangingFocusedRow stops that from bouncing
 * back. _ConciliandoManual holds the coupon that bConciliar_ItemClick picked, until
 * GridCupones_DobleClick pairs it with a payment.
 */
using IPoint.Common.BL;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Properties;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Bars;
using System.Collections.ObjectModel;
using IPoint.Commons.UI.BaseWindows;

namespace BeldeVik.Misc {
    /// <summary>
    /// Interaction logic for ConciliacionTC.xaml
    /// </summary>
    public partial class ConciliacionTC : CasoUso {

        /// <summary>
        /// Display entry for one branch, its Nombre followed by its CodigoValidacionTC in
        /// parentheses; ToString returns the same text so the item shows correctly in lists.
        /// </summary>
        public class SucursalItem {
            public Sucursal Sucursal { get; set; }
            public string Display => Sucursal.Nombre + " (" + Sucursal.CodigoValidacionTC + ")";

            public override string ToString() {
                return Display;
            }
        }

        /// <summary>
        /// One entry of the branch/POS filter: with only Sucursal set it stands for the whole
        /// branch, and with Pos set too it narrows the filter to that POS.
        /// </summary>
        public class SucursalPOSItem {
            public SucursalItem Sucursal { get; set; }
            public POS Pos { get; set; }
            public override string ToString() {
                // Both set gives "branch text / POS number (POS code)"; only the branch gives the
                // branch text; otherwise only the POS number and code are shown.
                if (Sucursal != null && Pos != null)
                    return Sucursal?.ToString() + " / " + Pos.Numero.ToString() + " (" + Pos.CodigoValidacionTC + ")";
                else if (Sucursal != null)
                    return StringUtils.ToStringOrEmpty(Sucursal);
                else
                    return Pos.Numero.ToString() + " (" + Pos.CodigoValidacionTC + ")";
            }
        }

        /// <summary>
        /// True while one grid's selection handler moves focus in the other grid, so the
        /// focus-change event raised there returns early instead of syncing back.
        /// </summary>
        bool _ChangingFocusedRow = false;
        /// <summary>
        /// Coupon chosen for a manual match, or null when none is pending.
        /// bConciliar_SinContrapartida_ItemClick also borrows this field for its selected row and
        /// clears it when done; GridPagosSelected does nothing while it is set.
        /// </summary>
        IPoint.Entities.CuponesConciliacion _ConciliandoManual = null;

        /// <summary>
        /// The base facade cast with as, so it is null when the base facade is not a ServerFacade.
        /// </summary>
        public ServerFacade Facade => base.Facade as ServerFacade;
        public List<Moneda> MonedaLookup { get; set; }
        public List<TarjetaCredito> TarjetasLookup { get; set; }
        /// <summary>
        /// Filled in the constructor: for each branch, one entry without a POS, followed by one
        /// entry for each of its POSs.
        /// </summary>
        public List<SucursalPOSItem> SucursalesPOSs { get; set; }
        /// <summary>
        /// Selected filter entry; when null, DoSearch passes null for both branch and POS.
        /// </summary>
        public SucursalPOSItem SucursalPos { get; set; }
        public DateTime? FechaDesde { get; set; }
        public DateTime? FechaHasta { get; set; }
        public Moneda Moneda { get; set; }
        /// <summary>
        /// Left-grid coupons, replaced on every search; the automatic matching links them to
        /// FormasPago entries by IDFacturaMedioPago or IDReciboMedioPago.
        /// </summary>
        public List<CuponesConciliacion> Cupones {get;set;}
        /// <summary>
        /// Right-grid payment records, replaced on every search and grouped there by card, currency
        /// and amount for matching.
        /// </summary>
        public List<CuponesConciliacion> FormasPago {get;set;}
        /// <summary>
        /// Coupons removed from Cupones by bRemoveL; SaveConciliacion deletes them on save, and
        /// answering No at DoSearch's prompt discards them.
        /// </summary>
        public List<CuponesConciliacion> CuponesToDelete {get;set;}

        public ConciliacionTC(IIPointApp app, WaitCursorHelper wait) : base(app) {

            base.IsModificationControlEnabled = false;

            // The lookups are sorted by Nombre for display; TarjetasLookup is also searched by
            // Codigo during matching.
            MonedaLookup = ((CommonFacade)Facade).GetAllEmptyObject<Moneda>(base._QueryHelper, true)
                .OrderBy(x => x.Nombre)
                .ToList();

            TarjetasLookup = ((CommonFacade)Facade).GetAllEmptyObject<TarjetaCredito>(base._QueryHelper, true)
                .OrderBy(x => x.Nombre)
                .ToList();

            // POSs are loaded with each branch because the loop below reads s.POSs to build one
            // entry per POS.
            var sucursales = ((CommonFacade)Facade).GetAllEmptyObject<Sucursal>(base._QueryHelper, true, x => x.POSs)
                .OrderBy(x => x.Nombre)
                .ToList();

            // The lists are created before any search because GetChanges, DoSave and OnClosing
            // read them even when no search has run.
            SucursalesPOSs = new List<SucursalPOSItem>();
            CuponesToDelete = new List<CuponesConciliacion>();
            Cupones = new List<CuponesConciliacion>();
            FormasPago = new List<CuponesConciliacion>();

            // Example: a branch with POS 1 and POS 2 yields three entries, one for the branch
            // alone and one for each POS, and each entry gets its own SucursalItem.
            foreach (var s in sucursales) {
                SucursalesPOSs.Add(new SucursalPOSItem() { Sucursal = new SucursalItem() { Sucursal = s } });
                foreach (var p in s.POSs)
                    SucursalesPOSs.Add(new SucursalPOSItem() { Sucursal = new SucursalItem() { Sucursal = s }, Pos = p });
            }

            InitializeComponent();

            // Default filter: every card selected and only Sin_Conciliar as the type, so the first
            // search shows unreconciled records. The cast requires ListTipos.SelectedItems to be
            // an ObservableCollection<Object>.
            ListTarjetas.SelectAll();
            ((ObservableCollection<Object>)ListTipos.SelectedItems).Add(TipoConciliacion.Sin_Conciliar);
        }

        public override FrameworkElement ContentTitleElement {
            get {
                return ContentTitle;
            }
        }

        /// <summary>
        /// Saves only when something is modified or queued for deletion. After saving it clears all
        /// three lists before DoSearch, so DoSearch finds no changes and reloads without asking
        /// again. It returns true in every case; an exception from SaveConciliacion propagates to
        /// the caller.
        /// </summary>
        protected override bool DoSave(
          bool closing, WaitCursorHelper wait) {
            var changes = GetChanges();
            if (changes.Any() || CuponesToDelete.Any()) {
                Facade.SaveConciliacion(changes, CuponesToDelete);
                CuponesToDelete.Clear();
                Cupones.Clear();
                FormasPago.Clear();
                DoSearch(wait);
            }
            return true;
        }

        protected override void OnClosing(object sender, CancelEventArgs e, WaitCursorHelper wait) {

            // As in DoSearch, pending coupon deletions alone also trigger the prompt on close.
            var changes = GetChanges();
            // Yes saves and keeps the window open if Save returns false; No closes and drops the
            // edits; Cancel keeps the window open. base.OnClosing runs in all cases, with e.Cancel
            // possibly set.
            if ( changes.Any() || CuponesToDelete.Any() ) {
                var result = MessageHandler.ShowConfirmationMessageCancel(
                                               base.ContainerWindow,
                                               Messages.Confimation_SaveBeforeExit,
                                               wait);
                switch (result) {
                    case MessageConfirmationResult.Yes:
                        if (!Save(true, wait)) e.Cancel = true;
                        break;
                    case MessageConfirmationResult.No:
                        break;
                    case MessageConfirmationResult.Cancel:
                        e.Cancel = true;
                        break;
                }
            }
            base.OnClosing(sender, e, wait);
        }

        /// <summary>
        /// Exceptions are handled after the using block has disposed the wait cursor, which is why
        /// null is passed.
        /// </summary>
        void Search_Click(object sender, RoutedEventArgs e) {
            try {
                using (var wait = WaitCursor()) {

                    DoSearch(wait);
                }
            }
            catch (Exception exc) {
                ExceptionHandler.HandleException(exc, this, null);// wait is disposed at this stage.
            }
        }

        /// <summary>
        /// Imports coupons from card files. A dialog asks for the card, the automatic-code flag,
        /// the file format offered by GetDllsConciliacionTC, and a folder. On OK,
        /// LeerArchivosConciliacion returns the number of coupons read and the grids are reloaded.
        /// The "not found" message also appears when the dialog is cancelled, because result then
        /// stays 0.
        /// </summary>
        private void bAddData_ItemClick(object sender, ItemClickEventArgs e) {
            try {
                using (var wait = WaitCursor()) {

                    var input = new MessageInputPopup(Labels.ConciliacionTC_Title, null, true, true);
                    input.AddComboField(EntitiesFields.Property_TarjetaCredito, null, true, TarjetasLookup, "Nombre");
                    input.AddBoolField(Labels.ConciliacionTC_CodTarjetaAutomatico, "Código automático", false);
                    input.AddComboField(Labels.ConciliacionTC_Formato, null, true, Facade.GetDllsConciliacionTC(), "Nombre");
                    // Folder picker hosted as a custom field; its value is read from
                    // edit.EditValue directly, not through GetFieldValue.
                    var edit = new ButtonEdit() { Margin = new Thickness(5) };
                    edit.DefaultButtonClick += (a, b) => {
                        var fdBrowser = new System.Windows.Forms.FolderBrowserDialog();
                        fdBrowser.RootFolder = System.Environment.SpecialFolder.Desktop;
                        fdBrowser.Description = Labels.ConciliacionTC_DirArchivos_Tip;
                        if (fdBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                            edit.EditValue = fdBrowser.SelectedPath;
                        }
                    };
                    input.AddCustomField(Labels.ConciliacionTC_DirArchivos, Labels.ConciliacionTC_DirArchivos_Tip, 
                                         true, new UserControl() { Content = edit  });
                    int result = 0;
                    if (input.ShowWindowDialog(wait) == true) {
                        var tarjetaCredito = input.GetFieldValue(EntitiesFields.Property_TarjetaCredito) as TarjetaCredito;
                        var dllCodeBehind = input.GetFieldValue(Labels.ConciliacionTC_Formato) as IConcileableTC;
                        // The as cast yields null when the field value is not a bool.
                        var codigoAutomatico = input.GetFieldValue(Labels.ConciliacionTC_CodTarjetaAutomatico) as bool?;
                        var dir = StringUtils.ToStringOrEmpty(edit.EditValue);
                        result = Facade.LeerArchivosConciliacion(tarjetaCredito, dllCodeBehind, dir, codigoAutomatico);
                        // DoSearch may first ask whether to save pending edits, and it reloads
                        // only if the user does not cancel.
                        DoSearch(wait);
                    }
                    if (result!=0)
                        MessageHandler.ShowInformationMessage(base.ContainerWindow, StringUtils.FormatString(Labels.Conciliacion_Cant_CuponesLeidos, result), wait);
                    else
                        MessageHandler.ShowInformationMessage(base.ContainerWindow, "No se encontraron cupones para Importar", wait);
                }
            }
            catch (Exception exc) {
                ExceptionHandler.HandleException(exc, this, null);// wait is disposed at this stage.
            }
        }

        /// <summary>
        /// Deletes on the server, at once and not through CuponesToDelete, every coupon whose
        /// ArchivoImportacion equals that of the focused coupon; the focused row only supplies the
        /// file name.
        /// </summary>
        private void bRemoveData_ItemClick(object sender, ItemClickEventArgs e) {
            var cupon = GridCupones.GetFocusedRow() as IPoint.Entities.CuponesConciliacion;
            if (cupon == null) {
                MessageHandler.ShowInformationMessage(base.ContainerWindow, "Seleccione un cupón para tomar de ejemplo de nombre de Archivo");
                return;
            }

            try {
                using (var wait = WaitCursor()) {

                    var archivo = cupon.ArchivoImportacion;

                    if (MessageHandler.ShowConfirmationMessage(base.ContainerWindow, StringUtils.FormatString("Confima la eliminación de todos los cupones importados en el archivo: {0} ?", archivo), wait)) {
                        // Returns the number of deleted records, which is shown after the grids
                        // reload.
                        int result = Facade.EliminarArchivoConciliacion(archivo);
                        DoSearch(wait);
                        MessageHandler.ShowInformationMessage(base.ContainerWindow,
                                                              StringUtils.FormatString(Labels.ImportPlanDiario_RegistrosEliminados, result),
                                                              wait);
                    }

                }

            }
            catch (Exception exc) {
                ExceptionHandler.HandleException(exc, this, null);// wait is disposed at this stage.
            }
        }

        /// <summary>
        /// Syncs the highlight into GridPagos, then enables the left buttons from the focused
        /// coupon's state. Each button's Links get the same state, so every place where the bar
        /// item appears follows it.
        /// </summary>
        private void GridCupones_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e) {

            try {

                GridCuponesSelected(e.RowData.RowHandle.Value);

                var cupon = GridCupones.GetFocusedRow() as CuponesConciliacion;
                if (cupon == null)
                    return;

                // Manual matching is offered only for a coupon not yet linked to a payment; e.g. a
                // coupon with IDFacturaMedioPago set gets a disabled Conciliar button.
                bConciliar.IsEnabled = !cupon.IDFacturaOReciboMP.HasValue;
                bConciliar.Links.ToList().ForEach(x => x.IsEnabled = bConciliar.IsEnabled);
                
                // Unmatching and matching without a counterpart exclude each other: the first
                // needs a reconciled coupon, the second an unreconciled one.
                bDesConciliarL.IsEnabled = cupon.TipoConciliacion != TipoConciliacion.Sin_Conciliar;
                bDesConciliarL.Links.ToList().ForEach(x => x.IsEnabled = bDesConciliarL.IsEnabled);

                bConciliarSinContrapartidaL.IsEnabled = (cupon.TipoConciliacion == TipoConciliacion.Sin_Conciliar);
                bConciliarSinContrapartidaL.Links.ToList().ForEach(x => x.IsEnabled = bConciliarSinContrapartidaL.IsEnabled);

                
            }
            catch (Exception exc) {
                ExceptionHandler.HandleException(exc, this, null);// wait is disposed at this stage.
            }
        }

        /// <summary>
        /// Mirror of the coupon handler for the payment grid, which has no manual-match button.
        /// </summary>
        private void GridPagos_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e) {
            try {

                GridPagosSelected(e.RowData.RowHandle.Value);

                var cupon = GridPagos.GetFocusedRow() as CuponesConciliacion;
                if (cupon == null)
                    return;

                bDesConciliarR.IsEnabled = cupon.TipoConciliacion != TipoConciliacion.Sin_Conciliar;
                bDesConciliarR.Links.ToList().ForEach(x => x.IsEnabled = bDesConciliarR.IsEnabled);

                bConciliarSinContrapartidaR.IsEnabled = (cupon.TipoConciliacion == TipoConciliacion.Sin_Conciliar);
                bConciliarSinContrapartidaR.Links.ToList().ForEach(x => x.IsEnabled = bConciliarSinContrapartidaR.IsEnabled);


            }
            catch (Exception exc) {
                ExceptionHandler.HandleException(exc, this, null);// wait is disposed at this stage.
            }
        }

        /// <summary>
        /// Re-syncs on mouse up, so clicking the row that is already focused, which raises no
        /// focus-change event, still highlights its counterpart.
        /// </summary>
        void GridCupones_MouseUp(object sender, MouseButtonEventArgs e) {
            try {

                var selected = GridCupones.View.FocusedRowHandle;
                GridCuponesSelected(selected);

            }
            catch (Exception exc) {
                ExceptionHandler.HandleException(exc, this, null);// wait is disposed at this stage.
            }
        }

        void GridPagos_MouseUp(object sender, MouseButtonEventArgs e) {
            try {

                var selected = GridPagos.View.FocusedRowHandle;
                GridPagosSelected(selected);

            }
            catch (Exception exc) {
                ExceptionHandler.HandleException(exc, this, null);// wait is disposed at this stage.
            }
        }

        /// <summary>
        /// Links a coupon to a payment: the coupon takes the payment's two IDs, the match type and
        /// the current user, and is flagged Modified. The payment only gets the type, which makes
        /// it leave the unreconciled candidates that DoSearch checks for later coupons; it is not
        /// flagged Modified here.
        /// </summary>
        private void ApplyMatch(CuponesConciliacion cupon, CuponesConciliacion Match, TipoConciliacion tipoConciliacion) {
            cupon.Modified = true;
            cupon.TipoConciliacion = tipoConciliacion;
            cupon.IDFacturaMedioPago = Match.IDFacturaMedioPago;
            cupon.IDReciboMedioPago = Match.IDReciboMedioPago;
            cupon.UsuarioConciliacion = App.SessionManager.Usuario;
            Match.TipoConciliacion = tipoConciliacion;
        }

        /// <summary>
        /// Starts a manual match. It stores the focused coupon and disables the coupon grid and
        /// both action bars, so only a payment can be picked next. GridCupones_DobleClick completes
        /// the match and re-enables them once an unreconciled payment is chosen.
        /// </summary>
        private void bConciliar_ItemClick(object sender, ItemClickEventArgs e) {
            try {
                using (var wait = WaitCursor()) {
                    var cupon = GridCupones.GetFocusedRow() as CuponesConciliacion;
                    if (cupon == null)
                        return;

                    MessageHandler.ShowInformationMessage(base.ContainerWindow,
                                                          StringUtils.FormatString(Labels.ConciliacionTC_ConciliacionManualTip, cupon), wait);

                    _ConciliandoManual = cupon;
                    GridCupones.IsEnabled = false;
                    ActionsBarR.IsEnabled = false;
                    ActionsBarL.IsEnabled = false;
                }
            }
            catch (Exception exc) {
                ExceptionHandler.HandleException(exc, this, null);// wait is disposed at this stage.
            }
        }

        /// <summary>
        /// Marks the focused row of either grid, picked by which button raised the event, as
        /// reconciled without a counterpart, after a dialog that shows its details and asks for a
        /// comment. No IDs are copied. The finally block runs on every exit, including the early
        /// returns, so _ConciliandoManual is always null when this handler ends.
        /// </summary>
        private void bConciliar_SinContrapartida_ItemClick(object sender, ItemClickEventArgs e) {
            try {
                if (this._ConciliandoManual != null)
                    return;
                using (var wait = WaitCursor()) {
                    if (sender == bConciliarSinContrapartidaL)
                        _ConciliandoManual = GridCupones.GetFocusedRow() as CuponesConciliacion;
                    else if (sender == bConciliarSinContrapartidaR)
                        _ConciliandoManual = GridPagos.GetFocusedRow() as CuponesConciliacion;
                    else
                        return;
                    if (_ConciliandoManual == null)
                        return;

                    // Only unreconciled records may be marked this way; anything else is refused
                    // with an error message.
                    if (_ConciliandoManual.TipoConciliacion != TipoConciliacion.Sin_Conciliar) {
                        MessageHandler.ShowErrorMessage(base.ContainerWindow,
                                                          Labels.ConciliacionTC_ConciliarManual_PagoConciliado, wait);
                        return;
                    }

                    var cw = new MessageInputPopup(Labels.ConciliacionTC_ConciliarSinContrapartida_Title, null, true, true);
                    // The reference is IDFacturaMedioPago, or IDReciboMedioPago when that is null.
                    // The date is shown day first, and the amount format {7:0,0.00} groups
                    // thousands and keeps two decimals.
                    cw.AddLabel(Labels.ConciliacionTC_ConciliacionManual_PagoSeleccionado, null,
                                                StringUtils.FormatString("Ref: {0}. {1:dd/MM/yyyy}, Tarjeta: {2} - {3}, Cuotas: {4}, Autorización: {5}, Moneda: {6}, Monto: {7:0,0.00}",
                                                _ConciliandoManual.IDFacturaMedioPago ?? _ConciliandoManual.IDReciboMedioPago,
                                                            _ConciliandoManual.Fecha,
                                                            _ConciliandoManual.TarjetaCodigo,
                                                            _ConciliandoManual.NroTarjeta,
                                                            _ConciliandoManual.Cuotas,
                                                            _ConciliandoManual.Autorizacion,
                                                            _ConciliandoManual.MonedaCodigo,
                                                            _ConciliandoManual.Monto));
                    cw.AddDescripcionField(EntitiesFields.Property_Comentarios);
                    // The change stays in memory with Modified set; it is only persisted by a
                    // later save.
                    if (cw.ShowWindowDialog(wait) == true) {
                        string c = (string)cw.GetFieldValue(EntitiesFields.Property_Comentarios);
                        _ConciliandoManual.TipoConciliacion = TipoConciliacion.ConciliadoSinContrapartida;
                        _ConciliandoManual.Comentarios = c;
                        _ConciliandoManual.UsuarioConciliacion = App.SessionManager.Usuario;
                        _ConciliandoManual.Modified = true;

                    }
                    
                }
            }
            catch (Exception exc) {
                ExceptionHandler.HandleException(exc, this, null);// wait is disposed at this stage.
            }
            finally {
                _ConciliandoManual = null;
            }
        }

        /// <summary>
        /// Resets the focused record of the grid whose button was pressed to Sin_Conciliar,
        /// clearing its user and comments and flagging it Modified. It then also resets the linked
        /// record in the other grid and refreshes that record's row. The linked record is changed
        /// in memory but not flagged Modified here.
        /// </summary>
        private void bDesconciliar_ItemClick(object sender, ItemClickEventArgs e) {
            try {

                bool conciliarL;
                using (var wait = WaitCursor()) {

                    if ( sender == bDesConciliarL )
                        conciliarL = true;
                    else if ( sender == bDesConciliarR)
                        conciliarL = false;
                    else
                        return;

                    // A direct cast, so a focused row of another type throws; no focused row gives
                    // null and the handler returns.
                    var focused = conciliarL?(IPoint.Entities.CuponesConciliacion)GridCupones.GetFocusedRow():(IPoint.Entities.CuponesConciliacion)GridPagos.GetFocusedRow();
                    if (focused == null)
                        return;

                    focused.TipoConciliacion = TipoConciliacion.Sin_Conciliar;
                    focused.Modified = true;
                    focused.UsuarioConciliacion = null;
                    focused.IDUsuarioConciliacion = null;
                    focused.Comentarios = null;

                    // Left side: the linked payment is the one that shares a non-null
                    // IDFacturaMedioPago or IDReciboMedioPago with the coupon. The coupon's IDs
                    // are cleared afterwards because the lookup needs them.
                    if (conciliarL && focused.IDFacturaOReciboMP != null) {
                        var formaPago = FormasPago.Where(x => (x.IDFacturaMedioPago.HasValue && x.IDFacturaMedioPago == focused.IDFacturaMedioPago) || (x.IDReciboMedioPago.HasValue && x.IDReciboMedioPago == focused.IDReciboMedioPago)).FirstOrDefault();
                        if ( formaPago != null) {
                            formaPago.TipoConciliacion = TipoConciliacion.Sin_Conciliar;
                            formaPago.Comentarios = null;
                            var index = FormasPago.IndexOf(formaPago);
                            var lrRow = GridPagos.GetRowHandleByListIndex(index);
                            GridPagos.RefreshRow(lrRow);
                        }
                        focused.IDFacturaMedioPago = null;
                        focused.IDReciboMedioPago = null;
                    }
                    // Right side: the payment keeps its own IDs, while the coupon linked to it
                    // gets its type, comments and both IDs cleared.
                    if (!conciliarL) {
                        var cupon = Cupones.Where(x => (x.IDFacturaMedioPago.HasValue && x.IDFacturaMedioPago == focused.IDFacturaMedioPago) || (x.IDReciboMedioPago.HasValue && x.IDReciboMedioPago == focused.IDReciboMedioPago)).FirstOrDefault();
                        if (cupon != null) {
                            cupon.TipoConciliacion = TipoConciliacion.Sin_Conciliar;
                            cupon.Comentarios = null;
                            cupon.IDFacturaMedioPago = null;
                            cupon.IDReciboMedioPago = null;
                            var index = Cupones.IndexOf(cupon);
                            var lrRow = GridCupones.GetRowHandleByListIndex(index);
                            GridCupones.RefreshRow(lrRow);
                        }
                    }
                }
                
            }
            catch (Exception exc) {
                ExceptionHandler.HandleException(exc, this, null);// wait is disposed at this stage.
            }
        }

        /// <summary>
        /// Completes a pending manual match with the payment focused in GridPagos and does nothing
        /// when no match is pending. An already reconciled payment is refused, and then the
        /// controls stay disabled. Otherwise the controls are re-enabled and a details dialog
        /// opens. On OK, coupon and payment both get Conciliado_Manual_Total, the same comment and
        /// the current user, and only the coupon copies the payment IDs and is flagged Modified.
        /// The pending coupon is cleared whether the dialog is confirmed or cancelled.
        /// </summary>
        private void GridCupones_DobleClick(object sender, MouseButtonEventArgs e) {
            try {
                using (var wait = WaitCursor()) {

                    var pago = GridPagos.GetFocusedRow() as CuponesConciliacion;
                    if (pago == null)
                        return;

                    if (_ConciliandoManual != null) {
                        if (pago.TipoConciliacion != TipoConciliacion.Sin_Conciliar) {
                            MessageHandler.ShowErrorMessage(base.ContainerWindow,
                                                              Labels.ConciliacionTC_ConciliarManual_PagoConciliado, wait);
                            return;
                        }
                        GridCupones.IsEnabled = true;
                        ActionsBarR.IsEnabled = true;
                        ActionsBarL.IsEnabled = true;
                        var input = new MessageInputPopup(Labels.ConciliacionTC_Manual_Title, null, true, true);
                        input.AddLabel(Labels.ConciliacionTC_ConciliacionManual_PagoSeleccionado, null,
                                                    StringUtils.FormatString("Ref: {0}. {1:dd/MM/yyyy}, Tarjeta: {2} - {3}, Cuotas: {4}, Autorización: {5}, Moneda: {6}, Monto: {7:0,0.00}",
                                                                pago.IDFacturaMedioPago ?? pago.IDReciboMedioPago,
                                                                pago.Fecha,
                                                                pago.TarjetaCodigo,
                                                                pago.NroTarjeta,
                                                                pago.Cuotas,
                                                                pago.Autorizacion,
                                                                pago.MonedaCodigo,
                                                                pago.Monto));
                        input.AddDescripcionField(EntitiesFields.Property_Comentarios);
                        if (input.ShowWindowDialog(wait) == true) {
                            string c = (string)input.GetFieldValue(EntitiesFields.Property_Comentarios);
                            _ConciliandoManual.TipoConciliacion = 
                                pago.TipoConciliacion = TipoConciliacion.Conciliado_Manual_Total;
                            _ConciliandoManual.Comentarios = 
                                pago.Comentarios = c;
                            _ConciliandoManual.UsuarioConciliacion = 
                                pago.UsuarioConciliacion = App.SessionManager.Usuario;
                            _ConciliandoManual.IDFacturaMedioPago = pago.IDFacturaMedioPago;
                            _ConciliandoManual.IDReciboMedioPago = pago.IDReciboMedioPago;
                            _ConciliandoManual.Modified = true;
                            
                        }

                        _ConciliandoManual = null;
                        return;
                    }
                }
            }
            catch (Exception exc) {
                ExceptionHandler.HandleException(exc, this, null);// wait is disposed at this stage.
            }
        }

        /// <summary>
        /// Removes the focused coupon only from the in-memory list and queues it for deletion.
        /// GetChanges no longer sees it, since it reads Cupones, and the server delete happens in
        /// DoSave.
        /// </summary>
        private void bRemoveL_ItemClick(object sender, ItemClickEventArgs e) {
            var cupon = GridCupones.GetFocusedRow() as CuponesConciliacion;
            if (cupon == null)
                return;
            Cupones.Remove(cupon);
            CuponesToDelete.Add(cupon);
            GridCupones.RefreshData();
        }


        /// <summary>
        /// Reloads both grids with the current filters and then runs the automatic matching. It
        /// asks first when there are unsaved edits or queued deletions.
        /// </summary>
        private void DoSearch(WaitCursorHelper wait) {

            // SEARCH!
            if (CuponesToDelete.Any() || GetChanges().Any()) {
                var result = MessageHandler.ShowConfirmationMessageCancel(
                                               base.ContainerWindow, 
                                               Messages.Confimation_SaveBeforeExit, 
                                               wait);
                switch (result) {
                    case MessageConfirmationResult.Yes:
                        Save(true, wait);
                        return;
                    case MessageConfirmationResult.No:
                        CuponesToDelete.Clear();
                        break;// => continue to habitual search
                    case MessageConfirmationResult.Cancel:
                        return;// => don't Search
                }

            }

            GridControlHelper.HandleSearch(GridPagos,
                                           wait,
                                           (waitCursor) => {

                                               // The selected card list filters the query; the
                                               // selected type list also filters the query and
                                               // decides which automatic match kinds below may be
                                               // applied.
                                               var tarjetasSelected = ((System.Collections.IEnumerable)ListTarjetas.SelectedItems)
                                                   .Cast<TarjetaCredito>()
                                                   .ToList();
                                               var sucursal = this.SucursalPos?.Sucursal?.Sucursal;
                                               var pos = this.SucursalPos?.Pos;
                                               var tipos = ((System.Collections.IEnumerable)ListTipos.SelectedItems)
                                                   .Cast<TipoConciliacion>()
                                                   .ToList();

                                               // Item1 holds the coupons and Item2 the payment
                                               // records.
                                               var result = Facade.GetCuponesConciliacion(tipos,
                                                                this.FechaDesde,
                                                                this.FechaHasta,
                                                                this.Moneda,
                                                                tarjetasSelected,
                                                                sucursal,
                                                                pos,
                                                                base._QueryHelper);

                                               this.Cupones = result.Item1;
                                               this.FormasPago = result.Item2;
                                               // The properties have plain setters, so the change
                                               // is announced explicitly for bindings to pick up
                                               // the new lists.
                                               RaisePropertyChanged(this, x => x.Cupones);
                                               RaisePropertyChanged(this, x => x.FormasPago);

                                               FilterExpander.IsExpanded = false;
                                               GridCupones.TotalSummary.Clear();
                                               GridPagos.TotalSummary.Clear();
                                               // An amount total is added only when the list holds
                                               // fewer than two distinct currency codes, so amounts
                                               // in different currencies are never summed; e.g.
                                               // coupons in two currencies get only the count.
                                               if (Cupones.Select(x => x.MonedaCodigo).Distinct().Count() < 2)
                                                   GridCupones.TotalSummary.Add(FindResource("SumCupones") as GridSummaryItem);
                                               if (FormasPago.Select(x => x.MonedaCodigo).Distinct().Count() < 2)
                                                   GridPagos.TotalSummary.Add(FindResource("SumPagos") as GridSummaryItem);
                                               // The row count is always shown, placed under the
                                               // Fecha column.
                                               GridCupones.TotalSummary.Add(new GridSummaryItem {
                                                   SummaryType = DevExpress.Data.SummaryItemType.Count,
                                                   ShowInColumn = "Fecha"
                                               });
                                               GridPagos.TotalSummary.Add(new GridSummaryItem {
                                                   SummaryType = DevExpress.Data.SummaryItemType.Count,
                                                   ShowInColumn = "Fecha"
                                               });

                                               // Card IDs whose Codigo is VISA or VISA_EL, compared
                                               // trimmed and ignoring case; a missing card gives 0,
                                               // which turns the swap below into a break.
                                               var tarjetaVisa = TarjetasLookup.Where(x => StringUtils.EqualsIgnoreCaseTrimmed(x.Codigo, "VISA")).FirstOrDefault();
                                               var tarjetaVisaElectron = TarjetasLookup.Where(x => StringUtils.EqualsIgnoreCaseTrimmed(x.Codigo, "VISA_EL")).FirstOrDefault();
                                               long idTarjetaVisa = tarjetaVisa?.ID ?? 0;
                                               long idTarjetaVisaElectron = tarjetaVisaElectron?.ID ?? 0;

                                               // Payments keyed by card ID, currency ID and amount,
                                               // so each coupon only scans payments with exactly
                                               // the same three values. The anonymous key is turned
                                               // into a Tuple because a new key of the same kind is
                                               // built later for the Visa swap.
                                               var pagosGrouped = FormasPago.GroupBy(x => new { x.IDTarjetaCredito, x.IDMoneda, x.Monto })
                                                   .ToDictionary(x => new Tuple<long?, long?, decimal?>(x.Key.IDTarjetaCredito, x.Key.IDMoneda, x.Key.Monto),
                                                                 x => x.ToList());

                                               foreach (var cupon in Cupones) {
                                                   // Only unreconciled coupons are matched
                                                   // automatically; coupons already reconciled keep
                                                   // their state. Coupons are handled in list order, so
                                                   // an earlier coupon takes a shared payment first.
                                                   if (cupon.TipoConciliacion == TipoConciliacion.Sin_Conciliar) {

                                                       long numTarjCupon = -1;
                                                       // TryParse writes 0 on failure, so a card number
                                                       // that is not numeric compares as 0, not -1.
                                                       long.TryParse(cupon.NroTarjeta, out numTarjCupon);

                                                       // Criteria from strict to loose, all within the same
                                                       // card, currency and amount: authorization,
                                                       // installments and card number; authorization and
                                                       // card number; same day and card number; same day
                                                       // and authorization; same day alone.
                                                       Func<CuponesConciliacion, bool> MatchAuth_Cuotas_Tarjeta = x => StringUtils.EqualsIgnoreCaseTrimmed(x.Autorizacion, cupon.Autorizacion) && x.Cuotas == cupon.Cuotas && x.NumTarjetaAsLong == numTarjCupon;
                                                       Func<CuponesConciliacion, bool> MatchAuth_Tarjeta = x => StringUtils.EqualsIgnoreCaseTrimmed(x.Autorizacion, cupon.Autorizacion) && x.NumTarjetaAsLong == numTarjCupon;
                                                       Func<CuponesConciliacion, bool> MatchFecha_Tarjeta = x => {
                                                           // Both dates go through GetDateFloorOrNull before
                                                           // they are compared.
                                                           var xd = x.Fecha.GetDateFloorOrNull();
                                                           var cupond = cupon.Fecha.GetDateFloorOrNull();
                                                           return xd == cupond && x.NumTarjetaAsLong == numTarjCupon;
                                                       };
                                                       Func<CuponesConciliacion, bool> MatchFecha_Auth = x => {
                                                           var xd = x.Fecha.GetDateFloorOrNull();
                                                           var cupond = cupon.Fecha.GetDateFloorOrNull();
                                                           return xd == cupond && StringUtils.EqualsIgnoreCaseTrimmed(x.Autorizacion, cupon.Autorizacion);
                                                       };
                                                       Func<CuponesConciliacion, bool> MatchFecha = x => {
                                                           var xd = x.Fecha.GetDateFloorOrNull();
                                                           var cupond = cupon.Fecha.GetDateFloorOrNull();
                                                           return xd == cupond;
                                                       };

                                                       // Allows one Visa/Visa Electron swap per coupon.
                                                       // Each pass of the loop either breaks or uses up
                                                       // this single swap, so the loop runs at most twice.
                                                       bool visa_or_visaELecTriedEachOne = false;

                                                       Tuple<long?, long?, decimal?> tuple = new Tuple<long?, long?, decimal?>(cupon.IDTarjetaCredito, cupon.IDMoneda, cupon.Monto);
                                                       while (pagosGrouped.ContainsKey(tuple)) {
                                                           // Lazy query that keeps only unreconciled payments,
                                                           // so a payment taken by an earlier coupon through
                                                           // ApplyMatch is skipped.
                                                           var xs = pagosGrouped[tuple].Where(x => x.TipoConciliacion == TipoConciliacion.Sin_Conciliar);

                                                           // Each kind applies only if it is among the selected
                                                           // types; otherwise the next, looser criterion is
                                                           // tried. Example: a payment with the same
                                                           // authorization and card number but other
                                                           // installments fails the first test and becomes
                                                           // Conciliado_Monto_Distinto, if that type is
                                                           // selected.
                                                           var found = xs.Where(MatchAuth_Cuotas_Tarjeta).FirstOrDefault();
                                                           if (found != null && tipos.Contains(TipoConciliacion.Conciliado))
                                                           { ApplyMatch(cupon, found, TipoConciliacion.Conciliado); break; }

                                                           found = xs.Where(MatchAuth_Tarjeta).FirstOrDefault();
                                                           if (found != null && tipos.Contains(TipoConciliacion.Conciliado_Monto_Distinto))
                                                           { ApplyMatch(cupon, found, TipoConciliacion.Conciliado_Monto_Distinto); break; }

                                                           found = xs.Where(MatchFecha_Tarjeta).FirstOrDefault();
                                                           if (found != null && tipos.Contains(TipoConciliacion.Conciliado_Fecha_Distinta))
                                                           { ApplyMatch(cupon, found, TipoConciliacion.Conciliado_Fecha_Distinta); break; }

                                                           found = xs.Where(MatchFecha_Auth).FirstOrDefault();
                                                           if (found != null && tipos.Contains(TipoConciliacion.Conciliado_Sin_Autorizacion))
                                                           { ApplyMatch(cupon, found, TipoConciliacion.Conciliado_Sin_Autorizacion); break; }

                                                           found = xs.Where(MatchFecha).FirstOrDefault();
                                                           if (found != null && tipos.Contains(TipoConciliacion.Conciliado_Fecha))
                                                           { ApplyMatch(cupon, found, TipoConciliacion.Conciliado_Fecha); break; }

                                                           // Only single-installment coupons get the retry;
                                                           // anything else ends the search for this coupon.
                                                           if (!visa_or_visaELecTriedEachOne && cupon.Cuotas == 1) {
                                                               // Como Tarjeta Visa y Visa Electron consignan ambos el mismo Número de Tarjeta en el 2do Resumen,
                                                               // a veces esa tarjeta nos la marca que es Visa Eelctron, entonces hay que Intentar con la otra Visa
                                                               visa_or_visaELecTriedEachOne = true;
                                                               long otherVisaCard = 0;
                                                               if (cupon.IDTarjetaCredito == idTarjetaVisa)
                                                                   otherVisaCard = idTarjetaVisaElectron;
                                                               else if (cupon.IDTarjetaCredito == idTarjetaVisaElectron)
                                                                   otherVisaCard = idTarjetaVisa;
                                                               if (otherVisaCard == 0)
                                                                   break;// next cupon
                                                               else {
                                                                   // Example: a Visa coupon with no hit is retried
                                                                   // against the Visa Electron group with the same
                                                                   // currency and amount; the loop ends if that group
                                                                   // does not exist.
                                                                   tuple = new Tuple<long?, long?, decimal?>(otherVisaCard, cupon.IDMoneda, cupon.Monto);
                                                               }
                                                           }
                                                           else
                                                               break;
                                                       }
                                                   }
                                               }
                                               // Focus is set to -1 and then to 0 so the
                                               // focus-change event fires even if row 0 was already
                                               // focused, which refreshes the buttons and the
                                               // highlight for the first row.
                                               GridCupones.RefreshData();
                                               GridCupones.View.FocusedRowHandle = -1;
                                               GridCupones.View.FocusedRowHandle = 0;

                                           },
                                           GridContainer);

        }

        /// <summary>
        /// Clears every Highlight flag in both lists. It first records the row handle of the first
        /// highlighted item in each list, because the flags are gone after the clearing, and then
        /// refreshes only those rows.
        /// </summary>
        private void ResetHighlight() {
            var prevCuponSelected = Cupones.Where(x => x.Highlight).FirstOrDefault();
            int prevCuponHandler = -1;
            if ( prevCuponSelected != null) {
                var index = Cupones.IndexOf(prevCuponSelected);
                prevCuponHandler = GridCupones.GetRowHandleByListIndex(index);
            }

                
            var prevCloneSelected = FormasPago.Where(x => x.Highlight).FirstOrDefault();
            int prevCloneHandler = -1;
            if (prevCloneSelected != null) {
                var index = FormasPago.IndexOf(prevCloneSelected);
                prevCloneHandler = GridPagos.GetRowHandleByListIndex(index);
            }

            //Ponemos la propiedad Highlight a False para desmarcar lo que fue previamente marcado
            Cupones.ForEach(x => x.Highlight = false);
            FormasPago.ForEach(x => x.Highlight = false);
            if (prevCuponHandler != -1)
                GridCupones.RefreshRow(prevCuponHandler);
            if ( prevCloneHandler != -1 )
                GridPagos.RefreshRow(prevCloneHandler);
        }

        /// <summary>
        /// When the coupon at the handle is linked, the payment sharing a non-null
        /// IDFacturaMedioPago or IDReciboMedioPago is focused in GridPagos and highlighted; the
        /// coupon itself is not highlighted. Returns early while a sync is already running.
        /// </summary>
        private void GridCuponesSelected(int handle) {
            if (_ChangingFocusedRow)
                return;

            using (this.WaitCursor()) {

                ResetHighlight();

                var cupon = (GridCupones.GetRow(handle)) as CuponesConciliacion;
                if (cupon == null)
                    return;

                if (cupon.IDFacturaOReciboMP.HasValue) {

                    //Buscamos el indice de la posición de la forma de pago para marcarla.
                    var formaPago = FormasPago.Where(x => (x.IDFacturaMedioPago.HasValue && x.IDFacturaMedioPago == cupon.IDFacturaMedioPago) || (x.IDReciboMedioPago.HasValue && x.IDReciboMedioPago == cupon.IDReciboMedioPago)).FirstOrDefault();
                    if (formaPago == null)
                        return;
                    var index = FormasPago.IndexOf(formaPago);

                    try {
                        // The flag stays set until the finally, so the focus-change event that
                        // GridPagos raises skips GridPagosSelected; that handler still updates the
                        // right-side buttons.
                        _ChangingFocusedRow = true;
                        var newRowHandle = GridPagos.GetRowHandleByListIndex(index);
                        GridPagos.View.FocusedRowHandle = newRowHandle;

                        var cup = GridPagos.GetRow(newRowHandle) as CuponesConciliacion;
                        if (cup != null) {
                            cup.Highlight = true;
                            GridPagos.RefreshRow(newRowHandle);
                        }
                    }
                    finally {
                        _ChangingFocusedRow = false;
                    }
                }
            }

        }

        /// <summary>
        /// Mirror of GridCuponesSelected from the payment side. It also does nothing while a manual
        /// match is pending, so choosing a payment does not move focus in the coupon grid. Here the
        /// highlight is reset only once a row exists at the handle.
        /// </summary>
        private void GridPagosSelected(int handle) {
            if (_ChangingFocusedRow)
                return;
            if (_ConciliandoManual != null)
                return;
            using (this.WaitCursor()) {

                var FormaPago = (GridPagos.GetRow(handle)) as CuponesConciliacion;
                if (FormaPago == null)
                    return;

                ResetHighlight();

                if (FormaPago.IDFacturaOReciboMP.HasValue) {

                    //Buscamos el indice de la posición del cupón para marcarla.
                    var cupon = Cupones.Where(x => (x.IDFacturaMedioPago.HasValue && x.IDFacturaMedioPago == FormaPago.IDFacturaMedioPago) || (x.IDReciboMedioPago.HasValue && x.IDReciboMedioPago == FormaPago.IDReciboMedioPago)).FirstOrDefault();
                    if (cupon == null)
                        return;
                    var index = Cupones.IndexOf(cupon);

                    try {
                        _ChangingFocusedRow = true;
                        var newRowHandle = GridCupones.GetRowHandleByListIndex(index);
                        GridCupones.View.FocusedRowHandle = newRowHandle;

                        var cup = GridCupones.GetRow(newRowHandle) as CuponesConciliacion;
                        if (cup != null) {
                            cup.Highlight = true;
                            GridCupones.RefreshRow(newRowHandle);
                        }
                    }
                    finally {
                        _ChangingFocusedRow = false;
                    }
                }
            }
        }

        /// <summary>
        /// Modified records from both lists; Union drops items that compare equal, so a record
        /// present in both lists is sent once. Payments paired by ApplyMatch or
        /// GridCupones_DobleClick are not flagged, so they appear here only if flagged by another
        /// action.
        /// </summary>
        private List<CuponesConciliacion> GetChanges() {
            var changes1 = Cupones.Where(x => x.Modified).ToList();
            var changes2 = FormasPago.Where(x => x.Modified).ToList();
            var changes = changes1.Union(changes2).ToList();
            return changes;
        }
    }
}
