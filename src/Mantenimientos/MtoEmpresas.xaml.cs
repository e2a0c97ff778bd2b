/*
 * Maintenance screen for Empresa records, run in one of two modes chosen at construction:
 * franchises or ordinary companies. The mode sets the title, filters the list and sets the flag on
 * new records. Initialize loads the lookups and builds the XAML. The NewItemList, NewItem, DoSave
 * and SaveEntity overrides supply listing, creation, validation and saving. Event handlers edit
 * the current record's image, address and quote gadget through popups. They then call the private
 * RaiseActualChanged, which also refreshes the Direccion property, and mark as modified the
 * control captured in Controls_Loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IPoint.Entities;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Configuracion;
using IPoint.Commons.Utils;
using IPoint.Common.BL;
using IPoint.Commons.UI.Popups;
using IPoint.Server.BL;
using System.Windows.Input;

namespace BeldeVik.Mantenimientos
{
    public partial class MtoEmpresas : MtoBasico<Empresa>
    {
        #region Fields
        /// <summary>
        /// These are template controls found by their Tag in Controls_Loaded, and each stays null
        /// until its control has loaded.
        /// </summary>
        public ContentPresenter CntDireccion;
        public Image ImgImagen;
        Image ImgGadgetCotiz;
        /// <summary>
        /// True for the franchise screen; it is fixed for the screen's lifetime and compared with
        /// Empresa.EsFranquicia when listing and creating.
        /// </summary>
        private bool _franquicia;
        #endregion

        #region Properties

        /// <summary>
        /// Casts the base Facade, so a facade of another type throws InvalidCastException.
        /// </summary>
        public ServerFacade ServerFacade
        {
            get { return (ServerFacade)this.Facade; }
        }

        /// <summary>
        /// Paises and TipoDocIdLookup are filled in Initialize before InitializeComponent, so both
        /// already hold data when the XAML is built.
        /// </summary>
        public List<Pais> Paises { get; set; }

        public List<TipoDocumentoIdentidad> TipoDocIdLookup { get; set; }
        #endregion

        #region Constructors

        public MtoEmpresas(IIPointApp app, bool franquicia)
            : base(app)
        {
            // The mode picks the title here and also drives NewItemList and NewItem.
            this._franquicia = franquicia;
            if (this._franquicia)
                this.Titulo = Properties.Labels.MtoEmpresas_FranquiciasTitle;
            else
                this.Titulo = Properties.Labels.MtoEmpresas_Title;
            MtoControl.Grid.Columns["EsFranquicia"].ReadOnly = true; // the screen's filter fixes it
        }

        #endregion

        #region Implementations

        protected override List<Empresa> NewItemList()
        {
            // Fetches every Empresa with its Imagen loaded, then filters in memory: with
            // _franquicia true only companies whose EsFranquicia is true are kept, and with false
            // only the rest.
            return this.ServerFacade.GetAllObject<Empresa>(_QueryHelper, true, x => x.Imagen).Where(x => x.EsFranquicia == _franquicia).ToList();
        }

        public override void ActualChanged()
        {
            base.ActualChanged();

            //Player de Gadget Cotizaciones
            if (this.ImgGadgetCotiz != null)
            {
                // The preview is cleared first, so a record without a gadget, or whose gadget is
                // not found, does not keep the previous record's preview.
                this.ImgGadgetCotiz.Source = null;
                if (this.Actual != null && this.Actual.ImplGadgetCotizaciones != null)
                {
                    var g = this.ServerFacade.GetGadget(this.Actual.ImplGadgetCotizaciones);
                    if (g != null)
                        this.ImgGadgetCotiz.Source = IPoint.Commons.Utils.ImageHelper.ToBitmapSource(g.PreviewImage);
                }
            }

            // Calls this class's private RaiseActualChanged, which also notifies Direccion.
            this.RaiseActualChanged();
        }

        public override object NewItem()
        {
            var e = new Empresa();
            // A new company gets an empty address object, whose Calle DoSave then requires to be
            // non-blank before saving.
            e.Direccion = new Direccion();
            // The flag matches the screen mode, so the new record passes the NewItemList filter.
            e.EsFranquicia = _franquicia;
            // The commercial group is the session's own, fetched by its ID.
            e.GrupoComercial = this.Facade.GetEmptyObjectByID<GrupoComercial>(this.App.SessionManager.GrupoComercial.ID, _QueryHelper, true);            
            return e;
        }

        protected override void SaveEntity(Empresa e, WaitCursorHelper wait)
        {
            this.ServerFacade.SaveEmpresa(e);
        }

        protected override MtoBasico<Empresa>.InitParams Initialize()
        {
            this.Paises = this.Facade.GetAllEmptyObject<Pais>(_QueryHelper, true);
            this.TipoDocIdLookup = this.Facade.GetAllEmptyObject<TipoDocumentoIdentidad>(_QueryHelper, true);
            // The lookup resources below belong to MtoControl, which exists only once
            // InitializeComponent has run, so they are assigned after it.
            this.InitializeComponent();

            (this.MtoControl.Resources["monedaLookup"] as CollectionViewSource).Source = this.ServerFacade.GetAllObject<Moneda>(_QueryHelper, true);
            (this.MtoControl.Resources["impuestosLookup"] as CollectionViewSource).Source = this.ServerFacade.GetAllObject<Impuesto>(_QueryHelper, true);
            (this.MtoControl.Resources["terminosPagoLookup"] as CollectionViewSource).Source = this.ServerFacade.GetAllEmptyObject<TerminoPago>(_QueryHelper, true);

            // This handler runs on every GridLoaded event and sets the focused row handle again
            // each time.
            this.MtoControl.GridLoaded += (a, b) => { this.MtoControl.Grid.View.FocusedRowHandle = -2147483645; };
            return new MtoBasico<Empresa>.InitParams() { ControlBasico = this.MtoControl };
        }

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // Blocks saving when the record has an address whose Calle is null, empty or
            // whitespace, e.g. "  ". A record with no address at all goes straight to the base
            // save.
            if (this.Actual.Direccion != null && string.IsNullOrWhiteSpace(this.Actual.Direccion.Calle))
            {
                IPoint.Commons.Utils.MessageHandler.ShowErrorMessage(this.ContainerWindow, Properties.Labels.MtoEmpresas_EmptyDireccion, wait);
                return false;
            }

            return base.DoSave(closing, wait);
        }
        #endregion

        #region Events

        private void EditImagen_Click(object sender, RoutedEventArgs e)
        {
            try
            {                
                // Reuses the image-picking handler with no mouse arguments; that handler has its
                // own try/catch.
                GridImagen_MouseLeftButtonUp(sender, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void GridImagen_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                using (var wait = this.WaitCursor())
                {
                    // Opens the image maintenance with the Empresas category to pick an image.
                    MtoImagenes mtoCasoUso = new MtoImagenes(this.App, true, CategoriaImagen.Empresas, this._QueryHelper, 0);
                    if (mtoCasoUso.ShowPopup(this.ContainerWindow, wait))
                    {
                        // The chosen image is loaded again by its ID before it is set on the
                        // current company, then the image control is marked modified.
                        var imagen = this.Facade.GetEmptyObjectByID<Imagen>(mtoCasoUso.SelectedItem.ID, _QueryHelper, true);
                        this.Actual.Imagen = imagen;
                        this.RaiseActualChanged();
                        this.SetModified(this.ImgImagen);   
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void RemoveImagen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only acts when an image is set, so a second removal raises no further change.
                if (this.Actual.Imagen != null)
                {
                    this.Actual.Imagen = null;
                    this.RaiseActualChanged();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Controls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Dispatches on the element's Tag string. An unmatched Tag is ignored, and a
                // missing Tag throws, which the catch passes to ExceptionHandler.
                switch ((sender as FrameworkElement).Tag.ToString())
                {
                    case "CntDireccion":
                        this.CntDireccion = sender as ContentPresenter;
                        break;
                    case "ImgImagen":
                        this.ImgImagen = sender as Image;
                        break;
                    case "ImgGadgetCotiz":
                        this.ImgGadgetCotiz = sender as Image;
                        break;
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnChangeDir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = this.WaitCursor())
                {
                    // A company without an address gets a new, empty one for the popup to fill.
                    if (this.Actual.Direccion == null) this.Actual.Direccion = new Direccion();
                    DireccionPopup popup = new DireccionPopup(this.ContainerWindow, this.Actual.Direccion);
                    // A null dialog result counts as cancelled.
                    if (popup.ShowWindowDialog(wait) ?? false)
                    {
                        // The record is marked modified and refreshed only when MergeDireccion
                        // returns true.
                        if (popup.MergeDireccion())
                        {
                            this.SetModified(this.CntDireccion);
                            this.RaiseActualChanged();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void GridGadgetCotizaciones_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                using (var wait = this.WaitCursor())
                {
                    Misc.GadgetSelection select = new Misc.GadgetSelection(this.App, null);
                    if (select.ShowPopup(this.ContainerWindow, wait))
                    {
                        // When a gadget is chosen, its preview is shown at once, its GadgetID is
                        // stored on the company and the gadget control is marked modified.
                        if (select.Selected != null)
                        {
                            this.ImgGadgetCotiz.Source = IPoint.Commons.Utils.ImageHelper.ToBitmapSource(select.Selected.PreviewImage);
                            this.Actual.ImplGadgetCotizaciones = select.Selected.GadgetID;
                            this.RaiseActualChanged();
                            this.SetModified(this.ImgGadgetCotiz);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void EditGadgetCotizaciones_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reuses the gadget-picking handler with no mouse arguments.
                GridGadgetCotizaciones_MouseLeftButtonUp(sender, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void RemoveGadgetCotizaciones_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing removes both the stored gadget ID and the preview; nothing happens when
                // no gadget is set.
                if (this.Actual.ImplGadgetCotizaciones != null)
                {
                    this.Actual.ImplGadgetCotizaciones = null;
                    this.ImgGadgetCotiz.Source = null;
                    this.RaiseActualChanged();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #region Lista de Precios

        private object SearchListaPrecioClick(WaitCursorHelper wait)
        {
            // Returns null when SelectEntity gives nothing; otherwise the chosen price list is
            // loaded again by its ID.
            var select = this.SelectEntity<ListaPrecio>(wait);
            if (select == null)
                return null;

            return this.Facade.GetObjectByID<ListaPrecio>(select.ID, _QueryHelper, true);
        }

        private object SearchListaPrecioByCode(string code, WaitCursorHelper wait)
        {
            // Takes the first price list matching the code, or returns null when none matches,
            // then loads it by ID.
            var set = this.ServerFacade.GetListasPreciosByFilters(code, null).FirstOrDefault();
            if (set == null)
                return null;

            return this.Facade.GetObjectByID<ListaPrecio>(set.ID, _QueryHelper, true);            
        }
        #endregion

        #region Common

        private void RaiseActualChanged()
        {
            base.RaiseActualChanged();
            // Besides the base notification, raises PropertyChanged for Direccion, which reads
            // through Actual and so changes whenever the current record or its address changes.
            this.RaisePropertyChanged(this, x => x.Direccion);
        }

        public Direccion Direccion
        {
            get
            {
                // Null when no record is current.
                return this.Actual == null ? null : this.Actual.Direccion;
            }
        }

        #endregion
    }
}
