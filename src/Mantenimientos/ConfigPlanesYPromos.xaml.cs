/*
 * Edits the financial promotions of one credit card in a DevExpress grid and saves them through
 * the server facade. LoadData fetches the card with its payment plans and collects each plan's
 * promotions into the bound Promociones collection, keeping only those of the logged-in company
 * when one is set. It also marks which promotions are in use and fills the bank and tax lookups;
 * it runs from the constructor and again after the promotion window returns true. Grid handlers
 * keep rows consistent: new rows get defaults, an unbound weekday column maps onto seven boolean
 * flags, and the two discount kinds clear each other. DoSave attaches a payment plan to each added
 * promotion by installment count, then sends the whole list and closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using IPoint.Common.BL;
using IPoint.Commons.Properties;
using System.Windows.Data;

namespace BeldeVik.Mantenimientos
{
    public partial class ConfigPlanesYPromos : CasoUso
    {
        /// <summary>
        /// Tax lookup source, reloaded in LoadData sorted by name and handed to the ImpuestosLookup
        /// resource.
        /// </summary>
        private List<Impuesto> _AllImpuestos;
        /// <summary>
        /// Bank lookup source, reloaded in LoadData sorted by name and handed to the BancosLookup
        /// resource.
        /// </summary>
        private List<Banco> _AllBancos;

        /// <summary>
        /// Base facade cast to ServerFacade; the cast yields null if the base facade is of another
        /// type.
        /// </summary>
        private ServerFacade Facade
        {
// ReSharper disable once AssignNullToNotNullAttribute
            get { return base.Facade as ServerFacade; }
        }

        /// <summary>
        /// Grid items; LoadData replaces the instance and then raises PropertyChanged so the
        /// binding switches to the new collection.
        /// </summary>
        public ObservableCollection<PromocionFinanciera> Promociones { get; set; }
        /// <summary>
        /// Loaded with PlanesPagos and Imagen; PlanesPagos is searched by installment count to give
        /// new promotions their plan.
        /// </summary>
        public TarjetaCredito TarjetaCredito { get; set; }

        public ConfigPlanesYPromos(IIPointApp app, EntityID<TarjetaCredito> tarjeta)
			: base(app)
		{
            if (tarjeta == null)
                throw new ArgumentNullException("tarjeta");

		    // Passes true so InitializeComponent runs before LoadData touches the XAML resources
		    // it needs.
		    LoadData(tarjeta, true);
			// Without a company the new-item row is hidden, because plan lookup for added
			// promotions filters by the company ID.
			if (App.SessionManager.Empresa == null)
			{
				GridControlHelper.GetTableView(GridPromos).NewItemRowPosition = NewItemRowPosition.None;
				MessageHandler.ShowInformationMessage(ContainerWindow, "Solo puede crear nuevas promociones si está logueado a una empresa.");
			}
		}

        #region Graficación

        /// <summary>
        /// For column DisponibleUbd, get returns promo.DisponibleTrue and set rewrites the seven
        /// day flags from a List&lt;object&gt; of DayOfWeek values. For example, a set with
        /// {Monday, Friday} leaves only DisponibleLunes and DisponibleViernes true. A value that is
        /// not a List&lt;object&gt; returns early and leaves the flags unchanged.
        /// </summary>
        private void Promociones_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            try
            {
                if(e.Column.FieldName == "DisponibleUbd")
                {
                    GridControl grid = sender as GridControl;
                    // Row is taken from ItemsSource by ListSourceRowIndex, the index in the
                    // underlying list rather than the visible row handle.
                    var promo = (grid.ItemsSource as IList)[e.ListSourceRowIndex] as PromocionFinanciera;
                    if (e.IsGetData)
                    {
                        e.Value = promo.DisponibleTrue;
                    }
                    else if (e.IsSetData)
                    {
                        var asbs = e.Value as List<object>;
                        if (asbs == null)
                            return;
                        // Flags are cleared first so days missing from the new list end up false.
                        promo.DisponibleDomingo = false;
                        promo.DisponibleLunes = false;
                        promo.DisponibleMartes = false;
                        promo.DisponibleMiercoles = false;
                        promo.DisponibleJueves = false;
                        promo.DisponibleViernes = false;
                        promo.DisponibleSabado = false;
                        foreach (var item in asbs)
                        {
                            // Each item is cast directly to DayOfWeek; any other type throws and
                            // lands in the catch below.
                            var i = (DayOfWeek) item;
                            switch (i)
                            {
                                case DayOfWeek.Sunday:
                                    promo.DisponibleDomingo = true;
                                    break;
                                case DayOfWeek.Monday:
                                    promo.DisponibleLunes = true;
                                    break;
                                case DayOfWeek.Tuesday:
                                    promo.DisponibleMartes = true;
                                    break;
                                case DayOfWeek.Wednesday:
                                    promo.DisponibleMiercoles = true;
                                    break;
                                case DayOfWeek.Thursday:
                                    promo.DisponibleJueves = true;
                                    break;
                                case DayOfWeek.Friday:
                                    promo.DisponibleViernes = true;
                                    break;
                                case DayOfWeek.Saturday:
                                    promo.DisponibleSabado = true;
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                ExceptionHandler.HandleException(exp, this);
            }
        }
        #endregion

        /// <summary>
        /// Marks the screen modified and lets only one discount kind hold a nonzero value. For
        /// example, entering 5 in DescuentoEnFactura sets DescuentoEstadoCuenta to null, while
        /// entering 0 or clearing the cell leaves the other discount untouched.
        /// </summary>
        private void Promos_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                GridControlHelper.SetModified(((GridViewBase)sender).Grid, e, this);
                var pf = e.Row as PromocionFinanciera;
                if (pf == null)
                    return;
                // The cast assumes the editor boxes the value as double.
                if (
                    (e.Column.FieldName == "DescuentoEnFactura" && 
                    e.Value != null && (double)e.Value != 0)) 
                    pf.DescuentoEstadoCuenta = null;
                
                if (
                    (e.Column.FieldName == "DescuentoEstadoCuenta" && 
                    e.Value != null && (double)e.Value != 0))
                    pf.DescuentoEnFactura = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Duplicates the focused promotion into a new entity with the same plan, bank, discounts,
        /// weekdays and amount range. VigenciaDesde is set to now, and VigenciaHasta is not set in
        /// the initializer. The copy is only added to the collection; it reaches the server on
        /// save.
        /// </summary>
        private void BtnCopiarPromocion_Click(object sender, RoutedEventArgs e)
		{
            using (WaitCursor())
            {
                var item = GridControlHelper.GetFocusedItem<PromocionFinanciera>(GridPromos);
                if (item == null)
                    return;
			    var newPromo = new PromocionFinanciera
			        {
                        PlanPagos = item.PlanPagos,
                        IDPlanPagos = item.IDPlanPagos,
                        Banco = item.Banco,
                        IDBanco = item.IDBanco,
                        CuotasAux = item.CuotasAux,
                        DescuentoEnFactura = item.DescuentoEnFactura,
                        DescuentoEstadoCuenta = item.DescuentoEstadoCuenta,
                        DiasParaCobro = item.DiasParaCobro,
                        DisponibleLunes = item.DisponibleLunes,
                        DisponibleMartes = item.DisponibleMartes,
                        DisponibleMiercoles = item.DisponibleMiercoles,
                        DisponibleJueves = item.DisponibleJueves,
                        DisponibleViernes = item.DisponibleViernes,
                        DisponibleSabado = item.DisponibleSabado,
                        DisponibleDomingo = item.DisponibleDomingo,
                        ImporteDesde = item.ImporteDesde,
                        ImporteHasta = item.ImporteHasta,
                        Nombre = item.Nombre,
                        PorcentajeAbosrcionPromo = item.PorcentajeAbosrcionPromo,
                        PorcentajeInteresAbsorcionBanco = item.PorcentajeInteresAbsorcionBanco,
                        PorcentajeInteresAbsorcionEmpresa = item.PorcentajeInteresAbsorcionEmpresa,
                        VigenciaDesde = DateTime.Now,
			        };
                Promociones.Add(newPromo);
                SetModified(GridPromos);
            }
		}

        /// <summary>
        /// Ends the focused promotion by setting VigenciaHasta five minutes ahead, for example
        /// 10:00 becomes 10:05. This only happens when it has no end or ends in the future; an
        /// already-expired promotion is left as is.
        /// </summary>
        private void BtnEndPromocion_Click(object sender, RoutedEventArgs e)
        {
            using (WaitCursor())
            {
                var item = GridControlHelper.GetFocusedItem<PromocionFinanciera>(GridPromos);
                if (item == null)
                    return;
                if (item.VigenciaHasta == null || item.VigenciaHasta > DateTime.Now)
                {
                    item.VigenciaHasta = DateTime.Now.AddMinutes(5);
                    SetModified(GridPromos);
                }
            }
        }

        /// <summary>
        /// New, unsaved promotions are dropped from the collection and marked deleted. Saved ones
        /// are first checked for use on the server. Used ones cannot be removed, and the user may
        /// instead end their validity now. Unused ones are deleted through the facade at once,
        /// without waiting for save.
        /// </summary>
        private void BtnRemovePromocion_Click(object sender, RoutedEventArgs e)
        {
            try {
                using (var wait = WaitCursor()) {
                    var item = GridControlHelper.GetFocusedItem<PromocionFinanciera>(GridPromos);
                    if (item == null) {
                        // With no focused item, cancelling the row edit discards whatever is being
                        // typed in the new-item row.
                        GridControlHelper.GetTableView(GridPromos).CancelRowEdit();
                        return;
                    }
                    if (item.IsNewEntity()) {
                        Promociones.Remove(item);
                        item.MarkAsDeleted();
                    }
                    else {
                        var pfs = new List<PromocionFinanciera>(1) {item};
                        // Refreshes IsUsed from the server just before the decision below.
                        Facade.SetIsUsedMarkToPromocionesFinancieras(pfs);
                        if (item.IsUsed) {
                            if (MessageHandler.ShowConfirmationMessage(ContainerWindow,
                                Properties.Labels.ConfigPlanesYPromos_CantRemove_ChangeVigenciaConfirmation, wait) == true) {
                                item.VigenciaHasta = DateTime.Now;
                                SetModified(GridPromos);
                            }
                        }
                        else {
                            Promociones.Remove(item);
                            if(item != null)
                                Facade.DeletePromocionFinanciera(item.GetEntityID());
                        }
                    }
                }
            }
            catch (Exception exp) {
                ExceptionHandler.HandleException(exp, this);
            }
        }

        #region Validacion
        /// <summary>
        /// Amount validators accept 0 up to decimal.MaxValue, so only negative amounts fall outside
        /// the range.
        /// </summary>
        private bool ValidateImporteDesde(GridRowValidationEventArgs e, object v)
        {
            return UIHelper.ValidateFloat(e, v, EntitiesFields.Property_ImporteDesde, 0, decimal.MaxValue);
        }
        private bool ValidateImporteHasta(GridRowValidationEventArgs e, object v)
        {
            return UIHelper.ValidateFloat(e, v, EntitiesFields.Property_ImporteHasta, 0, decimal.MaxValue);
        }
        private bool ValidateTopeReingetro(GridRowValidationEventArgs e, object v)
        {
            return UIHelper.ValidateFloat(e, v, EntitiesFields.Property_TopeReintegro, 0, decimal.MaxValue);
        }

        private void ImporteDesde_Validate(object sender, GridCellValidationEventArgs e)
        {
            try {
                ValidateImporteDesde(e, e.Value);
            }
            catch (Exception exp) {
                ExceptionHandler.HandleException(exp, this);
            }
        }

        private void ImporteHasta_Validate(object sender, GridCellValidationEventArgs e)
        {
            try {
                ValidateImporteHasta(e, e.Value);
            }
            catch (Exception exp) {
                ExceptionHandler.HandleException(exp, this);
            }
        }

        private void TopeReintegro_Validate(object sender, GridCellValidationEventArgs e)
        {
            try {
                ValidateTopeReingetro(e, e.Value);
            }
            catch (Exception exp) {
                ExceptionHandler.HandleException(exp, this);
            }
        }

        private void BancoPromo_Validate(object sender, GridCellValidationEventArgs e)
        {
            try {}
            catch (Exception exp) {
                ExceptionHandler.HandleException(exp, this);
            }
        }
        #endregion

        /// <summary>
        /// Defaults for a new row: one installment, valid from now, and all seven days. The days go
        /// through the unbound set path, so every day flag becomes true.
        /// </summary>
        private void GridPromosView_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            try {
                GridPromos.SetCellValue(e.RowHandle, GridPromos.Columns["CuotasAux"], 1);
                GridPromos.SetCellValue(e.RowHandle, GridPromos.Columns["VigenciaDesde"], DateTime.Now);
                GridPromos.SetCellValue(e.RowHandle, GridPromos.Columns["DisponibleUbd"], 
                    new List<object>{DayOfWeek.Sunday, DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday});
                
            }
            catch (Exception exp) {
                ExceptionHandler.HandleException(exp, this);
            }
        }

        /// <summary>
        /// For added rows only, finds the card's plan with CuotasAux installments for the current
        /// company and attaches it, or sets a row error. For example, CuotasAux 3 with no
        /// 3-installment plan gives the message formatted with 3 and the card name. Existing rows
        /// keep their plan.
        /// </summary>
        private void GridPromosView_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            try
            {
                if (e.Value == null)
                    return;
                var promo = (PromocionFinanciera)e.Value;
                if (promo.ChangeTracker.State == ObjectState.Added)
                {
                    var pp = TarjetaCredito.PlanesPagos.FirstOrDefault(x => x.Cuotas == promo.CuotasAux && x.IDEmpresa == App.SessionManager.Empresa.ID);
                    if (pp == null)
                    {
                        e.SetError(StringUtils.FormatString(ExceptionsMsgs.ConfigPlanesYPromos_NoExistePlanPagosParaCuotas, promo.CuotasAux, TarjetaCredito.Nombre));
                    }
                    else
                    {
                        promo.PlanPagos = pp;
                    }
                }
            }
            catch (Exception exp)
            {
                ExceptionHandler.HandleException(exp, this);
            }
        }

        /// <summary>
        /// Cuotas is editable only on the new-item row; for loaded promotions CuotasAux mirrors the
        /// plan's installment count, which fixes the plan.
        /// </summary>
        private void TableView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try {
                ColCuotas.AllowEditing = e.RowData.RowHandle.Value == GridControl.NewItemRowHandle ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
            }
            catch (Exception exp) {
                ExceptionHandler.HandleException(exp, this);
            }
        }

        /// <summary>
        /// Opens the promotion configuration window. Unsaved changes must be saved first; if the
        /// user declines or the save fails, the window does not open. Save closes this screen
        /// through DoSave, so the window opens only after that close.
        /// </summary>
        private void LnkAddPromociones_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    bool isSaved = true;
                    if (IsModified)
                    {
                        if (MessageHandler.ShowConfirmationMessage(ContainerWindow, Properties.Labels.ConfigTarjetas_SaveBeforeEditPromociones, wait) == true)
                            isSaved = Save(false, wait);
                        else
                            isSaved = false;
                    }
                    if (isSaved)
                    {
                        var w = new ConfigPromoFinancieras(App, TarjetaCredito.GetEntityID());
                        if (w.ShowPopup(ContainerWindow, wait))
                        {
                            // The context is recreated so the reload reads payment plans fresh
                            // instead of reusing cached ones.
                            _QueryHelper.ReCreateContext(); //HACK: Para q recargue de referencia los planpagos
                            LoadData(TarjetaCredito.GetEntityID());
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                ExceptionHandler.HandleException(exp, this);
            }
        }

        /// <summary>
        /// Appends historic promotions to the grid inside a wait cursor; errors are handled in
        /// LoadHistorico itself.
        /// </summary>
        private void BtnSearchHistoricos_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    LoadHistorico();
                }
            }
            catch (Exception exp)
            {
                ExceptionHandler.HandleException(exp, this);
            }
        }

        private void TableView_ShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            var pf = e.Row as PromocionFinanciera;
            if (pf == null)
                return;
        }

        /// <summary>
        /// Every key except Return and Tab is marked handled, so the text block takes no typed
        /// input but focus can still move.
        /// </summary>
        private void TextBlock_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return && e.Key != Key.Tab)
                e.Handled = true;
        }

        /// <summary>
        /// Opens the mass update window; its result is not checked and nothing is reloaded
        /// afterwards.
        /// </summary>
        private void LnkActualizacionMasivaPromociones_Click(object sender, RoutedEventArgs e)
        {
            
            try
            {
                using (var wait = WaitCursor())
                {
                    var w = new ActualizacionPromoFinanciera(App);
                    w.ShowPopup(ContainerWindow, wait);
                }
            }
            catch (Exception exp)
            {
                ExceptionHandler.HandleException(exp, this);
            }
        }

        /// <summary>
        /// Escape on the new-item row cancels that row's edit; on any other row it closes the
        /// screen.
        /// </summary>
        protected override void OnEscape(WaitCursorHelper wait)
        {
            if (GridControlHelper.GetTableView(GridPromos).FocusedRowHandle != GridControl.NewItemRowHandle)
                Close(wait);
            else
                GridControlHelper.GetTableView(GridPromos).CancelRowEdit();
        }

        /// <summary>
        /// Added promotions that still have no plan are resolved as in row validation. The first
        /// one without a matching plan shows an error and returns false before anything is sent.
        /// Otherwise the entire collection, changed or not, goes to the facade in one call.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            foreach (var promo in Promociones)
            {
                if (promo.ChangeTracker.State == ObjectState.Added)
                {
                    if (promo.PlanPagos == null)
                    {
                        var pp = TarjetaCredito.PlanesPagos.FirstOrDefault(x => x.Cuotas == promo.CuotasAux && x.IDEmpresa == App.SessionManager.Empresa.ID);
                        if (pp == null)
                        {
                            MessageHandler.ShowErrorMessage(ContainerWindow,
                                StringUtils.FormatString(ExceptionsMsgs.ConfigPlanesYPromos_NoExistePlanPagosParaCuotas, promo.CuotasAux, TarjetaCredito.Nombre), wait);
                            return false;
                        }
                        else
                        {
                            promo.PlanPagos = pp;
                        }
                    }

                }
            }
            Facade.SavePromocionesFinancieras(TarjetaCredito, Promociones.ToList());
            // The close result is kept as the case result; true is returned after the close.
            CasoResult = Close(wait);
            return true;
        }

        /// <summary>
        /// Reloads lookups, the card and its promotions through _QueryHelper and rebinds the grid;
        /// a null card ID throws ArgumentNullException.
        /// </summary>
        private void LoadData(EntityID<TarjetaCredito> tarjeta, bool initializeComponents = false)
        {
            if (tarjeta == null)
                throw new ArgumentNullException("tarjeta");
            
            _AllBancos = Facade.GetBancos(false, _QueryHelper).OrderBy(x => x.Nombre).ToList();
            _AllImpuestos = Facade.GetAllEmptyObject<Impuesto>(_QueryHelper).OrderBy(x => x.Nombre).ToList();

            TarjetaCredito = Facade.GetObjectByID<TarjetaCredito>(tarjeta.ID, _QueryHelper, true, x => x.PlanesPagos, x => x.Imagen);

            // The returned promotions are not stored; the loop below reads them through each
            // plan's PromocionesFinancieras.
            Facade.GetPromocionesFinancierasTarjeta(tarjeta, false, _QueryHelper);
            Promociones = new ObservableCollection<PromocionFinanciera>();
            foreach (var planPagos in TarjetaCredito.PlanesPagos)
            {
                foreach (var promo in planPagos.PromocionesFinancieras)
                {
// ReSharper disable once PossibleUnintendedReferenceComparison
                    if (App.SessionManager.Empresa != null && promo.PlanPagos.IDEmpresa != App.SessionManager.Empresa.ID)
                        continue;
                    // Tracking starts after the promotion is added so later grid edits are
                    // recorded. CuotasAux is then copied from the plan so the installment column
                    // and validation have a value.
                    Promociones.Add(promo);
                    promo.StartTracking();
                    //HACK: Necesario para la validacion.
                    promo.CuotasAux = promo.PlanPagos.Cuotas;
                }
            }
            // Loads the IsUsed flags for the whole collection so removal knows which promotions
            // cannot be deleted.
            Facade.SetIsUsedMarkToPromocionesFinancieras(Promociones);
            // InitializeComponent runs only on the first load; the resource assignments below
            // require the components to exist.
            if (initializeComponents)
                InitializeComponent();
            (Resources["ImpuestosLookup"] as CollectionViewSource).Source = _AllImpuestos;
            (Resources["BancosLookup"] as CollectionViewSource).Source = _AllBancos;
            // Notifies the binding, since Promociones was replaced rather than modified.
            RaisePropertyChanged(this, x => x.Promociones);
        }

        /// <summary>
        /// Adds historic promotions whose IDs are not already in the grid, marks their use and
        /// applies the same company filter. For example, loaded IDs {4, 7} and a result of {4, 7,
        /// 9} add only 9. BeginDataUpdate and EndDataUpdate in finally batch the grid refresh and
        /// restore it even when an error occurs.
        /// </summary>
        public void LoadHistorico()
        {
            try
            {
                GridPromos.BeginDataUpdate();

                var promos = Facade.GetPromocionesFinancierasTarjeta(TarjetaCredito.GetEntityID(), true, _QueryHelper);
                var idsExistentes = Promociones.Select(x => x.IDPromocionFinanciera).ToList();
                var promosAnex = promos.Where(x => !idsExistentes.Contains(x.IDPromocionFinanciera)).ToList();
                Facade.SetIsUsedMarkToPromocionesFinancieras(promosAnex);

                foreach (var promo in promosAnex)
                {
// ReSharper disable once PossibleUnintendedReferenceComparison
                    if (App.SessionManager.Empresa != null && promo.PlanPagos.IDEmpresa != App.SessionManager.Empresa.ID)
                        continue;
                    Promociones.Add(promo);
                    promo.StartTracking();
                    //HACK: Necesario para la validacion.
                    promo.CuotasAux = promo.PlanPagos.Cuotas;
                }
            }
            catch (Exception exp)
            {
                ExceptionHandler.HandleException(exp, this);
            }
            finally
            {
                GridPromos.EndDataUpdate();
            }
        }

        /// <summary>
        /// Percentage validators accept 0 to 100 and, unlike the amount handlers, are not wrapped
        /// in try/catch.
        /// </summary>
        private void DescuentoAbsPromo_Validate(object sender, GridCellValidationEventArgs e)
        {
            UIHelper.ValidateFloat(e, e.Value, EntitiesFields.Property_PorcentajeAbosrcionPromo, 0, 100);
        }

        private void DescuentoEnEstadoCuenta_Validate(object sender, GridCellValidationEventArgs e)
        {
            UIHelper.ValidateFloat(e, e.Value, EntitiesFields.Property_DescuentoEstadoCuenta, 0, 100);
        }

        private void DescuentoEnFactura_Validate(object sender, GridCellValidationEventArgs e)
        {
            UIHelper.ValidateFloat(e, e.Value, EntitiesFields.Property_DescuentoEnFactura, 0, 100);
        }

        private void PorcentajeInteresAbsorcionEmpresa_Validate(object sender, GridCellValidationEventArgs e)
        {
            UIHelper.ValidateFloat(e, e.Value, EntitiesFields.Property_PorcentajeInteresAbsorcionEmpresa, 0, 100);
        }

        private void PorcentajeInteresAbsorcionBanco_Validate(object sender, GridCellValidationEventArgs e)
        {
            UIHelper.ValidateFloat(e, e.Value, EntitiesFields.Property_PorcentajeInteresAbsorcionBanco, 0, 100);
        }
    }
}
