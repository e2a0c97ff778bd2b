/*
 * Edit form for a product (Producto) built on EntityEditForm<Producto>. The constructor loads
 * lookup lists and hides cost editing when the user lacks the VER_COSTOS permission. Each time an
 * entity is set, OnActualSetted runs the loaders for images, categories, technical data, company
 * configuration and size curve, then calls the base and starts change tracking. SaveEntity copies
 * UI state back into Actual, saves through the ServerFacade and can then recost sales invoices.
 * The shared isLoading flag stops RaiseActualChanged from re-entering while the constructor or a
 * previous notification is still running.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Commons.UI;
using IPoint.Entities;
using IPoint.Common.BL.ParamObjects;
using IPoint.Commons.Properties;
using IPoint.Server.BL;
using BeldeVik.Properties;
using System.Linq;
using System.Collections.Generic;
using IPoint.Common.BL;
using IPoint.Entities.Utils;
using IPoint.Commons.UI.Controls;
using DevExpress.Xpf.Grid;
using System.ComponentModel;
using System.Threading.Tasks;
using DevExpress.Xpf.Editors;
using System.Windows.Controls.Primitives;
using System.Drawing;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using IPoint.Reports;

using Image = System.Windows.Controls.Image;
using ValorCategoria = IPoint.Entities.ValorCategoria;
using TextBlock = System.Windows.Controls.TextBlock;

namespace BeldeVik.Ediciones.Productos
{
    public partial class ProductoEdit : EntityEditForm<Producto>, INotifyPropertyChanged
    {
        System.Windows.Media.Imaging.BitmapImage EditCategoriaImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"\..\..\Images\16x16\add.png", System.UriKind.Relative));
        private const int PANEL_CMB_CAT_TEXT_IDX = 0;
        private const int PANEL_CMB_CAT_COMBO_IDX = 1;
        private const int PANEL_CMB_CAT_EDIT_CAT_BUTTON_IDX = 2;

        #region Internal properties
        /// <summary>
        /// Taken from the entity as loaded in RetrieveSelectedEntity, so it keeps the value from
        /// before any edit in this form.
        /// </summary>
        private bool TemporadaNivelProductoOriginal;
        private const int txtWidth = 80;
        /// <summary>
        /// Set in OnActualSetted before any user edit, so it holds the value the entity had when it
        /// was loaded.
        /// </summary>
        private bool originalRequiereTalle = false;
        private List<ValorCategoria> ValoresProducto;
        private List<EstructuraUnidadGestion> estructurasForSKUs;
        private bool _ColumnsCreated;

        private Dictionary<long, SKUEmpresaSelectionData> SKUsEmpresaDatas;
        private List<ListaPrecio> ListasActivas;
        /// <summary>
        /// Set to 6 in the constructor.
        /// </summary>
        public int CantListasMostrar { get; set; }
        #endregion

        #region Private properties

        /// <summary>
        /// Uses an "as" cast, so this is null when the base facade is another type; the constructor
        /// throws in that case before using it.
        /// </summary>
        private ServerFacade Facade
        {
            get
            {
                return base.Facade as ServerFacade;
            }
        }

        private int contador = 0;
        /// <summary>
        /// Gets or sets the actual temporada.
        /// </summary>
        /// <value>The actual temporada.</value>
        public Temporada ActualTemporada { get; set; }

        /// <summary>
        /// Gets or sets the actual talleria.
        /// </summary>
        /// <value>The actual talleria.</value>
        public TalleriaProducto ActualTalleria { get; set; }
        
        System.Windows.Threading.DispatcherTimer oDispacherTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Gets or sets the colores.
        /// </summary>
        /// <value>The colores.</value>
        private List<ValorCategoria> colores { get; set; }
        /// <summary>
        /// Gets or sets the allImagenes.
        /// </summary>
        /// <value>The allImagenes.</value>
        private List<ImageProducto> allImagenes { get; set; }

        public string ValorVariante { get; set; }
        public string UsuarioCreacion { get; set; }
        public string UsuarioModificacion { get; set; }

        /// <summary>
        /// Starts true in the constructor and is cleared only when the cost permission check
        /// returns false.
        /// </summary>
        private bool VerCostos { get; set; }

        public List<Web> Webs { get; set; }
        public Web Web { get; set; }
        public List<string> ListWebs { get; set; }

        /// <summary>
        /// Read together with FechaDesdeRecostear after the product is saved, to decide whether
        /// invoice costs are recalculated from that date.
        /// </summary>
        public bool RecostearVentas { get; set; }
        public DateTime FechaDesdeRecostear { get; set; }
        #endregion

        #region Categorias

        private List<IPoint.Commons.UI.Controls.LookUpEditExtended> combosCategorias = new List<IPoint.Commons.UI.Controls.LookUpEditExtended>();

        public List<string> VAL_CAT1 { get; set; }
        public List<string> VAL_CAT2 { get; set; }
        public List<string> VAL_CAT3 { get; set; }
        public List<string> VAL_CAT4 { get; set; }
        public List<string> VAL_CAT5 { get; set; }
        public List<string> VAL_CAT6 { get; set; }
        public List<string> VAL_CAT7 { get; set; }
        public List<string> VAL_CAT8 { get; set; }
        public List<string> VAL_CAT9 { get; set; }
        public List<string> VAL_CAT10 { get; set; }



        #endregion

        private string COLUMN_NAME_PREFIX = "COL_SUC_";
        /// <summary>
        /// Starts true; it is not changed anywhere in this part of the class.
        /// </summary>
        private bool isLoadingDatosTecnicos = true;
        private string ultimoCodBuscadoAutomatico = "";

        /// <summary>
        /// isLoading stays true for the whole constructor, so change notifications raised while
        /// lookups load or XAML initializes do not run RaiseActualChanged. The finally block resets
        /// it even when the constructor throws.
        /// </summary>
        public ProductoEdit(IIPointApp app)
            : base(app)
        {
            try
            {
                isLoading = true;
                if (Facade == null)
                    throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
                CantListasMostrar = 6;
                // The lookups are assigned before InitializeComponent, so XAML bindings find them
                // already filled when the controls are created.
                ImpuestosLookup = this.Facade.GetAllEmptyObject<Impuesto>(_QueryHelper);
                this.TipoProductoLookup = Facade.GetAllEmptyObject<TipoProducto>(_QueryHelper);
                this.TemporadaLookup = PrincipalBase.AllTemporadas;
                this.UnidadLookup = Facade.GetAllEmptyObject<Unidad>(_QueryHelper);
                this.MonedasLookup = Facade.GetAllEmptyObject<Moneda>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
                this.VerCostos = true;
                InitializeComponent();
                // The XAML resources, buttons and tabs only exist after InitializeComponent, so
                // the MonedasList source and visibility changes must come after it. Without a
                // current company, the save-and-configure button is hidden and the company
                // configuration tab is collapsed.
                if(app.SessionManager.Empresa == null)
                    this.BtnSaveAndConfig.Visibility = Visibility.Collapsed;
                (this.Resources["MonedasList"] as System.Windows.Data.CollectionViewSource).Source = MonedasLookup;
                this.TabConfiguracionEmpresa.Visibility = this.BoolToVisibility(this.App.SessionManager.Empresa != null, true);
                // If the permission check throws, the error is reported and the form still opens
                // with the cost tab visible and VerCostos left true.
                try
                {
                    ISTEntity entidadPermiso = this.App.SessionManager.GetEntidadParaPermisoSeguridad();

                    if (!Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.VER_COSTOS, entidadPermiso, this.App.SessionManager.PermisosUsuario))
                    {
                        TabConfiguracionEmpresaCosto.Visibility = Visibility.Collapsed;
                        TabConfiguracionEmpresaCosto.IsEnabled = false;
                        this.VerCostos = false;
                    }
                    
                }
                catch (Exception exc)
                {
                    ExceptionHandler.HandleException(exc, this, null);
                }

                ChkNuevoAfterSave.Visibility = Visibility.Collapsed;
                AddDatoXFields();
            }
            finally
            {
                isLoading = false;
            }
        }

        /// <summary>
        /// Category controls are cleaned before the base close logic runs.
        /// </summary>
        protected override void OnClosed(object sender, EventArgs e, WaitCursorHelper wait)
        {
            CleanCategorias();
            base.OnClosed(sender, e, wait);
        }

        /// <summary>
        /// Records TemporadaANivelProducto from the freshly loaded product before any edit can
        /// change it.
        /// </summary>
        protected override Producto RetrieveSelectedEntity(long id)
        {
            var ret =  Facade.GetProductoForEdit(new EntityID<Producto>(id), false, _QueryHelper);
            TemporadaNivelProductoOriginal = ret.TemporadaANivelProducto;
            return ret;
        }

        private List<ProductoImagen> ImagenesRemoved = new List<ProductoImagen>();

        /// <summary>
        /// The Set and Save steps copy pending UI values into Actual. They run before
        /// GetPreciosChanges and SaveProducto so that the save sees the edited state.
        /// </summary>
        protected override void SaveEntity(WaitCursorHelper wait)
        {
            SetOrdenImagenes();
            SaveDatosTecnicosText();
            SetConfiguracionEmpresa();
            
            SetValoresCategoria();
            SetTemporadaAndTalleria();

            List<SKUPrecioEdit> precChanges = GetPreciosChanges();

            // With automatic codes, the internal code is the editable prefix followed by the fixed
            // part; for example "AB" and "0012" give "AB0012".
            if(Actual.UnidadGestion.CodigoProducoAutomatico)
            {
                Actual.CodigoInterno = TxtCodigoEditable.Text + TxtCodigoNoEditable.Text;
            }

            if (IsModified)
                Actual.FechaModificacion = DateTime.Now;

            // The fifth argument is true for a new product or one with no SKUs yet, and false
            // otherwise.
            Facade.SaveProducto(
                Actual,
                precChanges,
                false,
                null,
                Actual.IsNewEntity() || !Actual.SKUs.Any(),
                ImagenesRemoved);

            // When recosting is asked for but the company entry has no cost, only an information
            // message is shown, and CasoResult is not set.
            if(RecostearVentas && ActualEmpresa?.Costo == null)
            {
                MessageHandler.ShowInformationMessage(this.ContainerWindow, Labels.ProductoEdit_RecostearFacturas_ProductoSinCosto, null);
            }
            else
            {
                // The confirmation shows the start date as dd/MM/yyyy HH:mm and the cost rounded
                // to two decimals; for example, 12.3456 is shown as 12.35. Recosting runs only if
                // the user confirms.
                if (RecostearVentas && MessageHandler.ShowConfirmationMessage(this.ContainerWindow, 
                    StringUtils.FormatString(Labels.ProductoEdit_RecostearFacturas_Confirmacion, FechaDesdeRecostear.ToString("dd/MM/yyyy HH:mm"), ActualEmpresa.Costo.Moneda.Simbolo, System.Math.Round(ActualEmpresa.Costo.CostoValor,2)), null))
                {
                    Facade.ActualizarCostosFacturas(FechaDesdeRecostear, false, ActualEmpresa.IDProductoEmpresa);
                }

                // Set whenever the missing-cost branch is not taken, whether or not recosting ran.
                CasoResult = true;
            }
        }

        /// <summary>
        /// Without a current company, the product itself is deleted. With a company, the company's
        /// ProductoEmpresa record for this product is looked up and only that record is deleted.
        /// </summary>
        protected override void DeleteEntity(WaitCursorHelper wait)
        {
            if (this.App.SessionManager.Empresa == null)
                Facade.DeleteProducto(Actual.GetEntityID());
            else
                this.Facade.DeleteProductoEmpesa(this.Facade.GetProductoEmpresa(Actual.GetEntityID(), _QueryHelper).GetEntityID());
        }

        protected override System.Windows.Controls.Button DeleteButton
        {
            get { return this.BtnDelete; }
        }

        protected override List<FrameworkElement> ControlsToFocus
        {
            get { return new List<FrameworkElement> {TxtCodigoInterno}; }
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        /// <summary>
        /// The loaders run before the base call, and collection tracking starts only after both.
        /// Tracking therefore begins from the state those steps leave.
        /// </summary>
        protected override void OnActualSetted(WaitCursorHelper wait)
        {
            if (Actual == null)
                return;
            originalRequiereTalle = Actual.RequiereTalle;
            LoadImgenPrincipalAsync();
            LoadCategorias();
            LoadDatosTecnicos();
            LoadConfiguracionEmpresa(wait);
            LoadCurvaTalles();
            SetDefaults();

            // The maximum code length comes from the product's unidad de gestion.
            TxtCodigoInterno.MaxLength = Actual.UnidadGestion.LargoMaxCodProd;

            if (Actual.IDTalleria != null)
                ActualTalleria = Facade.GetObjectByID<TalleriaProducto>(Actual.IDTalleria.Value, _QueryHelper, true, x => x.Talles);

            base.OnActualSetted(wait);
            Actual.SKUs.StartCollectionTrackings();
            Actual.CurvaTalles.StartNulleableTracking();
            Actual.CurvaTalles.Items.StartCollectionTrackings();
            Actual.ImagenPrincipal.StartNulleableTracking();
            Actual.ProductoSustituto.StartNulleableTracking();
            Actual.ProductosRelacionadosOrigen.StartCollectionTrackings();
            Actual.ValoresCategoria.StartCollectionTrackings();
            // Null when no loaded temporada matches the product's IDTemporada.
            ActualTemporada = TemporadaLookup.Where(x => x.IDTemporada == Actual.IDTemporada).FirstOrDefault();

            // Web category editing and web configuration stay disabled until the product has been
            // saved once.
            TabCategoriasWeb.IsEnabled = !Actual.IsNewEntity();
            linkConfiguracionWeb.IsEnabled = !Actual.IsNewEntity();
            // The default stock-accounting checkbox is shown only while the product has no SKUs.
            chkContabilizaStockDefecto.Visibility = BoolToVisibility(!Actual.SKUs.Any(), true);
            RaisePropertyChanged(this, x => x.ActualTemporada);
            RaisePropertyChanged(nameof(ActualTalleria));
            
            CodProdAutomaticoSwitch(Actual.UnidadGestion);
        }

        /// <summary>
        /// Returns at once when there is no main image ID. Otherwise it loads ImagenPrincipal on a
        /// thread-pool task and raises the change for Actual.ImagenPrincipal from that task. Errors
        /// inside and around the task are swallowed, so a failed load leaves the image unset.
        /// </summary>
        private async void LoadImgenPrincipalAsync()
        {
            if (!Actual.IDImagenPrincipal.HasValue)
                return;

            try
            {
                await Task.Run(() => {
                    try
                    {
                        Facade.LoadPropertiesIfNull(Actual, _QueryHelper, x => x.ImagenPrincipal);
                        RaisePropertyChanged($"Actual.ImagenPrincipal");
                    }
                    catch { }
                });
            }
            catch { }
        }

        bool isLoading = false;
        /// <summary>
        /// Nested or recursive calls while isLoading is true are ignored. The finally block clears
        /// the flag even when the base call throws.
        /// </summary>
        protected override void RaiseActualChanged(WaitCursorHelper wait)
        {
            if (!isLoading)
            {
                try
                {
                    isLoading = true;
                    base.RaiseActualChanged(wait);
                    RaisePropertyChanged(this, x => x.ProductosRelacionados);
                }
                finally
                {
                    isLoading = false;
                }
            }
        }

        #region NewItem
        /// <summary>
        /// Returns null when the user cancels the selection or picks a unidad de gestion that is
        /// rejected.
        /// </summary>
        protected override Producto NewItem(WaitCursorHelper wait)
        {
            var ug = this.SelectUnidadGestion(wait);
            if (ug != null)
                return NewItem(ug.ID);
            return null;
        }

        /// <summary>
        /// When exactly one unidad de gestion exists, it is returned without a dialog, so the
        /// abstract and HasValores checks below are not applied to it. Otherwise the tree combo
        /// offers level-1 roots with their sub-levels.
        /// </summary>
        private UnidadGestion SelectUnidadGestion(WaitCursorHelper wait)
        {
            UnidadGestion ret = null;
            MessageInputPopup w = new MessageInputPopup(Labels.ProductoEdit_SeleccionUnidadGestion_Title, null, forceValidationDialogOnly:true);
            if (PrincipalBase.SKUFilterUnidadesGestionAll.Count == 1)
                return PrincipalBase.SKUFilterUnidadesGestionAll.First();
            ComboBoxTree combo = new ComboBoxTree
            {
                Style = Application.Current.FindResource("campoTreeCombo") as Style,
                ItemDisplayPath = "Nombre",
                SubItemDisplayPath = "Nombre",
                ItemsPath = "SubUnidadesGestion",
                SubItemsPath = "SubUnidadesGestion",
                FirstEnabledLevel = 0,
                ComboMaxHeight = 180,
                IsNulleable = false,
                NullItem = ComboBoxTree.NullItemEnum.NullNotAllowedForUser,
                ItemsSource = PrincipalBase.SKUFilterUnidadesGestionAll.Where(x => x.Nivel == 1).ToList()
            };
            w.AddCustomField(EntitiesFields.Property_UnidadGestion, null, true, combo);
            // Abstract units and units where HasValores is true each show an error and give null,
            // as does a cancelled dialog.
            if (w.ShowWindowDialog(wait) == true)
            {
                ret = combo.SelectedItem as UnidadGestion;
                if(ret != null)
                {
                    if (ret.EsAbstracta)
                    {
                        MessageHandler.ShowErrorMessage(null, string.Format(Messages.CannotCreateAProductOfAnAbstractUG, ret.Nombre), wait);
                        return null;
                    }
                    if (ret.HasValores)
                    {
                        MessageHandler.ShowErrorMessage(null, string.Format(Messages.CannotCreateAProductOfAnEmptyEstUG, ret.Nombre), wait);
                        return null;
                    }
                }
            }
            return ret;
        }

        private Producto NewItem(long idUnidadGestion)
        {
            // The unidad de gestion is loaded with its default product type and default unit of
            // measure included.
            return new Producto
                       {
                               UnidadGestion =  Facade.GetEmptyObjectByID<UnidadGestion>(idUnidadGestion, _QueryHelper, false, x => x.TipoProductoDefault, x => x.UnidadMedidaDefault)
                       };
        }
        #endregion

        /// <summary>
        /// A request to select a ProductoEmpresa is turned into selecting its Producto, by
        /// resolving the product ID through the facade. A null ID is passed on as null. Any other
        /// type selects a Producto by the given ID.
        /// </summary>
        public override bool Select<T>(long? id, WaitCursorHelper wait)
        {
            if(typeof(T) == typeof(ProductoEmpresa))
            {
                if (id.HasValue)
                    return base.Select<ProductoEmpresa>(Facade.GetProductoID(new EntityID<ProductoEmpresa>(id.Value), _QueryHelper), wait);
                else
                    return base.Select<ProductoEmpresa>(null, wait);
            }
            return base.Select<Producto>(id, wait);
        }
    }
}
