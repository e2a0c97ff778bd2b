/*
 * Product selection window whose search is run by a ProductoFilter control, captured the first
 * time that control raises Loaded. Results are trimmed so that a company session lists only
 * products linked to the company. After each result set the grid's image columns follow the
 * filter's image checkbox. Deleting removes either the whole product or only the company link,
 * depending on whether the session has a company. Clicking a thumbnail opens a viewer, and the
 * change-image button assigns a new main image and patches the cached row in place.
 */
using DevExpress.Xpf.Grid;
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Configuracion;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;

namespace BeldeVik.Busquedas
{
    /// <summary>
    /// Interaction logic for ProductoSelection.xaml
    /// </summary>
    public partial class ProductoSelection : SingletonEntitySelectionWindow<Producto, ProductoSelection>
    {
        /// <summary>
        /// Null until ProductoFilter_Loaded assigns it. ClearFilter checks for null, but
        /// GetFilteredItems and AfterFilterdItemsSet do not.
        /// </summary>
        private ProductoFilter ProductoFilter;
        
        protected ProductoSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            
            // This check lets DeleteEntity cast Facade to ServerFacade.
            if (!(Facade is IPoint.Server.BL.ServerFacade)) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            this.InitializeComponent();
            ShowViewFichaControl = true;
            ShowClearButton = true;
            ShowRemoveButton = true;
        }

        public ProductoSelection()
            : this(null, SelectionType.Selection)
        {

        }

        /// <summary>
        /// Because of ?., a null result from ExcecuteSearch is returned as null rather than as an
        /// empty list. Every row must be a ProductoSelectionData for the cast in the predicate to
        /// succeed.
        /// </summary>
        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Depends on ProductoFilter_Loaded having already run; before that, ProductoFilter is
            // null and this throws.
            // In a company session the search lists only the products the company has (the
            // shared search also gives the others, for AsignacionProdcutosEmpresa).
            return ProductoFilter.ExcecuteSearch(wait)?.Where(x => SessionManager.GetInstance().Empresa == null || ((ProductoSelectionData)x).ProductosEmpresa.Any()).ToList();
        }

        public override void AfterFilterdItemsSet()
        {
            base.AfterFilterdItemsSet();

            // Thumbnail and ChangeImage are shown or hidden together. This runs after each result
            // set, so a change to the checkbox takes effect on the next search.
            SelectionControl.GridData.Columns["Thumbnail"].Visible = SelectionControl.GridData.Columns["ChangeImage"].Visible = ProductoFilter.IncludeImagenIsCheked;
        }

        public override void ClearFilter()
        {
            // Both null checks let ClearFilter run before the grid control or the filter exists.
            if (EntitySelectionControl != null) EntitySelectionControl.ClearGridFilters();
            if (ProductoFilter != null) ProductoFilter.ClearFilter(true);
        }

        public override EntitySelectionData CreateDataFromEntity(IPoint.Commons.Interfaces.ISTEntity entity)
        {
            Producto prod = entity as Producto;

            // prod must have TipoProducto loaded, while Temporada, ImagenPrincipal and a
            // ProductoEmpresa's Empresa may be null. ProductosEmpresa gets one entry for each
            // company link, and each entry repeats the product fields. EsSaldo in each entry is
            // taken from the link's first SKU, or false when it has none.
            return new ProductoSelectionData()
            {
                UnidadGestion = prod.UnidadGestion,
                CodigoInterno = prod.CodigoInterno,
                Nombre = prod.Nombre,
                Descripcion = prod.Descripcion,
                TipoProducto = prod.TipoProducto.Nombre,
                Temporada = prod.Temporada != null ? prod.Temporada.Nombre : null,
                IDImagenPrincipal = prod.IDImagenPrincipal,
                Thumbnail = prod.ImagenPrincipal != null ? prod.ImagenPrincipal.Thumbnail : null,
                ProductosEmpresa = (from prodEmp in prod.ProductosEmpresa
                                    select new ProductoEmpresaSelectionData
                                    {
                                        // ID holds the ProductoEmpresa key, while IDProducto holds
                                        // the product's own key.
                                        ID = prodEmp.IDProductoEmpresa,
                                        IDProducto = prod.IDProducto,
                                        UnidadGestion = prod.UnidadGestion,
                                        CodigoInterno = prod.CodigoInterno,
                                        Nombre = prod.Nombre,
                                        Descripcion = prod.Descripcion,
                                        TipoProducto = prod.TipoProducto.Nombre,
                                        Temporada = prod.Temporada != null ? prod.Temporada.Nombre : null,
                                        tTemporalidad = prod.tTemporalidad,
                                        HabilitadoVenta = prodEmp.HabilitadoVenta,
                                        Activo = prodEmp.Activo,
                                        Empresa = prodEmp.Empresa != null ? prodEmp.Empresa.Nombre : null,
                                        IDEmpresa = IDsHelper.ReferenceID<ProductoEmpresa, Empresa>(prodEmp, x => x.Empresa), //ID de la Empresa
                                        ALiquidar = prodEmp.ALiquidar,
                                        SaldoANivelProducto = prodEmp.SaldoNivelProducto,
                                        EsSaldo = prodEmp.SKUsEmpresa.Any() ? prodEmp.SKUsEmpresa.FirstOrDefault().EsSaldo : false,
                                        TemporadaNivelProducto = prodEmp.Producto.TemporadaANivelProducto,
                                        TagOn = prodEmp.TagOn
                                    }).ToList()
            };
        }

        

        public override bool DeleteEntity(EntitySelectionData entity, WaitCursorHelper wait)
        {
            // With no company in session, the product itself is deleted. Otherwise the product's
            // ProductoEmpresa is looked up (with null as the second argument) and only that link
            // is deleted.
            if (SessionManager.GetInstance().Empresa == null)
                (Facade as ServerFacade).DeleteProducto(new EntityID<Producto>(entity.ID));
            else (Facade as ServerFacade).DeleteProductoEmpesa(IDsHelper.GetEntityID<ProductoEmpresa>(Facade.GetProductoEmpresa(new EntityID<Producto>(entity.ID), null))); ;
            // Always true; failures reach the caller only as exceptions.
            return true;
        }

        private void ProductoFilter_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                using (this.WaitCursor())
                {
                    // In WPF, Loaded can fire again when the control re-enters the visual tree.
                    // This guard keeps the first filter instance and runs Init only once.
                    if (this.ProductoFilter != null) return;
                    this.ProductoFilter = (ProductoFilter)sender;
                    // After Init, any QueryHelper the filter holds is disposed and its reference
                    // set to null.
                    ProductoFilter.Init(Facade as CommonFacade, _QueryHelper);
                    if (ProductoFilter._QueryHelper != null) ProductoFilter._QueryHelper.Dispose();
                    ProductoFilter._QueryHelper = null;
                }
            }
            catch (Exception ex)
            {
                // Errors are shown through ExceptionHandler so they do not escape the event
                // handler.
                ExceptionHandler.HandleException(ex, this);

            }

        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // Maps the click position to a grid row handle. If no row is found, the as cast below
            // gives null and the handler returns.
            int dataRowIndex = SelectionControl.GridData.View.GetRowHandleByMouseEventArgs(e);          

           ProductoSelectionData prod = SelectionControl.GridData.GetRow(dataRowIndex) as ProductoSelectionData;
            if (prod == null) return;
            if (prod.IDImagenPrincipal == null) return;

            // Loads the image by ID and opens the viewer as a modal dialog with the image data and
            // the row's ImageURL.
            Imagen img = Facade.GetEmptyObjectByID<Imagen>(prod.IDImagenPrincipal.Value);
            ImageViewer view = new ImageViewer(img.Img, null, null, prod.ImageURL);
            view.ShowDialog();
        }

        private void BtnCambiarImg_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    EntitySelectionData<Producto> sel = this.SelectedItem;
                    // With no selected row there is nothing to change.
                    if (sel == null) return;

                    MtoImagenes mto = new MtoImagenes(this.App, true, CategoriaImagen.General, _QueryHelper);
                    // True means an image was chosen in the picker; if not, nothing changes.
                    bool ret = mto.ShowPopup(ContainerWindow, wait);
                    if (ret)
                    {
                        var newImg = new EntityID<Imagen>(mto.SelectedItem.ID);
                        var prodID = new EntityID<Producto>(((sel as ProductoSelectionData) as EntitySelectionData<Producto>).ID);
                        // The new image is saved through the facade first. The cached row's ID and
                        // thumbnail are then updated, so RefreshGridData can redraw without
                        // running the search again.
                        Facade.SetImagenProducto(prodID, newImg);
                        (sel as ProductoSelectionData).IDImagenPrincipal = mto.SelectedItem.ID;
                        (sel as ProductoSelectionData).Thumbnail = mto.SelectedItem.Thumbnail;
                        RefreshGridData();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the picker or the save is reported here, and the row fields stay
                // unchanged if the save throws.
                ExceptionHandler.HandleException(ex, this);
            }
        }

        }           
}
