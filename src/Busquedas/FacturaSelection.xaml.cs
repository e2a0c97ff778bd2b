/*
 * Searches invoices (Factura) and acts on the one the user picks from the results grid. Filter
 * properties bound to the view go to Facade.GetFacturas in GetFilteredItems. The returned list
 * then decides grouping, totals and which columns are visible. Focusing a row fills a payments
 * detail grid. Menu actions on the focused or selected row call facade methods and then update
 * that row in place. These actions include editing data, rejecting an e-invoice, moving a
 * suspended invoice, adding an invoice to OMS, exporting lines, and previewing or mailing a
 * report. Grid and editor controls are kept in fields only by their Loaded or Init handlers.
 * SetFactura, SetAperturaCaja and SetCliente preset a filter and start the search at once.
 */
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Util;
using IPoint.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.UI.Controls;
using IPoint.Common.BL;
using IPoint.Commons.Utils;
using IPoint.Common.Utils;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.UI.Clientes;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Server.BL;
using IPoint.Commons.UI;
using IPoint.Commons.Properties;
using IPoint.Common.BL.Utils;
using DevExpress.Xpf.Core;
using System.Linq.Expressions;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;

namespace BeldeVik.Busquedas
{
    public partial class FacturaSelection : SingletonEntitySelectionWindow<Factura, FacturaSelection>
    {
        /// <summary>
        /// Customer editor, set only in ClienteSel_Loaded. While it is null, GetFilteredItems
        /// searches by ClienteACargarPorConstructor instead and ClearFilter skips clearing it.
        /// </summary>
        private ClienteSelctionEdit ClienteSel;
        /// <summary>
        /// Payments detail grid, set by GridDetailPagos_Init. FocusedRowHandleChanged fills it, and
        /// CambiarVencimiento and ChangeVoucherTipoAut read its focused row.
        /// </summary>
        private DevExpress.Xpf.Grid.GridControl GridDetailPagos;

        #region Propiedades
        /// <summary>
        /// Branches loaded once in the constructor. Handlers match an invoice's branch against this
        /// list instead of querying again, and CmbSucursales_SelectedIndexChanged reads each
        /// branch's POSs from it.
        /// </summary>
        public List<Sucursal> Sucursales { get; set; }
        /// <summary>
        /// Rebuilt whenever the branch combo changes. It holds POS/cash-box pairs plus one
        /// cash-box-only entry per distinct cash box.
        /// </summary>
        public List<CajaPOSItem> CajasPOSs { get; set; }
        public List<TipoDocumento> TiposDocumentos { get; set; }

        /// <summary>
        /// Invoice ID filter. It is turned into an EntityID for the search and is null when not
        /// filtering.
        /// </summary>
        public int? FacturaID { get; set; }
        /// <summary>
        /// Cash-opening (ArqueoCaja) ID filter, set directly by SetAperturaCaja.
        /// </summary>
        public int? AperturaCajaID { get; set; }
        public Moneda Moneda { get; set; }
        /// <summary>
        /// Lower date bound. DateTime.MinValue is used as a marker set by SetCliente and resolved
        /// in GetFilteredItems.
        /// </summary>
        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
        public string FacturaSerieInterna { get; set; }
        /// <summary>
        /// Nullable int filter, widened to long? only when it has a value before it reaches
        /// GetFacturas.
        /// </summary>
        public int? FacturaNumeroInterno { get; set; }
        public string FacturaSeriePreImpresa { get; set; }
        public int? FacturaNumeroPreImpreso { get; set; }
        /// <summary>
        /// Filled from branch parameters in ReasignarSucursalFacturaSusp_ItemClick and passed to
        /// the reassignment popup. The same applies to the POS flag below.
        /// </summary>
        public bool ElegirSucursalFacturaSuspendida { get; set; }
        public bool ElegirPOSFacturaSuspendida { get; set; }
        /// <summary>
        /// Sucursal seleccionada
        /// </summary>
        public Sucursal Sucursal { get; set; }
        /// <summary>
        /// Caja Pos seleccionada
        /// </summary>
        public CajaPOSItem CajaPos { get; set; }
        /// <summary>
        /// Tipo de Documento seleccionado. Si es null, no se filtra por TipoDocumento
        /// </summary>
        public TipoDocumento TipoDocumento { get; set; }

        /// <summary>
        /// Customer preset by SetCliente. It is the search's customer until the editor loads, and
        /// it chooses how the editor is initialised on load and on every open.
        /// </summary>
        private Cliente ClienteACargarPorConstructor { get; set; }
        /// <summary>
        /// Three-state filter. Null is passed as is to GetFacturas, and ClearFilter resets it to
        /// null rather than false.
        /// </summary>
        public bool? Suspendidas { get; set; }
        public bool Pendientes { get; set; }
        public string NumeroSerie_Lote { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Only calls the base constructor. It loads no branches or document types and does not
        /// call InitializeComponent.
        /// </summary>
        public FacturaSelection() : base() { }

        /// <summary>
        /// Invoice lines grid, stored by GridControl_Loaded. The checkbox handlers do nothing while
        /// it is null, and SetLoteColumnVisibility throws.
        /// </summary>
        private DevExpress.Xpf.Grid.GridControl gridDetalle = null;
        /// <summary>
        /// Window flags are set first and the lookup lists loaded, with both dates starting at
        /// today. After InitializeComponent, the session's branch is preselected.
        /// </summary>
        protected FacturaSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            gridDetalle = null;
            DoViewOnSelect = true;
            ShowViewFichaControl = false;
            IsPopupMaximized = true;
            // The expressions name related data that later code reads from these branches: each
            // POS's CajaAcumula and the company's GrupoComercial.
            Sucursales = Facade.GetAllObject<Sucursal>(null, true, x => x.POSs[0].CajaAcumula, x => x.Empresa.GrupoComercial);
            TiposDocumentos = Facade.GetTiposDocumento(TipoDoc.FacturaCompraVenta);
            ShowClearButton = true;

            this.FechaDesde = System.DateTime.Today;
            this.FechaHasta = System.DateTime.Today;
            AllowEdit = false;

            InitializeComponent();
            // The session branch is matched by ID so that Sucursal is an instance from Sucursales.
            // The property has no notification of its own, so the change is raised by hand.
            if (App.SessionManager.Sucursal != null)
            {
                Sucursal = Sucursales.Where(x => x.ID == App.SessionManager.Sucursal.ID).FirstOrDefault();
                RaisePropertyChanged<FacturaSelection>(this, x => x.Sucursal);
            }
        }
        #endregion

        /// <summary>
        /// Fixed report type. bPreviewFactura_Clicked and SendFacturaPorMail use it to list the
        /// available report layouts.
        /// </summary>
        public override TipoReporte? ReportType
        {
            get
            {
                return TipoReporte.Factura;
            }
        }

        /// <summary>
        /// Resets every filter and raises a change for each, because these auto-properties do not
        /// notify on their own. Dates go back to today, not MinValue, so a full customer history
        /// preset by SetCliente is dropped. The preset customer is private and not bound, so it is
        /// cleared without an event.
        /// </summary>
        public override void ClearFilter()
        {
            FacturaID = null;
            RaisePropertyChanged(nameof(FacturaID));
            AperturaCajaID = null;
            RaisePropertyChanged(nameof(AperturaCajaID));
            Moneda = null;
            RaisePropertyChanged(nameof(Moneda));
            FechaDesde = System.DateTime.Today;
            RaisePropertyChanged(nameof(FechaDesde));
            FechaHasta = System.DateTime.Today;
            RaisePropertyChanged(nameof(FechaHasta));
            FacturaSerieInterna = null;
            RaisePropertyChanged(nameof(FacturaSerieInterna));
            FacturaNumeroInterno = null;
            RaisePropertyChanged(nameof(FacturaNumeroInterno));
            FacturaSeriePreImpresa = null;
            RaisePropertyChanged(nameof(FacturaSeriePreImpresa));
            FacturaNumeroPreImpreso = null;
            RaisePropertyChanged(nameof(FacturaNumeroPreImpreso));
            Sucursal = null;
            RaisePropertyChanged(nameof(Sucursal));
            CajaPos = null;
            RaisePropertyChanged(nameof(CajaPos));
            TipoDocumento = null;
            RaisePropertyChanged(nameof(TipoDocumento));
            ClienteACargarPorConstructor = null;
            if (ClienteSel != null) ClienteSel.Clear();
            Suspendidas = null;
            RaisePropertyChanged(nameof(Suspendidas));
            Sucursal = null;
            RaisePropertyChanged(nameof(Sucursal));
            Pendientes = false;
            RaisePropertyChanged(nameof(Pendientes));
            NumeroSerie_Lote = null;
            RaisePropertyChanged(nameof(NumeroSerie_Lote));
        }

        /// <summary>
        /// Builds the search arguments from the filter properties and calls Facade.GetFacturas. It
        /// then uses the returned list to adjust currency grouping, CFE columns and credit columns
        /// before handing the rows to the base class.
        /// </summary>
        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Null IDs mean no filter on invoice or cash opening.
            EntityID<Factura> idFactura = (FacturaID.HasValue) ? new EntityID<Factura>(FacturaID.Value) : null;
            EntityID<ArqueoCaja> idArqueo = (AperturaCajaID.HasValue) ? new EntityID<ArqueoCaja>(AperturaCajaID.Value) : null;


            // A FechaDesde of DateTime.MinValue is set only by SetCliente. When no customer ends
            // up selected, the range falls back to the 15 days before FechaHasta so the search is
            // not unbounded. For example, FechaHasta 20/05 gives FechaDesde 05/05. With a customer
            // selected, MinValue stays and all of that customer's history is searched. Until the
            // customer editor has loaded, the customer preset by SetCliente is the one searched.
            if (FechaDesde.Equals(DateTime.MinValue) && (ClienteSel == null ? ClienteACargarPorConstructor : ClienteSel.Cliente) == null)
            {
                FechaDesde = FechaHasta.AddDays(-15);
                RaisePropertyChanged(nameof(FechaDesde));
            }

            // A CajaPOSItem is split into its POS and its cash box. A cash-box-only item has a
            // null Pos, so it filters by cash box alone. The customer comes from the editor once
            // loaded, otherwise from the preset.
            var result = Facade.GetFacturas(null, idFactura, idArqueo, Suspendidas, TipoDocumento, Moneda, DateTimeUtil.GetDateFloor(FechaDesde),
                DateTimeUtil.GetDateCeiling(FechaHasta), FacturaSerieInterna, (FacturaNumeroInterno != null) ? (long?)FacturaNumeroInterno : null,
                FacturaSeriePreImpresa, (FacturaNumeroPreImpreso != null) ? (long?)FacturaNumeroPreImpreso : null, IDsHelper.GetEntityID(Sucursal), (ClienteSel == null) ? ClienteACargarPorConstructor : ClienteSel.Cliente, (CajaPos != null) ? CajaPos.Pos : null, (CajaPos != null) ? CajaPos.Caja : null, null, Pendientes,NumeroSerie_Lote);

            // These three run after every search. Each returns early when the main grid is not yet
            // available.
            SetMonedaColumnVisibility(result);
            SetCFEVisibility(result);
            SetFacturasCreditoVisibility(result);

            // The concrete rows are cast to the base selection type that the base window expects.
            return result.Cast<EntitySelectionData>().ToList();
        }

        public override void AfterFilterdItemsSet()
        {
            base.AfterFilterdItemsSet();
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            return null;
        }

        #region Evento

        /// <summary>
        /// Evento de Estado de cuenta cliente.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EstadoCuenta_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    // Works on the grid's focused row. It does nothing when no invoice row is
                    // focused.
                    FacturaSelectionData selected = GridControlHelper.GetFocusedItem<FacturaSelectionData>(this.EntitySelectionControl.GridData);
                    if (selected == null) return;

                    // The invoice must have a customer. If IDCliente is empty, Value throws and
                    // the catch block reports it.
                    var casouso = new EstadoCuentaCliente(this.App, new EntityID<Cliente>(selected.IDCliente.Value), selected.IDMoneda);
                    casouso.ShowPopup(this.ContainerWindow);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Runs on every row change. The detail grid is emptied first, so a row that is not an
        /// invoice leaves it blank. Column groups, tagged TERMINOPAGO, MEDIOPAGO or VENCIMIENTO,
        /// are shown according to which collections have data, and one collection becomes the
        /// source.
        /// </summary>
        public override void FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                base.FocusedRowHandleChanged(sender, e);
                var idFactura = (e.RowData.Row as FacturaSelectionData);
                this.GridDetailPagos.ItemsSource = null;
                if (idFactura == null) return;

                bool hasMediosPago = idFactura.MediosPagoSinVale.Any();
                bool hasTerminosPago = idFactura.TerminosPago.Any();
                bool hasVencimientos = idFactura.Vencimientos.Any();
                // Payment terms count only when there are no due dates. For example, an invoice
                // with 2 due dates and 1 term shows the due-date columns and hides the term
                // columns.
                hasTerminosPago = hasTerminosPago && !hasVencimientos;

                // Tag selects the column group. Visibility and the column-chooser entry are
                // switched together, so hidden groups cannot be re-added by the user.
                this.GridDetailPagos.Columns.Where(x => x.Tag.ToStringOrEmpty() == "TERMINOPAGO").ToList().ForEach(x => x.Visible = x.ShowInColumnChooser =hasTerminosPago);
                this.GridDetailPagos.Columns.Where(x => x.Tag.ToStringOrEmpty() == "MEDIOPAGO").ToList().ForEach(x => x.Visible = x.ShowInColumnChooser = hasMediosPago);
                this.GridDetailPagos.Columns.Where(x => x.Tag.ToStringOrEmpty() == "VENCIMIENTO").ToList().ForEach(x => x.Visible = x.ShowInColumnChooser = hasVencimientos);

                // Source priority is payment methods (without vouchers), then due dates, then
                // terms. An invoice with none of them leaves the grid empty.
                if (hasMediosPago) this.GridDetailPagos.ItemsSource = idFactura.MediosPagoSinVale;
                else if (hasVencimientos) this.GridDetailPagos.ItemsSource = idFactura.Vencimientos;
                else if (hasTerminosPago) this.GridDetailPagos.ItemsSource = idFactura.TerminosPago;

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        private void GridDetailPagos_Init(object sender, EventArgs e)
        {
            GridDetailPagos = sender as DevExpress.Xpf.Grid.GridControl;
        }

        /// <summary>
        /// Hides result columns that would repeat a fixed filter: the document type and currency
        /// when those filters are set at load time, and the branch when the session is tied to one.
        /// It runs only on load, so later filter changes do not show them again.
        /// </summary>
        private void Selection_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var col in this.EntitySelectionControl.GridColumns)
                {
                    if (col.FieldName == "TipoDocumento.Nombre")
                    {
                        if (TipoDocumento != null)
                        {
                            col.Visible = false;
                            col.ShowInColumnChooser = false;
                        }
                    }
                    else if (col.FieldName == "Moneda.Nombre")
                    {
                        if (Moneda != null)
                        {
                            col.Visible = false;
                            col.ShowInColumnChooser = false;
                        }
                    }
                    else if (col.FieldName == "Sucursal.Nombre")
                    {
                        if (App.SessionManager.Sucursal != null)
                        {
                            col.Visible = false;
                            col.ShowInColumnChooser = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Keeps the editor and limits it to three customer kinds. It initialises the editor with
        /// the preset customer when there is one, otherwise empty. It also hooks Opened so the
        /// editor is initialised again each time the window opens.
        /// </summary>
        private void ClienteSel_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ClienteSel = sender as ClienteSelctionEdit;
                ClienteSel.ClientesMostrados = new IPoint.Commons.UI.Controls.TipoCliente[] {
                    IPoint.Commons.UI.Controls.TipoCliente.Entidad,
                    IPoint.Commons.UI.Controls.TipoCliente.EntidadSucursal,
                    IPoint.Commons.UI.Controls.TipoCliente.EntidadSucursalPersona,
                };
                if (ClienteACargarPorConstructor != null)
                {
                    var tipoCliente = ClienteSel.GetTipoCliente(ClienteACargarPorConstructor);
                    // The customer kind is worked out from the entity itself, and _QueryHelper is
                    // passed along for the editor's lookups.
                    ClienteSel.Init(this, ClienteACargarPorConstructor.ID, tipoCliente, _QueryHelper);
                    Opened += (a, b) =>
                    {
                        // Checked when the window opens, not when it loads, because ClearFilter or
                        // SetCliente may have changed the preset since then.
                        if (ClienteACargarPorConstructor != null) ClienteSel.Init(this, ClienteACargarPorConstructor.ID, ClienteSel.GetTipoCliente(ClienteACargarPorConstructor), _QueryHelper);
                        else ClienteSel.Init(this);
                    };
                }
                else
                {
                    ClienteSel.Init(this);
                    Opened += (a, b) => { ClienteSel.Init(this); };
                }

                ClienteSel.Focus();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Previsualización de factura
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bPreviewFactura_Clicked(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    FacturaSelectionData facturaSelectioData;
                    facturaSelectioData = GridControlHelper.GetFocusedItem<FacturaSelectionData>(this.EntitySelectionControl.GridData);
                    if (facturaSelectioData == null) return;

                    facturaSelectioData = Facade.GetFactura(facturaSelectioData.GetSelectionEntityID());

                    var datasource = Facade.GetAllReprteLayout(null, this.ReportType);
                    // Both layout kinds are offered in one combo. forceDefaulReportIfNotFound
                    // keeps the CFE list from coming back empty.
                    datasource.AddRange(Facade.GetAllReprteLayout(null, TipoReporte.FacturaCFE, forceDefaulReportIfNotFound: true));

                    MessageInputPopup popup = new MessageInputPopup("Ver Factura");
                    popup.AddComboField(EntitiesFields.Entity_ReporteLayout, null, true, datasource, "Nombre", null);
                    if (popup.ShowWindowDialog(wait) == true)
                    {
                        var selectionLayout = popup.GetFieldValue(EntitiesFields.Entity_ReporteLayout) as IReporteLayout;
                        var report = ReportHelper.GetXtraReport(selectionLayout);
                        // A layout with no report quietly ends the preview.
                        if (report == null) return;

                        report.DataSource = new List<object>() { facturaSelectioData };
                        // Stops the preview from asking the user for report parameters; the data
                        // source is already the single invoice.
                        report.RequestParameters = false;

                        report.CreateDocument();
                        report.ShowPreviewDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Locks the branch filter when the session belongs to a branch. Together with the
        /// constructor's preselection, this keeps searches inside the session's branch.
        /// </summary>
        private void ItemSucursal_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var item = sender as DevExpress.Xpf.LayoutControl.LayoutItem;
                if (App.SessionManager.Sucursal != null) item.IsEnabled = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Builds the cash-box list for the chosen branch. For example, POS 1 and POS 2 that both
        /// collect into cash box A give the items "A / 1", "A", "A / 2". The cash-box-only "A" is
        /// added after the first POS and skipped for the second. A POS without CajaAcumula gives an
        /// item with only the POS.
        /// </summary>
        private void CmbSucursales_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    // A new list is created each time so the raised change hands the combo a fresh
                    // collection. No branch gives an empty list.
                    CajasPOSs = new List<CajaPOSItem>();

                    if (Sucursal != null)
                    {
                        foreach (var pos in Sucursal.POSs)
                        {
                            CajasPOSs.Add(new CajaPOSItem() { Pos = pos, Caja = pos.CajaAcumula });
                            // The duplicate check compares the POS's IDCajaAcumula with the IDs of
                            // items that already exist with a null POS.
                            if (pos.CajaAcumula != null && !CajasPOSs.Where(x => x.Caja != null && x.Caja.ID == pos.IDCajaAcumula && x.Pos == null).Any())
                                CajasPOSs.Add(new CajaPOSItem() { Pos = null, Caja = pos.CajaAcumula });
                        }
                    }
                    RaisePropertyChanged<FacturaSelection>(this, x => x.CajasPOSs);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }
        /// <summary>
        /// Evento de interfaz con Shopping
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bInterfazShopping_Clicked(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    FacturaSelectionData facturaSelectioData;
                    facturaSelectioData = this.SelectedItem as FacturaSelectionData;
                    if (facturaSelectioData == null) return;
                    var message = Facade.ExecuteAfterFactura(facturaSelectioData, false);
                    MessageHandler.ShowInformationMessage(this.ContainerWindow, StringUtils.FormatString(Properties.Labels.FacturaSelection_LlamadaInterfazShopping_OK, message), wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }



        /// <summary>
        /// Modificar Observaciones de Factura
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModificarObservaciones_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    FacturaSelectionData facturaSelectioData;
                    facturaSelectioData = GridControlHelper.GetFocusedItem<FacturaSelectionData>(this.EntitySelectionControl.GridData);
                    if (facturaSelectioData == null) return;

                    ModificarObservaciones(facturaSelectioData, wait);


                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Evento de Rechazar E-Factura
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReachazarEFactura_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                FacturaSelectionData facturaSelectioData;
                facturaSelectioData = GridControlHelper.GetFocusedItem<FacturaSelectionData>(this.EntitySelectionControl.GridData);
                if (facturaSelectioData == null) return;

                // Sends the rejection straight to the facade with no confirmation. The row is not
                // refreshed here, so its CFE state changes only on the next search.
                RechazarEFactura(facturaSelectioData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Evento de Rereasignar sucursal de factura suspendida (solo habilitado para facturas suspendidas)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReasignarSucursalFacturaSusp_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    FacturaSelectionData focused = GridControlHelper.GetFocusedItem<FacturaSelectionData>(EntitySelectionControl.GridData);
                    if (focused == null) return;

                    if (!focused.Suspendida)
                    {
                        MessageHandler.ShowInformationMessage(this.ContainerWindow, "La factura debe estar suspendida para re-asignar a otra sucursal", wait);
                        return;
                    }

                    var sucursal = Sucursales.Where(x => x.IDSucursal == focused.IDSucursal).FirstOrDefault();
                    if (sucursal == null) return;
                    // Both parameter definitions are fetched in one call, then resolved per branch
                    // through GetValorParametro with the fetched set.
                    var parametros = Facade.GetParametros(null, IPoint.Commons.Properties.ParametrosCodes.FACTURACION_SUCURSAL_FACTURA_SUSPENDIDA, IPoint.Commons.Properties.ParametrosCodes.FACTURACION_POS_FACTURA_SUSPENDIDA);
                    ElegirSucursalFacturaSuspendida = Facade.GetValorParametro(sucursal, IPoint.Commons.Properties.ParametrosCodes.FACTURACION_SUCURSAL_FACTURA_SUSPENDIDA, true, parametros).GetBoolean();
                    ElegirPOSFacturaSuspendida = Facade.GetValorParametro(sucursal, IPoint.Commons.Properties.ParametrosCodes.FACTURACION_POS_FACTURA_SUSPENDIDA, true, parametros).GetBoolean();

                    // The POS is found by its number within the invoice's branch, among all POS
                    // loaded through _QueryHelper. Null is passed on when none matches.
                    POS pos = Facade.GetAllObject<POS>(_QueryHelper, true).Where(x => x.Numero == focused.POSNumero && x.IDSucursal == focused.IDSucursal).FirstOrDefault();

                    SucursalFacturaSuspendidaPopUp facturaSucursalFacturaSuspendidaPopUp = new SucursalFacturaSuspendidaPopUp(App, focused.ID, ElegirSucursalFacturaSuspendida, ElegirPOSFacturaSuspendida, sucursal, focused.Cliente, focused.Observaciones, pos);
                    facturaSucursalFacturaSuspendidaPopUp.ShowPopup(this.ContainerWindow, wait);
                    var facturaLocal = Facade.GetFactura(focused.GetSelectionEntityID());
                    EntitySelectionControl.RefreshDataSourceItem(focused, facturaLocal);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// Asks for new observations prefilled with the current text. The facade saves them first.
        /// The row object is updated only after that call returns, and the grid is refreshed, so no
        /// new search is needed.
        /// </summary>
        private void ModificarObservaciones(FacturaSelectionData facturaSelectioData, WaitCursorHelper wait)
        {
            try
            {


                MessageInputPopup popup = new MessageInputPopup(IPoint.Commons.UI.Properties.Labels.FacturaSelection_ModificarObservaciones_Title);
                popup.AddDescripcionField(IPoint.Commons.UI.Properties.Labels.FacturaSelection_Observaciones, null, false, null, null, facturaSelectioData.Observaciones);

                if (popup.ShowWindowDialog(wait) == true)
                {
                    string observaciones = (string)popup.GetFieldValue(IPoint.Commons.UI.Properties.Labels.FacturaSelection_Observaciones);
                    Facade.ModificarObservacionesFactura(facturaSelectioData.GetSelectionEntityID(), observaciones);
                    facturaSelectioData.Observaciones = observaciones;
                    this.EntitySelectionControl.GridData.RefreshData();
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void RechazarEFactura(FacturaSelectionData facturaSelectioData)
        {
            try
            {
                Facade.RechazarEFactura(facturaSelectioData.GetSelectionEntityID());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Evento de envío de la factura por mail
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendFacturaMail_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    FacturaSelectionData facturaSelectioData;
                    facturaSelectioData = GridControlHelper.GetFocusedItem<FacturaSelectionData>(this.EntitySelectionControl.GridData);
                    if (facturaSelectioData == null) return;
                    // Se cargan los datos de la factura
                    facturaSelectioData = Facade.GetFactura(facturaSelectioData.GetSelectionEntityID());
                    SendFacturaPorMail(facturaSelectioData, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Evento de Cambio de tipo de autorizacion en MP voucher de factura
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeVoucherTipoAut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = new WaitCursorHelper(this))
                {
                    FacturaSelectionData focused = GridControlHelper.GetFocusedItem<FacturaSelectionData>(this.EntitySelectionControl.GridData);
                    if (focused == null) return;

                    long id = (long)(sender as Button).Tag;
                    var mediopagoSelect = focused.AllMediosPago.Where(x => x.ID == id).FirstOrDefault();
                    if (mediopagoSelect == null) return;
                    if (mediopagoSelect.TarjetaCreditoAutorizacionExterna != true) return;

                    var sucursal = Sucursales.Where(x => x.IDSucursal == focused.IDSucursal).FirstOrDefault();
                    if (sucursal == null) return;
                    MessageInputPopup popup = new MessageInputPopup(Properties.Labels.FacturaSelection_ChangeTipoAutorizacion_Title);

                    string nombreSistemaAutManual = Facade.GetValorParametro(sucursal, ParametrosCodes.NOMBRE_SISTEMA_AUTORIZACION_TC_EXTERNA).GetString();
                    // A blank or missing parameter falls back to the generic label "Sistema
                    // Externo".
                    if (StringUtils.IsNullOrWhiteSpace(nombreSistemaAutManual)) nombreSistemaAutManual = "Sistema Externo";

                    var stackPanel = new DevExpress.Xpf.Core.RadioButtonList() { Style = Application.Current.FindResource("GenericRadioButtonList") as Style };
                    // Each option starts selected according to the current flag: false selects the
                    // external system and true selects the manual voucher.
                    var listboxitem1 = new ListBoxItem() { Name = "Aut_Externa", Content = nombreSistemaAutManual, IsSelected = mediopagoSelect.TarjetaCreditoAutorizacionManual == false };
                    stackPanel.Items.Add(listboxitem1);
                    var listboxitem2 = new ListBoxItem() { Name = "Vou_Manual", Content = Properties.Labels.FacturaSelection_ChangeTipoAutorizacion_VoucherManual, IsSelected = mediopagoSelect.TarjetaCreditoAutorizacionManual == true };
                    stackPanel.Items.Add(listboxitem2);
                    popup.AddCustomField(EntitiesFields.Property_Tipo, null, true, new UserControl() { Content = stackPanel });
                    if (popup.ShowWindowDialog(wait) == true)
                    {
                        // The flag is the opposite of the external option, so choosing the manual
                        // voucher stores true.
                        mediopagoSelect.TarjetaCreditoAutorizacionManual = !listboxitem1.IsSelected;
                        // Save
                        (Facade as ServerFacade).ChangeTipoAutorizacionTCExterna(focused, mediopagoSelect, mediopagoSelect.TarjetaCreditoAutorizacionManual.Value);
                        this.GridDetailPagos.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #region Arqueo

        /// <summary>
        /// Opens the cash-opening search for the invoice's whole day, branch and collecting cash
        /// box. The branch must be in Sucursales; otherwise sucursal.ID throws and the catch block
        /// reports it.
        /// </summary>
        private void ShowArqueo_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = new WaitCursorHelper(this))
                {
                    FacturaSelectionData focused = GridControlHelper.GetFocusedItem<FacturaSelectionData>(this.EntitySelectionControl.GridData);
                    if (focused == null) return;
                    
                    var sucursal = Sucursales.Where(x => x.IDSucursal == focused.IDSucursal).FirstOrDefault();
                    var casoUso = ArqueoSelection.GetInstance(this.App,
                                                            DateTimeUtil.GetDateFloor(focused.FechaDocumento),
                                                            DateTimeUtil.GetDateCeiling(focused.FechaDocumento),
                                                            sucursal.ID,
                                                            focused.IDCajaAcumula);

                    casoUso.ShowPopup(this.ContainerWindow, wait);

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        /// <summary>
        /// Changes one due date of a credit invoice. The invoice comes from MainGrid's focused row
        /// and the due date from the detail grid. The detail grid must be showing due dates; any
        /// other row type makes the cast throw, which the catch block reports.
        /// </summary>
        private void CambiarVencimiento_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    object focusedRow = this.MainGrid.GetFocusedRow();
                    if ((focusedRow as FacturaSelectionData).EsContado)
                    {
                        MessageHandler.ShowInformationMessage(this.ContainerWindow, Properties.Labels.FacturaSelection_ModificarVtoSoloCredito, wait);
                        return;
                    }

                    FacturaVencimientoSelectionData vencimiento = (FacturaVencimientoSelectionData)GridDetailPagos.GetFocusedRow();
                    if (vencimiento == null) return;
                    MessageInputPopup popup = new MessageInputPopup(Properties.Labels.CancelacionVales_CambiarVencimiento);
                    popup.AddLabel(Properties.Labels.CancelacionVales_CambiarVencimiento, "", "");
                    popup.AddDateField(Properties.Labels.CancelacionVales_Fecha, "", true, null, vencimiento.FechaVencimiento);


                    bool? dialogResult = popup.ShowWindowDialog(wait);
                    if (dialogResult == true)
                    {
                        // Se verifica que la factura no este atrazada en un vencimiento posterior
                        DateTime nuevoVencimiento = (DateTime)popup.GetFieldValue(Properties.Labels.CancelacionVales_Fecha);
                        // Only later instalments are checked. Take instalments 1 on 10/05, 2 on
                        // 10/06 and 3 on 10/07. Moving instalment 1 to 15/06 is refused, because
                        // instalment 2 falls on or before it. Moving instalment 2 to 05/07 is
                        // allowed, because instalment 3 is later.
                        if ((focusedRow as FacturaSelectionData).Vencimientos.Where(x => x.FechaVencimiento <= nuevoVencimiento && x.Cuota > vencimiento.Cuota && x.ID != vencimiento.ID).Any())
                        {
                            MessageHandler.ShowInformationMessage(this.ContainerWindow, Properties.Labels.FacturaSelection_ModificarFechaVto, wait);
                            return;
                        }
                        // The facade is called first, and the row is updated only after it
                        // returns.
                        Facade.CambiarVencimientoFactura(new EntityID<FacturaVencimiento>(vencimiento.ID), nuevoVencimiento);
                        vencimiento.FechaVencimiento = nuevoVencimiento;
                        this.GridDetailPagos.RefreshData();
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ExportFacturaCSV_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    FacturaSelectionData facturaSelectioData;
                    facturaSelectioData = GridControlHelper.GetFocusedItem<FacturaSelectionData>(this.EntitySelectionControl.GridData);
                    if (facturaSelectioData == null) return;

                    ExportFacturaCSV(facturaSelectioData, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// Writes one row per invoice line with SKU and quantity, separated by ";". The dialog
        /// suggests "Lineas_Factura_" plus the invoice ID. Cancelling writes nothing.
        /// </summary>
        private void ExportFacturaCSV(FacturaSelectionData facturaSelection, WaitCursorHelper wait)
        {
            try
            {
                string path = null;
                var data = facturaSelection.Lineas.Select(x => new Tuple<string, double>(x.CodigoSKU, x.Cantidad)).ToList();
                string fileName = "Lineas_Factura_" + facturaSelection.ID.ToString();

                var save = new System.Windows.Forms.SaveFileDialog();
                save.Filter = "Archivo separado por comas (*.csv)|*.csv";
                save.FileName = fileName;
                System.Windows.Forms.DialogResult save_result = save.ShowDialog();

                if (save_result == System.Windows.Forms.DialogResult.OK)
                {
                    // The chosen path is split into folder and name without extension because
                    // CSVHelper takes them separately.
                    fileName = System.IO.Path.GetFileNameWithoutExtension(save.FileName);
                    path = System.IO.Path.GetDirectoryName(save.FileName);
                    CSVHelper.WriteCSV<Tuple<string, double>>(data, path, fileName, ";", false);
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Metodos auxiliares
        /// <summary>
        /// With more than one currency in the results, the grid groups by currency and drops the
        /// grand total of TotalFinalIVAIncConSigno, since amounts in different currencies cannot be
        /// added. With one currency or an empty result, grouping is removed and the sum total is
        /// added if missing.
        /// </summary>
        private void SetMonedaColumnVisibility(List<FacturaSelectionData> result)
        {
            if (base.SelectionControl.GridData == null) return;

            var prop = "TotalFinalIVAIncConSigno";
            var moneda = "Moneda";

            bool containsMoreThanOneMoneda = result.Select(x => x.IDMoneda).Distinct().Count() > 1;

            // Se agrupa por moneda solo si hay más de una moneda
            base.SelectionControl.GridData.Columns[moneda].GroupIndex = (containsMoreThanOneMoneda) ? 0 : -1;

            GridSummaryItem totalSumItem = null;
            // Looks for an existing total on the amount field so it is neither added twice nor
            // removed when absent.
            foreach (GridSummaryItem item in base.SelectionControl.GridData.TotalSummary)
            {
                if (item.FieldName == prop)
                {
                    totalSumItem = item;
                    break;
                }
            }

            if (containsMoreThanOneMoneda && totalSumItem != null)
                base.SelectionControl.GridData.TotalSummary.Remove(totalSumItem);

            if (!containsMoreThanOneMoneda && totalSumItem == null)
            {
                totalSumItem = new GridSummaryItem
                {
                    FieldName = prop,
                    SummaryType = DevExpress.Data.SummaryItemType.Sum,
                    ShowInColumn = prop,
                    DisplayFormat = "{0:0,0.00}"
                };
                base.SelectionControl.GridData.TotalSummary.Add(totalSumItem);
            }

        }
        /// <summary>
        /// Shows the TextoLote column in the lines grid when the lot filter is filled or any
        /// returned line carries lot text, and hides it otherwise. The lines grid must already be
        /// loaded.
        /// </summary>
        private void SetLoteColumnVisibility(List<FacturaSelectionData> result)
        {
            if (gridDetalle == null) throw new ErrorDeProgramacionException("La Grilla detalle de Factura no deberia ser nula!!!");

            bool hayLoteEnFiltro = !StringUtils.IsNullOrWhiteSpace(this.NumeroSerie_Lote);
            bool hayLoteEnGrilla = result.SelectMany((f) => f.Lineas, (f, l) => new { f, l }).Where((a) => !StringUtils.IsNullOrWhiteSpace(a.l.TextoLote)).Select(a => a.l).Any();
            if (hayLoteEnFiltro || hayLoteEnGrilla)
            {
                gridDetalle.Columns["TextoLote"].Visible = true;
            }
            else
            {
                gridDetalle.Columns["TextoLote"].Visible = false;
            }
        }
        /// <summary>
        /// The CFE state and type columns are visible only when at least one returned invoice has
        /// CFEData. An empty result hides them.
        /// </summary>
        private void SetCFEVisibility(List<FacturaSelectionData> result)
        {
            if (base.SelectionControl.GridData == null) return;

            var containsOneCFE = result.Exists(x => x.CFEData != null);
            var estadoCFE = "CFEData.EstadoCFEDescripcion";
            var tipoCFE = "CFEData.TipoCFEDescripcion";

            base.SelectionControl.GridData.Columns[estadoCFE].Visible = containsOneCFE;
            base.SelectionControl.GridData.Columns[tipoCFE].Visible = containsOneCFE;
        }
        /// <summary>
        /// Presets the invoice ID filter and runs the search at once.
        /// </summary>
        public void SetFactura(EntityID<Factura> idFactura)
        {
            FacturaID = (int?)idFactura.ID;
            RaisePropertyChanged<FacturaSelection>(this, x => FacturaID);

            ExecuteSearch(null, false);
        }

        public void SetAperturaCaja(EntityID<ArqueoCaja> idAqueo)
        {
            AperturaCajaID = (int?)idAqueo.ID;
            RaisePropertyChanged<FacturaSelection>(this, x => AperturaCajaID);

            ExecuteSearch(null, false);
        }
        /// <summary>
        /// The MinValue date tells GetFilteredItems to search this customer's whole history. If the
        /// customer passed in is null, that becomes a 15-day window ending at FechaHasta.
        /// </summary>
        public void SetCliente(Cliente cliente)
        {
            ClienteACargarPorConstructor = cliente;
            FechaDesde = DateTime.MinValue;
            ExecuteSearch(null, false);
        }

        /// <summary>
        /// Shows the pending and paid amount columns when any invoice has an ImportePendiente,
        /// meaning at least one credit sale. Without one, it removes the pending-amount group
        /// summary. An empty result returns before anything changes, so the columns keep their
        /// previous state.
        /// </summary>
        private void SetFacturasCreditoVisibility(List<FacturaSelectionData> result)
        {
            if (base.SelectionControl.GridData == null) return;

            var pendiente = "ImportePendienteConSigno";
            var pago = "ImportePagoConSigno";

            if (!result.Any()) return;

            bool contieneAlgunaCredito = result.Any(x => x.ImportePendiente != null);
            base.SelectionControl.GridData.Columns[pendiente].Visible = contieneAlgunaCredito;
            base.SelectionControl.GridData.Columns[pago].Visible = contieneAlgunaCredito;

            GridSummaryItem totalSumItem = null;
            foreach (GridSummaryItem item in base.SelectionControl.GridData.GroupSummary)
            {
                if (item.FieldName == pendiente)
                {
                    totalSumItem = item;
                    break;
                }
            }

            if (!contieneAlgunaCredito && totalSumItem != null)
                base.SelectionControl.GridData.GroupSummary.Remove(totalSumItem);
        }

        /// <summary>
        /// Gathers defaults: the customer's e-mail, a body text from the branch or company
        /// parameter, and report layouts. It shows a popup, then builds the attachments and sends
        /// the mail asynchronously. The PDF is always generated. ADJUNTOS_INCRUSTADOS set to
        /// PdfAdjuntos attaches it; any other value, or no parameter, embeds an HTML export with
        /// its images instead.
        /// </summary>
        private void SendFacturaPorMail(FacturaSelectionData facturaSelectioData, WaitCursorHelper wait)
        {
            try
            {
                string mailcliente = "";
                if (facturaSelectioData.IDCliente.HasValue)
                {
                    mailcliente = Facade.GetMailCliente(facturaSelectioData.IDCliente.Value);

                }

                var sucursal = this.Sucursales.FirstOrDefault(x => x.ID == facturaSelectioData.IDSucursal);
                var parametros = Facade.GetParametros(null, ParametrosCodes.TEXTO_ENVIO_FACTURA_POR_MAIL, ParametrosCodes.ADJUNTOS_INCRUSTADOS);
                // Falls back to the company when the invoice's branch is not in Sucursales. A
                // missing parameter value gives an empty body.
                var textmail = Facade.GetValorParametro(sucursal ?? this.ISessionManager.Empresa as ISTEntity, ParametrosCodes.TEXTO_ENVIO_FACTURA_POR_MAIL, true, parametros)?.GetString() ?? "";

                var datasource = Facade.GetAllReprteLayout(null, this.ReportType);
                // CFE layouts are offered only for invoices that have CFE data.
                if (facturaSelectioData.CFEData != null) datasource.AddRange(Facade.GetAllReprteLayout(null, TipoReporte.FacturaCFE, forceDefaulReportIfNotFound: true));

                MessageInputPopup popup = new MessageInputPopup(IPoint.Commons.UI.Properties.Labels.FacturaSelection_EnviarFacturaPorMailPopup_Title);
                popup.AddTextField(EntitiesFields.Property_Email, IPoint.Commons.UI.Properties.Labels.FacturaSelection_CorreoDestinatario_ToolTip, true, null, (string)null, mailcliente);
                popup.AddTextField(IPoint.Commons.UI.Properties.Labels.FacturaSelection_EmailCopia, IPoint.Commons.UI.Properties.Labels.FacturaSelection_CorreoDestinatario_ToolTip, false);
                popup.AddComboField(EntitiesFields.Entity_ReporteLayout, null, true, datasource, "Nombre", null);
                // The default subject starts with "Nota de Crédito" for return document types and
                // "Factura" otherwise, followed by "Generada - " and the company name.
                popup.AddTextField(IPoint.Commons.UI.Properties.Labels.FacturaSelection_AsuntoCorreo, null, true, null, (string)null, $"{(facturaSelectioData.TipoDocumentoEsDevolucion ? "Nota de Crédito": "Factura")} Generada - {App.SessionManager.Empresa.Nombre}");
                popup.AddDescripcionField(IPoint.Commons.UI.Properties.Labels.FacturaSelection_TextoCorreo, null, false, null, (string)null, textmail);

                if (popup.ShowWindowDialog(wait) == true)
                {
                    bool copiarMail = true;
                    string mailDestino = (string)popup.GetFieldValue(EntitiesFields.Property_Email);
                    string mailDestinoCopia = (string)popup.GetFieldValue(IPoint.Commons.UI.Properties.Labels.FacturaSelection_EmailCopia);
                    IReporteLayout selectedReport = popup.GetFieldValue(EntitiesFields.Entity_ReporteLayout) as IReporteLayout;
                    string mailAsunto = (string)popup.GetFieldValue(IPoint.Commons.UI.Properties.Labels.FacturaSelection_AsuntoCorreo);
                    string mailTexto = (string)popup.GetFieldValue(IPoint.Commons.UI.Properties.Labels.FacturaSelection_TextoCorreo);

                    string filePath = GeneratePDFFactura(facturaSelectioData, selectedReport);
                    List<string> archivos = new List<string>();

                    var paramIncrustado = this.Facade.GetValorParametro(sucursal, ParametrosCodes.ADJUNTOS_INCRUSTADOS, true, parametros);
                    string html = "";
                    if (paramIncrustado != null && paramIncrustado.GetLOV().Codigo == ParametrosValues.ADJUNTOS_INCRUSTADOS_PdfAdjuntos)
                    {
                        archivos.Add(filePath);
                        html = "";
                    }
                    else
                    {
                        // In HTML mode, the export's image files become the attachments and the
                        // HTML becomes part of the body.
                        var gHtml = GenerateHTMLFactura(facturaSelectioData, selectedReport);
                        archivos = gHtml.Item2;
                        html = gHtml.Item1;
                    }
                    if (filePath == null) return;

                    // The destination and the optional copy are joined with a semicolon. A blank
                    // copy leaves the destination alone.
                    string mailBcc = mailDestino + (string.IsNullOrWhiteSpace(mailDestinoCopia) ? "" : ";" + mailDestinoCopia);
                    MailConfig mailConfig = PrincipalBase.MailConfiguration;
                    // The user's text comes first, then a newline and the HTML, which is empty in
                    // PDF mode.
                    var texto = mailTexto + '\n' + html;
                    MailUtils.SendMailWithMultipleAttachments(mailConfig, mailBcc, mailAsunto, texto, copiarMail, archivos, new MailUtils.AsyncMailSendCompleted(SendMailCompleted));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        private void SendMailCompleted(System.ComponentModel.AsyncCompletedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Genera el PDF de la factura con el layout de reporte seleccionado y devuelve la ruta del archivo
        /// </summary>
        /// <param name="facturaSelectioData"></param>
        /// <param name="selectedReport"></param>
        private string GeneratePDFFactura(FacturaSelectionData facturaSelectioData, IReporteLayout selectedReport)
        {
            var reportes = ReportHelper.GetXtraReport(selectedReport);
            if (reportes != null)
            {
                string filepath = Path.Combine(ApplicationHelper.GetMailsToSendFolder(), FileNamePrefix + StringUtils.FormatString("{0}_{1}", facturaSelectioData.ID, DateTime.Now.Millisecond.ToString() + ".pdf"));

                reportes.DataSource = new List<object>() { facturaSelectioData };
                reportes.CreateDocument();
                reportes.ExportToPdf(filepath);
                return filepath;
            }
            else throw new ErrorDeProgramacionException("Report es null");
        }

        /// <summary>
        /// Shared by the PDF and HTML export file names.
        /// </summary>
        const string FileNamePrefix = "Factura_";
        /// <summary>
        /// Genera el html de la factura ya modificada para ser insertada en el diseño del mail con sus archivos adjuntos.
        /// </summary>
        public static Tuple<string, List<string>, string> GenerateHTMLFactura(FacturaSelectionData facturaData, IReporteLayout selectedReport)
        {
            var reportes = ReportHelper.GetXtraReport(selectedReport);
            if (reportes != null)
            {
                try
                {
                    string basefilepath = Path.Combine(ApplicationHelper.GetMailsToSendFolder(), FileNamePrefix + StringUtils.FormatString("{0}_{1}", facturaData.ID, DateTime.Now.Millisecond));
                    string filepath = basefilepath + ".html";

                    reportes.DataSource = new List<object>() { facturaData };
                    reportes.CreateDocument();
                    reportes.ExportToHtml(filepath);

                    // Se obtiene del String el HTML de la factura
                    var html = File.ReadAllText(filepath);

                    // Se obtienen los archivos relacionados con el html
                    string relatedFilesFolder = basefilepath + "_files";
                    List<string> relatedFilesPath = new List<string>();
                    if (Directory.Exists(relatedFilesFolder))
                    {
                        relatedFilesPath = new List<string>(Directory.GetFiles(relatedFilesFolder));
                    }
                    // The same file list is both rewritten into the HTML and returned as
                    // attachments, so each cid name matches an attached file name.
                    var fixedHtml = FixHtmlImageForMail(html, relatedFilesPath, relatedFilesFolder);
                    return new Tuple<string, List<string>, string>(fixedHtml, relatedFilesPath, relatedFilesFolder);
                }
                catch (Exception ex) { throw ex; }
            }
            else throw new ErrorDeProgramacionException("Report es null");
        }

        /// <summary>
        /// For each attachment's full path, it takes the file name and its parent folder name, and
        /// replaces "folder/name" in the HTML with "cid:name". For example,
        /// ...\Factura_125_37_files\img1.png turns "Factura_125_37_files/img1.png" into
        /// "cid:img1.png". Paths are split on backslashes, so each one needs at least a folder and
        /// a file part.
        /// </summary>
        public static string FixHtmlImageForMail(string htmlText, List<string> attachments , string filepath)
        {
            // Reemplazo las imagenes src por cid en el html
            string html = htmlText;
            foreach (var adj in attachments)
            {
                var paths = adj.Split('\\');
                var name = paths[paths.Length - 1];
                var sourceDir = paths[paths.Length - 2];
                html = html.Replace(sourceDir + "/" + name, "cid:" + name);
            }
            return html;
        }
        #endregion

        /// <summary>
        /// Creates a view-only instance through the protected constructor. Selecting a row does not
        /// open its view, the window is forced to close, and the remove button is hidden.
        /// </summary>
        public static FacturaSelection GetInstanceForViewFacturas(IIPointApp app)
        {
            FacturaSelection selection = new FacturaSelection(app, SelectionType.ViewSelection);

            selection.DoViewOnSelect = false;
            selection.ForceClose = true;
            selection.ShowRemoveButton = false;

            return selection;
        }

        #region Selector de Lineas
        /// <summary>
        /// Switches the lines grid to lines grouped by product. The binding path is resolved
        /// against the grid's DataContext, so the lines always follow the current row.
        /// </summary>
        private void ChkBox_Checked(object sender, RoutedEventArgs e)
        {
            if (gridDetalle == null) return;            
            gridDetalle.SetBinding(GridControl.ItemsSourceProperty, "DataContext.LineasRealesAgrupadasPorProducto");
            gridDetalle.RefreshData();
        }

        /// <summary>
        /// Switches back to the ungrouped real lines.
        /// </summary>
        private void ChkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (gridDetalle == null) return;
            gridDetalle.SetBinding(GridControl.ItemsSourceProperty, "DataContext.LineasReales");
            gridDetalle.RefreshData();
        }

        private void GridControl_Loaded(object sender, RoutedEventArgs e)
        {
            gridDetalle = sender as GridControl;
        }
        #endregion

        /// <summary>
        /// Runs before the row context menu opens, to show only the actions that apply. Reject is
        /// shown only for CFE invoices in Autorizado or Enviado state, and reassign only for
        /// suspended invoices. The menu items are found by their label text, and First throws if a
        /// label is missing.
        /// </summary>
        private void EntitySelectionControl_PreviewMouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var selectionControl = e.Source as EntitySelection;
            if (selectionControl == null) return;

            var fact = GridControlHelper.GetFocusedItem<FacturaSelectionData>(this.EntitySelectionControl.GridData);
            if (fact == null) return;

            var rowCellMenu = selectionControl.RowCellMenuCustomizations.Cast<CustomBarItem>().ToList();

            var rechazarEfact = rowCellMenu.Where(x => x.Item.Content.Equals(IPoint.Commons.UI.Properties.Labels.FacturaSelection_RechazarEFactura)).First();
            rechazarEfact.Item.IsVisible = (fact.CFEData != null) 
                ? fact.CFEData.Estado == EstadoCFE.Autorizado ||
                  fact.CFEData.Estado == EstadoCFE.Enviado
                : false;

            var reasignarSucursal = rowCellMenu.Where(x => x.Item.Content.Equals(IPoint.Commons.UI.Properties.Labels.FacturaSelection_ReAsignarSucursalFacturaSusp)).First();
            reasignarSucursal.Item.IsVisible = fact.Suspendida;
        }

        /// <summary>
        /// Works on SelectedItem. The current channel, matched by name, is preselected. The chosen
        /// channel's name is stored on the row, saved through the facade, and the grid is
        /// refreshed. The literal "Canal Venta" is both the field key and the lookup key.
        /// </summary>
        private void ModificarCanalVenta_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    FacturaSelectionData facturaSelectioData;
                    facturaSelectioData = this.SelectedItem as FacturaSelectionData;
                    MessageInputPopup popup = new MessageInputPopup(IPoint.Commons.UI.Properties.Labels.FacturaSelection_ModificarCanalVenta);
                    var listadoCanalVenta = Facade.GetCanalVenta();
                    popup.AddComboField("Canal Venta", null, true, listadoCanalVenta, "Nombre", listadoCanalVenta.Where(x => x.Nombre.Equals(facturaSelectioData.CanalVenta)).FirstOrDefault());

                    if (popup.ShowWindowDialog(wait) == true)
                    {
                        facturaSelectioData.CanalVenta = (popup.GetFieldValue("Canal Venta") as CanalVenta).Nombre;
                        Facade.SetFacturaCanalVenta(facturaSelectioData.ID, facturaSelectioData.CanalVenta);
                        this.RefreshGridData();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ModificarPeridoFacturacion_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    FacturaSelectionData facturaSelectioData;
                    facturaSelectioData = this.SelectedItem as FacturaSelectionData;
                    MessageInputPopup popup = new MessageInputPopup(IPoint.Commons.UI.Properties.Labels.FacturaSelection_ModificarCanalVenta);
                    // Starts from the current billing period, or the document date when none is
                    // set.
                    popup.AddDateField(EntitiesFields.Factura_PeriodoFacturacion, null, true, null, facturaSelectioData.PeriodoFacturacion ?? facturaSelectioData.FechaDocumento);

                    if (popup.ShowWindowDialog(wait) == true)
                    {
                        facturaSelectioData.PeriodoFacturacion = (DateTime)popup.GetFieldValue(EntitiesFields.Factura_PeriodoFacturacion);
                        Facade.SetFacturaPeriodoFacturacion(facturaSelectioData.ID, facturaSelectioData.PeriodoFacturacion.Value);
                        this.RefreshGridData();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Requires an authorisation for the seller-change security function first. The granted
        /// authorisation is saved before the seller is chosen, so it is recorded even if the seller
        /// picker is then cancelled. The chosen user is loaded by ID and assigned through the
        /// facade, and the row's seller name is updated.
        /// </summary>
        private void ModificarVendedor_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    FacturaSelectionData facturaSelectioData = (this.SelectedItem as FacturaSelectionData);

                    AutorizacionWindow aw = new AutorizacionWindow(App, ContainerWindow, typeof(Factura), facturaSelectioData.ID, IPoint.Commons.UI.Properties.Labels.FacturaSeleccion_Autorizacion_Modificar_Vendedor,
                        IPoint.Commons.UI.Properties.Labels.Facturacion_AutorizacionModificarVendedor_Denegada, null, null, true,
                        FuncionesSeguridadCodes.MODIFICAR_VENDEDOR_FACT_FINALIZADAS);

                    if (aw.ShowWindowDialog(wait) == true)
                        Facade.SaveAutorizacion(aw.Autorizacion);
                    else
                        return;

                    var vendedorSelection = VendedorSelectionWindow.GetSingle(App, wait, false);
                    if (vendedorSelection.ShowPopup(System.Windows.Application.Current.MainWindow, wait))
                    {
                        var vendedorId = vendedorSelection.SelectedItem.GetSelectionEntityID();
                        Usuario vendedor = Facade.GetObjectByID<Usuario>(vendedorId.ID, null, true);
                        Facade.ModificarVendedor(facturaSelectioData.GetSelectionEntityID(), vendedor);
                        facturaSelectioData.VendedorNombreUsuario = vendedor.NombreUsuario;
                        this.RefreshGridData();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Requires the invoice to have a customer; otherwise a BusinessException goes to the catch
        /// block. The order number comes from Dato5 when it is filled, otherwise the user types it.
        /// The invoice's branch is listed first among pickup branches. Cancelling or leaving the
        /// order type empty stops before the facade call.
        /// </summary>
        private void AgregarFacturaAOMS_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    FacturaSelectionData facturaSelectioData = (this.SelectedItem as FacturaSelectionData);
                    var factura = this.Facade.GetEmptyObjectByID<Factura>(facturaSelectioData.ID);
                    if (factura == null) return;
                    if (!factura.IDCliente.HasValue)
                    {
                        throw new BusinessException("La factura no tiene un cliente asociado", ExceptionType.ParameterError);
                    }

                    string nroOrden = null;
                    bool isDelivery = false;

                    MessageInputPopup popup = new MessageInputPopup("Agregar factura a OMS");
                    popup.AddComboField("Tipo de orden", "Tipo de Orden", true, new List<string> { "Pickup", "Delivery" }, "");

                    bool setearNro = false;
                    if (StringUtils.IsNullOrWhiteSpace(factura.Dato5))
                    {
                        popup.AddTextField("Número de Orden", "Numero de Orden", true);
                        setearNro = true;
                    }
                    else
                    {
                        nroOrden = factura.Dato5;
                    }
                    var sucursales = Facade.GetSucursalesByFilters(null, null, null, false);
                    // Ordering by "ID differs" puts false first, so the invoice's own branch comes
                    // first. For example, branch 3 among 1, 2, 3 gives 3, 1, 2, with the rest
                    // keeping their order.
                    sucursales = sucursales.OrderBy(x => x.ID != factura.IDSucursalFactura).ToList();
                    popup.AddComboField("Sucursal de Retiro", "Sucursal de Retiro", true, sucursales, "Nombre");

                    if (popup.ShowWindowDialog(wait) == true)
                    {
                        if (setearNro)
                        {
                            nroOrden = popup.GetFieldValue("Número de Orden") as string;
                        }

                        var tipoOrdenStr = popup.GetFieldValue("Tipo de orden") as string;
                        if (tipoOrdenStr == null) return;
                        // Only "Delivery" counts as delivery; "Pickup" leaves it false.
                        isDelivery = tipoOrdenStr == "Delivery";
                    }
                    else
                    {
                        return;
                    }
                    var sucursal = popup.GetFieldValue("Sucursal de Retiro") as SucursalSelectionData;
                    Facade.AddFacturaToOMS(facturaSelectioData.GetSelectionEntityID(), nroOrden, isDelivery, sucursal.GetSelectionEntityID());
                    MessageHandler.ShowInformationMessage(this.ContainerWindow, "Se agregó la orden con éxito",wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// One cash-box filter choice: a POS with its collecting cash box, or a cash box alone, or
        /// a POS alone. GetFilteredItems passes both parts to the search.
        /// </summary>
        public class CajaPOSItem
        {
            public Caja Caja { get; set; }
            public POS Pos { get; set; }

            /// <summary>
            /// Shows "cash box / POS number" when both are set, otherwise whichever one is present.
            /// Items built by CmbSucursales_SelectedIndexChanged always have at least one of them.
            /// </summary>
            public override string ToString()
            {
                if (Caja != null && Pos != null) return Caja.NombreCaja + " / " + Pos.Numero.ToString();
                else if (Caja != null) return Caja.NombreCaja;
                else return Pos.Numero.ToString();
            }
        }
    }
}
