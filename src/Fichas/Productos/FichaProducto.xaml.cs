/*
 * Shows one product's sheet in a WPF window. The constructor loads the product through the server
 * facade, either directly or by first loading a company product and taking its product. It then
 * loads the categories of the product's management unit, builds the window, and adds one grid
 * column per category. Next it fills either the SKU grid or the stock grid, depending on whether a
 * company is in session. Later, tab changes load images on demand, the refresh button re-queries
 * stock, and the unbound category cells are filled row by row by matching the column header to a
 * category.
 */
using DevExpress.Xpf.Grid;
using IPoint.Common.BL;
using IPoint.Common.BL.Model;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Reports;
using IPoint.Server.BL;
using BeldeVik.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace BeldeVik.Fichas.Productos
{
    public partial class FichaProducto : CasoUso, INotifyPropertyChanged
    {

        /// <summary>
        /// Tells the constructor how to read its id: as a product id, or as a company-product id
        /// that is then resolved to its product.
        /// </summary>
        public enum FichaProductoType
        {
            PRODUCTO,
            PRODUCTO_EMPRESA
        };

        #region Bindings

        public Producto Producto { get; set; }

        public string ImgURL { get; set; }

        /// <summary>
        /// Image source for the view. It returns the main image entity when its bytes are at least
        /// 10 long. Otherwise it returns a URL fetched from the facade and cached in ImgURL. The
        /// setter ignores assigned values.
        /// </summary>
        public Object Imagen
        {
            get
            {
                if (Producto == null)
                    return null;
                else
                {
                    // Image data shorter than 10 bytes is treated as absent and falls through to
                    // the URL lookup.
                    if (Producto.ImagenPrincipal != null && Producto.ImagenPrincipal.Img.Length >= 10)
                    {
                        return Producto.ImagenPrincipal;
                    }

                    if (ImgURL != null)
                        return ImgURL;
                    else
                    {
                        // Takes the first value of the returned dictionary. If that is null,
                        // ImgURL stays null and the next read asks the facade again.
                        var d = base.Facade.GetURLImages(new List<EntityID<Imagen>>() { IDsHelper.GetEntityID(Producto.ImagenPrincipal) });
                        ImgURL = d.Values.FirstOrDefault();
                        return ImgURL;
                    }
                }
            }
            set
            {
            }
        }

        public ProductoEmpresa ProductoEmpresa { get; set; }

        public List<Categoria> CategoriasProducto { get; set; }

        /// <summary>
        /// Stock rows shown when a company is in session, built by CreateListItem from the stock
        /// query and cleared and refilled by Refresh_Click.
        /// </summary>
        public List<ListItemClass> ConsultaStock { get; set; }

        public List<SKUEmpresa> SKUs { get; set; }

        #endregion

        /// <summary>
        /// The same object as base.Facade, cast in Constructor; it stays null until Constructor has
        /// run.
        /// </summary>
        private ServerFacade _facade;

        /// <summary>
        /// Categories of the product's management unit. They drive the dynamic grid columns,
        /// CategoriasProducto, the per-row category lists and the unbound cell lookup.
        /// </summary>
        private List<CategoriaProducto> Categorias;


        /// <summary>
        /// In PRODUCTO mode the id goes straight to Constructor. In PRODUCTO_EMPRESA mode the
        /// company product is loaded first, then its product, then the balance checkbox and the
        /// price pivot are set up. A missing company product throws.
        /// </summary>
        public FichaProducto(IIPointApp app, long id, FichaProductoType type)
            : base(app)
        {
            switch (type)
            {
                case FichaProductoType.PRODUCTO:
                    Constructor(id);
                    break;
                case FichaProductoType.PRODUCTO_EMPRESA:
                    // Assigned before Constructor runs, so Constructor's stock query reuses it
                    // instead of fetching the company product again.
                    ProductoEmpresa = base.Facade.GetProductoEmpresaForFicha(new EntityID<ProductoEmpresa>(id), base._QueryHelper);
                    if (ProductoEmpresa == null)
                        throw new ErrorDeProgramacionException("No se encontro el producto empresa de id " + id.ToString());
                    Constructor(ProductoEmpresa.Producto.ID);

                    // Shown only when balance is kept at product level and the stock query
                    // returned rows. The checkbox reflects the first stock row only.
                    if (ProductoEmpresa.SaldoNivelProducto && ConsultaStock.Any())
                    {
                        LblEsSaldo.Visibility = System.Windows.Visibility.Visible;
                        ChkEsSaldo.Visibility = System.Windows.Visibility.Visible;
                        ChkEsSaldo.IsChecked = ConsultaStock.First().ConsultaStock.SKUEmpresaData.EsSaldo;
                    }

                    TabPrecios.Visibility = System.Windows.Visibility.Visible;
                    // Takes the price-list id of every price of every company SKU and passes them
                    // through Distinct. The result and the SKU selection data below feed the price
                    // pivot query.
                    List<EntityID<ListaPrecio>> Listas = ProductoEmpresa.SKUsEmpresa.SelectMany(s => s.Precios, ((s, p) => new EntityID<ListaPrecio>(p.IDListaPrecio))).Distinct().ToList();
                    List<SKUEmpresaSelectionData> SelectedSKUs = ProductoEmpresa.SKUsEmpresa.Select(x => (SKUEmpresaSelectionData)new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(x)).ToList();
                    // _facade is set inside Constructor, so this call has to come after the call
                    // above.
                    this.PvtPrecios.DataSource = _facade.GetPreciosSKU(SelectedSKUs, Listas, this._QueryHelper);
                    break;
            }

        }

        /// <summary>
        /// Shared setup, and its order matters. The facade is cast first, then the product and
        /// categories are loaded and the lists created. InitializeComponent comes next, and only
        /// after it the steps that need both the named controls and the categories.
        /// </summary>
        private void Constructor(long idProducto)
        {
            // Later category, stock and price calls go through _facade, so a facade of another
            // type stops construction here.
            _facade = base.Facade as ServerFacade;
            if (_facade == null)
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            this.Producto = base.Facade.GetProductoForFicha(new EntityID<Producto>(idProducto), base._QueryHelper);

            // Created before anything reads them; the PRODUCTO_EMPRESA path calls
            // ConsultaStock.Any() after Constructor returns.
            this.SKUs = new List<SKUEmpresa>();
            this.CategoriasProducto = new List<Categoria>();
            this.ConsultaStock = new List<ListItemClass>();
            this.Categorias = _facade.GetCategoriasDeUnidadGestion(Producto.UnidadGestion.GetEntityID(), base._QueryHelper);

            base.Titulo = Labels.FichaProducto_Title + " - " + Producto.Nombre;

            {
                
                // Named controls exist only after this call, which is why it runs after the data
                // is loaded and before the grid setup below.
                InitializeComponent();
                {
                   
                    // Makes exactly one grid visible: the SKU grid without a company, the stock
                    // grid with one. LoadCategoriesColumns picks its target grid from this
                    // visibility, so this must come first.
                    GridSkus.Visibility = BoolToVisibility(App.SessionManager.Empresa == null);
                    GridStockSkus.Visibility = BoolToVisibility(App.SessionManager.Empresa != null);

                    LoadCategoriesColumns();
                    LoadCategoriasFields();
                    LoadDatosTecnicos();
                    if (App.SessionManager.Empresa != null)
                    {
                        //Busco el productoEmpresa para el producto actual y consulto el stock
                        var prodEmpresa = ProductoEmpresa != null ? ProductoEmpresa : _facade.GetProductoEmpresa(IDsHelper.GetEntityID(Producto), base._QueryHelper);
                        // When no company product is found, ConsultaStock stays empty.
                        if (prodEmpresa != null)
                            _facade.GetConsultaStockProducto(prodEmpresa.ID, false, null, this._QueryHelper).ForEach(x => ConsultaStock.Add(CreateListItem(x, null)));

                        // With a branch office in session, the branch column is taken off the
                        // stock grid.
                        if (App.SessionManager.Sucursal != null)
                            this.GridStockSkus.Columns.Remove(this.ColSucursal);
                    }
                    else
                    {
                        // Without a company, the refresh and theoretical-stock buttons are removed
                        // and the tab is relabelled. The SKU grid gets one row per product SKU
                        // with no stock data.
                        this.bRefreshLnk.Links.Remove(this.bRefreshLnk);
                        this.bStockTeoLnk.Links.Remove(this.bStockTeoLnk);
                        this.TabStockSKUs.Header = Labels.FichaProducto_Tab_SKUs;
                        List<ListItemClass> skus = new List<ListItemClass>();
                        Producto.SKUs.ToList().ForEach(x => skus.Add(CreateListItem(null, x)));
                        GridSkus.ItemsSource = skus;
                    }
                }
                
            }
        }

        /// <summary>
        /// Loads data on demand by tab. The image tab loads images only when the collection is
        /// empty. The additional-data tab loads the main images of the substitute and related
        /// products. The stock tab recomputes the grid's total summary. Exceptions go to
        /// ExceptionHandler.
        /// </summary>
        private void DXTabControl_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
        {
            try
            {
                if ((sender as DevExpress.Xpf.Core.DXTabControl).SelectedItem == TabImagenes)
                {
                    // The carousel data source is set only inside this branch, when images had to
                    // be loaded.
                    if (!Producto.Imagenes.Any())
                    {
                        Facade.LoadPropertiesIfNull(Producto, _QueryHelper, x => x.Imagenes);
                        RaisePropertyChanged(this, x => x.Producto);

                        ImgCarousel.SetDataSource(Producto.Imagenes);
                    }
                }
                if ((sender as DevExpress.Xpf.Core.DXTabControl).SelectedItem == TabDatosAdicionales)
                {
                    if (Producto.ProductoSustituto != null && Producto.ProductoSustituto.IDImagenPrincipal != null)
                    {
                        Facade.LoadPropertiesIfNull(Producto.ProductoSustituto, _QueryHelper, x => x.ImagenPrincipal);
                        RaisePropertyChanged(this, x => x.Producto.ProductoSustituto);
                    }
                    // Loads the main image only for related destination products that have a main
                    // image id.
                    Producto.ProductosRelacionadosOrigen.ToList().ForEach(x =>
                    {
                        if (x.ProductoDestino.IDImagenPrincipal != null)
                            Facade.LoadPropertiesIfNull(x.ProductoDestino, _QueryHelper, y => y.ImagenPrincipal);
                    });
                    RaisePropertyChanged(this, x => x.Producto.ProductosRelacionadosDestino);
                }

                if ((sender as DevExpress.Xpf.Core.DXTabControl).SelectedItem == TabStockSKUs)
                {
                    view.Grid.UpdateTotalSummary();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        /// <summary>
        /// A double click on a related-product panel opens that product's sheet as a popup. With a
        /// company in session, it first resolves the company-product id and opens in
        /// PRODUCTO_EMPRESA mode; otherwise it opens in PRODUCTO mode. The panel's Tag must hold a
        /// Producto, or nothing happens.
        /// </summary>
        private void ProductoRelacionado_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ClickCount >= 2)
                {
                    StackPanel panel = sender as StackPanel;
                    Producto prod = panel.Tag as Producto;
                    if (prod != null)
                    {
                        using (var wc = this.WaitCursor())
                        {
                            FichaProducto ficha = null;
                            if (SessionManager.GetInstance().Empresa != null)
                                ficha = new FichaProducto(this.App, this._facade.GetProductoEmpresaID(IDsHelper.GetEntityID(prod), this._QueryHelper).ID, FichaProductoType.PRODUCTO_EMPRESA);
                            else
                              ficha = new FichaProducto(this.App, prod.ID, FichaProductoType.PRODUCTO);
                            ficha.ShowPopup(this.ContainerWindow, wc);
                        }
                        // The event is marked handled only when a sheet was opened.
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        /// <summary>
        /// Row model for both grids. Stock rows carry ConsultaStock with SKU null; SKU rows carry
        /// SKU with ConsultaStock null. Categorias holds only the category pairs that have a value.
        /// </summary>
        public class ListItemClass
        {
            public ConsultaStock ConsultaStock { get; set; }
            public SKU SKU { get; set; }
            public List<Categoria> Categorias { get; set; }

            public ListItemClass()
            {
                Categorias = new List<Categoria>();
            }
        }

        /// <summary>
        /// Plain name/value pair, used both for the product's own category list and for each row's
        /// category list.
        /// </summary>
        public class Categoria
        {
            public string NombreCategoria { get; set; }
            public string ValorCategoria { get; set; }

            public Categoria()
            {
            }
        }

        /// <summary>
        /// Fills the unbound string columns added by LoadCategoriesColumns. It finds the category
        /// whose Nombre equals the column header, then reads that category's value from the row's
        /// stock data or SKU. It returns "" when there is no match. For example, header "Color"
        /// with a SKU value "Rojo" gives "Rojo". The Talle column stays empty unless a category has
        /// the same header text.
        /// </summary>
        private void GridSKUs_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            try
            {

                if (e.Column.UnboundType == DevExpress.Data.UnboundColumnType.String)
                {
                    if (e.IsGetData)
                    {
                        string data = "";
                        if (sender == GridStockSkus)
                        {
                            // Looks the row up by ListSourceRowIndex in ItemsSource, so
                            // ItemsSource must be an IList in source order. Stock-grid rows are
                            // read through ConsultaStock, which must be set.
                            ListItemClass item = (ListItemClass)((System.Collections.IList)GridStockSkus.ItemsSource)[e.ListSourceRowIndex];
                            var cat = (Categorias.Where(x => x.Nombre.Equals(e.Column.Header.ToString()))).FirstOrDefault();
                            if (cat != null)
                            {
                                TuplaCategoriaValor value = item.ConsultaStock.SKUEmpresaData.GetValorCategoria(cat.ID);
                                if (value != null)
                                    data = value.Valor;
                            }
                        }
                        else
                        {
                            // On the SKU grid the row's SKU entity supplies the value, matched by
                            // category object instead of by id.
                            SKU item = ((ListItemClass)((System.Collections.IList)GridSkus.ItemsSource)[e.ListSourceRowIndex]).SKU;
                            var cat = (Categorias.Where(x => x.Nombre.Equals(e.Column.Header.ToString()))).FirstOrDefault();
                            if (cat != null)
                            {
                                ValorCategoria value = item.GetValorCategoria(cat);
                                if (value != null)
                                    data = value.Valor;
                            }

                        }
                        e.Value = data;
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Rebuilds the stock rows from scratch. It clears them, re-queries stock (theoretical if
        /// the toggle is on), shows or hides the six theoretical-quantity columns to match, and
        /// raises the change notice so the grid rebinds. Because the list is cleared first, a
        /// failed query leaves it empty.
        /// </summary>
        private void Refresh_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                ConsultaStock.Clear();
                var esTeorico = bStockTeorico.IsChecked.Value;
                using (WaitCursor())
                {
                    var prodEmpresa = ProductoEmpresa != null ? ProductoEmpresa : _facade.GetProductoEmpresa(IDsHelper.GetEntityID(Producto), base._QueryHelper);
                    if (prodEmpresa != null)
                        _facade.GetConsultaStockProducto(prodEmpresa.ID, esTeorico, null, this._QueryHelper).ForEach(x => ConsultaStock.Add(CreateListItem(x, null)));
                }
                this.ColCantTeo.Visible = esTeorico;
                this.ColCantPedida.Visible = esTeorico;
                this.ColCantReserv.Visible = esTeorico;
                this.ColCantARem.Visible = esTeorico;
                this.ColCantTranRec.Visible = esTeorico;
                this.ColCantTranEnv.Visible = esTeorico;
                RaisePropertyChanged(this, x => x.ConsultaStock);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        /// <summary>
        /// Toggling theoretical stock just runs the same refresh, which reads the toggle's new
        /// state.
        /// </summary>
        private void bStockTeorico_CheckedChanged(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try { Refresh_Click(sender, e); }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        /// <summary>
        /// Swaps the row template of the active grid between the expandable and default resources.
        /// The grid is chosen by the same company check used in Constructor.
        /// </summary>
        private void bRowDetail_CheckedChanged(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                GridControl grid = App.SessionManager.Empresa != null ? GridStockSkus : GridSkus;
                if (bRowDetail.IsChecked == true)
                    (grid.View as TableView).DataRowTemplate = FindResource("expandableRowLineaTemplate") as DataTemplate;
                else
                    (grid.View as TableView).DataRowTemplate = FindResource("defaultRowLineaTemplate") as DataTemplate;

            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return this.ContentTitle; }
        }

        /// <summary>
        /// Adds hidden, read-only, unbound string columns to whichever grid is visible: one for
        /// Talle when the unit uses sizes, plus one per category. FieldName uses the name without
        /// spaces, but the header carries the plain name that the unbound-data handler matches on.
        /// The editable-column style is reapplied at the end.
        /// </summary>
        private void LoadCategoriesColumns()
        {
            GridControl grid = GridStockSkus.Visibility == System.Windows.Visibility.Visible ? GridStockSkus : GridSkus;

            GridColumn col;

            if (Producto.UnidadGestion.UsaTalles)
            {
                col = new GridColumn();
                col.FieldName = "Talle";
                col.Header = IPoint.Commons.Properties.EntitiesFields.Entity_Talle;
                col.Visible = false;
                col.MinWidth = 10;
                col.Width = 100;
                col.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
                col.UnboundType = DevExpress.Data.UnboundColumnType.String;
                grid.Columns.Add(col);
            }

            foreach (var categorie in this.Categorias)
            {
                col = new GridColumn();
                col.FieldName = categorie.NombreWithoutSpaces;
                col.Header = categorie.Nombre;
                col.Visible = false;
                col.MinWidth = 10;
                col.Width = 100;
                col.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
                col.UnboundType = DevExpress.Data.UnboundColumnType.String;
                grid.Columns.Add(col);
            }
            GridControlHelper.ReloadTableViewEditableColumnsStyle(grid);
        }

        private void LoadCategoriasFields()
        {
            foreach (var cat in this.Categorias)
            {
                // Categories with no value on the product are skipped, so CategoriasProducto may
                // be shorter than Categorias.
                var value = this.Producto.GetValorCategoria(cat.GetEntityID());
                if (value != null)
                    this.CategoriasProducto.Add(new Categoria() { NombreCategoria = cat.Nombre, ValorCategoria = value.Valor });
            }
        }

        //Carga los datos tecnicos ingresados en el control RichTextBox si es que los posee
        private void LoadDatosTecnicos()
        {
            // Runs only when the product has technical data.
            if (!string.IsNullOrEmpty(Producto.DatosTecnicos))
            {
                //Guardo lo que haya en el RichTextBox
                TextRange tr = new TextRange(this.RTxtDatosTecnicos.Document.ContentStart, this.RTxtDatosTecnicos.Document.ContentEnd);
                MemoryStream ms = new MemoryStream();
                tr.Save(ms, System.Windows.DataFormats.Xaml);

                //Formo el string que va por parametro que tiene los datos tecnicos del producto
                string strData = Producto.DatosTecnicos;

                // The text is written and flushed, then the stream is rewound so the load reads it
                // from the start; without the Seek the load would find no data.
                MemoryStream fileStream = new MemoryStream();
                StreamWriter sw = new StreamWriter(fileStream);
                sw.Write(strData);
                sw.Flush();

                fileStream.Seek(0, SeekOrigin.Begin);

                try
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    // LoadXml checks that the text is well-formed XML first. If it fails, the load
                    // is skipped and the box keeps its content. Any failure here is logged with
                    // the product's internal code instead of being raised.
                    xmlDoc.LoadXml(strData);
                    tr.Load(fileStream, System.Windows.DataFormats.Xaml);
                }
                catch (Exception)
                {
                    LogHelper.LogMessage(string.Format("Producto {0}. Formato invalido del campo Datos Tecnicos", Producto.CodigoInterno));
                }
            }
        }

        /// <summary>
        /// Builds one grid row. When stock data is given it wins, and values come from its SKU data
        /// by category id; otherwise they come from the SKU entity. If both are null, the row has
        /// no categories. Only categories with a value become pairs.
        /// </summary>
        private ListItemClass CreateListItem(ConsultaStock consultaStock, SKU sku)
        {
            ListItemClass t = new ListItemClass { ConsultaStock = consultaStock, SKU = sku };

            foreach (CategoriaProducto cat in Categorias)
            {
                if (consultaStock != null)
                {
                    TuplaCategoriaValor value = consultaStock.SKUEmpresaData.GetValorCategoria(cat.ID);
                    if (value != null)
                        t.Categorias.Add(new Categoria { NombreCategoria = cat.Nombre, ValorCategoria = value.Valor });
                }
                else
                {
                    if (sku != null)
                    {
                        ValorCategoria value = sku.GetValorCategoria(cat);
                        if (value != null)
                            t.Categorias.Add(new Categoria { NombreCategoria = cat.Nombre, ValorCategoria = value.Valor });
                    }
                }
            }
            return t;
        }
    }
}
