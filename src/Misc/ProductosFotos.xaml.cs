/*
 * Lets the user search company products and see the photos of those that have a thumbnail. The
 * search button runs the filter control's search under a wait cursor. The filter control then
 * raises DelegatedSearch, which queries the facade, binds the results to the grid and collapses
 * the filter panel. Clicking a thumbnail loads that product's full image by ID and opens it in a
 * viewer.
 */
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for ProductosFotos.xaml
    /// </summary>
    public partial class ProductosFotos : CasoUso
    {
        public List<ProductoEmpresaSelectionData> Productos { get; set; }

        /// <summary>
        /// The "as" cast yields null when the base facade is not a ServerFacade.
        /// </summary>
        private ServerFacade Facade => base.Facade as ServerFacade;

        /// <summary>
        /// This constructor never initialises the filter control.
        /// </summary>
        public ProductosFotos()
        {
            this.IsModificationControlEnabled = false;
            InitializeComponent();
        }

        public ProductosFotos(IIPointApp app) : base(app)
        {
            this.IsModificationControlEnabled = false;

            InitializeComponent();

            this.ProdcutoFilterControl.Init(Facade, base._QueryHelper);
        }

        private void ProdcutoFilterControl_ClearFilterClick(object sender, RoutedEventArgs e)
        {

        }

        private void ProdcutoFilterControl_DelegatedSearch(object sender, SKUSearchDelegatedEventArgs e)
        {
            // Products with a null Thumbnail are dropped, and each search replaces the whole list.
            this.Productos = Facade.GetProductosEmpresaByFilter(e.Filter, PrincipalBase.SKUFilterUnidadesGestionAll).Where(x => x.Thumbnail != null).ToList();

            GridProductosFotos.ItemsSource = this.Productos;

            this.FiltrosExpander.IsExpanded = false;
        }

        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var w = base.WaitCursor())
                {
                    this.ProdcutoFilterControl.ExcecuteSearch(w);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Expander_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // MinHeight is set only while it is still 0, so later loads keep it; an expander
                // 200 high gives 350.
                if (base.MinHeight == 0) base.MinHeight = (sender as Expander).ActualHeight + 150;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The image is the sender, so the row is found from the mouse position.
            var rowHandle = this.GridProductosFotos.View.GetRowHandleByMouseEventArgs(e);
            var producto = this.GridProductosFotos.GetRow(rowHandle) as ProductoEmpresaSelectionData;

            // A click on a row with no product or no image ID does nothing.
            if (producto == null || producto.IDImagen == null) return;

            // The full image is fetched only on click, apart from the thumbnail shown in the grid.
            var img = Facade.GetEmptyObjectByID<IPoint.Entities.Imagen>(producto.IDImagen.Value, null);

            ImageViewer viewer = new ImageViewer(img.Img);

            viewer.Show();
        }
    }
}
