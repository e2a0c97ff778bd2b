/*
 * Edits a Sucursal entity inside the shared EntityEditForm workflow. The constructor loads the
 * zone, company, currency and client-document-type lookups and adds one read-only fixed-fund
 * column per currency to the cash-box grid. Each time a new Actual is set, OnActualSetted starts
 * change tracking on the child collections, loads the stock limits between Sucursales and places a
 * map pin from any stored coordinates. The grid and toolbar handlers edit those tracked
 * collections in memory and mark the form modified. SaveEntity geocodes the address when no
 * latitude is stored, rejects price lists not active for replication, and sends the entity plus
 * both stock-limit collections to the ServerFacade.
 */
using DevExpress.Xpf.Core;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Configuracion;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Map;

namespace BeldeVik.Ediciones.Sucursales
{
    public partial class SucursalEdit : EntityEditForm<IPoint.Entities.Sucursal>
    {

        /// <summary>
        /// Guards AddDatoXFields so the extra DatoX fields are added to LayCtrlOtrasProp once, even
        /// though the layout's Loaded event can fire again when the control is reloaded.
        /// </summary>
        private bool DatoXLoaded = false;

        // Listas para Combobox
        public List<Zona> ZonaLookup { get; set; }
        /// <summary>
        /// Loaded once in the constructor and not refreshed when another Sucursal is opened in the
        /// same form.
        /// </summary>
        public List<Empresa> EmpresaLookup { get; set; }
        /// <summary>
        /// Sorted by Nombre. It feeds the MonedaLookup resource, the per-currency columns of
        /// GrdCajas, the funds created for a new Caja and the default currency of a new POS.
        /// </summary>
        public List<Moneda> MonedaLookup { get; set; }
        /// <summary>
        /// Only document types of type COMPROBANTE_CLIENTE_NORMAL, sorted by Nombre.
        /// POSs_InitNewRow uses the first entry as the default for a new POS.
        /// </summary>
        public List<TipoDocumento> TipoDocumentoLookup { get; set; }
        /// <summary>
        /// Unlike the other lookups, this one is reloaded in OnActualSetted, because it depends on
        /// which Sucursal is being edited.
        /// </summary>
        public List<Deposito> DepositoFacturacionLookup { get; set; }
        /// <summary>
        /// Holds the pushpins drawn on the map. The address search and the double-click handler
        /// clear it before adding their pin, so each of them leaves a single marker.
        /// </summary>
        public MapItemStorage objetosMapa { get; set; }
        /// <summary>
        /// Zoom level applied every time the map is centred on the Sucursal's pin.
        /// </summary>
        const int ZOOM_MAPA = 14;
        /// <summary>
        /// Lookups are read before InitializeComponent, while the CollectionViewSource resources
        /// can only be assigned afterwards, because those resources are created from the XAML.
        /// </summary>
        public SucursalEdit(IIPointApp app)
            : base(app)
        {
            // SaveEntity, DeleteEntity, NewDeposito and LoadStockEntreSucursales all cast Facade
            // to ServerFacade. Failing here stops the form from being built with a facade that
            // those casts could not use.
            if (Facade is ServerFacade == false)
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade") { };
            CanDelete = true;
            ZonaLookup = Facade.GetAllObject<Zona>(_QueryHelper);
            EmpresaLookup = Facade.GetAllObject<Empresa>(_QueryHelper);
            MonedaLookup = Facade.GetAllObject<Moneda>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
            TipoDocumentoLookup = Facade.GetAllObject<TipoDocumento>(_QueryHelper).Where(x => x.Tipo == TipoDoc.COMPROBANTE_CLIENTE_NORMAL).OrderBy(x => x.Nombre).ToList();
            
            // Builds the XAML, including the CollectionViewSource resources that receive the
            // document-type and currency lists just below.
            InitializeComponent();

            (Resources["TipoDocumentoLookup"] as CollectionViewSource).Source = TipoDocumentoLookup;
            (Resources["MonedaLookup"] as CollectionViewSource).Source = MonedaLookup;

            // Adds one unbound decimal column per currency. For example, a currency with Codigo
            // "X" produces the field FondoFijo_X and the column ColFondoFijo_X. The Moneda is
            // stored in Tag so that GrdCajas_CustomUnboundColumnData can find the matching
            // CajaFondoFijo, because the field name matches no property of Caja.
            foreach (var moneda in MonedaLookup)
            {
                DevExpress.Xpf.Grid.GridColumn gc = new DevExpress.Xpf.Grid.GridColumn();
                gc.FieldName = "FondoFijo_" + moneda.Codigo;
                gc.Name = "ColFondoFijo_" + moneda.Codigo;
                gc.Header = EntitiesFields.Property_FondoFijoCaja + " " + moneda.Simbolo;
                gc.MinWidth = 10;
                gc.Width = 100;
                gc.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
                gc.UnboundType = DevExpress.Data.UnboundColumnType.Decimal;
                gc.Tag = moneda;
                GrdCajas.Columns.Add(gc);
            }

            objetosMapa = new MapItemStorage();
        }

        #region EntityEditForm Implementation

        /// <summary>
        /// Loads the entity for the given id through the facade, using the form's shared query
        /// helper.
        /// </summary>
        protected override IPoint.Entities.Sucursal RetrieveSelectedEntity(long id)
        {
            return Facade.GetSucursal(id, _QueryHelper);
        }

        /// <summary>
        /// Runs whenever the edited entity changes. The base implementation runs first, then
        /// tracking, tab visibility, stock limits, map pin and deposit lookup are set up for the
        /// new Actual.
        /// </summary>
        protected override void OnActualSetted(WaitCursorHelper wait)
        {
            base.OnActualSetted(wait);
            TabExEmpleados.Visibility = Visibility.Collapsed; 
            if (Actual != null)
            {
                // Tracking is started on each navigation collection the form edits, so the
                // additions and removals made by the grid handlers are recorded for SaveSucursal.
                Actual.StartTrackings(x => x.Direccion, x => x.Datos, x => x.EmpleadosFijos, x => x.EmpleadosVar, x => x.ListasPrecios,
                                          x => x.Cajas, x => x.POSs
                                          );
                // The CostosFijos of each SucursalDatos and the FondosFijos of each Caja are
                // nested one level deeper, so their tracking is started row by row for the rows
                // that exist at this moment.
                Actual.Datos.ToList().ForEach(x => x.CostosFijos.StartCollectionTrackings());
                Actual.Cajas.ToList().ForEach(x => x.FondosFijos.StartCollectionTrackings());
                // The employee-exceptions tab is shown only for a Sucursal that already exists.
                // For a new one it stays collapsed, as set above.
                TabExEmpleados.Visibility = Actual.IsNewEntity() ? Visibility.Collapsed : Visibility.Visible;

                if (!Actual.IsNewEntity())
                {
                    // Stock limits are loaded only for saved entities. For a new entity
                    // MiDisponible and SucursalesDisponible stay as they were, which is null until
                    // a saved Sucursal is loaded.
                    LoadStockEntreSucursales();

                    // A pin is placed only when both coordinates are stored. The decimal values
                    // are converted to double because GeoPoint takes doubles.
                    if (Actual.UbicacionLatitud.HasValue && Actual.UbicacionLongitud.HasValue)
                    {
                        GeoPoint sucursalPoint = new GeoPoint((double)Actual.UbicacionLatitud.Value,
                                                              (double)Actual.UbicacionLongitud.Value);
                        objetosMapa.Items.Add(new MapPushpin { Location = sucursalPoint, Text = "" });
                        mapUbicacionSucursal.Zoom(ZOOM_MAPA);
                        mapUbicacionSucursal.CenterPoint = sucursalPoint;
                    }
                }

                // Refreshes the billing-deposit choices for this Sucursal and rebinds the resource
                // that the POS grid's combo reads.
                DepositoFacturacionLookup = Facade.GetDepositosSucursal(new EntityID<Sucursal>(Actual.IDSucursal));
                (Resources["DepositoFacturacionLookup"] as CollectionViewSource).Source = DepositoFacturacionLookup;
            }
        }

        /// <summary>
        /// The company combo is editable only when the session has no company. Otherwise NewItem
        /// has already assigned the session's company, and it stays fixed.
        /// </summary>
        protected override void UpdateControlsStatus(WaitCursorHelper wait)
        {
            CmbEmpresa.IsEnabled = App.SessionManager.Empresa == null;
        }

        /// <summary>
        /// Creates a new Sucursal with an empty Direccion, so address bindings and
        /// btnBuscarMapa_Click have an object to read, and sets the session's company, which may be
        /// null.
        /// </summary>
        protected override IPoint.Entities.Sucursal NewItem(WaitCursorHelper wait)
        {
            IPoint.Entities.Sucursal s = new Sucursal
            {
                Direccion = new IPoint.Entities.Direccion()
            };
            s.Empresa = App.SessionManager.Empresa;
            return s;
        }

        /// <summary>
        /// Order matters here. A missing latitude triggers a geocode first. Price lists without
        /// replication then block the save with a BusinessException. Only after that is the entity
        /// sent, together with MiDisponible followed by SucursalesDisponible.
        /// </summary>
        protected override void SaveEntity(WaitCursorHelper wait)
        {
            try
            {
                // Called with a null sender, btnBuscarMapa_Click rethrows on failure instead of
                // showing an error. The empty catch then lets the save continue without
                // coordinates.
                if (!Actual.UbicacionLatitud.HasValue)
                    btnBuscarMapa_Click(null, null);
            }
            catch { }

            // Collects every attached list whose ListaPrecio is not ActiveForReplication. This
            // also catches lists brought in by bCopyFormSucursal_ItemClick, which does not check
            // that flag.
            List<ListaPrecioSucursal> listasSinReplication = Actual.ListasPrecios.ToList().Where(x => !x.ListaPrecio.ActiveForReplication).ToList();

            if (listasSinReplication.Any())
            {
                // The message names the offending lists, joined through Flatten(",").
                throw new BusinessException(string.Format(Labels.SucursaEdit_ListasDePreciosSinEnvioSucursal, listasSinReplication.Flatten(",")),ExceptionType.Error);
            }

            (Facade as ServerFacade).SaveSucursal(Actual, MiDisponible?.Concat(SucursalesDisponible).ToList());
        }

        /// <summary>
        /// Supplies the delete button for the base form to manage. CanDelete is set to true in the
        /// constructor.
        /// </summary>
        protected override Button DeleteButton
        {
            get { return BtnDelete; }
        }

        /// <summary>
        /// An entity that was never saved is not sent to the server, so deleting it only has the
        /// base form's effect.
        /// </summary>
        protected override void DeleteEntity(WaitCursorHelper wait)
        {
            if (!Actual.IsNewEntity())
                (Facade as ServerFacade).DeleteSucursal(Actual.GetEntityID());
        }

        #endregion

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        /// <summary>
        /// MainPanel is the only element offered to the base form for focusing.
        /// </summary>
        protected override List<FrameworkElement> ControlsToFocus
        {
            get { return new List<FrameworkElement> { MainPanel }; }
        }

        /// <summary>
        /// Opens the image maintenance popup in selection mode for the SUCURSAL category. The
        /// chosen image is loaded by ID and set as Actual.Imagen, and RaiseActualChanged refreshes
        /// the bound controls before the form is marked modified.
        /// </summary>
        private void BtnSelectImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    MtoImagenes win = new MtoImagenes(App, true, CategoriaImagen.SUCURSAL, _QueryHelper);
                    if (win.ShowPopup(ContainerWindow, wait))
                    {
                        IPoint.Entities.Imagen img = Facade.GetEmptyObjectByID<Imagen>(win.SelectedItem.ID, _QueryHelper);
                        Actual.Imagen = img;
                        RaiseActualChanged(wait);
                        SetModified(ImgImagen);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Same selection flow as BtnSelectImage_Click, but the chosen image is assigned to
        /// Actual.ImagenReportes.
        /// </summary>
        private void BtnSelectImageDoc_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    MtoImagenes win = new MtoImagenes(App, true, CategoriaImagen.SUCURSAL, _QueryHelper);
                    if (win.ShowPopup(ContainerWindow, wait))
                    {
                        IPoint.Entities.Imagen img = Facade.GetEmptyObjectByID<Imagen>(win.SelectedItem.ID, _QueryHelper);
                        Actual.ImagenReportes = img;
                        RaiseActualChanged(wait);
                        SetModified(ImgImagen);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #region Eventos Grid Costos Fijos

        /// <summary>
        /// Adds a row to the fixed-costs grid. GrdCostos is enabled only while a SucursalDatos is
        /// focused, as set in DatosView_FocusedRowHandleChanged.
        /// </summary>
        private void bNewCosto_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                UIHelper.HandleNewItem(GrdCostos);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Costs belong to the focused SucursalDatos, so removal works on that record's
        /// CostosFijos. It does nothing when no record is focused.
        /// </summary>
        private void bRemoveCosto_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                SucursalDatos current = GrdDatos.GetFocusedItem<SucursalDatos>();
                if (current != null)
                    RemoveFromGrid(GrdCostos, current.CostosFijos, true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #region Eventos Grid Datos

        private void bNewDato_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                UIHelper.HandleNewItem(GrdDatos);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Removes the focused SucursalDatos after up to two confirmations.
        /// </summary>
        private void bRemoveDato_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    SucursalDatos current = GrdDatos.GetFocusedItem<SucursalDatos>();
                    // Read as current == null || (no VigenciaHasta && not confirmed). A record
                    // still open-ended needs confirmation, while one with an end date skips this
                    // prompt.
                    if (current == null || !current.VigenciaHasta.HasValue &&  !MessageHandler.ShowConfirmationMessage(ContainerWindow, Labels.SucursalEdit_ConfirmDeleteDatosVigentes, wait, null, null))
                        return;
                    // A record that still holds fixed costs needs a second confirmation, since its
                    // CostosFijos go away with it.
                    if (current.CostosFijos.Count > 0 && !MessageHandler.ShowConfirmationMessage(ContainerWindow, Labels.SucursalEdit_ConfirmDeleteDatosWithCostos, wait, null, null))
                        return;

                    RemoveFromGrid<SucursalDatos>(GrdDatos, Actual.Datos, true);
                    // When the list becomes empty the grid may not raise a focus change, so the
                    // handler is called directly to disable the buttons and the costs grid.
                    if (!Actual.Datos.Any())
                        DatosView_FocusedRowHandleChanged(null, null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Eventos tables views de los grillados

        private void CostosView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueEventArgs e)
        {
            try
            {
                SetModified(GrdCostos);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void DatosView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueEventArgs e)
        {
            try
            {
                SetModified(GrdDatos);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The remove-cost button is enabled only while a SucursalCostoFijo row has focus.
        /// </summary>
        private void CostosView_FocusedRowHandleChanged(object sender, DevExpress.Xpf.Grid.FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                bRemoveCosto.IsEnabled = GrdCostos.GetFocusedItem<SucursalCostoFijo>() != null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Disables both the remove button and the costs grid when no SucursalDatos is focused. It
        /// then re-evaluates the remove-cost button, because the costs shown change with the
        /// focused record.
        /// </summary>
        private void DatosView_FocusedRowHandleChanged(object sender, DevExpress.Xpf.Grid.FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                SucursalDatos current = GrdDatos.GetFocusedItem<SucursalDatos>();
                bRemoveDato.IsEnabled = GrdCostos.IsEnabled = current != null;
                CostosView_FocusedRowHandleChanged(null,null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Takes the first user matching the code, or returns null. The user is then reloaded by ID
        /// through the query helper, so the full Usuario object is returned rather than the filter
        /// result.
        /// </summary>
        private object SearchSupervisorByCode(string code, WaitCursorHelper wait)
        {
            var usuario = Facade.GetUsuariosByFilters(null, code, null, null).FirstOrDefault();
            if (usuario == null)
                return null;
            return Facade.GetObjectByID<Usuario>(usuario.ID, _QueryHelper);
        }

        /// <summary>
        /// Same result as SearchSupervisorByCode, but the user is picked in the Usuario selection
        /// window. Returns null when the selection is cancelled.
        /// </summary>
        public object SearchSupervisorGridClick(WaitCursorHelper wait)
        {
            var usr = SelectEntity<Usuario>(wait);
            if (usr != null)
                return Facade.GetObjectByID<Usuario>(usr.ID, _QueryHelper);
            else return null;
        }

        //Validaciones de GRID
        private bool ValidatePromedioCantVendedores(DevExpress.Xpf.Grid.GridRowValidationEventArgs e, object v)
        {
            // The three numeric fields of SucursalDatos go through the same UIHelper.ValidateFloat
            // call with identical bounds arguments. Only the field name differs.
            return UIHelper.ValidateFloat(e, v, "PromedioCantVendedores", 0.001m, -1, false);
        }
        private bool ValidatePromedioCantEncargados(DevExpress.Xpf.Grid.GridRowValidationEventArgs e, object v)
        {
            return UIHelper.ValidateFloat(e, v, "PromedioCantEncargados", 0.001m, -1, false);
        }

        private bool ValidateSuperficie(DevExpress.Xpf.Grid.GridRowValidationEventArgs e, object v)
        {
            return UIHelper.ValidateFloat(e, v, "Superficie", 0.001m, -1, false);
        }

        private bool ValidateSupervisor(DevExpress.Xpf.Grid.GridRowValidationEventArgs e, object v)
        {
            // The supervisor is checked as a required value on the "Usuario" field through the
            // string rule.
            return UIHelper.ValidateString(e, v, "Usuario", true);
        }

        private bool ValidateNombreCosto(DevExpress.Xpf.Grid.GridRowValidationEventArgs e, object v)
        {
            return UIHelper.ValidateString(e, v, "Nombre", true);
        }

        /// <summary>
        /// Cell-level wrappers. Each runs one field rule as the user edits the cell.
        /// DatosView_ValidateRow applies the same rules again to the whole row.
        /// </summary>
        private void PromedioCantVendedores_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
        {
            try
            {
                ValidatePromedioCantVendedores(e, e.Value);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void PromedioCantEncargados_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
        {
            try
            {
                ValidatePromedioCantEncargados(e, e.Value);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Superficie_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
        {
            try
            {
                ValidateSuperficie(e, e.Value);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Supervisor_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
        {
            try
            {
                ValidateSupervisor(e, e.Value);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void NombreCosto_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
        {
            try
            {
                ValidateNombreCosto(e, e.Value);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Checks the row's fields in order. Because &amp;&amp; stops at the first failure, at most
        /// one field error is set per row, and later fields are not checked until the earlier ones
        /// pass.
        /// </summary>
        private void DatosView_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            try
            {
                SucursalDatos datos = e.Row as SucursalDatos;
                if (datos == null) return;
                if (ValidatePromedioCantVendedores(e, datos.PromedioCantVendedores) &&
                    ValidatePromedioCantEncargados(e, datos.PromedioCantEncargados) &&
                    ValidateSuperficie(e, datos.Superficie) &&
                    ValidateSupervisor(e, datos.UsuarioEncargado))
                    return;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Cost rows only need a Nombre. Rows of any other type are ignored.
        /// </summary>
        private void CostosView_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            try
            {
                SucursalCostoFijo costo = e.Row as SucursalCostoFijo;
                if (costo == null) return;
                ValidateNombreCosto(e, costo.Nombre);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Acts only on the new-item row, after it is committed. If the new record has no
        /// VigenciaHasta, every other open-ended record is closed with the current time, so only
        /// one record stays open. For example, with A open and new B open, A.VigenciaHasta becomes
        /// now and B stays open.
        /// </summary>
        private void DatosView_RowUpdated(object sender, DevExpress.Xpf.Grid.RowEventArgs e)
        {
            try
            {
                if (e.RowHandle != DevExpress.Xpf.Grid.GridControl.NewItemRowHandle)
                    return;
                // The just-committed new row is taken from the focused row, not from e.
                var added = GrdDatos.GetFocusedRow() as SucursalDatos;
                if (!added.VigenciaHasta.HasValue)
                {
                    IEnumerable<SucursalDatos> toMod = Actual.Datos.Where(d => !d.VigenciaHasta.HasValue && d != added);
                    toMod.ToList().ForEach(x => x.VigenciaHasta = DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// A new data row starts with zero averages and surface. Those values pass the row's float
        /// validators only if zero is allowed by their bounds.
        /// </summary>
        private void Datos_InitNewRow(object sender, DevExpress.Xpf.Grid.InitNewRowEventArgs e)
        {
            try
            {
                SucursalDatos data = (SucursalDatos)((sender as DevExpress.Xpf.Grid.TableView).Grid.GetRow(e.RowHandle));

                if (data != null)
                {
                    data.PromedioCantEncargados = 0;
                    data.PromedioCantVendedores = 0;
                    data.Superficie = 0;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Empleados Fijos

        /// <summary>
        /// Marks the form modified through GridControlHelper, which receives the cell-change
        /// arguments as well as the grid.
        /// </summary>
        private void EmpleadosView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            try
            {
                GridControlHelper.SetModified(GrdEmpleados, e, this);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// The popup receives a separate app instance created from the current facade. Its
        /// EmpleadoFijo is added only when the popup is accepted.
        /// </summary>
        private void bNewEmpleado_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    EmpleadoFijoPopup win = new EmpleadoFijoPopup(App.CreateNew(Facade), null, _QueryHelper);
                    if (win.ShowPopup(ContainerWindow, wait))
                    {
                        Actual.EmpleadosFijos.Add(win.EmpleadoFijo);
                        SetModified(GrdEmpleados);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// As with the data grid, an emptied list gets an explicit focus refresh so the remove
        /// button is disabled.
        /// </summary>
        private void bRemoveEmpleado_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs ea)
        {
            try
            {
                RemoveFromGrid(GrdEmpleados, Actual.EmpleadosFijos, true);
                if (!Actual.EmpleadosFijos.Any())
                    EmpleadosView_FocusedRowHandleChanged(null, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void EmpleadosView_FocusedRowHandleChanged(object sender, DevExpress.Xpf.Grid.FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                bRemoveEmpleado.IsEnabled = GrdEmpleados.GetFocusedRow() != null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Edits the employee under the mouse. If the popup returns a different object, the old
        /// entry is removed with delete tracking and the new one added. If it returns the same
        /// object, the in-place edits are kept. The form is marked modified in both cases.
        /// </summary>
        private void EmpleadosView_MouseDoubleClick(object sender, MouseButtonEventArgs ea)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var selected = GrdEmpleados.GetRow(GrdEmpleados.View.GetRowHandleByMouseEventArgs(ea)) as SucursalEmpleadosFijos;
                    if (selected == null) return;
                    EmpleadoFijoPopup win = new EmpleadoFijoPopup(App.CreateNew(Facade), selected, _QueryHelper);
                    if (win.ShowPopup(ContainerWindow, wait))
                    {
                        if (!selected.Equals(win.EmpleadoFijo))
                        {
                            Actual.EmpleadosFijos.RemoveWithDelete(selected);
                            Actual.EmpleadosFijos.Add(win.EmpleadoFijo);
                        }
                        SetModified(GrdEmpleados);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #region Empleados Excepciones

        /// <summary>
        /// Adds an employee exception created in EmpleadoVarPopup to EmpleadosVar. Nothing is added
        /// if the popup is cancelled.
        /// </summary>
        private void bNewExEmpleado_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    IPoint.Commons.UI.Misc.EmpleadoVarPopup win = new IPoint.Commons.UI.Misc.EmpleadoVarPopup(App.CreateNew(Facade), _QueryHelper);
                    if (win.ShowPopup(ContainerWindow, wait))
                    {
                        Actual.EmpleadosVar.Add(win.EmpleadoVar);
                        SetModified(GrdExEmpleados);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Removes the focused exception and refreshes the button state explicitly when the list
        /// becomes empty.
        /// </summary>
        private void bRemoveExEmpleado_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                RemoveFromGrid(GrdExEmpleados, Actual.EmpleadosVar, true);
                if (!Actual.EmpleadosVar.Any())
                    ExEmpleadosView_FocusedRowHandleChanged(null, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ExEmpleadosView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            try
            {
                GridControlHelper.SetModified(GrdEmpleados, e, this);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ExEmpleadosView_FocusedRowHandleChanged(object sender, DevExpress.Xpf.Grid.FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                bRemoveExEmpleado.IsEnabled = GrdExEmpleados.GetFocusedRow() != null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Lista de Precios

        /// <summary>
        /// Adds a price list at the top of the search order. If it is already attached, its row is
        /// focused instead. A list that is not ActiveForReplication is refused with a message,
        /// matching the check SaveEntity applies.
        /// </summary>
        private void bNewListaPrecio_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs ea)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    EntitySelectionData<ListaPrecio> sel = SelectEntity<ListaPrecio>(wait);
                    if (sel != null)
                    {
                        ListaPrecioSucursal add = Actual.ListasPrecios.Where(x => x.ListaPrecio.ID == sel.ID).FirstOrDefault();
                        if (add == null)
                        {
                            ListaPrecio addLp = Facade.GetObjectByID<ListaPrecio>(sel.ID, _QueryHelper);

                            if (!addLp.ActiveForReplication)
                            {
                                MessageHandler.ShowInformationMessage(ContainerWindow, string.Format(BeldeVik.Properties.Labels.SucursaEdit_ListaDePreciosSinEnvioSucursal,addLp.Nombre), wait);
                                return;
                            }
                            // Every existing Ordenbusqueda moves down by one so the new list can
                            // take position 1. For example, orders 1,2,3 become 2,3,4, and the new
                            // list gets 1.
                            for (int i = 0; i < Actual.ListasPrecios.Count(); i++)
                                Actual.ListasPrecios[i].Ordenbusqueda = (Actual.ListasPrecios[i].Ordenbusqueda) + 1;

                            Actual.ListasPrecios.Add(new ListaPrecioSucursal() { ListaPrecio = addLp, Ordenbusqueda = 1 });
                        }
                        else
                        {
                            // Converts the list index to a row handle and then to a visible index,
                            // because the grid's display order can differ from the order of
                            // Actual.ListasPrecios.
                            var rowHandle = GrdListaPrecio.GetRowHandleByListIndex(Actual.ListasPrecios.IndexOf(add));
                            GrdListaPrecio.View.MoveFocusedRow(GrdListaPrecio.GetRowVisibleIndexByHandle(rowHandle));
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
        /// The focused list is captured before removal because focus moves afterwards. Lists
        /// ordered after it move up by one to close the gap. For example, removing order 2 from
        /// 1,2,3,4 leaves 1,2,3.
        /// </summary>
        private void bRemoveListaPrecio_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                ListaPrecioSucursal selected = GrdListaPrecio.GetFocusedItem<ListaPrecioSucursal>();
                RemoveFromGrid(GrdListaPrecio, Actual.ListasPrecios, true);
                var laterOrders = Actual.ListasPrecios.Where(x => x.Ordenbusqueda > selected.Ordenbusqueda).ToList();
                laterOrders.ForEach(x => x.Ordenbusqueda--);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Swaps the focused list's Ordenbusqueda with its neighbour; i is -1 for up and +1 for
        /// down. With orders 1,2,3 and the list at 3 focused, i = -1 gives newOrden 2: that list
        /// becomes 2 and the other becomes 3. Moves outside 1..Count are ignored, as is any move
        /// when there is one list or none.
        /// </summary>
        private void MoveListaPrecioOrden(int i)
        {
            if (Actual.ListasPrecios.Count() <= 1)
                return;

            ListaPrecioSucursal selected = (ListaPrecioSucursal)GrdListaPrecio.GetFocusedRow();

            int newOrden = selected.Ordenbusqueda + i;
            if(newOrden > 0 && !(newOrden > Actual.ListasPrecios.Count()))
            {
                var rowHandle = GrdListaPrecio.View.FocusedRowHandle;
                ListaPrecioSucursal lpSelected = (Actual.ListasPrecios).Where(x => x.Ordenbusqueda == newOrden).FirstOrDefault();
                if (lpSelected != null)
                {
                    selected.Ordenbusqueda += i;
                    lpSelected.Ordenbusqueda -= i;
                    GrdListaPrecio.RefreshData();
                    // Focus moves by i rows so it follows the moved list when the grid shows rows
                    // in Ordenbusqueda order.
                    GrdListaPrecio.View.FocusedRowHandle = rowHandle + i;
                    IsModified = true;
                }
            }

            // After any move, attempted or not, duplicate order values are resolved. Each list in
            // a duplicated group gets the current maximum plus one, which moves it to the end. For
            // example, orders 1,2,2 become 1,3,4: the first duplicate gets 2+1 and the second gets
            // 3+1.
            List<IGrouping<int, ListaPrecioSucursal>> groupeds = Actual.ListasPrecios.GroupBy(x => x.Ordenbusqueda)
                                                                                .Where(x => x.Count() > 1).ToList();

            foreach (var group in groupeds)
            {
                foreach (var lp in group)
                {
                    lp.Ordenbusqueda = Actual.ListasPrecios.Max(x => x.Ordenbusqueda) + 1;
                }
            }
        }
        /// <summary>
        /// The up and down buttons differ only in the direction passed to MoveListaPrecioOrden.
        /// </summary>
        private void RowUpButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MoveListaPrecioOrden(-1);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void RowDownButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MoveListaPrecioOrden(1);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The remove-list button is enabled only while a ListaPrecioSucursal row has focus.
        /// </summary>
        private void ListaPrecioView_FocusedRowHandleChanged(object sender, DevExpress.Xpf.Grid.FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                bRemoveListaPrecio.IsEnabled = GrdListaPrecio.GetFocusedItem<ListaPrecioSucursal>() != null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Makes this Sucursal's price lists mirror those of another one after confirmation.
        /// Choosing the same Sucursal does nothing. Lists the source lacks are removed with delete
        /// tracking. Shared lists take the source's order and validity dates, and missing ones are
        /// added as new ListaPrecioSucursal entries.
        /// </summary>
        private void bCopyFormSucursal_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    SucursalSelection sucWin = SingletonEntitySelectionWindow<Sucursal, SucursalSelection>.GetSingle(App, wait, false);
                    if (sucWin.ShowPopup(ContainerWindow, wait))
                    {
                        long id = sucWin.SelectedItem.ID;
                        if (id == Actual.ID)
                            return;
                        Sucursal suc = Facade.GetEmptyObjectByID<Sucursal>(id, _QueryHelper, x => x.ListasPrecios);
                        if (MessageHandler.ShowConfirmationMessage(ContainerWindow, StringUtils.FormatString(Labels.SucursalEdit_ConfirmCopyListaPrecios, suc.Nombre), wait))
                        {
                            // The lists to drop are copied into a List first, because removing
                            // from Actual.ListasPrecios while a lazy query still enumerates it
                            // would throw.
                            List<ListaPrecioSucursal> toRemove = new List<ListaPrecioSucursal>(Actual.ListasPrecios.Where(x => !suc.ListasPrecios.Select(y => y.IDListaPrecio).Contains(x.IDListaPrecio)));
                            toRemove.ForEach(x => Actual.ListasPrecios.RemoveWithDelete(x));
                            foreach (ListaPrecioSucursal lp in suc.ListasPrecios)
                            {
                                ListaPrecioSucursal exist = Actual.ListasPrecios.Where(x => x.IDListaPrecio == lp.IDListaPrecio).FirstOrDefault();
                                if (exist != null)
                                {
                                    exist.Ordenbusqueda = lp.Ordenbusqueda;
                                    exist.VigenciaDesde = lp.VigenciaDesde;
                                    exist.VigenciaHasta = lp.VigenciaHasta;
                                }
                                else
                                    Actual.ListasPrecios.Add(new ListaPrecioSucursal() { ListaPrecio = lp.ListaPrecio, Ordenbusqueda = lp.Ordenbusqueda,VigenciaDesde=lp.VigenciaDesde,VigenciaHasta=lp.VigenciaHasta });

                            }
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
        /// Replicates this Sucursal's price lists to every Sucursal in a chosen group. It is
        /// refused while the form has unsaved changes, because the server call receives only the
        /// entity ID and so works from the stored lists.
        /// </summary>
        private void bReplicarEnSucursales_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (this.IsModified)
                    {
                        MessageHandler.ShowInformationMessage(this.ContainerWindow, Labels.SucursalEdit_GuardarCambiosParaReplicarListaPrecios, wait);
                        return;
                    }

                    // Groups are loaded with their Sucursales included, so the selected group's
                    // members can be read without another query. They are ordered by Nombre for
                    // the combo.
                    IOrderedEnumerable<GrupoSucursales> grupos = Facade.GetAllObject<GrupoSucursales>(_QueryHelper, x=> x.Sucursales).ToList().OrderBy(x => x.Nombre);
                    MessageInputPopup wSelSucursales = new MessageInputPopup(Labels.SucursalEdit_ReplicarListaPrecio_Tittle, null, true, true);
                    wSelSucursales.AddComboField(EntitiesFields.Entity_GrupoSucursales,Labels.SucursalEdit_GrupoSucursal_ToolTip, true, grupos.ToList(), "Nombre");
                    if (wSelSucursales.ShowWindowDialog(wait) == true)
                    {
                        GrupoSucursales gpoSucSel= wSelSucursales.GetFieldValue(EntitiesFields.Entity_GrupoSucursales) as GrupoSucursales;

                        List<EntityID<Sucursal>> sucursalesDestino = new List<EntityID<Sucursal>>();
                        string NombreSucursales = string.Empty;
                        gpoSucSel.Sucursales.ToList().ForEach(suc => { if (suc.ID != Actual.ID) NombreSucursales += suc.Nombre + Environment.NewLine ; sucursalesDestino.Add(suc.GetEntityID()); });

                        // Nothing is sent unless the user confirms a message naming the source
                        // Sucursal and the listed destinations.
                        if(MessageHandler.ShowConfirmationMessage(ContainerWindow, StringUtils.FormatString(Labels.SucursalEdit_ReplicarListaPrecioConfirmacion, Actual.Nombre, NombreSucursales), wait))
                        {
                            Facade.ReplicarListaDePreciosSucursal(Actual.GetEntityID(), sucursalesDestino);
                            MessageHandler.ShowInformationMessage(this.ContainerWindow, Labels.SucursalSelection_ListasDePreciosReplicadas, wait);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Depositos

        /// <summary>
        /// The toolbar item and a plain button share NewDeposito through these two overloads.
        /// </summary>
        private void bNewDeposito_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            NewDeposito();
        }

        private void bNewDeposito_ItemClick(object sender, RoutedEventArgs e)
        {
            NewDeposito();
        }

        /// <summary>
        /// Shows DepositoPopup as a dialog. Unless the dialog returns false, its Actual is added to
        /// the Sucursal's Depositos and the deposit grid is marked modified.
        /// </summary>
        private void NewDeposito()
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    DepositoPopup win = new DepositoPopup(this.ContainerWindow, Facade as ServerFacade, _QueryHelper);
                    if (win.ShowWindowDialog(wait) == false)
                        return;
                    Actual.Depositos.Add(win.Actual);
                    SetModified(GrdDepositos);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bRemoveDeposito_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                // Deposits are removed through the same helper as the other grids, with false as
                // its third argument, unlike most other grids here.
                RemoveFromGrid(GrdDepositos, Actual.Depositos, false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Removal is allowed only for a deposit whose change tracker reports Added, that is, one
        /// not yet saved. When no row is focused, the button keeps its previous state.
        /// </summary>
        private void DepositosView_FocusedRowHandleChanged(object sender, DevExpress.Xpf.Grid.FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                Deposito selected = GrdDepositos.GetFocusedItem<Deposito>();
                if (selected != null)
                {
                    ObjectState os = ((IObjectWithChangeTracker)selected).ChangeTracker.State;
                    bRemoveDeposito.IsEnabled = selected != null && os == ObjectState.Added;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Cajas

        private void bNewPOS_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                // POS rows are created through the grid's new-item row. POSs_InitNewRow fills in
                // their defaults.
                UIHelper.HandleNewItem(GrdPOS);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bRemovePOS_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                RemoveFromGrid(GrdPOS, Actual.POSs, true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void bNewCaja_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                UIHelper.HandleNewItem(GrdCajas);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The Caja's fixed funds are copied before the Caja is removed, so each one can still be
        /// reached and marked deleted afterwards. This keeps them from being left without their
        /// Caja on save.
        /// </summary>
        private void bRemoveCaja_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                Caja current = GrdCajas.GetFocusedItem<Caja>();

                if (current != null)
                {
                    List<CajaFondoFijo> remFondosFijos = current.FondosFijos.ToList();
                    Caja deleted = RemoveFromGrid(GrdCajas, Actual.Cajas, true);
                    remFondosFijos.ForEach(x => x.MarkAsDeleted());
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Requires a value in the edited cell. The field name is taken from the column, so one
        /// handler serves any Caja text column.
        /// </summary>
        private void NombreCaja_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
        {
            try
            {
                UIHelper.ValidateString(e, e.Value, e.Column.FieldName, true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Accepts integers from 0 up to int.MaxValue.
        /// </summary>
        private void NumeroPOS_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
        {
            try
            {
                UIHelper.ValidateInt(e, e.Value, e.Column.FieldName, 0, int.MaxValue);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Checks a POS row in a fixed order and reports only the first problem: missing
        /// CajaAcumula, then default currency, then default document type. Only a row that passes
        /// all three is checked for a second fixed POS. The error text says only one POS may be
        /// chosen for automatic web invoicing.
        /// </summary>
        private void POSView_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            try
            {
                POS pos = e.Row as POS;

                if (pos.CajaAcumula == null)
                    e.SetError(Labels.SucursalEdit_EmptyPOSCajaAcumula, DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
                else if (pos.MonedaFacturacionDefault == null)
                    e.SetError(Labels.SucursalEdit_EmptyMonedaFactDefault, DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
                else if (pos.TipoDocumentoFacturacionDefault == null)
                    e.SetError(Labels.SucursalEdit_EmptyTipodocFactDefault, DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
                else if (pos.EsFijo == true)
                {
                    // The grid's ItemsSource is read as the POS collection, so the other rows are
                    // compared with the row being validated.
                    var grid = (sender as DevExpress.Xpf.Grid.TableView).Grid;                
                    var posList = grid.ItemsSource as IEnumerable<POS>;
                    var otherFixedPos = posList.Any(p => p != pos && p.EsFijo);

                    if (otherFixedPos)
                    {
                        e.SetError("Solo se permite seleccionar un único POS para la facturación web automática.", DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Gives a new Caja one CajaFondoFijo per currency in MonedaLookup, each with Monto 0.
        /// Currencies it already has are skipped, so every per-currency column finds a fund.
        /// </summary>
        private void Cajas_InitNewRow(object sender, DevExpress.Xpf.Grid.InitNewRowEventArgs e)
        {
            try
            {
                Caja data = (Caja)((sender as DevExpress.Xpf.Grid.TableView).Grid.GetRow(e.RowHandle));

                if (data != null)
                {
                    foreach (Moneda moneda in MonedaLookup)
                    {
                        CajaFondoFijo ff = data.FondosFijos.FirstOrDefault(x => x.IDMoneda == moneda.ID);
                        if (ff == null)
                            data.FondosFijos.Add(new CajaFondoFijo { Monto = 0, Moneda = moneda });
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Defaults for a new POS. It gets the next number and can close sales. Its currency is the
        /// lookup entry whose ID equals the company's local currency, or null if none matches. Its
        /// document type is the alphabetically first client document type. Actual.Empresa must be
        /// set.
        /// </summary>
        private void POSs_InitNewRow(object sender, DevExpress.Xpf.Grid.InitNewRowEventArgs e)
        {
            try
            {
                POS data = (POS)((sender as DevExpress.Xpf.Grid.TableView).Grid.GetRow(e.RowHandle));

                if (data != null)
                {
                    data.Numero = GetNextPosNumero();
                    data.PuedeCerrarVta = true;
                    data.MonedaFacturacionDefault = MonedaLookup.Where(x => x.IDMoneda == Actual.Empresa.IDMonedaLocal).FirstOrDefault();
                    data.TipoDocumentoFacturacionDefault = TipoDocumentoLookup.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// One more than the highest existing POS number. For example, numbers 1, 2 and 5 give 6.
        /// </summary>
        private int GetNextPosNumero()
        {
            return Actual.POSs.MaxIfAny(x => x.Numero) + 1;
        }

        /// <summary>
        /// Supplies the values of the per-currency columns. The source row index selects the Caja,
        /// and the column's Tag gives the Moneda.
        /// </summary>
        private void GrdCajas_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            try
            {
                var dr = Actual.Cajas[e.ListSourceRowIndex];
                if (dr == null)
                    return;
                var m = e.Column.Tag as Moneda;
                if (m == null)
                    return;

                // A Caja without a fund in that currency reads as 0. The CajaFondoFijo built for
                // this read is not added to dr.FondosFijos.
                CajaFondoFijo ff = dr.FondosFijos.FirstOrDefault(x => x.Moneda.ID == m.ID);
                if (ff == null)
                    ff = new CajaFondoFijo() { Monto = 0, Moneda=m, Caja=dr };

                if (e.IsGetData)
                {
                    e.Value = ff.Monto;
                }
                if (e.IsSetData)
                {
                    ff.Monto = (decimal)e.Value;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #region AutorizaVale
        /// <summary>
        /// Adds the Sucursales picked in the multi-select window to AutorizaVales2. Entries already
        /// present, and this Sucursal itself, are skipped.
        /// </summary>
        private void bNewAcVale_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    SucursalSelection win = SingletonEntitySelectionWindow<Sucursal, SucursalSelection>.GetMulti(App, wait, true);
                    if (win.ShowPopup(ContainerWindow, wait))
                    {
                        foreach (var selData in win.SelectedItemsList)
                        {
                            Sucursal av = Facade.GetEmptyObjectByID<Sucursal>(selData.ID, _QueryHelper);
                            if (!Actual.AutorizaVales2.Contains(av) && !av.Equals(Actual)) // No se puede agregar a la sucursal actual
                                Actual.AutorizaVales2.Add(av);
                        }
                        SetModified(GrdAcVale);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Removes the focused entry, passing false as the helper's third argument, as for
        /// deposits.
        /// </summary>
        private void bRemoveAcVale_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                RemoveFromGrid(GrdAcVale, Actual.AutorizaVales2, false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The remove button and each of its bar links are disabled when the focused entry is this
        /// Sucursal itself. When nothing is focused, their state is left unchanged.
        /// </summary>
        private void GrdAcValeView_FocusedRowHandleChanged(object sender, DevExpress.Xpf.Grid.FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    Sucursal selected = GrdAcVale.GetFocusedItem<Sucursal>();
                    if (selected != null)
                    {
                        bool isActual = selected.Equals(Actual);
                        bRemoveAcVale.IsEnabled = !isActual;
                        bRemoveAcVale.Links.ToList().ForEach(x => x.IsEnabled = !isActual);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion
        #region StockEntreSucursales

        /// <summary>
        /// Stock-limit rows whose origin is this Sucursal. SaveEntity sends them first, followed by
        /// SucursalesDisponible.
        /// </summary>
        public ObservableCollection<StockSucursalLimite> MiDisponible { get; set; }
        /// <summary>
        /// Stock-limit rows whose destination is this Sucursal.
        /// </summary>
        public ObservableCollection<StockSucursalLimite> SucursalesDisponible { get; set; }

        /// <summary>
        /// One server call returns every limit involving this Sucursal, and the rows are then split
        /// by direction. Both properties are replaced with new collections, and their setters do
        /// not notify. RaisePropertyChanged is what makes the bound grids show the new data.
        /// </summary>
        private void LoadStockEntreSucursales()
        {
            try
            {
                using (WaitCursor())
                {
                    List<StockSucursalLimite> all = (Facade as ServerFacade).GetAllLimitesStockSucursal(Actual.GetEntityID(), _QueryHelper);

                    MiDisponible = new ObservableCollection<StockSucursalLimite>(all.Where(x => x.IDSucursalOrigen == Actual.ID).ToList());
                    SucursalesDisponible = new ObservableCollection<StockSucursalLimite>(all.Where(x => x.IDSucursalDestino == Actual.ID).ToList());

                    RaisePropertyChanged("MiDisponible");
                    RaisePropertyChanged("SucursalesDisponible");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Flags negative integers. A null value, or one that does not parse as an int, passes this
        /// check without an error.
        /// </summary>
        private void LimiteCantidad_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
        {
            try
            {
                int v;
                if (e.Value != null && int.TryParse(e.Value.ToString(), out v))
                {
                    if (v < 0)
                        e.SetError(Labels.SucursalEdit_CantidadErronea, DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Accepts percentages from 0 to 100 inclusive. For example, 100 passes and 101 is flagged.
        /// Values that do not parse as an int are not checked here.
        /// </summary>
        private void LimitePtaje_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
        {
            try
            {
                int v;
                if (e.Value != null && int.TryParse(e.Value.ToString(), out v))
                {
                    if (v < 0 || v > 100)
                        e.SetError(Labels.SucursalEdit_PorcentajeErroneo, DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region MapaSucursal
        /// <summary>
        /// Geocodes the stored address through the facade and replaces the map pin with the result.
        /// The map is centred on it, and the coordinates are written to the entity as decimals.
        /// SaveEntity also calls this handler, with a null sender.
        /// </summary>
        private void btnBuscarMapa_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string numero = Actual.Direccion.Numero;
                string calle = Actual.Direccion.Calle;
                string ciudad = Actual.Direccion.Ciudad;
                string pais = Actual.Direccion.Pais;
                //Obtengo coordenadas por ubicacion de direccion
                Tuple<double, double> ubicacion = Facade.GetCoordenadasDireccion(numero, calle, ciudad, pais);
                //Elimino marcadores anteriores
                objetosMapa.Items.Clear();

                // Item1 is the latitude and Item2 the longitude, matching both the GeoPoint
                // constructor and the assignments below.
                GeoPoint untPoint = new GeoPoint(ubicacion.Item1, ubicacion.Item2);
                objetosMapa.Items.Add(new MapPushpin { Location = untPoint, Text = "" });

                ZoomMapaAGeoPt(untPoint);

                Actual.UbicacionLatitud = (decimal)ubicacion.Item1;
                Actual.UbicacionLongitud = (decimal)ubicacion.Item2;
            }
            catch (Exception ex)
            {
                // SaveEntity calls this without a sender and handles the failure itself.
                if (sender == null)
                    throw;
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Places the pin where the user double-clicks. The position is converted to geographic
        /// coordinates through the map's first layer and stored on the entity. This handler has no
        /// try/catch, so conversion or assignment errors are not routed to ExceptionHandler.
        /// </summary>
        private void ImageTilesLayer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //Punto de la coordenada posicionada con doble click
            GeoPoint untPoint = mapUbicacionSucursal.Layers[0].ScreenToGeoPoint(e.GetPosition(mapUbicacionSucursal));
            //Elimino marcadores anteriores
            objetosMapa.Items.Clear();
            objetosMapa.Items.Add(new MapPushpin { Location = untPoint, Text = "" });

            ZoomMapaAGeoPt(untPoint);

            Actual.UbicacionLatitud = (decimal)untPoint.Latitude;
            Actual.UbicacionLongitud = (decimal)untPoint.Longitude;
        }

        /// <summary>
        /// The zoom is applied before centring, so the map ends at ZOOM_MAPA with the point in the
        /// middle.
        /// </summary>
        private void ZoomMapaAGeoPt(GeoPoint geoPt)
        {
            mapUbicacionSucursal.Zoom(ZOOM_MAPA);
            mapUbicacionSucursal.CenterPoint = geoPt;
        }

        /// <summary>
        /// Sets the User-Agent header on each web request the map data provider makes.
        /// </summary>
        private void OpenStreetMapDataProvider_WebRequest(object sender, MapWebRequestEventArgs e)
        {
            e.UserAgent = "My OSM map application";
        }

        #endregion

        private void DXTabControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// The extra DatoX fields are built when the layout control loads, not in the constructor.
        /// Any failure is routed to ExceptionHandler.
        /// </summary>
        private void LayCtrlOtrasProp_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                AddDatoXFields();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Fetches the DatoX fields defined for "Sucursal" and appends them to LayCtrlOtrasProp.
        /// The flag is set before the fields are added, so a failure part-way does not lead to a
        /// second attempt.
        /// </summary>
        private void AddDatoXFields()
        {
            if (DatoXLoaded)
                return;
            DatoXLoaded = true;
            var dtxs = GetDatoXFields("Sucursal");
            foreach (var dtx in dtxs)
                LayCtrlOtrasProp.Children.Add(dtx);
        }

        /// <summary>
        /// Whenever EsFijo is edited on a POS, every other POS has EsFijo cleared, whatever value
        /// the edited row takes. Together with POSView_ValidateRow, this keeps at most one POS
        /// marked fixed.
        /// </summary>
        private void TableView_CellValueChanging(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            if (e.Column.FieldName == "EsFijo")
            {
                var selectedPos = e.Row as POS;
                Actual.POSs.Where(pos => pos != selectedPos).ToList().ForEach(pos => pos.EsFijo = false);
            }
        }
    }
}
