/*
 * A WPF screen that moves stock of one SKU from its current quality to another quality, and
 * separately creates quality variants for a single SKU or for every SKU of a product. Choosing an
 * SKU fills Actual.Producto and a target-quality list that leaves out the SKU's own quality.
 * Picking a target quality either finds an existing SKU of that quality or generates a new
 * internal code. Confirming sends SKU, quality, quantity, fault IDs, location and optional code to
 * GenerarPasajeDeCalidad, can print a label with an outlet price, then resets the form through
 * NewActualForPasaje. Actual and SKU are the shared state, and RaiseActualChanged enables the pass
 * group only while an SKU is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Server.BL;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.Util;
using IPoint.Commons.UI.Busquedas;
using IPoint.Common.BL.Utils;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.Properties;
using IPoint.Common.BL;
using DevExpress.Xpf.Bars;
using IPoint.Commons.Properties;
using DevExpress.XtraEditors.DXErrorProvider;
using BeldeVik.Busquedas;
using IPoint.Commons.UI.Util.XtraReportPreview;

namespace BeldeVik.Ediciones.Productos
{
    /// <summary>
    /// Lógica de interacción para PasajeCalidad.xaml
    /// </summary>
    public partial class PasajeCalidad : CasoUso
    {
        /// <summary>
        /// Inputs for one pending quality pass, bound by the form; the whole object is replaced on
        /// reset and when a different SKU is chosen, so no value from a previous SKU survives.
        /// </summary>
        public class Data
        {
            public Producto Producto { get; set; }

            public Calidad CalidadHacia { get; set; }

            public int? Cantidad { get; set; }

            public Deposito Deposito { get; set; }

            public DepositoUbicacion Ubicacion { get; set; }

            /// <summary>
            /// Faults attached to the pass; only their IDFallaSKU values reach the server, and
            /// bAddFalla_ItemClick keeps them free of duplicate IDs.
            /// </summary>
            public ObservableCollection<FallaMercaderia> Fallas { get; set; }

            /// <summary>
            /// Holds either a freshly generated internal code or the barcode of an SKU that already
            /// has the target quality, depending on CmbCalidad_SelectedIndexChanged.
            /// </summary>
            public string NuevoCodigoInterno { get; set; }

            /// <summary>
            /// True only when no SKU of the target quality exists; the confirm handler sends
            /// NuevoCodigoInterno only in that case and null otherwise.
            /// </summary>
            public bool IsNuevoCodigoEnabled { get; set; }

            public Data()
            {
                // Created here so Count, Any and Add can be used without null checks.
                this.Fallas = new ObservableCollection<FallaMercaderia>();
            }
        }

        public SKUEmpresa SKU { get; set; }

        public Data Actual { get; set; }

        /// <summary>
        /// Target qualities for the pass: every quality except the selected SKU's own, rebuilt by
        /// UpdateCalidad on each SKU change.
        /// </summary>
        public List<Calidad> CalidadLookup { get; set; }
        /// <summary>
        /// Every quality, loaded once in the constructor, unlike CalidadLookup which depends on the
        /// selected SKU.
        /// </summary>
        public List<Calidad> AllCalidadLookup { get; set; }

        public List<DepositoUbicacion> UbicacionLookup { get; set; }

        /// <summary>
        /// Yields null when the base facade is another type; the constructor rejects that case, so
        /// the other members can use it without checks.
        /// </summary>
        private ServerFacade Facade
        {
            get { return base.Facade as ServerFacade; }
        }

        /// <summary>
        /// Quality chosen in the "new quality" section, used together with SKUNueva or
        /// ProductoNueva.
        /// </summary>
        public Calidad Calidad { get; set; }

        public SKUEmpresa SKUNueva { get; set; }

        public ProductoEmpresa ProductoNueva { get; set; }

        /// <summary>
        /// Label report picked in BtnElegirReporteImp_Click; null means no report is chosen, and
        /// confirming is blocked while printing is on.
        /// </summary>
        public ReportHelper.SelectReportSelectionData selReportSelectionData { get; set; }
        /// <summary>
        /// Outlet price printed on the label; it is rounded to two decimals and also encoded into
        /// the label barcode.
        /// </summary>
        public decimal PrecioOutlet { get; set; }

        public bool ImprimirEtiqueta { get; set; }

        public List<Moneda> Monedas { get; set; }

        public Moneda MonedaSelected { get; set; }

        /// <summary>
        /// Shows or hides the label-printing controls and follows ImprimirEtiqueta.
        /// </summary>
        public Visibility gImprimirEtiquetaVisibility { get; set; }

        public PasajeCalidad(IIPointApp app) : base(app)
        {
            // A company must be selected in the session, because the deposit filter, the product
            // lookup and the parameter read all use it.
            if (this.App.SessionManager.Empresa == null) throw new ErrorDeProgramacionException("No se puede entrar si la empresa es null.");
            if (this.Facade == null) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
            this.Monedas
                = this.Facade.GetAllEmptyObject<Moneda>(this._QueryHelper, true);
            this.AllCalidadLookup = this.Facade.GetAllEmptyObject<Calidad>(this._QueryHelper, true);
            // Label printing starts on or off according to a company parameter.
            this.ImprimirEtiqueta = Facade.GetValorParametro(App.SessionManager.Empresa, ParametrosCodes.IMPRIMIR_ETIQUETA_PASAJE_CALIDAD_DEFAULT).GetBoolean();
            this.gImprimirEtiquetaVisibility = Visibility.Collapsed;
            // The lookups above are filled before InitializeComponent, so the bindings created
            // there read them already loaded.
            this.InitializeComponent();
            // Must run after InitializeComponent because it writes to named controls such as
            // textReporteImp and SelSKU.
            NewActualForPasaje();
            // The label group stays disabled until one of the SKU searches finds an SKU and
            // enables it.
            this.GrpImpEtiqueta.IsEnabled = false;
            gImprimirEtiquetaVisibility = this.ImprimirEtiqueta ? Visibility.Visible : Visibility.Collapsed;
            CmbMoneda.Validate += CmbMoneda_Validate;
            // Raised explicitly because the visibility is changed after the bindings already read
            // it.
            RaisePropertyChanged(x=> x.gImprimirEtiquetaVisibility);
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return this.ContentTitle; }
        }

        protected override Visual ModificationControlContainer
        {
            get { return null; }
        }

        /// <summary>
        /// Fills the deposit tree only once; the ItemsSource check stops a reload on later Loaded
        /// events. Without a session branch it lists all deposits of the company, otherwise only
        /// that branch's deposits, with location aisle, shelf unit and shelf eager-loaded in both
        /// cases.
        /// </summary>
        private void CmbBoxTreeDepositos_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Sucursal sucursal = this.App.SessionManager.Sucursal;
                if (this.CmbBoxTreeDepositos.ItemsSource != null) return;

                if (sucursal == null)
                {
                    this.CmbBoxTreeDepositos.ItemsSource = this.Facade.GetAllEmptyObject<Deposito>(this._QueryHelper, true, x => x.Sucursal, x => x.Ubicaciones[0].Pasillo, x => x.Ubicaciones[0].Estanteria, x => x.Ubicaciones[0].Estante)
                        .Where(x => x.Sucursal.IDEmpresa == this.App.SessionManager.Empresa.ID).ToList();
                }
                else
                {
                    this.CmbBoxTreeDepositos.ItemsSource = this.Facade.GetObjectByID<Sucursal>(sucursal.ID, this._QueryHelper, true, x => x.Depositos[0].Ubicaciones[0].Pasillo, x => x.Depositos[0].Ubicaciones[0].Estanteria, x => x.Depositos[0].Ubicaciones[0].Estante)
                        .Depositos.ToList();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Runs when the SKU selector changes. A previous Actual is discarded if it had a product,
        /// so quality, quantity and faults from another SKU are not reused. SKUs with components
        /// are rejected and the selector is cleared. Otherwise the product is set and the quality
        /// list rebuilt.
        /// </summary>
        private void Articulo_EntityChanged(object sender, EntityChangeEventArgs e)
        {
            try
            {
                if (this.Actual.Producto != null)
                    this.Actual = new Data();

                if (this.SKU == null)
                    this.Actual.Producto = null;
                else if (this.Facade.SKUEsTieneComponentes(this.SKU.GetEntityID()))
                {
                    MessageHandler.ShowErrorMessage(this.ContainerWindow, "No se está implementado el pasaje de calidad de Packs");
                    this.SKU = null;
                    this.Actual.Producto = null;
                    this.SelSKU.Clean();
                }
                else
                {
                    this.Actual.Producto = this.SKU.SKU.Producto;

                    this.UpdateCalidad();
                }

                this.RaiseActualChanged();

                this.RaisePropertyChanged(x => x.SKU);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnConfirmarPasaje_Click(object sender, RoutedEventArgs e)
        {
            // Turns the outlet price into whole cents for the label barcode.
            int multiplicador = 100;

            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    // The report is required before anything is sent, so a pass is never recorded
                    // without the label the user asked for.
                    if (ImprimirEtiqueta && selReportSelectionData == null)
                    {
                        MessageHandler.ShowErrorMessage(this.ContainerWindow, Labels.PasajeCalidad_EmptyReporteImpConfirmation, wait);
                        return;
                    }

                    // A pass with no faults is allowed but must be confirmed by the user.
                    if (this.Actual.Fallas.Count() == 0)
                    {
                        if (!MessageHandler.ShowConfirmationMessage(this.ContainerWindow, Labels.PasajeCalidad_EmptyFallasConfirmation, wait: wait))
                            return;
                    }
                    string codigoNuevo = Actual.IsNuevoCodigoEnabled ? this.Actual.NuevoCodigoInterno : null;                    
                    // Relies on CalidadHacia, Cantidad and Ubicacion being set; a null Cantidad
                    // makes .Value throw, and the catch below reports it.
                    this.Facade.GenerarPasajeDeCalidad(
                        this.SKU.GetEntityID(),
                        this.Actual.CalidadHacia.GetEntityID(),
                        this.Actual.Cantidad.Value,
                        this.Actual.Fallas.Select(x => x.IDFallaSKU).ToList(),
                        this.Actual.Ubicacion.GetEntityID(),
                        codigoNuevo);


                    // From here the pass is already recorded; an exception while printing goes to
                    // the catch and skips NewActualForPasaje, so the form keeps its values.
                    MessageHandler.ShowInformationMessage(this.ContainerWindow, Labels.PasajeCalidad_PasajeOK, wait);
                                      
                    if (ImprimirEtiqueta)
                    {
                        if (selReportSelectionData == null) return;


                        // Maps each label's data to its copy count, as PrintingStatus.SetData
                        // expects.
                        Dictionary<SKUEmpresaSelectionData, short> DataImp = new Dictionary<SKUEmpresaSelectionData, short>();

                        SKUEmpresaSelectionData d = new SKUEmpresaSelectionData();

                        d = d.CreateSelectionDataFromEntity(this.SKU) as SKUEmpresaSelectionData;
                        // Example: a price of 12.345 rounds to 12.34, which times 100 gives 1234,
                        // so with currency code USD the value built below is USD1234.
                        d.PrecioOutlet = Math.Round(this.PrecioOutlet, 2);
                        d.Moneda = MonedaSelected?.Codigo;

                        var outlet = StringUtils.FormatString("{0}{1}", d.Moneda, Convert.ToInt32(d.PrecioOutlet * multiplicador));

                        
                        // Builds the label code from the first and the last character of
                        // NuevoCodigoInterno followed by the currency-and-cents text, e.g. A123B
                        // with USD1234 gives ABUSD1234 before IncrementCodeEtiqString is applied.
                        var codigoEtiqueta = StringUtils.IncrementCodeEtiqString(StringUtils.FormatString("{0}{1}{2}", Actual.NuevoCodigoInterno.Substring(0, 1), Actual.NuevoCodigoInterno.Substring(Actual.NuevoCodigoInterno.Length -1, 1), outlet));

                        // The label carries two barcodes: the internal code with the flag true and
                        // the derived label code with the flag false.
                        d.CodigosBarra = new List<Tuple<string, bool,long>> {new Tuple<string, bool,long>(Actual.NuevoCodigoInterno, true, 0),
                                                                        new Tuple<string, bool,long>(codigoEtiqueta, false, 0)};
                        d.Descripcion = this.descripcionImpEtiqueta.Text;

                        // Convert.ToInt16 throws OverflowException above 32767 copies, and the
                        // outer catch reports it.
                        DataImp.Add(d, Convert.ToInt16(selReportSelectionData.CantidadCopias));

                        PrintingStatus winPrintStatus = new PrintingStatus(selReportSelectionData);
                        winPrintStatus.SetData(DataImp);

                        // Modal; the form reset below waits until the print window closes.
                        winPrintStatus.ShowDialog();

                    }

                    // Clears SKU, Actual and the label fields so the next pass starts empty.
                    this.NewActualForPasaje();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        /// <summary>
        /// Only the ID of the selector that matches the radio button is sent, so a value left in
        /// the hidden one is not used.
        /// </summary>
        private void BtnConfirmarNueva_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = this.WaitCursor())
                {
                    // The result is true when the quality was created and false when it already
                    // existed, as the messages below show.
                    bool restul = this.Facade.CrearNuevaCalidad(this.RbCalidadSKU.IsSelected ? this.SKUNueva.GetEntityID() : null, this.RbCalidadSKU.IsSelected ? null : this.ProductoNueva.GetEntityID(), this.Calidad.GetEntityID());

                    if (this.RbCalidadSKU.IsSelected)
                    {
                        if (restul)
                            MessageHandler.ShowInformationMessage(this.ContainerWindow, StringUtils.FormatString(Labels.PasajeCalidad_Nueva_SKU_Creado, this.Calidad.Nombre, this.SKUNueva.CodigoInterno), wait);
                        else
                            MessageHandler.ShowInformationMessage(this.ContainerWindow, StringUtils.FormatString(Labels.PasajeCalidad_Nueva_SKU_Existia, this.Calidad.Nombre, this.SKUNueva.CodigoInterno), wait);
                    }
                    else
                    {
                        if (restul)
                            MessageHandler.ShowInformationMessage(this.ContainerWindow, StringUtils.FormatString(Labels.PasajeCalidad_Nueva_SKUsProducto_Creado, this.Calidad.Nombre, this.ProductoNueva.Producto.CodigoInterno), wait);
                        else
                            MessageHandler.ShowInformationMessage(this.ContainerWindow, StringUtils.FormatString(Labels.PasajeCalidad_Nueva_SKUsProducto_Existia, this.ProductoNueva.Producto.CodigoInterno, this.Calidad.Nombre), wait);
                    }

                    // Sets the section back to SKU mode with no SKU, no product and the first
                    // quality.
                    RbCalidadSKU.IsSelected = true;
                    SKUNueva = null;
                    this.RaisePropertyChanged(x => x.SKUNueva);
                    ProductoNueva = null;
                    this.RaisePropertyChanged(x => x.ProductoNueva);
                    this.CmbCalidadNueva.SelectedIndex = 0;
                    // Revalidating both selectors after clearing them updates their required-field
                    // state.
                    SelSKUCalidadNueva.ForceValidate();
                    SelProductoCalidadNueva.ForceValidate();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Opens a multi-select fault popup; each chosen ID not yet in the list is loaded from the
        /// server and added, so choosing the same fault twice adds it once.
        /// </summary>
        private void bAddFalla_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    FallaSelection selection = FallaSelection.GetMulti(this.App, wait, false);
                    if (!selection.ShowPopup(this.ContainerWindow, wait))
                        return;

                    foreach (EntitySelectionData data in selection.SelectedItemsList)
                    {
                        if (!this.Actual.Fallas.Any(x => data.ID == x.IDFallaSKU))
                            this.Actual.Fallas.Add(this.Facade.GetObjectByID<FallaMercaderia>(data.ID, this._QueryHelper));
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bRemoveFalla_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Removes the focused fault from both the grid and Actual.Fallas.
                this.RemoveFromGrid(this.GrdData, this.Actual.Fallas, false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Runs when the target quality changes. When no SKU of that quality exists, a new internal
        /// code is generated and the user may send it. When one exists, its barcode is shown and
        /// the code is not sent.
        /// </summary>
        private void CmbCalidad_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both the SKU and the target quality are needed for the lookup; with either
                // missing skuToExist is null and no code is generated.
                SKUEmpresa skuToExist = this.SKU != null && this.Actual.CalidadHacia != null
                    ? this.Facade.GetOtherCalidadFromSKU(this.SKU.GetEntityID(), this.Actual.CalidadHacia.GetEntityID(), this._QueryHelper)
                    : null;
                this.Actual.IsNuevoCodigoEnabled = skuToExist == null;
                if (skuToExist == null)
                {
                    if (this.SKU != null && this.Actual.CalidadHacia != null)
                    {
                        // Genera el codigo interno para SKU
                        try
                        {
                            this.Actual.NuevoCodigoInterno = this.Facade.GenerateCodigoInternoSKU(this.SKU.SKU, this.Actual.CalidadHacia.GetEntityID(), this._QueryHelper);
                        }
                        catch (BusinessException)
                        {
                            // A rejected code generation clears the target quality and refreshes
                            // the form before rethrowing, so the outer catch reports the error
                            // with no quality selected.
                            this.Actual.CalidadHacia = null;
                            this.RaiseActualChanged();

                            throw;
                        }
                    }
                }
                else
                    this.Actual.NuevoCodigoInterno = skuToExist.CodigoInterno != null ? skuToExist.CodigoInterno.CodigoBarras : null;

                // Refreshes bindings for the code and the enabled flag changed above.
                this.RaiseActualChanged();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TableView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                // Remove is enabled only while a fault row has focus.
                this.bRemoveFalla.IsEnabled = GridControlHelper.GetFocusedItem<FallaMercaderia>(this.GrdData) != null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void RadioButtonList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Guards against the selector field still being null when the selection changes.
                if (this.SelSKUCalidadNueva != null)
                {
                    // Only one selector is visible and required at a time, matching the ID that
                    // BtnConfirmarNueva_Click sends.
                    bool isSKU = this.RbCalidadSKU.IsSelected;
                    this.SelSKUCalidadNueva.Visibility = isSKU ? Visibility.Visible : Visibility.Collapsed;
                    this.SelSKUCalidadNueva.Required = isSKU;
                    this.SelProductoCalidadNueva.Visibility = !isSKU ? Visibility.Visible : Visibility.Collapsed;
                    this.SelProductoCalidadNueva.Required = !isSKU;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void CmbBoxTreeDepositos_SelectedItemChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Refills locations from the chosen deposit's eager-loaded Ubicaciones, or empties
                // them when no deposit is chosen.
                this.UbicacionLookup = this.Actual.Deposito != null
                    ? this.Actual.Deposito.Ubicaciones.ToList()
                    : new List<DepositoUbicacion>();

                this.RaisePropertyChanged(x => x.UbicacionLookup);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Popup search for an SKU; the label group is enabled once an SKU is loaded.
        /// </summary>
        private object SearchArticuloClick(WaitCursorHelper wait)
        {
            var data = this.SelectEntity<SKUEmpresa>(wait);
            if (data != null)
            {
                var sKU = this.Facade.GetSKUEmpresaByID(new EntityID<SKUEmpresa>(data.ID), false, false, this._QueryHelper);
                if (sKU != null)
                    this.GrpImpEtiqueta.IsEnabled = true;
                return sKU;
            }
            else return null; 
        }

        /// <summary>
        /// Lookup by typed code: barcode first; if none matches, the code is tried as a product
        /// internal code or GTIN, the user picks one of that product's SKUs in a popup, and that
        /// SKU is reloaded by its internal code.
        /// </summary>
        private object SearchArticuloByCode(string code, WaitCursorHelper wait)
        {
            var unidadGestiones = PrincipalBase.SKUFilterUnidadesGestionHabilitadas;            

            SKUEmpresa sku = this.Facade.GetSKUEmpresaByCodigoBarras(code, null, unidadGestiones, false, this._QueryHelper);

            if (sku == null)
            {
                ProductoEmpresa producto = this.Facade.GetProductoEmpresaByCoditoInternoOrGTIN(code, true, this._QueryHelper);

                if (producto == null)
                    return null;

                if (producto != null)
                {
                    Sucursal sucursalLogueado = this.App.SessionManager.Sucursal;
                    SkuOfProductoSelection s = new SkuOfProductoSelection(this.App, producto, AgregarProductosPorGrilla.SoloMostrar, sucursalLogueado.GetEntityID(), false);
                    if (s.ShowPopup(this.ContainerWindow, wait))
                    {
                        // The popup is opened in single-selection mode, so more than one selected
                        // SKU is treated as a programming error.
                        if (s.LstSelectedSKUEmpresa.Count > 1)
                            throw new ErrorDeProgramacionException("La funcionalidad Selección Múltiple de SKUs no debería estar habilitada en Consulta Articulo");

                        SKUEmpresaSelectionData skuDef = s.LstSelectedSKUEmpresa.First().SKU;

                        sku = this.Facade.GetSKUEmpresaByCodigoBarras(skuDef.CodigoInterno, null, unidadGestiones, false, this._QueryHelper);
                    }
                }
            }

            if (sku != null)
                this.GrpImpEtiqueta.IsEnabled = true;

            return sku;
        }                

        /// <summary>
        /// Needs SKU to be set; the first quality other than the SKU's own becomes the default
        /// target, or null when there is none.
        /// </summary>
        private void UpdateCalidad()
        {
            this.CalidadLookup = this.Facade.GetAllObject<Calidad>(this._QueryHelper)
                .Where(x => !x.Equals(this.SKU.Calidad)).ToList();

            this.RaisePropertyChanged(x => x.CalidadLookup);

            if(this.Actual != null)
                this.Actual.CalidadHacia = this.CalidadLookup.FirstOrDefault();
        }                

        /// <summary>
        /// Restores the screen to its empty starting state and returns focus to the SKU selector
        /// for the next pass.
        /// </summary>
        private void NewActualForPasaje()
        {
            this.Actual = new Data();
            this.SKU = null;
            this.MonedaSelected = null;
            this.PrecioOutlet = 0;
            this.selReportSelectionData = null;
            this.textReporteImp.Text = "<Seleccione un Reporte>";
            this.descripcionImpEtiqueta.Text = null;
            this.RaisePropertyChanged(x => x.MonedaSelected);
            this.RaisePropertyChanged(x => x.PrecioOutlet);
            this.RaisePropertyChanged(x => x.SKU);
            this.RaiseActualChanged();
            this.SelSKU.Focus();
        }

        private void RaiseActualChanged()
        {
            // The pass group is usable only while an SKU is selected; every change to Actual goes
            // through here to keep that in step.
            this.GrpPasaje.IsEnabled = this.SKU != null;
            this.RaisePropertyChanged(x => x.Actual);
        }

        /// <summary>
        /// Finds the product by code and returns its entry for the session company, or null when
        /// either is missing.
        /// </summary>
        private object SearchProdcutoByCode(string code, WaitCursorHelper wait)
        {
            Producto producto = this.Facade.GetProductoByCodigo(code, _QueryHelper);

            if (producto == null) return null;

            return producto.ProductosEmpresa.Where(x => x.IDEmpresa == this.App.SessionManager.Empresa.ID).FirstOrDefault();
        }

        /// <summary>
        /// Popup search that loads the chosen company product with its Producto for the message
        /// texts.
        /// </summary>
        private object SearchProductoClick(WaitCursorHelper wait)
        {
            var data = this.SelectEntity<ProductoEmpresa>(wait);
            if (data != null)
                return this.Facade.GetEmptyObjectByID<ProductoEmpresa>(data.ID, this._QueryHelper,true, x => x.Producto);
            else return null;
        }

        private void CmbMoneda_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            try
            {
                // A currency is required only while label printing is on.
                if (e.Value == null && this.ImprimirEtiqueta)
                {
                    e.SetError("Seleccione Moneda", ErrorType.Critical);
                    return;
                }
                e.IsValid = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Toggling printing shows or hides the label controls and revalidates the currency, whose
        /// requirement depends on this flag.
        /// </summary>
        private void bImprimirEtiqueta_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            gImprimirEtiquetaVisibility = ImprimirEtiqueta ? Visibility.Visible : Visibility.Collapsed;
            CmbMoneda.DoValidate();
            this.RaisePropertyChanged(x => x.ImprimirEtiqueta);
            this.RaisePropertyChanged(x => x.gImprimirEtiquetaVisibility);
        }

        private void BtnElegirReporteImp_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling the popup leaves the selection null and restores the placeholder text.
            selReportSelectionData = ReportHelper.selectReportPopup(Facade, ISessionManager, TipoReporte.Etiquetas, false, true, true, this);
            textReporteImp.Text = selReportSelectionData != null ? selReportSelectionData?.NombreReporte : "<Seleccione un Reporte>";
        }

       
        private void CmbMoneda_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {

        }
    }
}
