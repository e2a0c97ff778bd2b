/*
 * Maintenance screen for credit and debit cards and their payment plans, shown as two linked
 * grids. LoadData fills the card list and the lookup lists for companies, taxes and financieras
 * from the facade, and it runs again after the promotions window is accepted. Moving focus in the
 * cards grid rebuilds the plans grid from the focused card's plans, filtered to the session
 * company when one is set. Cell and row handlers validate edits as they are made and mark the
 * screen as modified. DoSave checks that codes and names are unique, then sends the whole card
 * list and the removed cards to the server in one call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Properties;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Configuracion;
using IPoint.Commons.UI.Interfaces;
using IPoint.Common.BL;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using IPoint.Commons.UI.Util;

namespace BeldeVik.Mantenimientos
{
    public partial class ConfigTarjetas : CasoUso
    {
        /// <summary>
        /// Cards taken out of the grid since the last load or save. They are sent to
        /// SaveTarjetaCreditoList as deletions, and the list is reset after a save and on every
        /// LoadData.
        /// </summary>
        private List<TarjetaCredito> Removed;
        private Empresa _Empresa;
        private List<Empresa> _AllEmpresas;
        private List<Impuesto> _AllImpuestos;
        /// <summary>
        /// Financieras offered in the FinancierasLookup resource. BtnAcceptNewFinancieraPopup_Click
        /// adds new ones here so they show up in the lookup right away.
        /// </summary>
        public ObservableCollection<Financiera> _AllFinancieras;

        /// <summary>
        /// The `as` cast gives null when the base facade is some other type, and the constructor
        /// rejects that case.
        /// </summary>
        private ServerFacade Facade { get { return base.Facade as ServerFacade; } }

        public ObservableCollection<TarjetaCredito> Tarjetas { get; set; }

        /// <summary>
        /// Backing values for the new-financiera popup. They are reset and announced through
        /// RaisePropertyChanged each time the popup opens.
        /// </summary>
        public string NewFinanciera_Codigo { get; set; }
        public string NewFinanciera_Nombre { get; set; }        

        #region INITIALIZATION
        public ConfigTarjetas(IIPointApp app)
            : base(app)
        {
            // The screen cannot work without the server facade, so it fails here instead of at the
            // first data call.
            if (Facade == null)
                throw new IPoint.Commons.Exceptions.ErrorDeProgramacionException("Facade debe ser ServerFacade");
            // Passing true makes LoadData call InitializeComponent after the data is fetched, so
            // the grids and lookup resources exist before their sources are assigned.
            LoadData(true);
        }
        #endregion


        #region CRUD

        /// <summary>
        /// A failed check shows one message and returns false before anything is saved. Only the
        /// first duplicate group found is reported.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            //validar codigo combinado con tipo tarjeta unico

            foreach (var item in Tarjetas.GroupBy(x=>new {x.Codigo , x.TipoTarjeta}))
            {
                // Uniqueness is checked on the pair (Codigo, TipoTarjeta). Two rows with code VISA
                // and the same card type fail, but VISA as credit and VISA as debit pass.
                if (item.Count() > 1)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Labels.ConfigTarjetas_CodigoUnique, item.Key.Codigo, new TipoTarjetaLabelConverter().Convert(item.Key.TipoTarjeta, null, null, null)), wait);
                    return false;
                }                    
            }

            // Unlike the code, the name must be unique across every card, whatever its type.
            foreach (var item in Tarjetas.GroupBy(x => x.Nombre))
            {
                if (item.Count() > 1)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Labels.ConfigTarjetas_NombreUnique, item.Key), wait);
                    return false;
                }
            }

            // Removed is cleared only after the save call returns, so if that call throws, the
            // pending deletions stay queued.
            Facade.SaveTarjetaCreditoList(Tarjetas.ToList(), Removed);
            Removed = new List<TarjetaCredito>();
            if (!closing)
                Close(wait);
            return true;
        }

        public override FrameworkElement ContentTitleElement { get { return ContentTitle; } }

        #endregion        

        #region COMMANDS HANDLERS

        private void bNewTarjeta_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                UIHelper.HandleNewItem(GrdTarjetas);

            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        private void bRemoveTarjeta_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                // A non-null result means a row was actually removed, and it is queued for
                // deletion on the next save.
                TarjetaCredito removed = RemoveFromGrid(GrdTarjetas, Tarjetas, false);
                if (removed != null)
                    Removed.Add(removed);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        private void bNewPlanes_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {   
                UIHelper.HandleNewItem(GrdPlanes);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        private void bRemovePlan_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                // Plans belong to the focused card, so nothing is removed when no card has focus.
                var t = GridControlHelper.GetFocusedItem<TarjetaCredito>(GrdTarjetas);
                if (t == null)
                    return;

                // RemoveFromGrid is given the card's own PlanesPagos list. The grid shows the
                // separate filtered collection built in Tarjetas_FocusedRowHandleChanged, so the
                // returned plan is removed from that displayed collection as well.
                PlanPagos removed = RemoveFromGrid(GrdPlanes, t.PlanesPagos, true);
                if (removed != null)
                {
                    (GrdPlanes.ItemsSource as ObservableCollection<PlanPagos>).Remove(removed);
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }
        #endregion

        #region VALIDATIONS

        /// <summary>
        ///  Devuelve true si la validación fue exitosa. Beneficio de tener validaciones en lugar por lugar :-)
        /// </summary>
        private bool ValidateCodigo(GridRowValidationEventArgs e, object v)
        {
            return UIHelper.ValidateString(e, v, EntitiesFields.Property_Codigo, false);
        }

        private bool ValidateNombre(GridRowValidationEventArgs e, object v)
        {
            return UIHelper.ValidateString(e, v, EntitiesFields.Property_Nombre, true);
        }

        private bool ValidateCuotas(GridRowValidationEventArgs e, object v)
        {
            var t = GridControlHelper.GetFocusedItem<TarjetaCredito>(GrdTarjetas);
            // The upper bound depends on the type of the focused card: a debit card allows exactly
            // 1 installment, and any other type allows 1 to 100.
            return UIHelper.ValidateInt(e, v, EntitiesFields.Property_Cuotas, 1, t.TipoTarjeta == TipoTarjeta.DEBIT ? 1 : 100);
        }

        private bool ValidateImpuesto(GridRowValidationEventArgs e, object v)
        {
            return UIHelper.ValidateString(e, v, EntitiesFields.Property_Impuesto, true);
        }

        private bool ValidateImporteDesde(GridRowValidationEventArgs e, object v)
        {
            return UIHelper.ValidateString(e, v, EntitiesFields.Property_ImporteDesde, true);
        }

        private bool ValidateImporteHasta(GridRowValidationEventArgs e, object v)
        {
            return true; // aca no se valida
        }

        #endregion

        #region GRID HANDLERS

        /// <summary>
        /// The cell handlers below send the edited value to the shared Validate methods, which set
        /// the error on the event args. The bool result is ignored here and is only used by the row
        /// handlers.
        /// </summary>
        private void Codigo_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                ValidateCodigo(e, e.Value);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        private void Nombre_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                ValidateNombre(e, e.Value);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        private void Cuotas_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                ValidateCuotas(e, e.Value);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        private void Impuesto_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                ValidateImpuesto(e, e.Value);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        private void ImporteDesde_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                ValidateImporteDesde(e, e.Value);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        private void ImporteHasta_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                ValidateImporteHasta(e, e.Value);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// A missing bank promotion value is reported as a critical error, and the message uses the
        /// column header as the field name.
        /// </summary>
        private void BancoPromo_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                if (e.Value == null)
                    e.SetError(string.Format(Messages.Validation_Empty, e.Column.Header.ToString()), DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical); ;
            }
            catch (Exception ex) { ex.HandleException(this); }
        }
        #endregion

        #region TARJETAS GRID
        /// <summary>
        /// At row level, cards are checked only for their name; codes are checked per cell and for
        /// uniqueness in DoSave.
        /// </summary>
        private void Tarjetas_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            try
            {
                TarjetaCredito t = e.Row as TarjetaCredito;
                if (t == null)
                    return;
                if (
                    !ValidateNombre(e, t.Nombre)
                    )
                    return;
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Checks run in order and stop at the first error, so each row shows only one error
        /// message.
        /// </summary>
        private void Planes_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            try
            {
                PlanPagos p = e.Row as PlanPagos;
                if (p == null)
                    return;
                if (
                    !ValidateCuotas(e, p.Cuotas) 
                    || !ValidateImpuesto(e, p.ImpuestoIvaInteres) 
                    || !ValidateImporteDesde(e, p.ImporteDesde) 
                    || !ValidateImporteHasta(e, p.ImporteHasta)
                    )
                    return;
                // The range check applies only when both amounts are set. For example, from 500 to
                // 100 is rejected, while from 500 with no upper amount passes.
                if (p.ImporteDesde > p.ImporteHasta && p.ImporteDesde != null && p.ImporteHasta != null)
                {
                    e.SetError(Labels.ConfigTrajetas_ImporteDesdeMayorImporteHasta, DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
                    return;
                }
                       // The client's share of the interest must not be negative; zero is allowed.
                       if (p.PorcentajeInteresAbsorcionCliente < 0)
                {
                    e.SetError(Labels.ConfigTarjetas_InteresClienteNegativo, DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
                    return;
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        private void GrdPlanes_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // columna empresa invisible si esta seleccionado una empresa (TarjetasConfig_SC2137)
                ColEmpresa.Visible = ColEmpresa.ShowInColumnChooser = (App.SessionManager.Empresa == null);
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Every edit marks the screen as modified, so navigation can prompt to save, as
        /// LnkPromociones_Click does through IsModified.
        /// </summary>
        private void Tarjetas_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                GridControlHelper.SetModified(GrdTarjetas, e, this);
                // Codes are normalized to upper case with underscores, so "visa credito" becomes
                // "VISA_CREDITO". The notice appears only when an existing non-blank code is
                // changed, not when a code is first entered.
                if (e.Column.FieldName == "Codigo")     // indicar que modifico algo en el codigo
                {
                    var oldCod = e.OldValue == null ? "" : e.OldValue.ToString();
                    if (oldCod.IsNullOrWhiteSpace() == false)
                        MessageHandler.ShowInformationMessage(ContainerWindow, Labels.ConfigTarjetas_ModifyConversionSistemaExterno);
                    (e.Row as TarjetaCredito).Codigo = ((e.Row as TarjetaCredito).Codigo??"").ToUpper().Replace(" ", "_");
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        private void Tarjetas_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                // Focus can change before the plans grid is assigned, and in that case there is
                // nothing to refresh.
                if (GrdPlanes == null)
                    return;
                var t = GridControlHelper.GetFocusedItem<TarjetaCredito>(GrdTarjetas);
                if (t == null)
                    GrdPlanes.ItemsSource = new ObservableCollection<PlanPagos>();
                else
                {
                    // With no session company every plan is shown; otherwise only plans whose
                    // IDEmpresa matches it. The grid gets a new collection, not the card's own
                    // list.
                    var planes = new ObservableCollection<PlanPagos>(t.PlanesPagos.Where(x => App.SessionManager.Empresa == null || App.SessionManager.Empresa.ID == x.IDEmpresa));
                    // Usage flags are requested from the server only when none of the shown plans
                    // is already marked as used. Those flags later make tagged columns read-only
                    // in TableView_ShowingEditor.
                    if (!planes.Any(x => x.IsUsed))
                        Facade.SetIsUsedMarkToPlanPagos(planes);
                    GrdPlanes.ItemsSource = planes;
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        private void Planes_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                // Plan removal is enabled only while a plan row has focus.
                bRemovePlan.IsEnabled = GridControlHelper.GetFocusedItem<PlanPagos>(GrdPlanes) != null;
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// For a row the user left untouched, the grid drops the invalid row silently instead of
        /// showing its error prompt.
        /// </summary>
        private void Tarjetas_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            try
            {
                //No mostrar el mensaje "The error will be ignored" cuando se comete un error de validacion.
                if (IsEmpty(e.Row as TarjetaCredito))
                    e.ExceptionMode = ExceptionMode.Ignore;
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        private void Planes_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            try
            {
                //No mostrar el mensaje "The error will be ignored" cuando se comete un error de validacion.
                if (IsEmpty(e.Row as PlanPagos))
                    e.ExceptionMode = ExceptionMode.Ignore;
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// New plans default to the session company, or else to the first company by name, and to
        /// that company's IVA tax. If that tax is not in the loaded list, the tax stays null and
        /// row validation will flag it.
        /// </summary>
        private void Planes_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            try
            {
                var empresa = _Empresa ?? _AllEmpresas.First();

                TableView view = sender as TableView;

                PlanPagos plan = (PlanPagos)view.Grid.GetRow(e.RowHandle);

                plan.TarjetaCredito = GridControlHelper.GetFocusedItem<TarjetaCredito>(GrdTarjetas);
                plan.Empresa = empresa;
                plan.ImporteDesde = (decimal)0;
                plan.ImpuestoIvaInteres = _AllImpuestos.FirstOrDefault(x => x.IDImpuesto == empresa.IDImpuestoIVA);
                plan.Cuotas = 1;
                plan.DiasParaCobro = 30;
                plan.Interes = 0;
                plan.MostrarComoPromo = false;
                plan.PorcentajeInteresAbsorcionBanco = 0;
                plan.PorcentajeInteresAbsorcionEmpresa = 0;
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        private void TableView_RowCanceled(object sender, RowEventArgs e)
        {

        }

        /// <summary>
        /// When the company of a plan changes, its IVA interest tax is reset to the new company's
        /// default tax.
        /// </summary>
        private void PlanPagos_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            GridControlHelper.SetModified(GrdPlanes, e, this);
            if (e.Column == ColEmpresa)
            {
                var selected = e.Row as PlanPagos;
                selected.ImpuestoIvaInteres = _AllImpuestos.FirstOrDefault(x => x.IDImpuesto == selected.Empresa.IDImpuestoIVA);
            }
        }
        #endregion

        /// <summary>
        /// The chosen image is fetched by ID and set on the focused card. The grid is marked
        /// modified only when the picker is accepted.
        /// </summary>
        private void ImagenTarjeta_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    MtoImagenes imagenes = new MtoImagenes(base.App, true, CategoriaImagen.ContextMenu, _QueryHelper, 0);
                    if (imagenes.ShowPopup(ContainerWindow, wait))
                    {
                        TarjetaCredito tarjeta = GrdTarjetas.GetFocusedRow() as TarjetaCredito;

                        Imagen img = Facade.GetEmptyObjectByID<Imagen>(imagenes.SelectedItem.ID, _QueryHelper);
                        tarjeta.Imagen = img;

                        this.SetModified(GrdTarjetas);
                    }
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// The popup fields are cleared and re-announced so values typed before do not carry over
        /// into a new entry.
        /// </summary>
        private void BtnNuevaFinanciera_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NewFinanciera_Codigo = "";
                NewFinanciera_Nombre = "";
                RaisePropertyChanged(this, x => x.NewFinanciera_Codigo);
                RaisePropertyChanged(this, x => x.NewFinanciera_Nombre);
                NewFinancieraPopup.IsOpen = true;
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        private void BtnAcceptNewFinancieraPopup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    // Existing financieras are compared with the trimmed input, code first and
                    // then name. A match shows an error and keeps the popup open.
                    if(_AllFinancieras.FirstOrDefault(x => x.Codigo == NewFinanciera_Codigo.TrimOrEmpty()) != null)
                        MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Messages.ConfigTarjetas_SelloExiste_Codigo, NewFinanciera_Codigo), wait);
                    else if (_AllFinancieras.FirstOrDefault(x => x.Nombre == NewFinanciera_Nombre.TrimOrEmpty()) != null)
                        MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Messages.ConfigTarjetas_SelloExiste_Nombre, NewFinanciera_Nombre), wait);
                    else
                    {
                        // The new financiera is only added to the local lookup and assigned to the
                        // focused card. No facade call is made here.
                        Financiera financiera = new Financiera()
                        {
                            Codigo = NewFinanciera_Codigo,
                            Nombre = NewFinanciera_Nombre
                        };
                        _AllFinancieras.Add(financiera);

                        TarjetaCredito tarjeta = GridControlHelper.GetFocusedItem<TarjetaCredito>(GrdTarjetas);
                        tarjeta.Financiera = financiera;

                        NewFinancieraPopup.IsOpen = false;
                    }
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        private void BtnCancelNewFinancieraPopup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NewFinancieraPopup.IsOpen = false;
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        private void LnkPromociones_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    bool cancelar = false;
                    if (IsModified == true)
                    {
                        if (MessageHandler.ShowConfirmationMessage(ContainerWindow, Labels.ConfigTarjetas_SaveBeforeEditPromociones, wait))
                            // closing=true makes DoSave keep this screen open for the reload below.
                            cancelar = !Save(true, wait);
                        else
                            cancelar = true;
                    }

                    if (cancelar == false)
                    {
                        EntityID<TarjetaCredito> selectedID = IDsHelper.GetEntityID(GridControlHelper.GetFocusedItem<TarjetaCredito>(GrdTarjetas));
                        ConfigPlanesYPromos window = new ConfigPlanesYPromos(App, selectedID);
                        if (window.ShowPopup(ContainerWindow, wait))
                        {
                            // Focused row handles are kept so the same card and plan rows get
                            // focus again after the grids are rebuilt.
                            var iFocusedTc = GrdTarjetas.View.FocusedRowHandle;
                            var iFocusedPlanPago = GrdPlanes.View.FocusedRowHandle;

                            // The query context is recreated first, so LoadData reads the changes
                            // made in the promotions window instead of cached entities.
                            _QueryHelper.ReCreateContext();
                            LoadData();

                            GrdTarjetas.View.FocusedRowHandle = iFocusedTc;
                            GrdPlanes.View.FocusedRowHandle = iFocusedPlanPago;
                        }
                    }
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Fills the unbound "Promociones" column with the number of financial promotions on each
        /// plan. The row is looked up by its list index in the grid's current ItemsSource.
        /// </summary>
        private void GrdPlanes_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if(e.IsGetData && e.Column.FieldName == "Promociones")
            {
                PlanPagos plan = ((sender as GridControl).ItemsSource as IList)[e.ListSourceRowIndex] as PlanPagos;
                e.Value = plan.PromocionesFinancieras.Count;
            }
        }

        /// <summary>
        /// Clicking the image opens the same promotions flow as the link.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LnkPromociones_Click(sender, e);
        }

        /// <summary>
        /// Plans already in use cannot have their columns tagged "ConditionalEditTag" edited. Other
        /// columns stay editable.
        /// </summary>
        private void TableView_ShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            PlanPagos plan = e.Row as PlanPagos;
            if (plan == null)
                return;

            if (plan.IsUsed && e.Column.Tag as string == "ConditionalEditTag")
            {
                e.Cancel = true;
            }
        }

        #region PRIVATE METHODS

        /// <summary>
        /// A card counts as empty when no field the user would type has been set.
        /// Tarjetas_InvalidRowException uses this to drop untouched new rows silently.
        /// </summary>
        private bool IsEmpty(TarjetaCredito c)
        {
            return (c.Codigo == null && c.Nombre == null && c.TipoTarjeta == TipoTarjeta.NONE && c.CostoTransaccion == 0);
        }

        /// <summary>
        /// A plan counts as empty when it has no installments and no tax. Planes_InitNewRow sets
        /// Cuotas to 1, so new plans created through the grid do not match this.
        /// </summary>
        private bool IsEmpty(PlanPagos p)
        {
            return (p.Cuotas == 0 && p.ImpuestoIvaInteres == null);
        }

        /// <summary>
        /// Reloads every card with its images and all lookup lists, and resets Removed. All data is
        /// read through the shared _QueryHelper.
        /// </summary>
        private void LoadData(bool initializeComponents = false)
        {
            Removed = new List<TarjetaCredito>();

            if (App.SessionManager.Empresa != null)
                _Empresa = Facade.GetObjectByID<Empresa>(App.SessionManager.Empresa.ID, _QueryHelper);

            _AllFinancieras = new ObservableCollection<Financiera>(Facade.GetAllEmptyObject<Financiera>(_QueryHelper));

            Tarjetas = new ObservableCollection<TarjetaCredito>(Facade.GetAllObject<TarjetaCredito>(_QueryHelper, true, x=>x.Imagen));

            var planes = Facade.GetAllEmptyObject<PlanPagos>(_QueryHelper);
            var promoFinancieras = Facade.GetPromocionesFinancierasTarjeta(null, false, _QueryHelper);

            _AllEmpresas = Facade.GetAllEmptyObject<Empresa>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
            _AllImpuestos = Facade.GetAllEmptyObject<Impuesto>(_QueryHelper).OrderBy(x => x.Nombre).ToList();

            foreach (var item in Tarjetas)
            {
                // Tracking is started on each card, on each of its plans and on each plan's
                // promotions after loading, so values present at load time are not counted as
                // edits.
                item.StartNulleableTracking();
                foreach (var plan in item.PlanesPagos)
                {
                    plan.StartNulleableTracking();
                    foreach (var promoFinanciera in plan.PromocionesFinancieras)
                        promoFinanciera.StartNulleableTracking();
                }
            }

            // XAML elements and resources exist only after InitializeComponent, and the grid and
            // lookup assignments below need them.
            if (initializeComponents)
                InitializeComponent();

            RaisePropertyChanged(this, x => x.Tarjetas);
            GrdTarjetas.ItemsSource = Tarjetas;
            (this.Resources["ImpuestosLookup"] as CollectionViewSource).Source = _AllImpuestos;
            (this.Resources["FinancierasLookup"] as CollectionViewSource).Source = _AllFinancieras;
            (this.Resources["EmpresasLookup"] as CollectionViewSource).Source = _AllEmpresas;

        }
        #endregion

        /// <summary>
        /// Opens the external-system code conversion window, the one the notice in
        /// Tarjetas_CellValueChanged points to after a code change.
        /// </summary>
        private void LnkModificarSistExterno_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    MtoCodigosConversionSistemas window = new MtoCodigosConversionSistemas(App);
                    window.ShowPopup(ContainerWindow, wait); 

                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Lets the user choose a wholesale client from the client selection window and reloads it
        /// by ID. It returns null when the window is cancelled or nothing is selected.
        /// </summary>
        private ClienteMayorista SearchClienteMayorista(WaitCursorHelper wait)
        {
            var window = ClienteSelection.GetSingle(App, wait);
            window.SetTipoCliente(ClienteSelection.TipoClienteFiltro.MAYORISTA, false);

            if (window.ShowPopup(ContainerWindow, wait))
            {
                if (window.SelectedItem != null)
                    return Facade.GetObjectByID<ClienteMayorista>(window.SelectedItem.ID, _QueryHelper);
            }
            return null;
        }

        /// <summary>
        /// The chosen wholesale client is set on the focused card and the grid is marked modified
        /// before the editor is closed.
        /// </summary>
        private void SeleccionarCliente_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    ClienteMayorista clienteSuper = SearchClienteMayorista(wait);
                    if (clienteSuper != null)
                    {
                        TarjetaCredito tarjeta = GrdTarjetas.GetFocusedRow() as TarjetaCredito;
                        tarjeta.ClienteMayorista = clienteSuper;

                        this.SetModified(GrdTarjetas);

                        // En el caso que el focus no se encuentre en el editor, y que se presione el botón de agregar superusuarios, el editor solo descarta los cambios.
                        GridControlHelper.GetTableView(this.GrdTarjetas).CloseEditor();
                    }
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Removes the wholesale client from the focused card and marks the grid as modified.
        /// </summary>
        private void LimpiarCliente_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    TarjetaCredito tarjeta = GrdTarjetas.GetFocusedRow() as TarjetaCredito;                   
                    tarjeta.ClienteMayorista = null;

                    this.SetModified(GrdTarjetas);

                    // En el caso que el focus no se encuentre en el editor, y que se presione el botón de agregar superusuarios, el editor solo descarta los cambios.
                    GridControlHelper.GetTableView(this.GrdTarjetas).CloseEditor();
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Opens the financial promotions window with a null argument. Nothing on this screen is
        /// reloaded when it closes.
        /// </summary>
        private void LnkAddPromociones_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    ConfigPromoFinancieras window = new ConfigPromoFinancieras(App, null);
                    window.ShowPopup(ContainerWindow, wait);
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }

        /// <summary>
        /// Opens the bulk update window for financial promotions. As with the add link, this
        /// screen's data is not reloaded afterwards.
        /// </summary>
        private void LnkActualizacionMasivaPromociones_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    ActualizacionPromoFinanciera window = new ActualizacionPromoFinanciera(App);
                    window.ShowPopup(ContainerWindow, wait);
                }
            }
            catch (Exception ex) { ex.HandleException(this); }
        }
    }
}
