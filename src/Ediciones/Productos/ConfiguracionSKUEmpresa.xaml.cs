/*
 * Lets a user pick a company product, browse its SKUs in a grid and edit the focused SKU's
 * barcodes, components, properties, supplier and competitor prices, cost, season, status and
 * category values, then save them through the ServerFacade. A product can be chosen by code,
 * through a search popup or with SetProducto, and each path loads it through RetirveProducto,
 * which renews the query helper and the reference lists first. Moving focus in GridSKUs swaps
 * Actual, moves change tracking from the old SKU to the new one and rebuilds the category combos.
 * Editing is a mode: controls stay disabled until OnEdit or a double click enables them, and
 * DoSave or DoCancel switch them off again. The _loading flag, shared by these paths, keeps
 * programmatic changes from marking the screen modified and stops the focus handler from
 * re-entering itself, while DoCancel with IsModified set is the common way to reload the product
 * after any server-side change.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Carousel;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using IPoint.Common.BL;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Properties;
using IPoint.Entities.Utils;
using BeldeVik.Properties;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Windows.Data;
using DevExpress.XtraEditors.DXErrorProvider;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using IPoint.Common.BL.ParamObjects;

namespace BeldeVik.Ediciones.Productos
{
    /// <summary>
    /// Interaction logic for ConfiguracionSKUEmpresa.xaml
    /// </summary>
    public partial class ConfiguracionSKUEmpresa : CasoUso, INotifyPropertyChanged
    {
        /// <summary>
        /// One image instance reused for the edit button that LoadCategorias places next to each
        /// category combo.
        /// </summary>
        private BitmapImage EditCategoriaImage = new BitmapImage(new Uri(@"\..\..\Images\16x16\add.png", UriKind.Relative));
        /// <summary>
        /// Row handle that was focused after the last handled focus change; the focus handler puts
        /// focus back on it when the user cancels the save prompt.
        /// </summary>
        private int _lastFocusedRowHandle = 0;
        /// <summary>
        /// Set while the screen changes data itself (reloading a product, switching SKU, adding
        /// SKUs). SetModified ignores changes while it is true and the focus handler returns at
        /// once, so every place that sets it clears it again in a finally block.
        /// </summary>
        private bool _loading = false;
        /// <summary>
        /// Edit mode flag. Each place that changes it also calls ChangeControlsIsEnabled with the
        /// same value, so the controls match it; the barcode list and the stock check box read it
        /// to ignore changes outside edit mode.
        /// </summary>
        private bool _isEditing = false;
        public bool IsEditing
        {
            get => _isEditing;
            set
            {
                _isEditing = value;
                RaisePropertyChanged(this, x => x.IsEditing);
            }
        }
        /// <summary>
        /// Set after a SKU is deleted on the server; the next add-SKUs run then reloads the product
        /// before opening its dialog. InitializeData clears it on each reload.
        /// </summary>
        bool itemRemoved = false;
        /// <summary>
        /// Guards ChkContabilizaStock_Changed against the change event it raises itself when it
        /// flips the check box back.
        /// </summary>
        private bool _revirtiendoContabilizaStock = false;
        /// <summary>
        /// The base facade cast to ServerFacade; the constructor throws when the cast gives null,
        /// so the rest of the class uses it without null checks.
        /// </summary>
        private ServerFacade Facade => base.Facade as ServerFacade;
        public ObservableCollection<IPoint.Commons.UI.Busquedas.SkuOfProductoSelection.Categoria> Categorias { get; set; }
        /// <summary>
        /// Unit-of-management structures for the focused SKU's product, rebuilt by LoadCategorias
        /// and searched there for the value list of each category combo.
        /// </summary>
        List<EstructuraUnidadGestion> estructurasForSKUs = null;
        public List<Unidad> Unidades { get; set; }
        public List<Moneda> Monedas { get; set; }
        public List<Temporada> Temporadas { get; set; }
        /// <summary>
        /// Structures with their values, fetched by each InitializeData call and passed into
        /// GetAllEstructurasDeUnidadGestion by LoadCategorias.
        /// </summary>
        private List<UnidadGestion> UgConValores { get; set; }
        /// <summary>
        /// Working copy of the focused SKU's category values. LoadCategorias fills it, and
        /// cmbEditCat_EditValueChanged looks up the previous value by category here and swaps it
        /// together with Actual.SKU.Valores.
        /// </summary>
        List<ValorCategoria> ValoresProducto = null;

        /// <summary>
        /// Editable list of the focused SKU's components. The focus handler copies it from
        /// Actual.Componentes with ToList, so adding and removing rows changes this list, which
        /// DoSave hands to SaveSKUEmpresa together with Actual.
        /// </summary>
        public List<IPoint.Entities.SKUComponente> Componentes { get; set; }

        /// <summary>
        /// Category combos built by LoadCategorias; ChangeControlsIsEnabled enables or disables all
        /// of them with the other edit controls.
        /// </summary>
        private List<LookUpEditExtended> CombosCategorias = new List<LookUpEditExtended>();

        private IPoint.Entities.ProductoEmpresa _Producto;
        /// <summary>
        /// Company product being configured, replaced on each load by the result of
        /// RetirveProducto. Its CostoNivelProducto, PrecioProveedorNivelProducto and
        /// PrecioCompetenciaNivelProducto flags decide which tabs stay read-only for every SKU.
        /// </summary>
        public IPoint.Entities.ProductoEmpresa Producto
        {
            get => _Producto;
            set
            {
                _Producto = value;
                RaisePropertyChanged(this, x => x.Producto);
            }
        }

        private IPoint.Entities.SKUEmpresa _Actual;
        /// <summary>
        /// SKU focused in GridSKUs. Only the focus handler assigns it, and it moves change tracking
        /// to the new value at the same time.
        /// </summary>
        public IPoint.Entities.SKUEmpresa Actual
        {
            get => _Actual;
            set
            {
                _Actual = value;
                RaisePropertyChanged(this, x => x.Actual);
            }
        }

        /// <summary>
        /// Cost shown on the cost tab: the product's cost when costs are kept at product level,
        /// otherwise the focused SKU's, or null when neither is loaded. For example with
        /// CostoNivelProducto false and Actual.Costo null, the focus handler first creates a new
        /// Costo in the local currency, so this property returns that object.
        /// </summary>
        public Costo Costo
        {
            get
            {
                if (Producto != null && Producto.CostoNivelProducto) return Producto.Costo;
                else if (Actual != null) return Actual.Costo;
                else return null;
            }
        }

        /// <summary>
        /// Edit buttons created next to each category combo, cleared and refilled together with the
        /// combos by LoadCategorias.
        /// </summary>
        private List<Button> botonesAddcategorias = new List<Button>();

        /// <summary>
        /// Reference data is loaded before InitializeComponent, when the MonedasList resource may
        /// not be found yet, so the currency source is assigned again once the XAML resources
        /// exist.
        /// </summary>
        public ConfiguracionSKUEmpresa(IIPointApp app) : base(app)
        {
            if (Facade == null) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            InitializeData();

            InitializeComponent();

            var cvsMonedas = Resources["MonedasList"] as CollectionViewSource;
            if (cvsMonedas != null) cvsMonedas.Source = Monedas;

            (this.Resources["tipoValues"] as CollectionViewSource).Source = Enum.GetValues(typeof(EstadoSKU)).Cast<EstadoSKU>().Select(v => v.ToString()).ToList();

            ChangeControlsIsEnabled(false);
            IsEditing = false;

            BtnEditProducto.Focus();

            // Both price grids start read-only; only ChangeControlsIsEnabled and the two price tab
            // methods unlock them later.
            GridControlHelper.SetGridControlReadOnly(GridPreciosCompetencia, true, true);
            GridControlHelper.SetGridControlReadOnly(GridPreciosProveedor, true, true);
        }

        /// <summary>
        /// Ignores changes made while loading and those raised by the product picker itself, so
        /// choosing another product does not mark the screen as modified.
        /// </summary>
        public override void SetModified(FrameworkElement sender)
        {
            if (!_loading && sender.Name != "BtnEntitySelEdit" && sender != this.BtnEditProducto) base.SetModified(sender);
        }

        /// <summary>
        /// Saves only when something changed; with no SKU focused there is nothing to save and it
        /// still reports success.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            if (Actual == null) return true;

            if (IsModified)
            {
                // When the season is set at product level, the SKU's season is forced back to the
                // product's and the combo value is not applied.
                if (Actual.SKU.Producto.TemporadaANivelProducto && Actual.SKU.IDTemporada != Actual.SKU.Producto.IDTemporada)
                    Actual.SKU.IDTemporada = Actual.SKU.Producto.IDTemporada;
                // When the season is kept per SKU, the combo's season is copied into the SKU, with
                // tracking started first so the new value is recorded for the save.
                if (!Actual.SKU.Producto.TemporadaANivelProducto && CmbTemporada.SelectedItem != null && Actual.SKU.IDTemporada != (CmbTemporada.SelectedItem as Temporada).IDTemporada)
                {
                    Actual.SKU.StartTracking();
                    Actual.SKU.IDTemporada = (CmbTemporada.SelectedItem as Temporada).IDTemporada;
                }
                try
                {
                    // After a save that does not close the screen, IsModified is forced true so
                    // that DoCancel reloads the product from the server, which refreshes the grid
                    // and leaves edit mode.
                    Facade.SaveSKUEmpresa(Actual, Componentes);
                    if (!closing)
                    {
                        IsModified = true;
                        DoCancel(wait);
                    }
                }
                catch (Exception ex)
                {
                    // A business rule error keeps the user's edits on screen so they can be
                    // corrected; any other error reloads the product, discarding them, before the
                    // exception is passed on to the caller.
                    if (!(ex is BusinessException))
                    {
                        IsModified = true;
                        DoCancel(wait);
                    }
                    throw ex;
                }
            }
            // When the save is part of closing, the controls are left as they are.
            if (!closing)
            {
                ChangeControlsIsEnabled(false);
                IsEditing = false;
            }
            return true;
        }

        /// <summary>
        /// Leaves edit mode and, when a product is loaded and there are changes, reloads it from
        /// the server with _loading set so the rebinding does not mark the screen modified again.
        /// Many handlers in this class set IsModified to true right before calling it only to force
        /// this reload.
        /// </summary>
        protected override bool DoCancel(WaitCursorHelper wait)
        {
            ChangeControlsIsEnabled(false);
            IsEditing = false;
            Actual.StopNulleableTracking();
            if (Producto != null && IsModified)
            {
                try
                {
                    _loading = true;
                    Producto = RetirveProducto(Producto.ID);
                    IsModified = false;
                }
                finally
                {
                    _loading = false;
                }
            }
            // Cleared in every case, including when no product is loaded and nothing was reloaded.
            IsModified = false;

            return true;
        }

        /// <summary>
        /// Escape only cancels while editing; in view mode this override does nothing.
        /// </summary>
        protected override void OnEscape(WaitCursorHelper wait)
        {
            if (IsEditing) DoCancel(wait);
        }

        public override FrameworkElement ContentTitleElement => ContentTitle;

        /// <summary>
        /// Runs when the product picker's value changes: loads the chosen product and moves to the
        /// first SKU row, or clears the product when the picker is emptied. The load runs inside
        /// GridControlHelper.HandleSearch for GridSKUs.
        /// </summary>
        private void BtnEditProducto_EntityChanged(object sender, EntityChangeEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    GridControlHelper.HandleSearch(GridSKUs, wait, (waitCursor) =>
                    {
                        if (e.NewValue != null)
                        {
                            Producto = RetirveProducto((e.NewValue as ProductoEmpresa).ID);
                            // Moving to the first row lets the focus handler set Actual and build
                            // the detail tabs for the new product's SKUs.
                            GridSKUs.View.MoveFirstRow();
                        }
                        else
                        {
                            Producto = null;
                            RaisePropertyChanged(this, x => x.Producto);
                        }
                    }, null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Resolves a code typed into the product picker through the facade, using the current
        /// query helper.
        /// </summary>
        object BtnEditProducto_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            return Facade.GetProductoEmpresaByCodigo(code, false, _QueryHelper);
        }

        /// <summary>
        /// Search button of the product picker: the selection popup gives an item whose ID is then
        /// used to load the full ProductoEmpresa; a cancelled popup returns null.
        /// </summary>
        private object BtnEditProducto_SearchButtonClick(WaitCursorHelper wait)
        {
            var data = SelectEntity<IPoint.Entities.ProductoEmpresa>(wait);
            if (data != null)
                return Facade.GetObjectByID<IPoint.Entities.ProductoEmpresa>(data.ID, _QueryHelper, true);
            else
                return null;
        }

        /// <summary>
        /// Central handler of the screen. When focus moves to another SKU row it first settles
        /// pending changes, then swaps Actual and rebuilds the detail tabs. The whole body is
        /// skipped while _loading is set, which also stops the programmatic refocus in the cancel
        /// branch from running it a second time.
        /// </summary>
        private void GridSKUs_FocusedRowHandleChanged(object sender, DevExpress.Xpf.Grid.FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    if (!_loading)
                    {
                        try
                        {
                            _loading = true;
                            bool cambiar = true;
                            if (IsModified)
                            {
                                // Accept saves first, and DoSave reloads the product when not
                                // closing; Reject discards the edits by reloading; Cancel puts
                                // focus back on the previous row and keeps Actual as it was.
                                var result = MessageHandler.ShowConfirmationMessageCancel(this.ContainerWindow, Messages.Confimation_SaveBeforeExit, wait);
                                switch (result)
                                {
                                    case MessageConfirmationResult.Acepted:
                                        base.Save(false, wait);
                                        break;
                                    case MessageConfirmationResult.Rejected:
                                        Actual.StopNulleableTracking();
                                        DoCancel(wait);
                                        IsModified = false;
                                        break;
                                    case MessageConfirmationResult.Canceled:
                                        e.Handled = true;
                                        // This assignment raises the focus event again, but
                                        // _loading is still true, so that call returns at once.
                                        GridSKUs.View.FocusedRowHandle = _lastFocusedRowHandle;
                                        cambiar = false;
                                        break;
                                }
                            }
                            if (cambiar)
                            {
                                // Tracking on the child collections and the cost is stopped on the
                                // SKU being left and started on the new one, so only the focused
                                // SKU records edits.
                                Actual.StopTrackings(x => x.Propiedades, x => x.Componentes, x => x.PreciosCompetencia, x => x.PreciosProveedores, x => x.Costo);

                                Actual = GridSKUs.GetFocusedRow() as SKUEmpresa;
                                if (Actual != null)
                                {
                                    Actual.StartTrackings(x => x.Propiedades, x => x.Componentes, x => x.PreciosCompetencia, x => x.PreciosProveedores, x => x.Costo);
                                    // Components are edited in a separate copy, so adds and
                                    // removals in the grid do not change Actual.Componentes
                                    // directly.
                                    Componentes = Actual.Componentes.ToList();

                                    // Tab states follow the product-level flags: when costs,
                                    // supplier prices or competitor prices are kept on the
                                    // product, the matching tab is read-only and its notice label
                                    // is shown.
                                    ChangeCostoTabReadOnly(Producto.CostoNivelProducto);

                                    // Each newly focused SKU is shown in view mode; the user must
                                    // enter edit mode again.
                                    ChangeControlsIsEnabled(false);
                                    ChangePrecioCompTabReadOnly(Producto.PrecioCompetenciaNivelProducto);
                                    ChangePrecioProvTabReadOnly(Producto.PrecioProveedorNivelProducto);
                                    LoadCategorias();
                                    // A SKU without its own cost gets a new one in the local
                                    // currency and the SKU's company, so the cost fields have an
                                    // object to bind to; this only happens when cost is not kept
                                    // at product level.
                                    if (!Producto.CostoNivelProducto && Actual.Costo == null) Actual.Costo = new Costo()
                                    {
                                        Moneda = Facade.GetMonedaLocal(_QueryHelper),
                                        IDEmpresa = Actual.IDEmpresa
                                    };
                                    // Selects the SKU's season in the combo when the SKU has one.
                                    if (Actual.SKU.IDTemporada.HasValue)
                                        CmbTemporada.SelectedItem = Temporadas.Where(x => x.IDTemporada == Actual.SKU.IDTemporada).FirstOrDefault();
                                }

                                // Notifications are raised even when no row is focused, so the
                                // components grid and the cost tab rebind to the current values.
                                RaisePropertyChanged(this, x => x.Componentes);
                                GridComponentes.RefreshData();
                                RaisePropertyChanged(this, x => x.Costo);
                            }
                            // Recorded after every handled change, including a cancelled one, so
                            // the next cancel returns to this row.
                            _lastFocusedRowHandle = GridSKUs.View.FocusedRowHandle;
                        }
                        finally
                        {
                            _loading = false;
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
        /// A double click enters edit mode only when it lands on a row element of the SKU grid;
        /// other clicks in the grid do nothing.
        /// </summary>
        private void GridSKUs_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var row = GridSKUs.View.GetRowElementByMouseEventArgs(e) as GridRow;
                if (row != null)
                {
                    ChangeControlsIsEnabled(true);
                    IsEditing = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Toolbar entry point; OnEdit only enters edit mode when a SKU row is focused.
        /// </summary>
        private void bEdit_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                OnEdit();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Link entry point with the same behaviour as the toolbar button.
        /// </summary>
        private void LnkModificarSKU_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OnEdit();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Context menu variant: focuses the clicked row first, which runs the focus handler and
        /// may prompt to save, and then enters edit mode on that row.
        /// </summary>
        private void ContextEdit_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var info = GridControlHelper.GetTableView(GridSKUs).GridMenu.MenuInfo as GridCellMenuInfo;
                if (info != null && info.Row != null)
                {
                    var rowHandle = info.Row.RowHandle.Value;
                    GridSKUs.View.FocusedRowHandle = rowHandle;
                    this.bEdit_ItemClick(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// Moves the SKU under the context menu to another product chosen in a popup; the move
        /// itself is done on the server by ChangeProductoOFSKU.
        /// </summary>
        private void ContextMove_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var info = GridControlHelper.GetTableView(GridSKUs).GridMenu.MenuInfo as GridCellMenuInfo;
                    var sku = info.OriginalRow as SKUEmpresa;

                    var selection = SingletonEntitySelectionWindow<ProductoEmpresa, ProductoEmpresaSelection>.GetSingle(App, wait, false);
                    if (selection.ShowPopup(ContainerWindow, wait))
                    {
                        Facade.ChangeProductoOFSKU(sku.IDSKU, selection.SelectedItem.ID);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Generates new SKUs for the product through the ConfiguracionSKUEmpresaAddSKUs dialog. A
        /// product that requires sizes but has no size chart is first given one chosen by the user
        /// and saved, and a pending SKU deletion forces a reload, so the dialog starts from data
        /// just read from the server.
        /// </summary>
        private void bAddSKUs_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                try
                {
                    if (Producto == null) return;
                    using (var wait = WaitCursor())
                    {
                        if ((Producto.Producto.Talleria == null) && (Producto.Producto.RequiereTalle))
                        {
                            MessageHandler.ShowInformationMessage(ContainerWindow, Labels.ConfiguracionSKUEmpresa_ProductoSinTalleria, wait);
                            var seleccion = App.SelectEntity<TalleriaProducto>(ContainerWindow, wait);
                            if (seleccion == null) return;

                            Producto.Producto.StartTracking();
                            Producto.Producto.IDTalleria = seleccion.ID;
                            Facade.SaveProducto(Producto.Producto, null, false, null, false, null);

                            IsModified = true;
                            DoCancel(wait);
                        }
                        if (itemRemoved)
                        {
                            IsModified = true;
                            DoCancel(wait);
                        }
                        // _loading is set while the dialog is built and shown; the finally block
                        // clears it even when the dialog is cancelled or returns early.
                        _loading = true;
                        ConfiguracionSKUEmpresaAddSKUs sw = new ConfiguracionSKUEmpresaAddSKUs(Producto.Producto, Facade, _QueryHelper);
                        // A dialog with no category selectors means the product does not open by
                        // size or colour: if it has no company SKUs yet, the product is saved with
                        // the same true argument as after the dialog, otherwise an information
                        // message is shown.
                        if (sw.SkusCategorias.Children.Count > 0)
                        {
                            // The SKU count is taken before the dialog so the product is saved
                            // only if the dialog added SKUs. For example with SaldoNivelProducto
                            // true and a first SKU whose EsSaldo is true, esSaldo is true; with no
                            // SKUs it is false; with SaldoNivelProducto false it is null and
                            // GetValueOrDefault passes false.
                            int cantidad = Producto.Producto.SKUs.Count;
                            bool? esSaldo = Producto.SaldoNivelProducto ? (Producto.SKUsEmpresa.Any() ? Producto.SKUsEmpresa.First().EsSaldo : false) : (bool?)null;
                            if (sw.ShowWindowDialog(wait) == true)
                            {
                                if (cantidad != Producto.Producto.SKUs.Count)
                                {
                                    Facade.SaveProducto(Producto.Producto, null, esSaldo.GetValueOrDefault(), sw.Costo, true, null);
                                    IsModified = true;
                                    DoCancel(wait);
                                    // Setting -1 and then 0 forces a real focus change even when
                                    // row 0 was already focused, so the focus handler loads Actual
                                    // from the refreshed list.
                                    GridSKUs.View.FocusedRowHandle = -1;
                                    GridSKUs.View.FocusedRowHandle = 0;
                                }
                            }
                        }
                        else
                        {
                            if (!Producto.SKUsEmpresa.Any()) Facade.SaveProducto(Producto.Producto, null, false, null, true, null);
                            else MessageHandler.ShowInformationMessage(ContainerWindow, "El Producto no abre por Talle / Color por lo que no puede generar más SKUs", wait);
                        }
                    }
                }
                finally
                {
                    _loading = false;
                }
            }
            catch (Exception ex)
            {
                // On any failure the product is reloaded from the server, discarding unsaved
                // edits, before the error is shown.
                IsModified = true;
                DoCancel(null);
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Deletes the focused SKU on the server immediately rather than on save, then removes it
        /// from the product's collection and sets itemRemoved so the next add-SKUs run reloads
        /// first.
        /// </summary>
        private void bRemoveSKU_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var sku = GridSKUs.GetFocusedRow() as SKUEmpresa;
                if (sku != null)
                {
                    using (WaitCursor())
                    {
                        var id = sku.SKU.GetEntityID();
                        Facade.DeleteSKU(id);
                        Producto.SKUsEmpresa.RemoveWithDelete(sku);
                        GridSKUs.RefreshData();
                        itemRemoved = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is shown with _loading set, then DoCancel runs; it only reloads the
                // product if IsModified is already true.
                _loading = true;
                ExceptionHandler.HandleException(ex, this);
                _loading = false;
                this.DoCancel(null);
            }
        }

        /// <summary>
        /// The delete button is enabled only for a non-internal barcode while editing, so selecting
        /// the internal barcode disables deletion.
        /// </summary>
        private void LstCodigos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.AddedItems.Count > 0)
                {
                    CodigoBarra cb = e.AddedItems[0] as CodigoBarra;
                    BtnDelCode.IsEnabled = !cb.EsInterno && IsEditing;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Adds a barcode from the popup to the focused SKU, setting the supplier ID only when a
        /// supplier was picked, and marks the barcode list modified.
        /// </summary>
        private void BtnAddCode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    CodigoBarrasPopup popup = new CodigoBarrasPopup(this);
                    if (popup.ShowWindowDialog(wait).Value)
                    {
                        CodigoBarra cb = new CodigoBarra();
                        cb.CodigoBarras = popup.CodigoBarras;
                        if (popup.Proveedor != null)
                            cb.IDProveedor = popup.Proveedor.ID;

                        Actual.CodigosBarras.Add(cb);
                        SetModified(LstCodigos);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Removes the selected barcode from the focused SKU with RemoveWithDelete and marks the
        /// list modified; with nothing selected nothing happens.
        /// </summary>
        private void BtnDelCode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var cb = LstCodigos.SelectedItem as CodigoBarra;
                if (cb != null)
                {
                    Actual.CodigosBarras.RemoveWithDelete(cb);
                    SetModified(LstCodigos);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Makes the selected barcode the SKU's internal one, keeping a single internal barcode:
        /// the previous one is cleared, both are written at once through UpateCodigoBarrasInterno,
        /// and AcceptChanges marks both as unchanged since the server already has them. When no
        /// barcode was internal, null is passed as the previous one.
        /// </summary>
        private void BtnSetInterno_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var cb = LstCodigos.SelectedItem as CodigoBarra;
                    if (cb != null)
                    {
                        if (cb.EsInterno)
                        {
                            MessageHandler.ShowInformationMessage(ContainerWindow, Labels.ConfigSKUEmpresa_CodBarrasEsInterno, wait);
                        }
                        else
                        {
                            var antInterno = Actual.CodigosBarras.Where(x => x.EsInterno).FirstOrDefault();
                            if (antInterno != null)
                            {
                                antInterno.EsInterno = false;
                            }
                            cb.EsInterno = true;
                            Facade.UpateCodigoBarrasInterno(antInterno, cb);
                            cb.AcceptChanges();
                            antInterno?.AcceptChanges();
                            SetModified(LstCodigos);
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
        /// Opens the full product editor for the underlying Producto with its save-and-configure
        /// button hidden; when the popup returns true the product is reloaded here.
        /// </summary>
        private void LnkEditProducto_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Producto == null) return;
                ProductoEdit popup;
                using (var wait = WaitCursor())
                {
                    popup = new ProductoEdit(App);
                    popup.Select<Producto>(Producto.Producto.ID, wait);
                    popup.BtnSaveAndConfig.Visibility = Visibility.Collapsed;
                }
                if (popup.ShowPopup(ContainerWindow))
                {
                    IsModified = true;
                    DoCancel(null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Click handler of every category edit button built in LoadCategorias; it raises a
        /// BusinessException carrying its message.
        /// </summary>
        private void bEditCategorias_Click(object sender, RoutedEventArgs e)
        {
            throw new BusinessException("Opción Momentaneamente deshabilitada", ExceptionType.BusinessException);
        }

        /// <summary>
        /// Locks the cost fields when cost is kept at product level, shows LblCosto in that case,
        /// and turns the validation rules of cost, final cost and currency off while they are
        /// locked.
        /// </summary>
        private void ChangeCostoTabReadOnly(bool readOnly)
        {
            TxtCosto.IsReadOnly = readOnly;
            TxtCostoFin.IsReadOnly = readOnly;
            CmbMonedaCosto.IsReadOnly = readOnly;
            TxtPorcentajePrvObs.IsReadOnly = readOnly;
            TxtPorcentajeSegunda.IsReadOnly = readOnly;
            DTxtVigencia.IsEnabled = !readOnly;
            LblCosto.Visibility = readOnly ? Visibility.Visible : Visibility.Collapsed;
            IPoint.Commons.UI.UIHelper.SetValidationRulesActive(TxtCosto, !readOnly);
            IPoint.Commons.UI.UIHelper.SetValidationRulesActive(TxtCostoFin, !readOnly);
            IPoint.Commons.UI.UIHelper.SetValidationRulesActive(CmbMonedaCosto, !readOnly);
        }

        /// <summary>
        /// Cell check for the property grid: a value that is empty, null or not a string is a
        /// critical error naming the column.
        /// </summary>
        private void PropiedadSKU_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(e.Value as string)) e.SetError(string.Format(Labels.Propiedad_Empty, e.Column.Header), ErrorType.Critical);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Removes the focused property, not necessarily the clicked one; the menu check only makes
        /// sure the click was on a row.
        /// </summary>
        private void CPropiedadRemove_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var info = GridControlHelper.GetTableView(GridPropiedades).GridMenu.MenuInfo as GridCellMenuInfo;
                if (info != null && info.Row != null)
                {
                    PropiedadProducto selected = GridPropiedades.GetFocusedRow() as PropiedadProducto;
                    RemovePropiedad(selected);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Row check for properties: both Nombre and Valor must be non-empty, and each missing one
        /// sets a critical error with its display name.
        /// </summary>
        private void PropiedadesView_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            try
            {
                if (e.Value == null) return;
                PropiedadProducto prop = (PropiedadProducto)e.Value;
                if (string.IsNullOrEmpty(prop.Nombre)) e.SetError(string.Format(Labels.Propiedad_Empty, ResourceHelper.GetPropertyDisplayName(typeof(PropiedadProducto).Name, "Nombre")), ErrorType.Critical);
                if (string.IsNullOrEmpty(prop.Valor)) e.SetError(string.Format(Labels.Propiedad_Empty, ResourceHelper.GetPropertyDisplayName(typeof(PropiedadProducto).Name, "Valor")), ErrorType.Critical);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Removes a property with RemoveWithDelete, raises change notifications for the property
        /// list and the grid, and marks the grid modified; a null selection is ignored.
        /// </summary>
        private void RemovePropiedad(PropiedadProducto selected)
        {
            try
            {
                if (selected == null) return;
                Actual.Propiedades.RemoveWithDelete(selected);
                RaisePropertyChanged(this, x => x.Actual.Propiedades);
                RaisePropertyChanged(this, x => x.GridPropiedades);
                SetModified(GridPropiedades);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Starting a new row in the property grid already counts as a modification.
        /// </summary>
        private void PropiedadesView_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            try
            {
                SetModified(GridPropiedades);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bRemovePropiedad_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                PropiedadProducto selected = GridPropiedades.GetFocusedRow() as PropiedadProducto;
                RemovePropiedad(selected);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Cell check for components: Componente must hold an SKUEmpresa and Cantidad must be above
        /// zero. Convert.ToDecimal turns a null value into 0, so a cleared quantity is also
        /// rejected; text that cannot be converted throws and is reported by the handler.
        /// </summary>
        private void ComponenteSKU_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                if (e.Column.FieldName.Equals("Componente"))
                {
                    var valor = e.Value as SKUEmpresa;
                    if (valor == null) e.SetError(string.Format(Labels.Propiedad_Empty, e.Column.Header), ErrorType.Critical);
                }
                else if (e.Column.FieldName.Equals("Cantidad"))
                {
                    decimal valor = Convert.ToDecimal(e.Value);
                    if (valor <= 0) e.SetError(string.Format(Labels.Propiedad_Empty, e.Column.Header), ErrorType.Critical);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Row check on the whole SKUComponente: a missing component and a quantity of zero or less
        /// are both critical, the latter with its own message.
        /// </summary>
        private void ComponentesView_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            try
            {
                if (e.Value == null) return;
                SKUComponente prop = (SKUComponente)e.Value;
                if (prop.Componente == null) e.SetError(string.Format(Labels.Propiedad_Empty, ResourceHelper.GetPropertyDisplayName(typeof(SKUComponente).Name, "Componente")), ErrorType.Critical);
                if (prop.Cantidad <= 0) e.SetError(Labels.ConfiguracionSKUEmpresa_ComponenteEmpty, ErrorType.Critical);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Adds the SKUs chosen in a multi-selection popup as components with quantity 1. The SKU
        /// itself and SKUs already listed are skipped, and one message at the end reports that
        /// duplicates were ignored; for example choosing the current SKU plus two new ones adds two
        /// rows and shows the message once.
        /// </summary>
        private void bNewComp_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var selection = SingletonEntitySelectionWindow<SKUEmpresa, SKUEmpresaSelection>.GetMulti(App, wait, false);
                    if (((EntitySelectionWindow<SKUEmpresa>)selection).ShowPopup(ContainerWindow, wait))
                    {
                        bool repetidos = false;
                        foreach (SKUEmpresaSelectionData data in ((EntitySelectionWindow<SKUEmpresa>)selection).SelectedItemsList)
                        {
                            if (Actual.IDSKUEmpresa == data.ID)
                            {
                                repetidos = true;
                            }
                            else if (Componentes.Any(x => x.Componente.IDSKUEmpresa == data.ID))
                            {
                                repetidos = true;
                            }
                            else
                            {
                                // Each accepted component is loaded in full, including its
                                // barcodes and its product's unit of measure, and points back to
                                // Actual as the compound SKU.
                                SKUEmpresa componente = Facade.GetObjectByID<SKUEmpresa>(data.ID, _QueryHelper, true, x => x.CodigosBarras, x => x.SKU.Producto.UnidadMedida);
                                Componentes.Add(new SKUComponente()
                                {
                                    Componente = componente,
                                    Cantidad = 1,
                                    Compuesto = Actual,
                                });
                                RaisePropertyChanged(this, x => x.Componentes);
                                GridComponentes.RefreshData();
                                SetModified(GridComponentes);
                            }
                        }
                        if (repetidos) MessageHandler.ShowInformationMessage(ContainerWindow, Labels.ArticulosDuplicados, wait);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Focuses the clicked row before removing, because RemoveComponente hands only the grid
        /// and the list to RemoveFromGrid and the grid's current row must be the clicked one.
        /// </summary>
        private void CComponenteRemove_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var info = GridControlHelper.GetTableView(GridComponentes).GridMenu.MenuInfo as GridCellMenuInfo;
                if (info != null && info.Row != null)
                {
                    var rowHandle = info.Row.RowHandle.Value;
                    GridComponentes.View.FocusedRowHandle = rowHandle;
                    var linea = (SKUComponente)GridComponentes.GetRow(rowHandle);
                    RemoveComponente(linea);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bRemComp_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                SKUComponente selected = GridComponentes.GetFocusedRow() as SKUComponente;
                RemoveComponente(selected);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void GridComponentesView_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            try
            {
                SetModified(GridComponentes);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The argument is only checked for null; which row goes is decided by RemoveFromGrid from
        /// GridComponentes and Componentes, then the grid is notified and refreshed.
        /// </summary>
        private void RemoveComponente(SKUComponente componente)
        {
            try
            {
                if (componente != null)
                {
                    this.RemoveFromGrid<SKUComponente>(GridComponentes, Componentes);
                    RaisePropertyChanged(this, x => x.Componentes);
                    GridComponentes.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Unlocks the supplier price grid only when prices are kept per SKU and the screen is
        /// already editing; this method never locks it, which is left to ChangeControlsIsEnabled.
        /// LblPrecioProv is shown when prices are kept at product level.
        /// </summary>
        private void ChangePrecioProvTabReadOnly(bool readOnly)
        {
            if (!readOnly && IsEditing) GridControlHelper.SetGridControlReadOnly(GridPreciosProveedor, readOnly);
            LblPrecioProv.Visibility = readOnly ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Cell checks for supplier prices: Costo must be above zero, and Proveedor and Moneda must
        /// be set; other columns pass.
        /// </summary>
        private void PrecioProveedor_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                if (e.Column.FieldName.Equals("Costo"))
                {
                    decimal valor = (decimal)e.Value;
                    if (valor <= 0) e.SetError(string.Format(Labels.Propiedad_Empty, e.Column.Header), ErrorType.Critical);
                }
                else if (e.Column.FieldName.Equals("Proveedor"))
                {
                    Proveedor valor = (Proveedor)e.Value;
                    if (valor == null) e.SetError(string.Format(Labels.Propiedad_Empty, e.Column.Header), ErrorType.Critical);
                }
                else if (e.Column.FieldName.Equals("Moneda"))
                {
                    Moneda valor = (Moneda)e.Value;
                    if (valor == null) e.SetError(string.Format(Labels.Propiedad_Empty, e.Column.Header), ErrorType.Critical);
                }
                else if (e.Column.FieldName.Equals("Fecha"))
                {
                    DateTime valor = (DateTime)e.Value;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Removes the clicked supplier price from the focused SKU with RemoveWithDelete and marks
        /// the grid modified.
        /// </summary>
        private void CPrecioPrveedorRemove_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var info = GridControlHelper.GetTableView(GridPreciosProveedor).GridMenu.MenuInfo as GridCellMenuInfo;
                if (info != null && info.Row != null)
                {
                    var rowHandle = info.Row.RowHandle.Value;
                    GridPreciosProveedor.View.FocusedRowHandle = rowHandle;
                    var linea = (PrecioProveedor)GridPreciosProveedor.GetRow(rowHandle);
                    Actual.PreciosProveedores.RemoveWithDelete(linea);
                    SetModified(GridPreciosProveedor);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Row check for supplier prices: a supplier and a positive cost are required, and the row
        /// is stamped with the focused SKU's IDProductoEmpresa.
        /// </summary>
        private void PreciosProveedoresView_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            try
            {
                if (e.Value == null) return;
                PrecioProveedor val = (PrecioProveedor)e.Value;
                if (val.Proveedor == null) e.SetError(string.Format(Labels.Propiedad_Empty, ResourceHelper.GetPropertyDisplayName(typeof(PrecioProveedor).Name, "Proveedor")), ErrorType.Critical);
                if (val.Costo <= 0) e.SetError(string.Format(Labels.ConfigSKUEmpresa_PrecioProveedor_EmptyCosto, EntitiesFields.SKUEmpresa_PrecioProveedorCosto), ErrorType.Critical);
                val.IDProductoEmpresa = Actual.IDProductoEmpresa;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// New supplier price rows start with cost 0, the first currency in name order and today's
        /// date, so the user still has to enter a supplier and a positive cost before the row check
        /// passes.
        /// </summary>
        private void PreciosProveedoresView_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            try
            {
                GridPreciosProveedor.SetCellValue(e.RowHandle, GridPreciosProveedor.Columns["Costo"], 0);
                GridPreciosProveedor.SetCellValue(e.RowHandle, GridPreciosProveedor.Columns["Moneda"], Monedas.First());
                GridPreciosProveedor.SetCellValue(e.RowHandle, GridPreciosProveedor.Columns["Fecha"], DateTime.Today);
                SetModified(GridPreciosProveedor);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Code lookup for the supplier cell editor, resolved through the facade with the current
        /// query helper.
        /// </summary>
        object BtnEditPrecioProveedor_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            return Facade.GetObjectByCode<Proveedor>(code, _QueryHelper);
        }

        /// <summary>
        /// Search button of the supplier cell editor: loads the full Proveedor by the ID chosen in
        /// the popup, or returns null when nothing is chosen.
        /// </summary>
        private object BtnEditPrecioProveedor_SearchButtonClick(WaitCursorHelper wait)
        {
            var data = SelectEntity<Proveedor>(wait);
            if (data != null)
                return Facade.GetObjectByID<Proveedor>(data.ID, _QueryHelper, true);
            else
                return null;
        }


        /// <summary>
        /// Same rule as the supplier tab: unlocks the competitor price grid only when prices are
        /// per SKU and editing is on, and shows LblPrecioComp when they are kept at product level.
        /// </summary>
        private void ChangePrecioCompTabReadOnly(bool readOnly)
        {
            if (!readOnly && IsEditing) GridControlHelper.SetGridControlReadOnly(GridPreciosCompetencia, readOnly);
            LblPrecioComp.Visibility = readOnly ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Cell checks for competitor prices: the Empresa text must be non-empty, Moneda must be
        /// set and Precio must be above zero.
        /// </summary>
        private void PrecioCompetencia_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                if (e.Column.FieldName.Equals("Empresa"))
                {
                    string valor = e.Value as string;
                    if (string.IsNullOrEmpty(valor)) e.SetError(string.Format(Labels.Propiedad_Empty, e.Column.Header), ErrorType.Critical);
                }
                else if (e.Column.FieldName.Equals("Moneda"))
                {
                    Moneda valor = (Moneda)e.Value;
                    if (valor == null) e.SetError(string.Format(Labels.Propiedad_Empty, e.Column.Header), ErrorType.Critical);
                }
                else if (e.Column.FieldName.Equals("Precio"))
                {
                    decimal valor = (decimal)e.Value;
                    if (valor <= 0) e.SetError(string.Format(Labels.Propiedad_Empty, e.Column.Header), ErrorType.Critical);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Row check for competitor prices: Empresa, FechaRelevado and a positive Precio are
        /// required, and the row is stamped with the focused SKU's IDProductoEmpresa.
        /// </summary>
        private void PreciosCompetenciaView_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            try
            {
                if (e.Value == null) return;
                PrecioCompetencia val = (PrecioCompetencia)e.Value;
                if (val.Empresa == null) e.SetError(string.Format(Labels.Propiedad_Empty, ResourceHelper.GetPropertyDisplayName(typeof(PrecioProveedor).Name, "Empresa")), ErrorType.Critical);
                if (val.FechaRelevado == null) e.SetError(string.Format(Labels.Propiedad_Empty, ResourceHelper.GetPropertyDisplayName(typeof(PrecioProveedor).Name, "FechaRelevado")), ErrorType.Critical);
                if (val.Precio <= 0) e.SetError(string.Format(Labels.ConfigSKUEmpresa_PrecioCompetencia_EmptyCosto, EntitiesFields.SKUEmpresa_PrecioCompetenciaPrecio), ErrorType.Critical);
                val.IDProductoEmpresa = Actual.IDProductoEmpresa;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Removes the clicked competitor price from the focused SKU with RemoveWithDelete and
        /// marks the grid modified.
        /// </summary>
        private void CPrecioCompetenciaRemove_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var info = GridControlHelper.GetTableView(GridPreciosCompetencia).GridMenu.MenuInfo as GridCellMenuInfo;
                if (info != null && info.Row != null)
                {
                    var rowHandle = info.Row.RowHandle.Value;
                    GridPreciosCompetencia.View.FocusedRowHandle = rowHandle;
                    var linea = (PrecioCompetencia)GridPreciosCompetencia.GetRow(rowHandle);
                    Actual.PreciosCompetencia.RemoveWithDelete(linea);
                    SetModified(GridPreciosCompetencia);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// New competitor price rows start dated today in the first currency with price 0, which
        /// the row check rejects until a positive price is entered.
        /// </summary>
        private void PreciosCompetenciaView_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            try
            {
                GridPreciosCompetencia.SetCellValue(e.RowHandle, GridPreciosCompetencia.Columns["FechaRelevado"], DateTime.Today);
                GridPreciosCompetencia.SetCellValue(e.RowHandle, GridPreciosCompetencia.Columns["Moneda"], Monedas.First());
                GridPreciosCompetencia.SetCellValue(e.RowHandle, GridPreciosCompetencia.Columns["Precio"], 0);
                SetModified(GridPreciosCompetencia);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Opens the screen on a given product from outside: loads it, shows its internal code in
        /// the picker, and uses the -1 then 0 refocus so the focus handler loads the first SKU even
        /// when row 0 was already focused.
        /// </summary>
        public void SetProducto(EntityID<ProductoEmpresa> producto)
        {
            Producto = RetirveProducto(producto.ID);
            BtnEditProducto.SetInputText(Producto.Producto.CodigoInterno);
            GridSKUs.View.FocusedRowHandle = -1;
            GridSKUs.View.FocusedRowHandle = 0;
        }

        /// <summary>
        /// Disposes the current query helper and creates a new one before reloading reference data
        /// and the product, so everything shown after a load comes from the new helper. The saldo
        /// check box and the season hint then follow the product-level flags.
        /// </summary>
        private ProductoEmpresa RetirveProducto(long id)
        {
            _QueryHelper.Dispose();
            _QueryHelper = new IPoint.Common.BL.Utils.QueryHelper();
            InitializeData();
            var producto = Facade.GetProductoForEditSKUs(id, _QueryHelper);
            ChkEsSaldo.IsReadOnly = producto.SaldoNivelProducto;
            LblSaldo.Visibility = producto.SaldoNivelProducto ? Visibility.Visible : Visibility.Collapsed;
            LblTemporada.Text = producto.Producto.TemporadaANivelProducto ? Labels.ConfigSKUEmpresa_TempodadaReadonly : Labels.ConfigSKUEmpresa_ChangeTemporadaTip;
            return producto;
        }

        /// <summary>
        /// Single switch for the edit controls. The season combo also needs the season to be kept
        /// per SKU, and the price grids and cost fields only change when the product keeps them per
        /// SKU, so product-level data stays locked in either mode. It reads Actual.SKU, so a SKU
        /// must be focused when this runs.
        /// </summary>
        private void ChangeControlsIsEnabled(bool isEnabled)
        {
            ChkEsSaldo.IsEnabled = isEnabled;
            ChkContabilizaStock.IsEnabled = isEnabled;
            CmbTemporada.IsEnabled = isEnabled && !Actual.SKU.Producto.TemporadaANivelProducto;

            BtnAddCode.IsEnabled = isEnabled;
            BtnDelCode.IsEnabled = isEnabled;
            BtnSetInterno.IsEnabled = isEnabled;

            GridControlHelper.SetGridControlReadOnly(GridComponentes, !isEnabled);
            bNewComp.IsEnabled = isEnabled;
            bRemComp.IsEnabled = isEnabled;

            GridControlHelper.SetGridControlReadOnly(GridPropiedades, !isEnabled);
            // The new-item row is placed at the top only when the property grid is enabled.
            if (GridPropiedades.IsEnabled)
                GridControlHelper.GetTableView(GridPropiedades).NewItemRowPosition = NewItemRowPosition.Top;

            if (Producto != null && !Producto.PrecioProveedorNivelProducto)
                GridControlHelper.SetGridControlReadOnly(GridPreciosProveedor, !isEnabled);

            if (Producto != null && !Producto.PrecioCompetenciaNivelProducto)
                GridControlHelper.SetGridControlReadOnly(GridPreciosCompetencia, !isEnabled);

            if (Producto != null && !Producto.CostoNivelProducto)
            {
                TxtCosto.IsEnabled = isEnabled;
                TxtCostoFin.IsEnabled = isEnabled;
                CmbMonedaCosto.IsEnabled = isEnabled;
                TxtPorcentajePrvObs.IsEnabled = isEnabled;
                TxtPorcentajeSegunda.IsEnabled = isEnabled;
                DTxtVigencia.IsEnabled = isEnabled;
            }

            CmbEstado.IsEnabled = isEnabled;
            TxtMotivoCambioEstado.IsEnabled = isEnabled;

            CombosCategorias.ForEach(x => x.IsEnabled = isEnabled);
        }

        /// <summary>
        /// Entering edit mode needs a focused SKU row; without one nothing happens.
        /// </summary>
        private void OnEdit()
        {
            var sku = GridSKUs.GetFocusedRow();
            if (sku != null)
            {
                ChangeControlsIsEnabled(true);
                IsEditing = true;
            }
        }

        /// <summary>
        /// Any cell edit in a grid view wired to this handler marks the screen modified through
        /// GridControlHelper.
        /// </summary>
        private void GridView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                GridControlHelper.SetModified((sender as DevExpress.Xpf.Grid.TableView).Grid, e, this);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Reloads units and currencies sorted by name, takes seasons from PrincipalBase, clears
        /// itemRemoved and fetches the structures with values. It runs on each product load, so
        /// these lists are read again every time.
        /// </summary>
        private void InitializeData()
        {
            Unidades = Facade.GetAllObject<Unidad>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
            Monedas = Facade.GetAllObject<Moneda>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
            Temporadas = PrincipalBase.AllTemporadas;
            itemRemoved = false;

            // On the first call, made from the constructor, the resource may not be found, hence
            // the null check.
            var cvsMonedas = Resources["MonedasList"] as CollectionViewSource;
            if (cvsMonedas != null) cvsMonedas.Source = Monedas;
            UgConValores = Facade.GetAllEstructurasDeUnidadGestionConValores(null);
        }

        /// <summary>
        /// Rebuilds the category panel for the focused SKU: one row with label, value combo and
        /// edit button for each category of the product's unit of management, in display order, but
        /// only for categories the SKU has a value for. Combos start disabled and are enabled
        /// together with the other edit controls.
        /// </summary>
        private void LoadCategorias()
        {
            botonesAddcategorias.Clear();
            CombosCategorias.Clear();
            contentCategorias.Children.Clear();
            ValoresProducto = null;
            var estructuras = ServerFacade.GetAllEstructurasDeUnidadGestion(new EntityID<UnidadGestion>(Actual.ProductoEmpresa.Producto.UnidadGestion.IDUnidadGestion), UgConValores).ToList();
            estructurasForSKUs = estructuras;
            List<CategoriaProducto> categorias = estructurasForSKUs.OrderBy(x => x.OrdenDespliegue).Select(x => x.Categoria).ToList();

            // ValoresProducto was set to null just above, so this always refills it from the SKU's
            // current values.
            if (ValoresProducto == null || !ValoresProducto.Any()) ValoresProducto = Actual.SKU.Valores.ToList();
            foreach (CategoriaProducto categoria in categorias)
            {
                ValorCategoria valorCatProducto = Actual.GetValorCategoria(categoria);
                if (valorCatProducto != null)
                {
                    // First() finds a match because categorias is projected from these same
                    // structures.
                    EstructuraUnidadGestion estru = estructurasForSKUs.Where(x => x.IDCategoria == categoria.ID).First();
                    StackPanel wp = new StackPanel() { Orientation = Orientation.Horizontal };
                    LookUpEditExtended cmbEditCat = new LookUpEditExtended()
                    {
                        Tag = new ProductoEdit.ComboCategoriaTag()
                        {
                            Categoria = categoria,
                        },
                        DisplayMember = "Valor",
                        ItemsSource = estru.ValoresRealesHeredados,
                        MinWidth = 140,
                        MaxWidth = 140,
                        Height = 25,
                        VerticalAlignment = VerticalAlignment.Top,
                        InvalidValueBehavior = DevExpress.Xpf.Editors.Validation.InvalidValueBehavior.AllowLeaveEditor,
                        IsEnabled = false
                    };
                    cmbEditCat.EditValueChanged += cmbEditCat_EditValueChanged;
                    cmbEditCat.Columns.Add(new GridColumn() { FieldName = "Codigo", Header = IPoint.Commons.Properties.EntitiesFields.Property_Codigo });
                    cmbEditCat.Columns.Add(new GridColumn() { FieldName = "Valor", Header = IPoint.Commons.Properties.EntitiesFields.Property_Valor });
                    // The SKU's current value is preselected; if this raises
                    // cmbEditCat_EditValueChanged, the handler finds the same value ID and makes
                    // no change.
                    var preValue = ValoresProducto.Where(x => x.IDCategoria == categoria.IDCategoriaProducto).FirstOrDefault();
                    if (preValue != null) cmbEditCat.SelectedItem = preValue;
                    TextBlock block = new TextBlock
                    {
                        Style = (Style)Application.Current.Resources["etiquetaCampo"],
                        Width = 140,
                        Text = categoria.Nombre,
                        ToolTip = categoria.Nombre,
                        VerticalAlignment = VerticalAlignment.Top,
                        Margin = new Thickness(0, 3, 0, 0)
                    };
                    Button btnEditar = new Button();
                    btnEditar.Focusable = false;
                    // The button shares the combo's tag, so both carry the same category.
                    btnEditar.Tag = cmbEditCat.Tag;
                    btnEditar.IsEnabled = true;
                    btnEditar.Height = 25;
                    btnEditar.VerticalAlignment = VerticalAlignment.Top;
                    Image img = new Image();
                    img.Source = EditCategoriaImage;
                    btnEditar.Content = img;
                    btnEditar.Margin = new Thickness(0, 0, 10, 0);
                    btnEditar.ToolTip = StringUtils.FormatString("Editar Valores de {0}", categoria.Nombre);
                    btnEditar.Click += bEditCategorias_Click;
                    wp.Children.Add(block);
                    wp.Children.Add(cmbEditCat);
                    wp.Children.Add(btnEditar);
                    contentCategorias.Children.Add(wp);
                    CombosCategorias.Add(cmbEditCat);
                    botonesAddcategorias.Add(btnEditar);
                }
            }
        }

        /// <summary>
        /// Replaces the SKU's value for the combo's category. The previous value is found by
        /// category in ValoresProducto; when the IDs differ the screen is marked modified and,
        /// unless the SKU already holds the new value, the old one is swapped out of both
        /// Actual.SKU.Valores and ValoresProducto. For example changing a category from value 5 to
        /// value 7 removes 5 and adds 7 in both lists.
        /// </summary>
        private void cmbEditCat_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            ValorCategoria SelectedCategoria = (sender as LookUpEditExtended).SelectedItem as ValorCategoria;
            if (SelectedCategoria == null) return;

            var valuePreviusELiminate = ValoresProducto.Where(x => x.IDCategoria == SelectedCategoria.IDCategoria).FirstOrDefault();

            if (SelectedCategoria.IDValorCategoria != valuePreviusELiminate.IDValorCategoria)
            {
                IsModified = true;
                if (!Actual.SKU.Valores.Contains(SelectedCategoria))
                {
                    Actual.SKU.Valores.Remove(valuePreviusELiminate);
                    Actual.SKU.Valores.Add(SelectedCategoria);
                    ValoresProducto.Remove(valuePreviusELiminate);
                    ValoresProducto.Add(SelectedCategoria);
                }
            }
        }

        /// <summary>
        /// Refresh reloads the product only when there are unsaved changes; otherwise it just
        /// leaves edit mode.
        /// </summary>
        private void Refresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    DoCancel(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Whether a SKU counts stock may only change while its total stock is zero. With stock on
        /// hand the user sees an error and the check box is flipped back, with
        /// _revirtiendoContabilizaStock set so the change event this raises returns early; for
        /// example with a total of 12, ticking the box shows the error and unticks it.
        /// </summary>
        private void ChkContabilizaStock_Changed(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsEditing) return;
                if (_revirtiendoContabilizaStock) return;
                if (Actual == null) return;
                using (var wait = WaitCursor())
                {
                    if (Facade.GetStockTotalSKUEmpresa(Actual.GetEntityID(), _QueryHelper) != 0)
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Messages.ConfiguracionSKUEmpresa_ChangeContabilizaStockNotZero, wait);
                        e.Handled = true;
                        _revirtiendoContabilizaStock = true;
                        try
                        {
                            ChkContabilizaStock.IsChecked = !ChkContabilizaStock.IsChecked;
                        }
                        finally
                        {
                            _revirtiendoContabilizaStock = false;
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
        /// Opens the bulk barcode maintenance screen as a popup over this one.
        /// </summary>
        private void LnkEdicionMasiva_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    MtoCodigosBarra mto = new MtoCodigosBarra(App);
                    mto.ShowPopup(ContainerWindow, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Quick product search through the facade, passing the typed text with a fixed 20 to
        /// QuickFindProductos.
        /// </summary>
        private async Task<object> SearchMatchingArticulos(string searchText)
        {
            return await Facade.QuickFindProductos(searchText, null, 20, null);
        }
    }
}
