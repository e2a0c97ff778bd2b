/*
 * Drives a multi-step WPF wizard that creates a product from the values entered in its child
 * controls. The steps are the children of MainUserControlGrid, and only the one at
 * CurrentUserControlID is visible. UpdateCurrentUserControl skips steps flagged Skippable and
 * switches between the Next and Save buttons, while child controls raise RequiredComplete and
 * RequiredIncomplete to show or hide those buttons. On Save, VerifyFields runs first, then a
 * Producto is built and saved several times through the facades: base data, prices, images, size
 * and colour SKUs, web categories and an optional stock entry order. The window then closes and a
 * fresh wizard opens, preloaded with the choices returned by GetSavedData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IPoint.Commons.Utils;
using IPoint.Server.BL;
using IPoint.Entities;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.Exceptions;
using BeldeVik.Wizzard.Products;
using BeldeVik.Wizzard.Products.AddProduct;
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;
using IPoint.Common.BL.ParamObjects;
using IPoint.Commons.Interfaces;



namespace BeldeVik.Ediciones.Productos
{
    /// <summary>
    /// Lógica de interacción para AddProductWizzard.xaml
    /// </summary>
    public partial class AddProductWizzard : CasoUso
    {
        #region Properties

        /// <summary>
        /// Index into MainUserControlGrid.Children of the step being shown. It starts at 0 and is
        /// moved by Next, Back, SetCurrentUserControlID and the skip recursion in
        /// UpdateCurrentUserControl.
        /// </summary>
        private int CurrentUserControlID
        {
            get;set;
        }

        /// <summary>
        /// Cast with as, so it is null when Facade is not a ServerFacade; it is used for the
        /// server-only calls such as SaveProducto and the price-list and web-category calls.
        /// </summary>
        public ServerFacade ServFacade

        {
            get { return this.Facade as ServerFacade; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// InitializeControls has already filled the management-unit combo, so index 0 selects its
        /// first entry.
        /// </summary>
        public AddProductWizzard (IIPointApp app) : base(app)
        {
            InitializeComponent();
            this.InitializeControls();

            CabezalUserControl.cmbUnidadGestion.SelectedIndex = 0;
        }

        /// <summary>
        /// Used by btnSave_Click to open the next wizard with the choices kept from the product
        /// just saved.
        /// </summary>
        private AddProductWizzard(IIPointApp app, ProductSavedData data) : base(app)
        {
            InitializeComponent();
            this.InitializeControls();
            RestoreSavedData(data);
        }

        /// <summary>
        /// The saved selections are pushed back into the controls. Indexes (unit, tax) assume the
        /// combos list their items in the same order as in the previous wizard, while provider and
        /// talleria are reloaded from the database by ID.
        /// </summary>
        private void RestoreSavedData(ProductSavedData data)
        {
            CabezalUserControl.cmbUnidadGestion.SelectedIndex = data.UnidadGestionIndex;

            // Categories
            var categorySelectionsKeys = CategorizacionControl.CategorizacionCategoriasUserControl.CmbAndCategoryDictionary.Keys;
            var categorySelectionList = data.CategorySelections;
            // Category combos are taken in the dictionary's key order and paired with the saved
            // values by position. With 3 combos and 2 saved values, the third combo is left
            // untouched, and extra saved values are ignored. A value not found in a combo's Items
            // gives IndexOf -1, which clears that combo.
            for (int i = 0; i < categorySelectionsKeys.Count; i++)
            {
                var comboBoxToSet = categorySelectionsKeys.ElementAt(i);
                if (i < categorySelectionList.Count)
                {
                    var categoryToSet = categorySelectionList[i];
                    comboBoxToSet.SelectedIndex = comboBoxToSet.Items.IndexOf(categoryToSet);
                }
            }

            CategorizacionControl.chkBoxChangePriceAtBilling.IsChecked = data.ChangePriceAtBilling;
            CategorizacionControl.chkBoxDescriptionChangesAtBilling.IsChecked = data.ChangeDescriptionAtBilling;

            CostoYPrecioControl.cmbTax.SelectedIndex = data.TaxIndex;

            CabezalUserControl.chkBoxWebChannels.IsChecked = data.WebChannelsEnabled;
            // The talleria box is checked exactly when a talleria ID was saved.
            CabezalUserControl.chkBoxTalleriaRequired.IsChecked = data.TalleriaID.HasValue;

            // Provider selection
            if (data.ProviderID != null)
            {
                // The provider is rebuilt as selection data and handed to the categorisation
                // control the same way a user pick from the search window would be.
                var provider = Facade.GetEmptyObjectByID<Proveedor>(data.ProviderID.Value);
                var selectedEntity = new ProveedorSelectionData()
                {
                    Codigo = provider.Codigo,
                    ID = provider.ID,
                    Nombre = provider.Nombre,
                    NumRegImpositivo = provider.NumRegImpositivo,
                    NroContabilidad = provider.NroContabilidad
                };
                CategorizacionControl.SelectedEntityChanged(selectedEntity);
            }

            // Talleria selection
            if (data.TalleriaID != null)
            {
                // The talleria is loaded with its Talles included, so the selection data handed to
                // both the header and the sizes control carries its sizes.
                var talleria = Facade.GetObjectByID<TalleriaProducto>(data.TalleriaID.Value, null, true, y => y.Talles);
                var talleriaSelected = new TalleriaSelectionData()
                {
                    ID = talleria.ID,
                    Nombre = talleria.Nombre,
                    Talles = talleria.Talles
                };
                CabezalUserControl.SelectedEntityChanged(talleriaSelected);
                TallesYColoresControl.SetSelectedTalleria(talleriaSelected);

                // The size combo's SelectedIndex is set once per saved size, in order. A size
                // missing from Items gives -1. Whether several sizes end up selected depends on
                // how the control reacts to each change.
                foreach (var talle in data.SelectedTalles)
                {
                    TallesYColoresControl.cmbTalle.SelectedIndex = TallesYColoresControl.cmbTalle.Items.IndexOf(talle);
                }
            }
        }
        #endregion

        #region Initializers

        /// <summary>
        /// Wires the step controls together and loads the lookup data. It ends by showing the first
        /// step that is not skippable.
        /// </summary>
        private void InitializeControls()
        {
            // The wizard starts on the first step, with Next hidden until a step reports that its
            // required data is complete.
            this.CurrentUserControlID = 0;
            btnNext.Visibility = Visibility.Collapsed;

            // A single handler instance of each kind is shared by the header and by every step in
            // the grid.
            EventHandler <EventArgs> requireCompEventHandler = new EventHandler<EventArgs>(this.RequireComplete);
            EventHandler <EventArgs> requireIncompEventHandler = new EventHandler<EventArgs>(this.RequireIncomplete);

            CabezalUserControl.RequiredComplete += requireCompEventHandler;
            CabezalUserControl.RequiredIncomplete += requireIncompEventHandler;

            CabezalUserControl.ChkTalleriaStatus += UpdateTalleriaSelection;

            CabezalUserControl.cmbUnidadGestion.ItemsSource = Facade.GetFirstLevelUnidadesGestion(null);

            CabezalUserControl.MainWizard = this;
            StatusControl.MainWizard = this;
            StockControl.MainWizard = this;

            CategorizacionControl.CategorizacionCategoriasUserControl.MainWizard = this;
            TallesYColoresControl.MainWizard = this;
            // Every grid child starts hidden. Each must implement IWizzard: otherwise the as cast
            // gives null and subscribing throws a NullReferenceException.
            foreach (UIElement c in MainUserControlGrid.Children)
            {
                c.Visibility = Visibility.Collapsed;

                var wizz = c as IWizzard;
                wizz.RequiredComplete += requireCompEventHandler;
                wizz.RequiredIncomplete += requireIncompEventHandler;
            }
            // This list of level-1 structures is the one the unit combo ends up with, replacing
            // the items source set above.
            CabezalUserControl.cmbUnidadGestion.ItemsSource = Facade.GetAllEstructurasDeUnidadGestionConValores(null).Where(x => x.Nivel == 1).ToList();
            CabezalUserControl.UnidadGestionChanged += LoadCategories;
            CabezalUserControl.EntitySelection += this.EntitySelection;
            CategorizacionControl.EntitySelection += this.EntitySelection;

            var allImpuestos = Facade.GetAllEmptyObject<IPoint.Entities.Impuesto>(_QueryHelper);
            // The default tax is the one whose IDImpuesto equals the company's VAT tax ID. It is
            // null when none matches.
            var impuestosDefecto = allImpuestos.Where(x => x.IDImpuesto == Facade.Empresa.IDImpuestoIVA).FirstOrDefault();
            var allCurrency = Facade.GetAllEmptyObject<Moneda>(_QueryHelper).OrderBy(x => x.Nombre).ToList();

            // The sizes/colours control and the images control each keep a reference to the other.
            TallesYColoresControl.ImagenesUserControl = ImagenesControl;
            ImagenesControl.tallesYColoresWindow = TallesYColoresControl;

            this.CostoYPrecioControl.InitializeTaxCmb(allImpuestos, impuestosDefecto);
            this.CostoYPrecioControl.InitializeCurrencyCmb(allCurrency, Facade.Empresa.Moneda);
            TallesYColoresControl.TallesYColoresSelection += OpenSKUConfigurationWindow;

            CategoriasWebControl.Facade = this.ServFacade;
            StockControl.Facade = this.Facade;

            CabezalUserControl.chkBoxWebChannels.IsChecked = true;
            // The sender and args are not used, so null is passed to load the active price lists.
            PriceListHandler(null, null);

            // Shows step 0, or the first step after it that is not skippable.
            UpdateCurrentUserControl(true);
        }
        #endregion

        #region Modification Methods
        /// <summary>
        /// Only stores the index. The caller must call UpdateCurrentUserControl for the change to
        /// be shown.
        /// </summary>
        public void SetCurrentUserControlID(int id)
        {
            CurrentUserControlID = id;
        }

        #endregion


        /// <summary>
        /// The sender must be a UIElement. If it is not a child of the grid, IndexOf returns -1 and
        /// it is treated as not last, so Next is shown. Only the last grid child shows Save here.
        /// Trailing skippable steps are handled in UpdateCurrentUserControl instead.
        /// </summary>
        private void RequireComplete(object sender, EventArgs e)
        {    
            bool lastElement = MainUserControlGrid.Children.IndexOf((UIElement)sender) == MainUserControlGrid.Children.Count - 1;

            if (!lastElement)
            {
                btnNext.Visibility = Visibility.Visible;
            }
            else
            {
                this.btnSave.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Any step reporting missing data hides both Next and Save until a later completion event
        /// or step refresh shows them again.
        /// </summary>
        private void RequireIncomplete(object sender, EventArgs e)
        {
            btnNext.Visibility = Visibility.Collapsed;
            this.btnSave.Visibility = Visibility.Collapsed;
        }

        #region Events
        /// <summary>
        /// After stepping forward, UpdateCurrentUserControl keeps advancing past skippable steps.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            CurrentUserControlID++;
            UpdateCurrentUserControl(true);
        }


        /// <summary>
        /// The SKU configuration dialog gets a new blank Producto, not the product being built in
        /// this wizard.
        /// </summary>
        private void OpenSKUConfigurationWindow(object sender, EventArgs e)
        {
            using (WaitCursorHelper cursor = this.WaitCursor())
            {
                var window = new ConfiguracionSKUEmpresaAddSKUs(new Producto(), ServFacade, this._QueryHelper);
                window.ShowWindowDialog(cursor);
            }
        }

        /// <summary>
        /// All checks run and their messages build up, so the user sees every problem in one
        /// message. The method returns true only when none failed.
        /// </summary>
        private bool VerifyFields()
        {
            using (WaitCursorHelper cursor = this.WaitCursor())
            {
                string messageErrors = "Se encontraron los siguientes errores: \n";
                bool goodInputs = true;

                // Código Producto
                if (CabezalUserControl.ProductCode == null)
                {
                    messageErrors += "-El codigo de producto no puede ser vacio\n";
                    goodInputs = false;
                }
                else if (CabezalUserControl.SelectedUnidadGestion != null && CabezalUserControl.ProductCode.Length > CabezalUserControl.SelectedUnidadGestion.LargoMaxCodProd)
                {
                    messageErrors += $"-El codigo de producto no puede superar {CabezalUserControl.SelectedUnidadGestion.LargoMaxCodProd} caracteres\n";
                    goodInputs = false;
                }

                // Proveedor
                if (CategorizacionControl.SelectedProveedor == null)
                {
                    messageErrors += "-Se debe seleccionar un proveedor\n";
                    goodInputs = false;
                }

                // Unidad de Gestion
                if (CabezalUserControl.SelectedUnidadGestion == null)
                {
                    messageErrors += "-Se debe seleccionar una unidad de gestion\n";
                    goodInputs = false;
                }

                // Categorias
                if (CategorizacionControl.CategorizacionCategoriasUserControl.LstProductCategories.Count == 0
                        && CabezalUserControl.SelectedUnidadGestion != null
                        && CabezalUserControl.SelectedUnidadGestion.EstructurasUnidadesGestion.Where(x => !x.DefineSKU).Count() > 0)
                {
                    messageErrors += "-Se deben seleccionar las categorias\n";
                    goodInputs = false;
                }

                // Codigo de origen
                if (CategorizacionControl.OriginCode != null && CategorizacionControl.OriginCode.Length > 45)
                {
                    messageErrors += "-El codigo de origen es demasiado largo\n";
                    goodInputs = false;
                }

                // Nombre
                if (CabezalUserControl.ProductName == null)
                {
                    messageErrors += "-El nombre de producto no puede ser vacio\n";
                    goodInputs = false;
                }
                else if (CabezalUserControl.ProductName.Length > 250)
                {
                    messageErrors += "-El nombre de producto es demasiado largo\n";
                    goodInputs = false;
                }

                // Talleria
                if (CabezalUserControl.TalleriaRequired && CabezalUserControl.SelectedTalleriaProducto == null)
                {
                    messageErrors += "-Se debe seleccionar una talleria\n";
                    goodInputs = false;
                }

                // Opening by colour requires at least one colour value chosen in the sizes/colours
                // step.
                if (CabezalUserControl.ColorsEnabled && TallesYColoresControl.SelectedValoresCategorias.Count == 0)
                {
                    messageErrors += "-Se debe seleccionar colores cuando abre por color\n";
                    goodInputs = false;
                }

                // Skippable here is whatever UpdateCurrentUserControl last assigned, which is
                // !StockChanges. The order number is therefore required only when the product
                // counts stock.
                if ((StockControl.ProviderDoc == "" || StockControl.ProviderDoc == null) && !StockControl.Skippable)
                {
                    messageErrors += "-El numero de orden no puede ser vacio\n";
                    goodInputs = false;
                }

                if (CabezalUserControl.TalleriaRequired && TallesYColoresControl.SelectedTalles.Count == 0)
                {
                    messageErrors += "-Se deben seleccionar talles cuando abre por talleria\n";
                    goodInputs = false;
                }

                // Stock
                if (!StockControl.Skippable)
                {
                    // NroOrdenProveedorUnico throws a BusinessException when stock quantities
                    // exist without a provider. That exception leaves VerifyFields and is caught
                    // in btnSave_Click.
                    if (!NroOrdenProveedorUnico())
                    {
                        messageErrors += "-Ya existe un remito de ingreso con igual Proveedor y Nro de orden\n";
                        goodInputs = false;
                    }

                    if (!VerifiesDepositoDefault())
                    {
                        messageErrors += "-El deposito seleccionado debe tener una ubicación default\n";
                        goodInputs = false;
                    }
                }

                if (!goodInputs)
                {
                    MessageHandler.ShowInformationMessage(ContainerWindow, messageErrors, cursor);
                }

                return goodInputs;
            }
        }

        /// <summary>
        /// Gets the data an user can decide to preserve in between Product Saves. 
        /// </summary>
        /// <returns></returns>
        private ProductSavedData GetSavedData()
        {
            // Captures the choices carried into the next wizard. It is called before this window
            // closes, while the controls still hold their values.
            var data = new ProductSavedData
            {
                CategorySelections = CategorizacionControl.CategorizacionCategoriasUserControl.LstProductCategories,
                UnidadGestionIndex = CabezalUserControl.cmbUnidadGestion.SelectedIndex,
                ChangeDescriptionAtBilling = CategorizacionControl.ChangeDescriptionAtBilling,
                ChangePriceAtBilling = CategorizacionControl.ChangePriceAtBilling,
                ProviderID = CategorizacionControl.SelectedProveedor?.ID,
                TaxIndex = CostoYPrecioControl.cmbTax.SelectedIndex,
                TalleriaID = CabezalUserControl.SelectedTalleriaProducto?.ID,
                WebChannelsEnabled = CabezalUserControl.WebChannelsEnabled,
                SelectedTalles = TallesYColoresControl.SelectedTalles
            };

            return data;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper cursor = this.WaitCursor())
                {
                    this.Cursor = System.Windows.Input.Cursors.Wait;
                    this.ForceCursor = true;
                    // On failed validation the normal cursor is restored and nothing is saved.
                    if (!VerifyFields())
                    {
                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                        this.ForceCursor = false;
                        return;
                    }

                    var nuevoProducto = new Producto();

                    // SetProductNameAndCode and SetProductUnits read SelectedUnidadGestion, which
                    // VerifyFields has already required to be non-null.
                    SetProductNameAndCode(nuevoProducto);

                    SetProductBasicInfo(nuevoProducto);

                    SetProductTalleria(nuevoProducto);

                    SetProductCategories(nuevoProducto);

                    SetProductDescription(nuevoProducto);

                    SetProductType(nuevoProducto);

                    SetProductUnits(nuevoProducto);

                    SetProductProductosEmpresa(nuevoProducto);

                    // SetProductCost reads ProductosEmpresa[0], so it must run after
                    // SetProductProductosEmpresa creates that entry.
                    SetProductCost(nuevoProducto);

                    nuevoProducto.Temporalidad = TemporalidadProducto.NORMAL;
                    nuevoProducto.TemporadaANivelProducto = true;

                    // The first save passes no prices. SaveProduct decides from the header
                    // checkboxes whether the server should generate an SKU.
                    var idproducto = SaveProduct(nuevoProducto, null);

                    // The company SKUs of the new product are fetched so that prices and stock
                    // rows can be tied to their IDs.
                    var SKUsEmpresa = Facade.GetSKUsEmpresaByFilter(prodNew: new ProductoFilterParam() { IDProducto = idproducto }, unidadesGestion: IPoint.Commons.UI.BaseWindows.PrincipalBase.SKUFilterUnidadesGestionAll, listAll: true, queryHelper: this._QueryHelper);

                    var ProductfromDB = Facade.GetProductoByCodigo(nuevoProducto.CodigoInterno);
                    // When the product has SKUs after the first save, prices are built against the
                    // first company SKU found. If that query returned nothing, FirstOrDefault
                    // gives null and reading ID throws.
                    if (nuevoProducto.SKUs.Count > 0)
                    {
                        var prices = MakeSKUsPriceLists(idproducto, SKUsEmpresa.FirstOrDefault().ID);
                        SaveProduct(ProductfromDB, prices);
                    }


                    SaveImagenes(ProductfromDB);

                    // The product is reloaded after the image save so that the size and colour
                    // SKUs are added to its latest state.
                    var lastProduct = Facade.GetProductoByCodigo(ProductfromDB.CodigoInterno);

                    // Each generated variation gets a price row for every price list with a
                    // positive price. For example, 3 company SKUs and 2 priced lists give 6 rows,
                    // saved in one call.
                    if (CabezalUserControl.TalleriaRequired || CabezalUserControl.ColorsEnabled)//generado de skus para caso de talleria seleccionada
                    {
                        var listskus = GenerateSKUsVariations();

                        foreach (var item in listskus)
                        {
                            lastProduct.SKUs.Add(item);
                        }

                        ServFacade.SaveProducto(lastProduct, null, false, null, true);

                        SKUsEmpresa = Facade.GetSKUsEmpresaByFilter(prodNew: new ProductoFilterParam() { IDProducto = idproducto }, unidadesGestion: IPoint.Commons.UI.BaseWindows.PrincipalBase.SKUFilterUnidadesGestionAll, listAll: true, queryHelper: this._QueryHelper);

                        var pricelist = new List<SKUPrecioEdit>();
                        foreach (var item in SKUsEmpresa)
                        {
                            var prices = MakeSKUsPriceLists(idproducto, item.ID);
                            pricelist = pricelist.Concat(prices).ToList();
                        }

                        var ProductfromDB2 = Facade.GetProductoByCodigo(ProductfromDB.CodigoInterno);

                        if (pricelist.Count > 0)
                        {
                            ServFacade.SaveProducto(ProductfromDB2, pricelist);
                        }
                    }

                    // Guardar categorias web
                    if (CabezalUserControl.WebChannelsEnabled)
                    {
                        SaveWebCategories(idproducto);
                    }

                    // Each company SKU is reloaded with its SKU values so that stock rows can be
                    // matched by size and colour. SKUsEmpresa is the refreshed list when
                    // variations were generated.
                    var skulist = SKUsEmpresa.Select(x => Facade.GetEmptyObjectByID<SKUEmpresa>(x.ID, this._QueryHelper, true, y => y.SKU.Valores)).ToList();


                    //Ingreso en base a loque diga le tabla
                    if (StockControl.StockItemList.Exists(x => x.Cantidad > 0) && CategorizacionControl.StockChanges)
                    {
                        SaveNewOrders(skulist);
                    }

                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                    ShowSuccessMessage();
                    // The next wizard is built from this one's choices before the window closes,
                    // then opened in the same container.
                    var saveData = GetSavedData();
                    var newWizzard = new AddProductWizzard(App, saveData);

                    this.CloseWindow();
                    newWizzard.Open(ContainerWindow, cursor);


                }
            }
            catch (Exception ex)
            {
                // Any failure, including validation exceptions, goes to the common handler. Saves
                // completed before the exception are not reverted here.
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void SaveNewOrders(List<SKUEmpresa> skulist)
        {
            var newOrder = GenerateOrder(skulist);
            Facade.SaveOrden(newOrder);
        }

        /// <summary>
        /// Builds an INGRESO order with a single partial delivery. Both hold the same
        /// positive-quantity stock rows, and every date is set to now. The order number comes from
        /// the stock control and the partial delivery's document number from the categorisation
        /// control. The provider, branch and deposit must be selected, and the deposit must have a
        /// default location, which VerifyFields checks.
        /// </summary>
        private Orden GenerateOrder(List<SKUEmpresa> skulist)
        {
            var orden = new Orden();
            var parcial = new OrdenEntregaParcial();

            orden.SKUs = GenerateOrderSKUs(skulist);
            orden.TipoOrden = TipoOrden.INGRESO;

            orden.Proveedor = Facade.GetEmptyObjectByID<Proveedor>(CategorizacionControl.SelectedProveedor.ID);
            orden.SucursalRecepcion = Facade.GetEmptyObjectByID<Sucursal>(this.StockControl.SelectedSucursal.ID);

            orden.NroOrdenProveedor = StockControl.ProviderDoc;

            parcial.FechaRecepcionReal = DateTime.Now;
            parcial.FechaDocProveedor = DateTime.Now;

            parcial.SKUs = GenerateOrderEntregaParcialSKU(skulist);

            parcial.DepositoUbicacionIngreso = StockControl.SelectedDeposito.UbicacionDefault;

            parcial.NroDocProveedor = CategorizacionControl.ProviderDoc;

            orden.FechaCreacion = DateTime.Now;
            orden.Fecha = DateTime.Now;
            parcial.FechaEstimadaEntrega = DateTime.Now;

            orden.EntregasParciales.Add(parcial);

            return orden;
        }

        /// <summary>
        /// Fails when no deposit is selected or the selected one has no default location, since the
        /// entry order places stock in that location.
        /// </summary>
        private bool VerifiesDepositoDefault()
        {
            if (StockControl.SelectedDeposito == null)
            {
                return false;
            }
            else if (StockControl.SelectedDeposito.UbicacionDefault == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when no row has a positive quantity. Otherwise it requires a provider and
        /// looks for an INGRESO order of that provider with the same number. For example, an
        /// existing order "A-12" and a typed "A-12" give false.
        /// </summary>
        private bool NroOrdenProveedorUnico()
        {
            if (StockControl.StockItemList.Where(x => x.Cantidad > 0).Any())
            {
                if (CategorizacionControl.SelectedProveedor == null) throw new BusinessException("Debe ingresar el proveedor si ingreso stock", ExceptionType.IMPORTANT);
                var lista = Facade.GetOrdenesByFilter(null, TipoOrden.INGRESO, false, new EntityID<Proveedor>(CategorizacionControl.SelectedProveedor.ID)
                                                      ,null
                                                      ,null);
                return !lista.Exists(y => y.NroOrdenProveedor == StockControl.ProviderDoc);
            }

            return true;
        }

        /// <summary>
        /// Rows with zero or negative quantity are dropped. The SKUEmpresa on a kept row is null
        /// when no company SKU matches its size and colour.
        /// </summary>
        private TrackableCollection<OrdenSKU> GenerateOrderSKUs(List<SKUEmpresa> lists)
        {
            var lista = new TrackableCollection<OrdenSKU>();
            foreach(var item in StockControl.StockItemList)
            {
                var sku = OrdenSKUFromStockItem(item, lists);
                if (sku.Cantidad > 0)
                {
                    lista.Add(sku);
                }
            }



            return lista;
        }

        /// <summary>
        /// Same filtering as GenerateOrderSKUs, so the order and its partial delivery list the same
        /// rows.
        /// </summary>
        private TrackableCollection<OrdenEntregaParcialSKU> GenerateOrderEntregaParcialSKU(List<SKUEmpresa> lists)
        {
            var lista = new TrackableCollection<OrdenEntregaParcialSKU>();
            foreach(var item in StockControl.StockItemList)
            {
                var sku = OrdenEntregaParcialSKUFromStockItem(item, lists);
                if (sku.CantEntregada > 0)
                {
                    lista.Add(sku);
                }
            }



            return lista;
        }

        private OrdenEntregaParcialSKU OrdenEntregaParcialSKUFromStockItem(Wizzard.Products.AddProduct.StockItem item, List<SKUEmpresa> list)
        {
            var ordensku = new OrdenEntregaParcialSKU();
            ordensku.SKUEmpresa = GetSKUEmpresaFromStockItem(item, list);
            // The delivered and estimated quantities are both the entered amount, since the goods
            // are entered as already received.
            ordensku.CantEntregada = (double)item.Cantidad;
            ordensku.CantEstimada = (double)item.Cantidad;
            return ordensku;
        }

        private OrdenSKU OrdenSKUFromStockItem(Wizzard.Products.AddProduct.StockItem sItem, List<SKUEmpresa> list)
        {
            var ordensku = new OrdenSKU();
            ordensku.Cantidad = (double)sItem.Cantidad;
            ordensku.SKUEmpresa = GetSKUEmpresaFromStockItem(sItem, list);
            return ordensku;
        }

        /// <summary>
        /// A missing size or colour becomes -1. With a colour, both size and variant must match.
        /// Without one, only the size is compared and the first match wins. For example, a row with
        /// size 5 and no colour, against SKUs (5, red) and (5, blue), returns (5, red).
        /// </summary>
        private SKUEmpresa GetSKUEmpresaFromStockItem(StockItem sItem, List<SKUEmpresa> skulist)
        {
            var idtochecktalle = sItem.Talle == null ? -1 : sItem.Talle.ID;
            var idtochekColor = sItem.Color == null ? -1 : sItem.Color.ID;
            if (idtochekColor != -1)
            {
                // The size is read from the SKU's key (its Talle is not loaded); none counts as -1, like the row.
                var sku1 = skulist.Where(x => (x.SKU.IDTalle ?? -1) == idtochecktalle && x.SKU.Variante?.ID == idtochekColor).FirstOrDefault();

                return sku1;
            }
            else
            {
                var sku2 = skulist.Where(x => (x.SKU.IDTalle ?? -1) == idtochecktalle).FirstOrDefault();

                return sku2;
            }
        }

        /// <summary>
        /// The new images are appended to the product's list, and the first image in that list
        /// becomes the main image before the product is saved.
        /// </summary>
        private void SaveImagenes(Producto prod)
        {
            var imgList = MakeImagenesProducto(prod);
            foreach (var p in imgList)
            {
                prod.Imagenes.Add(p);
            }

            // Establecer la primer imagen como imagen principal del producto
            if (prod.Imagenes.Count > 0)
            {
                prod.ImagenPrincipal = prod.Imagenes.FirstOrDefault().Imagen;
            }

            ServFacade.SaveProducto(prod);
        }

        /// <summary>
        /// With colours selected, only images whose Category is one of them are kept. With none
        /// selected, every image is kept. For example, selected {red} and images red and blue keep
        /// only red. Each kept image is saved to the database as it is created.
        /// </summary>
        private TrackableCollection<ProductoImagen> MakeImagenesProducto(Producto prod)
        {
            var images = new TrackableCollection<ProductoImagen>();
            foreach (var img in ImagenesControl.ImgItemList)
            {
                if (TallesYColoresControl.SelectedValoresCategorias.Contains(img.Category))//tiene una categoria que se vaya agregar
                {
                    var imgen = CreateImagen(img);
                    int NroImage = ImagenesControl.GetImageOrder(img);
                    var productoimgen = new ProductoImagen() { Imagen = imgen, NroImagen = NroImage, Producto = prod, IDImagen = imgen.ID, CategoriaVariante = img.Category };

                    images.Add(productoimgen);
                }
                else if (TallesYColoresControl.SelectedValoresCategorias.Count == 0)//todas las imagenes deben de pasar
                {
                    var imgen = CreateImagen(img);
                    int NroImage = ImagenesControl.GetImageOrder(img);
                    var productoimgen = new ProductoImagen() { Imagen = imgen, NroImagen = NroImage, Producto = prod, IDImagen = imgen.ID, CategoriaVariante = img.Category };

                    images.Add(productoimgen);
                }
            }


            return images;
        }

        private Imagen CreateImagen(BeldeVik.Wizzard.Products.AddProduct.ImgItem img)
        {

            // The same bytes serve as both the full image and the thumbnail.
            var newImg = new ImagenSelectionData() { Img = img.ImgBytes, Nombre = img.Name, Thumbnail = img.ImgBytes };
            Facade.SaveImagen(newImg);

            // The image is read back by the ID that SaveImagen leaves on newImg.
            return Facade.GetEmptyObjectByID<Imagen>(newImg.ID);

        }

        private void SetProductDescription(Producto nuevoProducto)
        {
            nuevoProducto.DescripcionCompleta = DescriptionControl.FullDescription;
            nuevoProducto.Descripcion = DescriptionControl.Description;
        }

        private void SetProductBasicInfo(Producto nuevoProducto)
        {
            nuevoProducto.CodigoOrigen = CategorizacionControl.OriginCode;
            nuevoProducto.CambiarPrecio = CategorizacionControl.ChangePriceAtBilling;
            nuevoProducto.CambiarDescripcion = CategorizacionControl.ChangeDescriptionAtBilling;
            nuevoProducto.ContabilizaStockDefecto = CategorizacionControl.StockChanges;
        }

        /// <summary>
        /// Builds one row per price-list entry with a positive price without tax. The stored price
        /// is the net of tax: PriceWithTax / (1 + rate/100). For example, 122 at 22% gives 100.
        /// IDPrecioSKU 0 marks the row as new.
        /// </summary>
        private List<SKUPrecioEdit> MakeSKUsPriceLists(long idSKU, long idSKUEmpresa)
        {
            var priceList = CostoYPrecioControl.GridElementsList;
            var listaSKUs = new List<SKUPrecioEdit>();

            foreach (var elem in priceList)
            {
                if (elem.PriceWithoutTax > 0)
                {
                    var skupricelistitem = new SKUPrecioEdit()
                    {
                        IDPrecioSKU = 0,
                        IDListaPrecio = elem.PriceList.ID,
                        IDSKUEmpresa = idSKUEmpresa,
                        Precio = elem.PriceWithTax / (1M + (elem.GetTaxTasa() / 100.0M)),
                        EsHeredado = false,
                        TipoListaPrecio = elem.PriceList.TipoListaPrecios,
                        SimboloMoneda = elem.PriceList.Moneda.Simbolo
                    };

                    listaSKUs.Add(skupricelistitem);
                }

            }
            return listaSKUs;
        }

        /// <summary>
        /// One call per configured web. Each category item must provide at least ten Cat entries,
        /// or indexing throws.
        /// </summary>
        private void SaveWebCategories(long idProducto)
        {
            foreach (var web in CategoriasWebControl.Webs)
            {
                var categoryItems = CategoriasWebControl.GetCategoryWebItems(web);
                ServFacade.SaveCategoriasProductosWeb(idProducto.ToString(), web, categoryItems.Enabled,
                    categoryItems.Name, categoryItems.HomePriority, categoryItems.CategoryPriority,
                    categoryItems.SecurityStock, "", categoryItems.Cat[0], categoryItems.Cat[1], categoryItems.Cat[2],
                    categoryItems.Cat[3], categoryItems.Cat[4], categoryItems.Cat[5], categoryItems.Cat[6], categoryItems.Cat[7]
                    , categoryItems.Cat[8], categoryItems.Cat[9]);
            }
        }

        /// <summary>
        /// Generates SKUs from the size and colour combinations chosen in the sizes/colours step.
        /// </summary>
        private List<SKU> GenerateSKUsVariations()
        {
            return ServFacade.GenerateSKUsFromCombinations(TallesYColoresControl.AmountToGenerate, TallesYColoresControl.AmountValues, TallesYColoresControl.SelectedValues, CategorizacionControl.StockChanges, new EntityID<Temporada>(1));
        }

        // Crea un ProductoEmpresa a travez de los controles y el contexto
        private void SetProductProductosEmpresa(Producto newProduct)
        {
            // A single ProductoEmpresa is created for the session's company. The tax is null when
            // the combo's selected item is not an Impuesto.
            newProduct.ProductosEmpresa = new TrackableCollection<ProductoEmpresa>();
            newProduct.ProductosEmpresa.Add(new ProductoEmpresa {Producto = newProduct, IDEmpresa = App.SessionManager.Empresa.ID});

            // Impuesto
            newProduct.ProductosEmpresa.FirstOrDefault().Impuesto = CostoYPrecioControl.cmbTax.SelectedItem as Impuesto;

            // Proveedor, si no se eligio Proveedor, queda null
            if (CategorizacionControl.SelectedProveedor != null)
            {
                newProduct.ProductosEmpresa.FirstOrDefault().IDProveedor = CategorizacionControl.SelectedProveedor.ID;
            }
        }

        private void ShowSuccessMessage()
        {
            using (WaitCursorHelper cursor = this.WaitCursor())
            {
                MessageHandler.ShowInformationMessage(ContainerWindow, "Se ingreso el producto con éxito", cursor);
            }
        }

        private void SaveStock(Producto newProduct)
        {
            var lista = this.StockControl.StockItemList;
        }

        /// <summary>
        /// The product's category values are the ones selected in the categorisation combos.
        /// </summary>
        private void SetProductCategories(Producto newProduct)
        {
            newProduct.ValoresCategoria = CategorizacionControl.CategorizacionCategoriasUserControl.LstProductCategories;
        }

        private void SetProductType(Producto newProduct)
        {
            // The product type is the first TipoProducto returned. An empty table makes
            // FirstOrDefault return null and reading ID throws.
            long idTipoProducto = Facade.GetAllEmptyObject<TipoProducto>(_QueryHelper).FirstOrDefault().ID;
            newProduct.IDTipoProducto = idTipoProducto;
        }

        private void PriceListHandler(object sender, EventArgs e)
        {
            // Only active lists are shown, newest first by creation date.
            var pricelist = ServFacade.GetListasPreciosActivas(_QueryHelper).OrderByDescending(x => x.FechaCreacion).Where(x => x.Activa).ToList();
            CostoYPrecioControl.InitializePricesList(pricelist);
        }

        /// <summary>
        /// One unit, the first Unidad returned, is used as the measure, stock and sales default.
        /// </summary>
        private void SetProductUnits(Producto newProduct)
        {
            newProduct.IDUnidadGestion = CabezalUserControl.SelectedUnidadGestion.IDUnidadGestion;
            long idUnidad = Facade.GetAllEmptyObject<Unidad>(_QueryHelper).FirstOrDefault().ID;

            newProduct.UnidadGestion = CabezalUserControl.SelectedUnidadGestion;
            newProduct.IDUnidadMedida = idUnidad;
            newProduct.IDUnidadStockDefecto = idUnidad;
            newProduct.IDUnidadVtaDefecto = idUnidad;
        }

        /// <summary>
        /// When the unit generates codes automatically, the typed code is replaced by the editable
        /// part followed by the fixed part. For example, "AB" and "0012" give "AB0012".
        /// </summary>
        private void SetProductNameAndCode(Producto newProduct)
        {
            newProduct.Nombre = CabezalUserControl.ProductName;
            newProduct.CodigoInterno = CabezalUserControl.ProductCode;
            if (CabezalUserControl.SelectedUnidadGestion.CodigoProducoAutomatico)
            {
                newProduct.CodigoInterno = CabezalUserControl.EditableCode.Text + CabezalUserControl.UneditableCode.Text;
            }
        }

        private void SetProductTalleria(Producto newProduct)
        {
            newProduct.RequiereTalle = CabezalUserControl.TalleriaRequired;
            if (newProduct.RequiereTalle)
            {
                // The talleria is attached only when the product requires sizes. VerifyFields has
                // already required a selection in that case.
                newProduct.Talleria = Facade.GetEmptyObjectByID<IPoint.Entities.TalleriaProducto>(CabezalUserControl.SelectedTalleriaProducto.ID);
            }
        }

        private void SetProductCost(Producto newProduct)
        {
            var newCost = new Costo()
            {
                IDMoneda = ((Moneda)CostoYPrecioControl.cmbCurrencyType.SelectedItem).IDMoneda,
                IDEmpresa = newProduct.ProductosEmpresa[0].IDEmpresa,
                CostoValor = CostoYPrecioControl.Cost
            };
            newProduct.ProductosEmpresa[0].Costo = newCost;
        }

        /// <summary>
        /// generateSKU stays true only when no prices are passed, no talleria is required and the
        /// colour box is unchecked. The first save of a plain product generates its SKU. With a
        /// talleria, colours or prices, the SKUs come from elsewhere. IsChecked.Value throws if the
        /// box is ever null.
        /// </summary>
        private long SaveProduct(Producto newProduct, List<SKUPrecioEdit> preciosku)
        {
            var generateSKU = true;
            if (!(preciosku == null && CabezalUserControl.TalleriaRequired == false) || CabezalUserControl.chkboxColorNeeded.IsChecked.Value == true)
            {
                generateSKU = false;
            }
            ServFacade.SaveProducto(newProduct, preciosku, false, null, generateSKU);

            return newProduct.ID;
        }

        // Cierra la ventana del Producto
        private void CloseWindow()
        {
            using (WaitCursorHelper cursor = this.WaitCursor())
            {
                Close(cursor);
            }
        }

        /// <summary>
        /// Passes the new talleria state to the sizes control, then refreshes the steps so the
        /// sizes step's skippability is recomputed.
        /// </summary>
        private void UpdateTalleriaSelection(object sender, bool status)
        {
            TallesYColoresControl.TalleriaStatusChanged(status);
            UpdateCurrentUserControl(true);
        }

        /// <summary>
        /// First recomputes which optional steps are skippable. The locals named NotSkip hold the
        /// Skippable value, so true means skip. It then shows only the current step. If that step
        /// is skippable, it moves one step in the given direction and recurses, and the recursive
        /// call hides and shows the others. An index that runs past either end matches no child, so
        /// every step is left collapsed.
        /// </summary>
        public void UpdateCurrentUserControl(bool forward)
        {
            var talwebnotskip = CategoriasWebControl.Skippable = !CabezalUserControl.WebChannelsEnabled;
            var tallesNotSkip = TallesYColoresControl.Skippable = !CabezalUserControl.TalleriaRequired && !CabezalUserControl.chkboxColorNeeded.IsChecked.Value;
            var stockNotSkip = StockControl.Skippable = !CategorizacionControl.StockChanges;

            for (int i = 0; i < MainUserControlGrid.Children.Count; i++)
            {
                if (CurrentUserControlID == i)
                {
                    IWizzard wz = MainUserControlGrid.Children[i] as IWizzard;

                    if (wz.Skippable)
                    {
                        if (forward)
                        {
                            CurrentUserControlID++;
                            UpdateCurrentUserControl(true);
                        }
                        else
                        {
                            CurrentUserControlID--;
                            UpdateCurrentUserControl(false);
                        }

                        break;
                    }

                    MainUserControlGrid.Children[i].Visibility = Visibility.Visible;
                    StatusControl.ChangeCurrentStatus(CurrentUserControlID);
                    // The status bar greys out the optional steps that are disabled:
                    // sizes/colours, web and stock.
                    StatusControl.UpdateDisabledStatus(CabezalUserControl.TalleriaRequired || CabezalUserControl.ColorsEnabled, CabezalUserControl.WebChannelsEnabled, CategorizacionControl.StockChanges);

                    if (CurrentUserControlID == 0)
                    {
                        btnBack.Background = Brushes.DarkGray;
                    }
                    else
                    {
                        btnBack.Visibility = Visibility.Visible;
                        btnBack.Background = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FF5986AA"));
                    }
                    // Buttons change only when the step reports itself valid. Otherwise they keep
                    // their previous state.
                    if (wz.Valid)
                    {
                        // Save replaces Next when no later step will be shown. That is the last
                        // step; the second-to-last when the web step is skippable; or the
                        // third-to-last when both the web and the stock steps are skippable. These
                        // tests treat those two as the grid's final steps. For example, with 8
                        // steps, at index 6 with web skippable, Save appears.
                        if (i == MainUserControlGrid.Children.Count - 1 || (i == MainUserControlGrid.Children.Count - 2 && talwebnotskip) || (i == MainUserControlGrid.Children.Count - 3 && talwebnotskip && stockNotSkip))

                        {
                            btnSave.Visibility = Visibility.Visible;
                            btnNext.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            btnNext.Visibility = Visibility.Visible;
                            btnSave.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                else
                {
                    MainUserControlGrid.Children[i].Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Rebuilds one combo row per category of the chosen management unit. Only structures that
        /// do not define an SKU are used, in OrdenDespliegue order.
        /// </summary>
        private void LoadCategories(object sender, System.EventArgs e)
        {
            CategorizacionControl.CategorizacionCategoriasUserControl.MainStackPanel.Children.Clear();

            var all = Facade.GetAllEstructurasDeUnidadGestionConValores(null);

            var listaEUG = IPoint.Common.BL.CommonFacade.GetAllEstructurasDeUnidadGestion(new EntityID<UnidadGestion>(CabezalUserControl.SelectedUnidadGestion.ID), all).Where(x => !x.DefineSKU).ToList();

            TallesYColoresControl.SetSelectedUnidadGestion(CabezalUserControl.SelectedUnidadGestion);
            var ordercategance = listaEUG.OrderBy(x => x.OrdenDespliegue).ToList();

            var lstCategories = ordercategance.Select(x => x.Categoria).ToList();

            foreach (var category in lstCategories)
            {
                // First picks the first structure for the category, which supplies the values and
                // the required flag.
                var euG = listaEUG.First(x => x.IDCategoria == category.ID);
                var outerStack = new System.Windows.Controls.StackPanel();
                outerStack.Margin = new Thickness(10);
                outerStack.Orientation = Orientation.Horizontal;
                var innerstack1 = new System.Windows.Controls.StackPanel();
                innerstack1.Width = 100;
                innerstack1.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                var innerstack2 = new System.Windows.Controls.StackPanel();
                innerstack2.Width = 100;
                innerstack2.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;


                var Btn = new Button();
                Btn.Margin = new System.Windows.Thickness(0, 0, 20, 0);
                Btn.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                Btn.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                Btn.Content = "+";
                // The "+" button's Tag is its combo, so the shared click handler knows which
                // category gets the new value.
                Btn.Click += CategorizacionControl.CategorizacionCategoriasUserControl.AddNewCategoryClick;
                Btn.Width = 40;
                Btn.Height = 40;



                var CategoryValueCmb = new System.Windows.Controls.ComboBox();
                CategoryValueCmb.ItemsSource = ValorCategoriaItemsSelection(euG.ValoresRealesHeredados);
                CategoryValueCmb.Tag = euG;
                // A red border marks the categories whose structure is required.
                if (euG.Requerido)
                {
                    CategoryValueCmb.BorderBrush = Brushes.Red;
                }
                else
                {
                    CategoryValueCmb.BorderBrush = Brushes.Black;
                }

                Btn.Tag = CategoryValueCmb;

                innerstack1.Children.Add(CategoryValueCmb);
                innerstack2.Children.Add(Btn);

                outerStack.Children.Add(innerstack1);
                outerStack.Children.Add(innerstack2);


                CategorizacionControl.CategorizacionCategoriasUserControl.MainStackPanel.Children.Add(outerStack);

                MaterialDesignThemes.Wpf.HintAssist.SetHint(CategoryValueCmb, category.Nombre);

                CategoryValueCmb.SelectionChanged += CategorizacionControl.CategorizacionCategoriasUserControl.cmbCategoriaChanged;

                // The parent-changed handler is attached only to categories that have child
                // categories, so that their child combos can follow the selection.
                if (category.CategoriasHijas.Count > 0)
                {
                    CategoryValueCmb.SelectionChanged += CategorizacionControl.CategorizacionCategoriasUserControl.cmbCategoriaPadreChanged;
                }

                // The combo is registered with its category. RestoreSavedData later walks these
                // dictionary keys to reapply saved values.
                CategorizacionControl.CategorizacionCategoriasUserControl.AddComboBoxToDict(CategoryValueCmb, category);
            }

            // The selected categories and colours are cleared, and the stock rows refreshed,
            // each time the categories are loaded, even for a unit with none. These selections
            // belong to the previous management unit.
            CategorizacionControl.CategorizacionCategoriasUserControl.LstProductCategories.Clear();
            TallesYColoresControl.SelectedValoresCategorias.Clear();
            StockControl.RefreshStockItems();
        }

        /// <summary>
        /// Returns a copy of the values with a "(Ninguno)" entry with IDCategoria -1 inserted at
        /// index 0. Every real value's index is therefore shifted by one.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ValorCategoria> ValorCategoriaItemsSelection(List<ValorCategoria> vcatlist)
        {
            var vcatlist2 = new System.Collections.ObjectModel.ObservableCollection<ValorCategoria>(vcatlist);
            vcatlist2.Insert(0, new ValorCategoria { IDCategoria = -1, Valor = "(Ninguno)" });
            return vcatlist2;
        }


        /// <summary>
        /// Opens the base selection window for T. A null result means nothing was chosen and
        /// nothing changes. A talleria goes to the header and the sizes control, then the stock
        /// rows are rebuilt. Any other entity, such as a provider, goes to the categorisation
        /// control.
        /// </summary>
        private void EntitySelection<T>(object sender, T e)
         where T : ISTEntity, new()
        {
            using (WaitCursorHelper cursor = this.WaitCursor())
            {
                EntitySelectionData<T> entSelected = SelectEntity<T>(cursor);

                if (entSelected != null)
                {
                    if (entSelected is TalleriaSelectionData)
                    {
                        CabezalUserControl.SelectedEntityChanged(entSelected as TalleriaSelectionData);
                        TallesYColoresControl.SetSelectedTalleria(entSelected as TalleriaSelectionData);
                        StockControl.RefreshStockItems();
                    }
                    else
                    {
                        CategorizacionControl.SelectedEntityChanged(entSelected);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing on the first step. Otherwise it steps back with Next shown and Save hidden,
        /// and UpdateCurrentUserControl keeps moving back past skippable steps.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentUserControlID != 0)
            {
                CurrentUserControlID--;
                btnNext.Visibility = Visibility.Visible;
                btnSave.Visibility = Visibility.Collapsed;
                UpdateCurrentUserControl(false);
            }
        }

        #endregion
    }
}
