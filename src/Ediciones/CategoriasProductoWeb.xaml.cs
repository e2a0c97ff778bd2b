/*
 * Lets a user maintain, per web, which products and which SKUs are published and with what
 * category values, in two grids: GridData for products and GridDataSKU for SKUs. The constructor
 * loads the product categories, the web list and the non-cost price lists. Each search button
 * pulls a DataTable from the facade, adds the web's category-type columns and the NOM_CAT_
 * columns, then relabels or hides the ten attribute columns. Committing a row edit, a bulk edit,
 * adding picked products or SKUs, and importing files all write through the facade and then reload
 * the affected grid. Shared state is the Web property, which decides the web every load and save
 * targets, plus the VAL_CAT_ lists that refresh on each search.
 */
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik;
using BeldeVik.Busquedas;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Exceptions;
using Microsoft.Win32;

namespace BeldeVik.Ediciones
{
    public partial class CategoriasProductoWeb : CasoUso
    {
        /// <summary>
        /// All CategoriaProducto entities, loaded once in the constructor and never reloaded.
        /// LoadNomCatColumns uses them to turn the numeric suffix of a NOM_CAT_ column into a
        /// header name.
        /// </summary>
        List<CategoriaProducto> categorias;
        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
        /// <summary>
        /// Rebuilt from scratch on every LoadComboBox call. Each entry carries only a Nombre taken
        /// from the facade's list of web names.
        /// </summary>
        public List<Web> Webs { get; set; }
        /// <summary>
        /// The web that searches, saves, bulk edits and adds operate on. A null Web or an empty
        /// Nombre means no web-specific columns are added and category headers are cleared.
        /// </summary>
        public Web Web { get; set; }
        public List<string> ListWebs { get; set; }
        /// <summary>
        /// Value list for category slot 1 of the product grid, filled by LoadComboBoxCategorias. It
        /// holds either the result of a per-web query or the facade's default values for that slot.
        /// </summary>
        public object VAL_CAT_1 { get; set; }
        /// <summary>
        /// The focused cell's comma-separated value split into a list, set just before a
        /// multi-select category editor opens so the editor shows the stored selection.
        /// </summary>
        public object Selected_VAL_CAT { get; set; }
        public object VAL_CAT_2 { get; set; }
        public List<string> VAL_CAT_3 { get; set; }
        public List<string> VAL_CAT_4 { get; set; }
        public List<string> VAL_CAT_5 { get; set; }
        public List<string> VAL_CAT_6 { get; set; }
        public List<string> VAL_CAT_7 { get; set; }
        public List<string> VAL_CAT_8 { get; set; }
        public List<string> VAL_CAT_9 { get; set; }
        public List<string> VAL_CAT_10 { get; set; }
        /// <summary>
        /// SKU-grid counterparts of the product value lists. They are always filled from
        /// GetValoresCategoriaWebSKU and never from a per-web query.
        /// </summary>
        public object VAL_CAT_1_SKU { get; set; }
        public object VAL_CAT_2_SKU { get; set; }
        public List<string> VAL_CAT_3_SKU { get; set; }
        public List<string> VAL_CAT_4_SKU { get; set; }
        public List<string> VAL_CAT_5_SKU { get; set; }
        public List<string> VAL_CAT_6_SKU { get; set; }
        public List<string> VAL_CAT_7_SKU { get; set; }
        public List<string> VAL_CAT_8_SKU { get; set; }
        public List<string> VAL_CAT_9_SKU { get; set; }
        public List<string> VAL_CAT_10_SKU { get; set; }

        /// <summary>
        /// The base facade as a ServerFacade. The as cast yields null rather than throwing if the
        /// base facade is some other type.
        /// </summary>
        ServerFacade Facade
        {
            get { return base.Facade as ServerFacade; }
        }

        #region Constructor

        /// <summary>
        /// Builds only the visual tree. None of the data loading in the other constructor runs, so
        /// Webs and categorias stay null.
        /// </summary>
        public CategoriasProductoWeb()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters here: categorias is loaded before InitializeComponent, and LoadComboBox
        /// must run after it because LoadComboBox sets CmbInterfaz and CmbInterfazSKU.
        /// </summary>
        public CategoriasProductoWeb(IIPointApp app)
            : base(app)
        {
            this.IsModificationControlEnabled = false;
            // Loaded once; later searches reuse this list to name NOM_CAT_ columns.
            categorias = Facade.GetAllEmptyObject<CategoriaProducto>().ToList();
            InitializeComponent();
            LoadComboBox();
            // Registers GridData as the main grid with the base class.
            base.SetManinGridForCasosUsoGridView(this.GridData);

            // Webs was just filled by LoadComboBox. When at least one web exists, the first one is
            // preselected in both the product and SKU combos.
            if (Webs.Count > 0)
            {
                CmbInterfaz.SelectedIndex = 0;
                CmbInterfazSKU.SelectedIndex = 0;
            }
            // Offers every active price list except those of type COSTO, and preselects the first
            // so a SKU search can price rows straight away.
            CmbListaPrecioSKU.ItemsSource = Facade.GetListasPreciosActivas().Where(x => x.TipoListaPrecios != TipoListaPrecios.COSTO).ToList();
            CmbListaPrecioSKU.SelectedIndex = 0;

        }

        /// <summary>
        /// Fixes the screen's minimum height the first time the expander loads, at its actual
        /// height plus 150. For example, a 200-pixel expander gives a MinHeight of 350. Later loads
        /// find MinHeight non-zero and leave it unchanged.
        /// </summary>
        private void Expander_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (this.MinHeight == 0)
                    this.MinHeight = (sender as Expander).ActualHeight + 150;
            }
            catch (Exception ex)
            {
                // Errors are reported through the shared handler instead of escaping the event.
                ExceptionHandler.HandleException(ex, this);
            }

        }

        #endregion

        #region Methods
        /// <summary>
        /// Reloads the product grid under a wait cursor. Import, bulk edit and the other handlers
        /// also call it with null arguments as a plain refresh, and it catches its own errors.
        /// </summary>
        private void BtnSearch_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                using (this.WaitCursor())
                {
                    this.LoadDataGrid();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Rebuilds the product grid. It fetches the rows, appends one Tipo_CAT_ column per
        /// category defined for the current web, binds the table, adds NOM_CAT_ columns, then
        /// reloads the web combo and sets the attribute column headers.
        /// </summary>
        private void LoadDataGrid()
        {
            DataTable dataTable = null;
            // An empty code box becomes a null filter. With no web selected the web argument is
            // null too.
            dataTable = Facade.GetCategoriasProductosWeb(TxtCodigoProducto.Text != "" ? TxtCodigoProducto.Text : (string)(null), Web?.Nombre);
            // Category-type columns exist only for a named web. Without one the table is bound as
            // the facade returned it.
            if (Web?.Nombre != "" && Web?.Nombre != null)
            {
                // The true flag asks for the product-side category definitions, while the SKU grid
                // passes false. The sort compares Item1 as text, so a name ending in _10 sorts
                // before one ending in _2. This affects only the order in which columns are
                // appended.
                var CategoriasXWeb = Facade.GetCategoriasWebProdSKU(Web.Nombre, true).OrderBy(x => x.Item1).ToList();
                foreach (var item in CategoriasXWeb)
                {
                    // Names the column after the last underscore segment of Item1, so a definition
                    // named "Atributo_3" yields "Tipo_CAT_3". Two definitions ending in the same
                    // segment would make Columns.Add throw a DuplicateNameException, which
                    // BtnSearch_Click reports.
                    dataTable.Columns.Add(new DataColumn() { ColumnName = $"Tipo_CAT_{item.Item1.Split('_').LastOrDefault()}", DataType = typeof(object) });
                    foreach (DataRow row in dataTable.Rows)
                    {
                        // Every row gets the same value, the definition's Item3, for this column.
                        row[$"Tipo_CAT_{item.Item1.Split('_').LastOrDefault()}"] = item.Item3;
                    }
                }
                // Refreshes the category value lists for the current web before the grid is
                // rebound.
                LoadComboBoxCategorias();
            }
            this.GridData.ItemsSource = dataTable;
            // Runs after binding so the NOM_CAT_ columns of the new table can be matched against
            // the columns the grid already has.
            LoadNomCatColumns(dataTable, GridData, categorias);
            GridData.RefreshData();
            // Reloads the web list but keeps the current web selected by name.
            LoadComboBox();
            // Runs after binding so the VAL_CAT_ columns get the current web's labels and
            // visibility.
            SetNombresCategoriasColumnas();
            ((TableView)GridData.View).BestFitColumns();


        }
        
        /// <summary>
        /// Runs after BestFitColumns and after SetNombresCategoriasColumnas. That way these fixed
        /// widths are not overwritten by the best fit, and the priority columns stay hidden even
        /// though the header pass first makes every column visible.
        /// </summary>
        private void AdjustStockColumns()
        {
            // Ajustar las columnas de stock para que tengan tamaño fijo chico
            StkTranWeb.Width = 50;
            StkReservados.Width = 50;
            StkEnOrdenes.Width = 50;
            StkTotalEmpresa.Width = 50;
            
            // Ocultar columnas innecesarias del grid SKU
            Prioridad1SKUCol.Visible = false;
            Prioridad2SKUCol.Visible = false;
        }

        /// <summary>
        /// Adds one grid column for each NOM_CAT_ column in the table that the grid lacks and whose
        /// suffix matches a known category. The header is that category's Nombre. For example,
        /// NOM_CAT_12 is headed with the name of category 12. Because existing columns are skipped,
        /// repeated searches do not duplicate columns. A suffix that is not numeric makes
        /// Convert.ToInt32 throw.
        /// </summary>
        private void LoadNomCatColumns(DataTable dataTable, GridControl gridControl, List<CategoriaProducto> categorias)
        {
            foreach (DataColumn item in dataTable.Columns)
            {
                if (item.ColumnName.Contains("NOM_CAT_") && !gridControl.Columns.Where(x => x.FieldName == item.ColumnName).Any()
                    && categorias.Where(x => x.IDCategoriaProducto == Convert.ToInt32(item.ColumnName.Split('_').LastOrDefault())).Any())
                {
                    GridColumn Atributo = new GridColumn
                    {
                        AllowEditing = DevExpress.Utils.DefaultBoolean.True,
                        FieldName = item.ColumnName,
                        Header = categorias.Where(x => x.IDCategoriaProducto == Convert.ToInt32(item.ColumnName.Split('_').LastOrDefault())).FirstOrDefault().Nombre,
                        Style = FindResource("NoEditableStyle") as System.Windows.Style
                    };

                    gridControl.Columns.Add(Atributo);
                }
            }
        }

        /// <summary>
        /// Reloads the SKU grid and then fills its Precio column. The pricing needs the freshly
        /// bound table, so the two calls must stay in this order.
        /// </summary>
        private void BtnSearchSKU_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                using (this.WaitCursor())
                {
                    this.LoadSKUDataGrid();
                    this.UpdatePriceListSKU();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Same flow as LoadDataGrid, with three differences. The fetch is also filtered by the
        /// session's company ID, the SKU-side category definitions (false flag) are used, and an
        /// empty Precio column is added for UpdatePriceListSKU to fill.
        /// </summary>
        void LoadSKUDataGrid()
        {
            // An empty SKU box becomes a null filter. A missing session or company passes a null
            // company ID.
            var dataTable = Facade.GetCategoriasSKUWeb(TxtCodigoSKU.Text != "" ? TxtCodigoSKU.Text : (string)(null), Web?.Nombre, App.SessionManager?.Empresa?.IDEmpresa);
            if (Web?.Nombre != "" && Web?.Nombre != null)
            {
                var CategoriasXWeb = Facade.GetCategoriasWebProdSKU(Web.Nombre, false).OrderBy(x => x.Item1).ToList();
                foreach (var item in CategoriasXWeb)
                {
                    dataTable.Columns.Add(new DataColumn() { ColumnName = $"Tipo_CAT_{item.Item1.Split('_').LastOrDefault()}", DataType = typeof(object) });
                    foreach (DataRow row in dataTable.Rows)
                    {
                        row[$"Tipo_CAT_{item.Item1.Split('_').LastOrDefault()}"] = item.Item3;
                    }
                }
                LoadComboBoxCategorias();
            }
            // Added before binding so the grid sees the column. It stays empty until
            // UpdatePriceListSKU runs.
            dataTable.Columns.Add("Precio", typeof(string));
            GridDataSKU.ItemsSource = dataTable;
            LoadNomCatColumns(dataTable, GridDataSKU, categorias);
            LoadComboBox();
            // True selects the SKU grid and the "Atributo_{n}_SKU" column names.
            SetNombresCategoriasColumnas(true);
               GridDataSKU.RefreshData();
            ((TableView)GridDataSKU.View).BestFitColumns();
            
            // Ajustar las columnas de stock
            AdjustStockColumns();
        }

        private void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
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
        /// Maps attribute slot numbers to the query text (Item4) of every definition for the
        /// current web that has a non-null query and a ComboBox_ or ComboBoxMultiSelect_ type in
        /// Item3. Both markers are checked because "ComboBoxMultiSelect_" does not contain
        /// "ComboBox_". For example, a definition "Atributo_4" of type ComboBox_ with a query maps
        /// key 4 to that query. Two definitions with the same trailing number would make
        /// Dictionary.Add throw.
        /// </summary>
        private Dictionary<int, string> CategoriasUseQuery()
        {
            // Sorts by the number after the first underscore, so "Atributo_10" comes after
            // "Atributo_2". A name with no numeric second segment throws here.
            var categorias = Facade.GetCategoriasWeb(Web?.Nombre).OrderBy(x => Convert.ToInt32(x.Item1.Split('_')[1])).ToList();

            var dictionary = new Dictionary<int, string>();
            List<Tuple<string, string, string, string>> ListAtributos = categorias.Where(x => x.Item1.Contains("Atributo_") && x.Item4 != null && (x.Item3?.Contains("ComboBoxMultiSelect_") == true || x.Item3?.Contains("ComboBox_") == true)).ToList();
            foreach (var item in ListAtributos)
            {
                dictionary.Add(Convert.ToInt32(item.Item1.Split('_').Last()), item.Item4);
            }
            return dictionary;

        }

        /// <summary>
        /// Runs the given SQL through the facade and returns its Categoria column as strings. The
        /// result set must contain a column with that name, and DBNull cells come back as null
        /// entries.
        /// </summary>
        private List<string> getListValores(string query)
        {
            var dt = Facade.ExecuteSelectSQL(query);
            return dt.AsEnumerable().Select(r => r.Field<string>("Categoria")).ToList();


        }

        /// <summary>
        /// Rebuilds the web list and restores the previous selection. The new Web objects are
        /// separate instances, so the old selection is found again by matching Nombre and applied
        /// to both the product and the SKU combo.
        /// </summary>
        public void LoadComboBox()
        {
            // Captured before Webs is replaced, because the rebuild would otherwise lose which web
            // was chosen.
            var selectedWeb = Web;
            Webs = new List<Web>();

            var list = Facade.GetWebsFromCategoriasWeb();
            foreach (var item in list)
            {
                Webs.Add(new Web { Nombre = item.ToString() });
            }
            ListWebs = list;

            // Notifies bindings of both the names list and the Web list so the combos pick up the
            // new collections.
            RaisePropertyChanged(this, t => t.ListWebs);
            RaisePropertyChanged(this, t => t.Webs);
            //también cambiarlo en la otra vista
            if (selectedWeb != null && Webs != null)
            {
                CmbInterfaz.SelectedItem = Webs.Where(x => x.Nombre.Equals(selectedWeb.Nombre)).ToList().FirstOrDefault();
                CmbInterfazSKU.SelectedItem = Webs.Where(x => x.Nombre.Equals(selectedWeb.Nombre)).ToList().FirstOrDefault();
            }
            // If nothing ended up selected and exactly one web exists, that web is selected in
            // both combos.
            if (CmbInterfaz.SelectedItem == null && ListWebs.Count == 1)
            {
                CmbInterfaz.SelectedIndex = 0;
                CmbInterfazSKU.SelectedIndex = 0;
            }
            
        }
        /// <summary>
        /// Fills the ten product value lists and the ten SKU value lists, then raises a change
        /// notification for each of the twenty so bound editors reload their items.
        /// </summary>
        private void LoadComboBoxCategorias()
        {
            var CategoriasUse = CategoriasUseQuery();
            // A slot with a per-web query takes its values from that query. Any other slot falls
            // back to the facade's default values for that slot number. For example, if only slots
            // 2 and 5 have queries, slots 1, 3, 4 and 6 to 10 use the defaults.
            VAL_CAT_1 = CategoriasUse.ContainsKey(1) ? getListValores(CategoriasUse[1]) : Facade.GetValoresCategoriaWeb(1);
            VAL_CAT_2 = CategoriasUse.ContainsKey(2) ? getListValores(CategoriasUse[2]) : Facade.GetValoresCategoriaWeb(2);
            VAL_CAT_3 = CategoriasUse.ContainsKey(3) ? getListValores(CategoriasUse[3]) : Facade.GetValoresCategoriaWeb(3);
            VAL_CAT_4 = CategoriasUse.ContainsKey(4) ? getListValores(CategoriasUse[4]) : Facade.GetValoresCategoriaWeb(4);
            VAL_CAT_5 = CategoriasUse.ContainsKey(5) ? getListValores(CategoriasUse[5]) : Facade.GetValoresCategoriaWeb(5);
            VAL_CAT_6 = CategoriasUse.ContainsKey(6) ? getListValores(CategoriasUse[6]) : Facade.GetValoresCategoriaWeb(6);
            VAL_CAT_7 = CategoriasUse.ContainsKey(7) ? getListValores(CategoriasUse[7]) : Facade.GetValoresCategoriaWeb(7);
            VAL_CAT_8 = CategoriasUse.ContainsKey(8) ? getListValores(CategoriasUse[8]) : Facade.GetValoresCategoriaWeb(8);
            VAL_CAT_9 = CategoriasUse.ContainsKey(9) ? getListValores(CategoriasUse[9]) : Facade.GetValoresCategoriaWeb(9);
            VAL_CAT_10 = CategoriasUse.ContainsKey(10) ? getListValores(CategoriasUse[10]) : Facade.GetValoresCategoriaWeb(10);
            // The SKU lists ignore per-web queries and always use the SKU defaults.
            VAL_CAT_1_SKU = Facade.GetValoresCategoriaWebSKU(1);
            VAL_CAT_2_SKU = Facade.GetValoresCategoriaWebSKU(2);
            VAL_CAT_3_SKU = Facade.GetValoresCategoriaWebSKU(3);
            VAL_CAT_4_SKU = Facade.GetValoresCategoriaWebSKU(4);
            VAL_CAT_5_SKU = Facade.GetValoresCategoriaWebSKU(5);
            VAL_CAT_6_SKU = Facade.GetValoresCategoriaWebSKU(6);
            VAL_CAT_7_SKU = Facade.GetValoresCategoriaWebSKU(7);
            VAL_CAT_8_SKU = Facade.GetValoresCategoriaWebSKU(8);
            VAL_CAT_9_SKU = Facade.GetValoresCategoriaWebSKU(9);
            VAL_CAT_10_SKU = Facade.GetValoresCategoriaWebSKU(10);
            RaisePropertyChanged(this, t => t.VAL_CAT_1);
            RaisePropertyChanged(this, t => t.VAL_CAT_2);
            RaisePropertyChanged(this, t => t.VAL_CAT_3);
            RaisePropertyChanged(this, t => t.VAL_CAT_4);
            RaisePropertyChanged(this, t => t.VAL_CAT_5);
            RaisePropertyChanged(this, t => t.VAL_CAT_6);
            RaisePropertyChanged(this, t => t.VAL_CAT_7);
            RaisePropertyChanged(this, t => t.VAL_CAT_8);
            RaisePropertyChanged(this, t => t.VAL_CAT_9);
            RaisePropertyChanged(this, t => t.VAL_CAT_10);
            RaisePropertyChanged(this, t => t.VAL_CAT_1_SKU);
            RaisePropertyChanged(this, t => t.VAL_CAT_2_SKU);
            RaisePropertyChanged(this, t => t.VAL_CAT_3_SKU);
            RaisePropertyChanged(this, t => t.VAL_CAT_4_SKU);
            RaisePropertyChanged(this, t => t.VAL_CAT_5_SKU);
            RaisePropertyChanged(this, t => t.VAL_CAT_6_SKU);
            RaisePropertyChanged(this, t => t.VAL_CAT_7_SKU);
            RaisePropertyChanged(this, t => t.VAL_CAT_8_SKU);
            RaisePropertyChanged(this, t => t.VAL_CAT_9_SKU);
            RaisePropertyChanged(this, t => t.VAL_CAT_10_SKU);



        }


        private void TableView_InitNewRow(object sender, InitNewRowEventArgs e)
        {



        }

        /// <summary>
        /// Writes into Precio a formatted price for every SKU row under the selected price list. It
        /// returns early when no price list is selected or no DataTable is bound yet, for example
        /// when the list changes before any SKU search. It opens its own wait cursor, which nests
        /// inside the caller's when run from BtnSearchSKU_Click.
        /// </summary>
        private void UpdatePriceListSKU()
        {
           
            using (this.WaitCursor())
            {
                var table = GetSKUDataTable();

                var priceList = GetSelectedPriceListSKU();
                if (priceList == null)
                {
                    return;
                }

                if (table == null)
                {
                    return;
                }
                // Gathers every row's SKU code so all prices come from one facade query instead of
                // one per row.
                var lstCodBarras = table.AsEnumerable().Select(x => (string)x["CodigoSKU"]).ToList();
                var realPricesSKUs = GetSKUsWithPrice(lstCodBarras, priceList);

                foreach (DataRow row in table.Rows)
                {
                    // Each row's Precio change is wrapped in BeginEdit and EndEdit on both
                    // branches.
                    row.BeginEdit();

                    var codigoSku = (string)row["CodigoSKU"];
                    // Rows without a SKU code get a blank price and are not looked up.
                    if (codigoSku.IsNullOrEmpty())
                    {
                        row["Precio"] = "";
                        row.EndEdit();
                    }
                    else
                    {
                        var skuPrice = realPricesSKUs.GetValue(codigoSku);
                        if (skuPrice.HasValue)
                        {
                            // Uses at least one and at most two decimals with the current
                            // culture's separator. For example, 12 becomes "12.0", 12.5 stays
                            // "12.5", and 3.456 becomes "3.46".
                            row["Precio"] = string.Format("{0:0.0#}", skuPrice);
                        }
                        else
                        {
                            // When the lookup yields no value the cell is blanked rather than left
                            // with an older price.
                            row["Precio"] = "";
                        }

                        row.EndEdit();
                    }
                }
                // Redraws the grid so the new Precio strings appear.
                GridDataSKU.RefreshData();
            }
        }


        /// <summary>
        /// Returns the VAT-inclusive price (PrecioIVAInc) of each requested SKU under the given
        /// price list, keyed by CodigoInterno. UpdatePriceListSKU looks these keys up with the
        /// rows' CodigoSKU values. A null code list returns null. Two returned SKUs with the same
        /// CodigoInterno would make ToDictionary throw.
        /// </summary>
        private Dictionary<string, decimal?> GetSKUsWithPrice(List<string> codbarra, ListaPrecio priceList)
        {
            if (codbarra == null)
                return null;

            var skus = this.Facade.GetSKUsEmpresaByFilter(new ProductoFilterParam(codbarra),
                   PrincipalBase.SKUFilterCalidadesHabilitadas,
                   PrincipalBase.SKUFilterUnidadesGestionAll,
                   false,
                   true,
                   IDsHelper.GetEntityID(priceList),
                   false,
                   null,
                   null,
                   false,
                   false
                   );

            return skus.ToDictionary(x => x.CodigoInterno, y => y.PrecioIVAInc);
        }

        private ListaPrecio GetSelectedPriceListSKU()
        {
            return CmbListaPrecioSKU.SelectedItem as ListaPrecio;
        }

        /// <summary>
        /// Null until the SKU grid has been bound to a DataTable by LoadSKUDataGrid.
        /// </summary>
        private DataTable GetSKUDataTable()
        {
            return GridDataSKU.ItemsSource as DataTable;
        }


        /// <summary>
        /// Shared row-validation handler for both grids that decides which save to run. With no
        /// focused product row, or with the second tab (index 1) selected, the SKU grid's focused
        /// row is saved. Otherwise the product grid's focused row is saved.
        /// </summary>
        private void TableView_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            DataRowView rowView = GridData.GetFocusedRow() as DataRowView;
            if (rowView == null || TabControl.SelectedIndex == 1)
            {
                this.ValidateRowSKUDataGrid(e);
            }
            else
            {
                this.ValidateRowDataGrid(e);
            }
        }

        /// <summary>
        /// Validation here also persists. When a product row is committed, its code must be
        /// non-blank and resolve to an existing product, otherwise the row is marked invalid with a
        /// message and nothing is saved. When both checks pass, the whole row is written through
        /// SaveCategoriasProductosWeb.
        /// </summary>
        private void ValidateRowDataGrid(GridRowValidationEventArgs e)
        {

            DataRowView rowView = GridData.GetFocusedRow() as DataRowView;
         
                    string codigo = rowView.Row["Codigo_Interno"].ToString();
                    if (StringUtils.IsNullOrWhiteSpace(codigo))
                    {
                        e.IsValid = false;
                        e.SetError("Ingrese el Código de Producto");
                        return;
                    }

                    // The stored key is the product ID, so the visible code is resolved to a
                    // product first.
                    var producto = Facade.GetProductoByCodigo(codigo);

                    if (producto == null)
                    {
                        e.IsValid = false;
                        e.SetError(StringUtils.FormatString("No se encontró el Producto {0}", codigo));
                        return;
                    }


                    var idProducto = producto.IDProducto.ToString();
                    var nombreWeb = rowView.Row["WEB"].ToString();
                    var habilitado = (bool)rowView.Row["HABILITADO"];
                    // Blank name and e-commerce code cells are sent as null, while blank priority
                    // and safety-stock cells are sent as 0.
                    var nombreProducto = (rowView.Row["NOMBRE_PRODUCTO"] == DBNull.Value) ? null : (string)rowView.Row["NOMBRE_PRODUCTO"];
                    var PrioridadHome = (rowView.Row["Prioridad_HOME"] == DBNull.Value) ? 0 : (int)rowView.Row["Prioridad_HOME"];
                    var PrioridadCategoria = (rowView.Row["Prioridad_CATEGORIA"] == DBNull.Value) ? 0 : (int)rowView.Row["Prioridad_CATEGORIA"];
                    var stockSeguridad = (rowView.Row["Stock_Seguridad"] == DBNull.Value) ? 0 : (int)rowView.Row["Stock_Seguridad"];
                    var codigoEcommerce = (rowView.Row["CodeECommerce"] == DBNull.Value) ? null : (string)rowView.Row["CodeECommerce"];
                    // Calling ToString on a DBNull category cell yields an empty string, so empty
                    // slots are saved as "" rather than null.
                    var Category1 = (rowView.Row["VAL_CAT_1"]).ToString();
                    var Category2 = (rowView.Row["VAL_CAT_2"]).ToString();
                    var Category3 = (rowView.Row["VAL_CAT_3"]).ToString();
                    var Category4 = (rowView.Row["VAL_CAT_4"]).ToString();
                    var Category5 = (rowView.Row["VAL_CAT_5"]).ToString();
                    var Category6 = (rowView.Row["VAL_CAT_6"]).ToString();
                    var Category7 = (rowView.Row["VAL_CAT_7"]).ToString();
                    var Category8 = (rowView.Row["VAL_CAT_8"]).ToString();
                    var Category9 = (rowView.Row["VAL_CAT_9"]).ToString();
                    var Category10 = (rowView.Row["VAL_CAT_10"]).ToString();
                   Facade.SaveCategoriasProductosWeb(idProducto, nombreWeb, habilitado,
                       nombreProducto, PrioridadHome, PrioridadCategoria, stockSeguridad, codigoEcommerce, Category1, Category2,Category3,Category4,Category5, Category6, Category7, Category8,Category9,Category10);
              
            

        }

        /// <summary>
        /// Saves the focused SKU row with no checks before the save. Prioridad_SKU_1 and
        /// Prioridad_SKU_2 fill the same home and category priority parameters that the product
        /// save uses, with blank cells sent as 0 or null just like the product save.
        /// </summary>
        private void ValidateRowSKUDataGrid(GridRowValidationEventArgs e)
        {

            DataRowView rowView  = GridDataSKU.GetFocusedRow() as DataRowView;

                    var idSku = rowView.Row["ID_SKU"].ToString();
                    var nombreWeb = rowView.Row["WEB"].ToString();
                    var habilitado = (bool)rowView.Row["HABILITADO"];
                    var nombreSKU = (rowView.Row["NOMBRE_SKU"] == DBNull.Value) ? null : (string)rowView.Row["NOMBRE_SKU"];
                    var PrioridadHome = (rowView.Row["Prioridad_SKU_1"] == DBNull.Value) ? 0 : (int)rowView.Row["Prioridad_SKU_1"];
                    var PrioridadCategoria = (rowView.Row["Prioridad_SKU_2"] == DBNull.Value) ? 0 : (int)rowView.Row["Prioridad_SKU_2"];
                    var stockSeguridad = (rowView.Row["Stock_Seguridad"] == DBNull.Value) ? 0 : (int)rowView.Row["Stock_Seguridad"];
                    var codigoEcommerceVariante = (rowView.Row["CodeECommerce_Variante"] == DBNull.Value) ? null : (string)rowView.Row["CodeECommerce_Variante"];
                    var Category1 = (rowView.Row["VAL_CAT_1"]).ToString();
                    var Category2 = (rowView.Row["VAL_CAT_2"]).ToString();
                    var Category3 = (rowView.Row["VAL_CAT_3"]).ToString();
                    var Category4 = (rowView.Row["VAL_CAT_4"]).ToString();
                    var Category5 = (rowView.Row["VAL_CAT_5"]).ToString();
                    var Category6 = (rowView.Row["VAL_CAT_6"]).ToString();
                    var Category7 = (rowView.Row["VAL_CAT_7"]).ToString();
                    var Category8 = (rowView.Row["VAL_CAT_8"]).ToString();
                    var Category9 = (rowView.Row["VAL_CAT_9"]).ToString();
                    var Category10 = (rowView.Row["VAL_CAT_10"]).ToString();
                    Facade.SaveCategoriasSKUWeb(idSku, nombreWeb, habilitado,
                           nombreSKU, PrioridadHome, PrioridadCategoria, stockSeguridad, codigoEcommerceVariante, Category1, Category2, Category3, Category4, Category5, Category6, Category7, Category8, Category9, Category10);

            
        }

        /// <summary>
        /// Imports product-per-web category data from one or more .txt or .csv files. Every file is
        /// parsed with a single chosen import format before anything is sent. The combined list
        /// then goes to the facade in one call, and the product grid is reloaded. Any failure,
        /// including a parse error in one file, is reported and nothing is imported.
        /// </summary>
        void MassiveImportProduct()
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.DefaultExt = ".txt";
                dlg.Multiselect = true;
                dlg.Filter = "(*.txt,*.csv)|*.txt;*.csv";

                Nullable<bool> result = dlg.ShowDialog();

                if (result == true)
                {
                    using (WaitCursorHelper wait = this.WaitCursor())
                    {

                        List<CategoriaWebProductoDTO> lstCategoriasWebDTO = new List<CategoriaWebProductoDTO>();
                        DataImportFormat selectedDataFormat = null;
                        List<DataImportFormat> dataFormats = Facade.GetAllDataImportFormats(DataImportType.CategoriasXWeb, _QueryHelper);


                        if (!dataFormats.Any())
                        {
                            // With no formats defined for this import type, the exception goes to
                            // the catch below and is shown to the user.
                            throw new BusinessException(String.Format(Properties.Labels.ImportFile_NoFormatsDefinedOfType, DataImportType.CategoriasXWeb), ExceptionType.Logic);
                        }

                        // A single format is used without asking. With several, the user picks
                        // one, and cancelling the popup ends the import.
                        if (dataFormats.Count == 1)
                            selectedDataFormat = dataFormats.First();
                        else
                        {
                            MessageInputPopup popup = new MessageInputPopup(Properties.Labels.ImportData_ImportFormat_Title);
                            string formatLabel = Properties.Labels.ImportData_ImportFormat_Label;
                            popup.AddComboField(formatLabel, null, true, dataFormats);

                            if (popup.ShowWindowDialog(wait) == true)
                            {
                                selectedDataFormat = (DataImportFormat)popup.GetFieldValue(formatLabel);
                            }
                            else
                                return;
                        }

                        // Also stops when the popup closes without a format chosen.
                        if (selectedDataFormat == null)
                            return;


                        foreach (var fileName in dlg.FileNames)
                        {
                            // Each parsed item must be a CategoriaWebProductoDTO, otherwise the
                            // Cast throws while AddRange enumerates it.
                            var categoriaWebProductoDTO = (IEnumerable<CategoriaWebProductoDTO>)Facade.ParseDataFile(fileName, selectedDataFormat).Cast<CategoriaWebProductoDTO>();
                            lstCategoriasWebDTO.AddRange(categoriaWebProductoDTO);
                        }

                        // All files go in one call, then the grid is reloaded to show the result.
                        Facade.MassiveImportProductWeb(lstCategoriasWebDTO);
                        BtnSearch_Click(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }
        /// <summary>
        /// SKU counterpart of MassiveImportProduct. It uses the CategoriasWebSKU import type and
        /// the SKU DTOs, then reloads the SKU grid.
        /// </summary>
        void MassiveImportSKU()
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.DefaultExt = ".txt";
                dlg.Multiselect = true;
                dlg.Filter = "(*.txt,*.csv)|*.txt;*.csv";

                Nullable<bool> result = dlg.ShowDialog();

                if (result == true)
                {
                    using (WaitCursorHelper wait = this.WaitCursor())
                    {
                    
                        List<CategoriaWebSKUDTO> lstCategoriasWebSKUDTO = new List<CategoriaWebSKUDTO>();
                        DataImportFormat selectedDataFormat = null;
                        List<DataImportFormat> dataFormats = Facade.GetAllDataImportFormats(DataImportType.CategoriasWebSKU, _QueryHelper);


                        if (!dataFormats.Any())
                        {
                            throw new BusinessException(String.Format(Properties.Labels.ImportFile_NoFormatsDefinedOfType, DataImportType.CategoriasWebSKU), ExceptionType.Logic);
                        }

                        if (dataFormats.Count == 1)
                            selectedDataFormat = dataFormats.First();
                        else
                        {
                            MessageInputPopup popup = new MessageInputPopup(Properties.Labels.ImportData_ImportFormat_Title);
                            string formatLabel = Properties.Labels.ImportData_ImportFormat_Label;
                            popup.AddComboField(formatLabel, null, true, dataFormats);

                            if (popup.ShowWindowDialog(wait) == true)
                            {
                                selectedDataFormat = (DataImportFormat)popup.GetFieldValue(formatLabel);
                            }
                            else
                                return;
                        }

                        if (selectedDataFormat == null)
                            return;


                        foreach (var fileName in dlg.FileNames)
                        {
                            var categoriaWebSkuDTO = (IEnumerable<CategoriaWebSKUDTO>)Facade.ParseDataFile(fileName, selectedDataFormat).Cast<CategoriaWebSKUDTO>();
                            lstCategoriasWebSKUDTO.AddRange(categoriaWebSkuDTO);
                        }

                        Facade.MassiveImportSKUWeb(lstCategoriasWebSKUDTO);
                        BtnSearchSKU_Click(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        /// <summary>
        /// Adds the products picked in a multi-select window to the current web. Each is saved as
        /// enabled with its picked name, zero priorities and stock, and empty code and categories.
        /// The count shown covers only saves that returned true. For example, 5 products picked
        /// with 4 saves succeeding reports 4.
        /// </summary>
        private void BtnAgregarProductos_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var i=0;
            try
            {
                using (var waitCursor = this.WaitCursor())
                {
                    // A web is required because every save is tied to Web.Nombre.
                    if (Web == null || Web.Nombre.IsNullOrEmpty())
                    {
                        MessageHandler.ShowInformationMessage(this.ContainerWindow,"Se debe seleccionar una WEB", waitCursor);
                        return;
                    }
                    var productoSelection = SingletonEntitySelectionWindow<Producto, ProductoSelection>.GetMulti(App, waitCursor, false);
                    if (productoSelection.ShowPopup(this.ContainerWindow, waitCursor))
                    {
                        var selectedItems = productoSelection.SelectedItems.OfType<EntitySelectionData>().ToList();
                        foreach (ProductoSelectionData selectedItem in selectedItems)
                       {
                            if (Facade.SaveCategoriasProductosWeb(selectedItem.ID.ToString(), Web.Nombre, true,
                            selectedItem.Nombre, 0, 0, 0, "", "", "", "", "", "", "", "", "", "", "")) {
                                i++;
                            }
                        }
                         MessageHandler.ShowInformationMessage(this.ContainerWindow,StringUtils.FormatString("Se agregaron {0} productos a la WEB {1}",i,Web.Nombre), waitCursor);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Adds the SKUs picked in a multi-select window to the current web with the same defaults
        /// as products. SKUs already linked to this web are skipped, and one line naming each
        /// skipped code is collected. The skipped list is shown first, then the count of successful
        /// saves, and finally the SKU grid is reloaded.
        /// </summary>
        private void BtnAgregarSKUs_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var i = 0;
            try
            {
                using (var waitCursor = this.WaitCursor())
                {
                    if (Web == null || Web.Nombre.IsNullOrEmpty())
                    {
                        MessageHandler.ShowInformationMessage(this.ContainerWindow, "Se debe seleccionar una WEB", waitCursor);
                        return;
                    }
                    var SKUSelection = SingletonEntitySelectionWindow<SKUEmpresa, SKUEmpresaSelection>.GetMulti(App, waitCursor, false);
                    string listArticulos = "";
                    if (SKUSelection.ShowPopup(this.ContainerWindow, waitCursor))
                    {
                        var selectedItems = SKUSelection.SelectedItems.OfType<EntitySelectionData>().ToList();
                        foreach (SKUEmpresaSelectionData selectedItem in selectedItems)
                        {
                            // Null entries in the selection are skipped without counting.
                            if (selectedItem == null) continue;
                            // Checks existence first so a SKU is never saved twice for the same
                            // web. Each skipped SKU adds a line to the notice instead.
                            if (Facade.ExistsSKUinCategoriasWebSKU(new EntityID<SKU>(selectedItem.IDSKU), Web.Nombre))
                            {
                               
                                listArticulos= listArticulos + "\n El articulo " + selectedItem.CodigoInterno + " ya fue agregado para la web seleccionada";
                                continue;
                            }
                            if (Facade.SaveCategoriasSKUWeb(selectedItem.IDSKU.ToString(), Web.Nombre, true,
                            selectedItem.Producto, 0, 0, 0, "", "", "", "", "", "", "", "", "", "", "")) {
                                i++;
                            }
                            
                        }

                        // The skipped-items notice appears only if at least one SKU was already
                        // present.
                        if (!listArticulos.IsNullOrWhiteSpace())
                        {
                            MessageHandler.ShowInformationMessage(this.ContainerWindow, listArticulos, waitCursor);
                        }
                        MessageHandler.ShowInformationMessage(this.ContainerWindow, StringUtils.FormatString("Se agregaron {0} SKUs a la WEB {1}", i, Web.Nombre), waitCursor);
                        BtnSearchSKU_Click(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Sets the labels and visibility of the attribute columns for the product grid, or for the
        /// SKU grid when skuGridData is true. Every column is made visible first, so columns hidden
        /// for a previously selected web come back before the current web's rules apply.
        /// </summary>
        void SetNombresCategoriasColumnas(bool skuGridData = false)
        {
            try
            {
                var gridColl = GridData.Columns;
                if (skuGridData)
                {
                    gridColl = GridDataSKU.Columns;
                }

                foreach (GridColumn item in gridColl)
                {
                    item.Visible = true;
                }
                // Without a web name, every VAL_CAT_ column loses its header and all columns stay
                // visible.
                if (Web == null || Web?.Nombre == "")
                {
                    foreach (GridColumn item in gridColl)
                    {
                        item.Header = item.FieldName.Contains("VAL_CAT_") ? null : item.Header;
                    }
                    return;
                }

                // !skuGridData requests product definitions for the product grid, matching the
                // true flag LoadDataGrid passes. The sort is numeric on the segment after the
                // first underscore, so the list order matches slots 1, 2, 3 and so on.
                var categoriasXWeb = Facade.GetCategoriasWebProdSKU(Web.Nombre, !skuGridData).OrderBy(x => Convert.ToInt32(x.Item1.Split('_')[1])).ToList();

                SetColumnsVisibilityAndHeader(gridColl, categoriasXWeb, skuGridData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void CmbInterfaz_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {

        }

        /// <summary>
        /// Maps the sorted definitions onto grid columns by position, matching on the column's Name
        /// rather than its FieldName. The i-th definition labels column Atributo_i, or
        /// Atributo_i_SKU, with its Item2, or hides that column when Item2 is blank. Slots after
        /// the last definition, up to ten, are hidden. For example, three definitions label or hide
        /// slots 1 to 3 and hide slots 4 to 10.
        /// </summary>
        private void SetColumnsVisibilityAndHeader(GridColumnCollection gridColList, List<Tuple<string, string, string, string>> categorias, bool skuGridData = false)
        {
            var gridColumnName = "Atributo_{0}";
            if (skuGridData)
            {
                gridColumnName = "Atributo_{0}_SKU";
            }
            for (int i = 1; i <= categorias.Count(); i++)
            {
                var column = gridColList.Where(x => x.Name.Equals(StringUtils.FormatString(gridColumnName, i))).FirstOrDefault();
                if (StringUtils.IsNullOrWhiteSpace(categorias[i - 1].Item2))
                    column.Visible = false;
                else
                    column.Header = categorias[i - 1].Item2;
            }
            // Unused slots up to ten are hidden so a web with fewer attributes shows no empty
            // columns.
            for (int i = categorias.Count() + 1; i <= 10; i++)
            {
                var column = gridColList.Where(x => x.Name.Equals(StringUtils.FormatString(gridColumnName, i))).FirstOrDefault();
                column.Visible = false;
            }
        }

        /// <summary>
        /// Stores a multi-select category choice back into the focused product row as
        /// comma-separated text. It acts only when the current column is a VAL_CAT_ column and the
        /// editor's Tag equals that column's field name, which ties the change to the cell being
        /// edited. A null new value leaves the cell unchanged.
        /// </summary>
        private void valcat_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            var fieldName = GridData.CurrentColumn.FieldName;
            ComboBoxEdit comboBoxEdit = (ComboBoxEdit)sender;
            if (fieldName.Contains("VAL_CAT_") && (string)comboBoxEdit.Tag == fieldName)
            {
                DataRowView viewRow = GridData.GetFocusedRow() as DataRowView;
                var newValue = (List<Object>)e.NewValue;
                if (newValue == null)
                    return;
                viewRow.Row[fieldName] = ConvertListToString(newValue);
            }
        }


        /// <summary>
        /// Joins the items with commas and adds no leading comma. For example, ["A","B","C"]
        /// becomes "A,B,C". A null list yields "". Every item must be a string. An empty first item
        /// leaves the text empty, so the next item is added without a comma.
        /// </summary>
        private string ConvertListToString(List<Object> list)
        {
            string text = "";
            if (list != null)
            {
                foreach (string i in list)
                    text += text == "" ? i : "," + i;
            }
            return text;
        }

        /// <summary>
        /// Splits stored text on commas. For example, "A,B" becomes ["A","B"] and "" becomes a list
        /// with one empty string. Null text returns null.
        /// </summary>
        private List<object> ConvertStringToList(string text)
        {
            List<Object> list = new List<Object>();
            if (text != null)
            {
                foreach (string i in text.Split(','))
                    list.Add(i);
                return list;
            }
            return null;
        }

        /// <summary>
        /// Before the editor opens, loads the focused cell's stored text into the editor as a list
        /// so the already-saved values show as selected. A DBNull cell becomes "" and therefore a
        /// list with one empty entry.
        /// </summary>
        private void PART_Editor_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ComboBoxEdit comboBoxEdit = (ComboBoxEdit)sender;
            var fieldName = GridData.CurrentColumn.FieldName;
            DataRowView viewRow = GridData.GetFocusedRow() as DataRowView;
            this.Selected_VAL_CAT = ConvertStringToList(viewRow.Row[fieldName].ToString());
            comboBoxEdit.EditValue = this.Selected_VAL_CAT;
            RaisePropertyChanged(this, t => t.Selected_VAL_CAT);
        }

        /// <summary>
        /// Bulk edit of the selected product rows. The user picks one attribute and one value. The
        /// value is checked, written into each selected row, and each row is saved whole through
        /// SaveCategoriasProductosWeb. Finally the grid is reloaded and the number of selected rows
        /// is reported.
        /// </summary>
        private void bSetValue_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = this.WaitCursor())
                {

                    var selectedWeb = Web;
                    if (selectedWeb != null && selectedWeb.Nombre != "")
                    {
                        var rowViewSelected = GridData.SelectedItems.Cast<DataRowView>().ToList();
                        if (rowViewSelected == null || rowViewSelected.IsEmpty())
                        {
                            MessageHandler.ShowInformationMessage(this.ContainerWindow, "Debe seleccionar los productos que quiere modificar.", wait);
                            return;
                        }
                        var cantSeleccionados = rowViewSelected.Count;
                        List<Atributo> Atributos = new List<Atributo>();
                        // The four fixed fields are offered first with Es_Web false, so their
                        // Nombre is used directly as the column to write.
                        Atributos.Add(new Atributo { Nombre = "HABILITADO", Nombre_A_Mostrar = "Habilitado (SI o NO)", Es_Web=false, Nombre_web="" });
                        Atributos.Add(new Atributo { Nombre = "Prioridad_HOME", Nombre_A_Mostrar = "Prioridad Home", Es_Web = false, Nombre_web = "" });
                        Atributos.Add(new Atributo { Nombre = "Prioridad_CATEGORIA", Nombre_A_Mostrar = "Prioridad Categoría", Es_Web = false, Nombre_web = "" });
                        Atributos.Add(new Atributo { Nombre = "Stock_Seguridad", Nombre_A_Mostrar = "Stock Seguridad", Es_Web = false, Nombre_web = "" });
                        foreach (var column in GridData.Columns)
                        {
                          
                            // Only visible category columns are offered. A column with a header is
                            // offered under that header with Es_Web true and its field name kept
                            // in Nombre_web. A headerless one is offered under its field name with
                            // Es_Web false. Either way the write lands in that same column.
                            if (column.Visible && column.FieldName.Contains("VAL_CAT_"))
                            {
                                if (column.Header != null)
                                {
                                    Atributos.Add(new Atributo { Nombre = column.Header.ToString(), Nombre_A_Mostrar = column.Header.ToString(), Es_Web=true, Nombre_web = column.FieldName.ToString()});
                                }
                                else
                                {
                                    Atributos.Add(new Atributo { Nombre = column.FieldName.ToString(), Nombre_A_Mostrar = column.FieldName.ToString(), Es_Web=false, Nombre_web=""});

                                }
                            }
                        }
                        MessageInputPopup popup = new MessageInputPopup("Modificación Masiva");

                        popup.AddLabel("Web seleccionada: ", null, selectedWeb.Nombre.ToString());
                        popup.AddComboField("Atributos", "Seleccione el atributo a modificar", true, Atributos, "Nombre_A_Mostrar", null);
                        popup.AddTextField("Valor", "Valor a asignar");
                        popup.AddLabel(null, null, "Se afectaran " + cantSeleccionados.ToString() +" Productos.");

                        if (popup.ShowWindowDialog(wait) == true)
                        {
                            string valorNuevo = popup.GetFieldValue("Valor") as string;

                            Atributo atributoSeleccionado = popup.GetFieldValue("Atributos") as Atributo;

                            if (atributoSeleccionado.Nombre == "HABILITADO")
                            {
                                // Enabled accepts only SI or NO in any letter case.
                                if (valorNuevo.ToUpper() != "SI" && valorNuevo.ToUpper() != "NO")
                                {
                                    MessageHandler.ShowInformationMessage(this.ContainerWindow, "Para el atributo " + atributoSeleccionado.Nombre_A_Mostrar + ", el valor solo puede ser si (para habilitado) o no (para deshabilitado)", wait);
                                    return;
                                }
                            }

                            // Apart from HABILITADO, this holds only for Prioridad_HOME,
                            // Prioridad_CATEGORIA and Stock_Seguridad, and those three require a
                            // value.
                            if ((((atributoSeleccionado.Nombre != "HABILITADO") && (atributoSeleccionado.Nombre == "Prioridad_HOME")) 
                                || atributoSeleccionado.Nombre == "Prioridad_CATEGORIA") || atributoSeleccionado.Nombre == "Stock_Seguridad")
                            {
                                // All returns true for an empty string, so the empty check is
                                // needed separately. For example, "12" passes while "-1", "1.5"
                                // and "" are rejected.
                                if (!valorNuevo.All(char.IsDigit) || valorNuevo=="")
                                {
                                    MessageHandler.ShowInformationMessage(this.ContainerWindow, "Para el atributo " + atributoSeleccionado.Nombre_A_Mostrar + ", el valor solo puede ser NUMERICO.", wait);
                                    return;
                                }
                            }

                            foreach (var rowView in rowViewSelected)
                            {
                                if (atributoSeleccionado.Es_Web) //categoria web
                                {
                                    rowView[atributoSeleccionado.Nombre_web] = valorNuevo;
                                }
                                else
                                {
                                    if (atributoSeleccionado.Nombre == "HABILITADO")
                                    {
                                        bool isReallyHabilitado;
                                        // After validation the value can only be SI or NO, so
                                        // anything other than NO means enabled.
                                        if (valorNuevo.ToUpper() == "NO")
                                        {
                                            isReallyHabilitado = false;
                                        }
                                        else
                                        {
                                            isReallyHabilitado = true;
                                        }
                                        rowView[atributoSeleccionado.Nombre] = isReallyHabilitado;
                                    }
                                    else
                                    {
                                        rowView[atributoSeleccionado.Nombre] = valorNuevo;
                                    }  
                                   
                                }

                                //aca guardar

                                string codigo = rowView.Row["Codigo_Interno"].ToString();

                                // Each row is resolved back to its product ID before saving, so a
                                // bulk edit of many rows makes one lookup and one save per row.
                                var producto = Facade.GetProductoByCodigo(codigo);


                                var idProducto = producto.IDProducto.ToString();
                                var nombreWeb = rowView.Row["WEB"].ToString();
                                var habilitado = (bool)rowView.Row["HABILITADO"];
                                var nombreProducto = (rowView.Row["NOMBRE_PRODUCTO"] == DBNull.Value) ? null : (string)rowView.Row["NOMBRE_PRODUCTO"];
                                var PrioridadHome = (rowView.Row["Prioridad_HOME"] == DBNull.Value) ? 0 : (int)rowView.Row["Prioridad_HOME"];
                                var PrioridadCategoria = (rowView.Row["Prioridad_CATEGORIA"] == DBNull.Value) ? 0 : (int)rowView.Row["Prioridad_CATEGORIA"];
                                var stockSeguridad = (rowView.Row["Stock_Seguridad"] == DBNull.Value) ? 0 : (int)rowView.Row["Stock_Seguridad"];
                                var codigoEcommerce = (rowView.Row["CodeECommerce"] == DBNull.Value) ? null : (string)rowView.Row["CodeECommerce"];
                                var Category1 = (rowView.Row["VAL_CAT_1"]).ToString();
                                var Category2 = (rowView.Row["VAL_CAT_2"]).ToString();
                                var Category3 = (rowView.Row["VAL_CAT_3"]).ToString();
                                var Category4 = (rowView.Row["VAL_CAT_4"]).ToString();
                                var Category5 = (rowView.Row["VAL_CAT_5"]).ToString();
                                var Category6 = (rowView.Row["VAL_CAT_6"]).ToString();
                                var Category7 = (rowView.Row["VAL_CAT_7"]).ToString();
                                var Category8 = (rowView.Row["VAL_CAT_8"]).ToString();
                                var Category9 = (rowView.Row["VAL_CAT_9"]).ToString();
                                var Category10 = (rowView.Row["VAL_CAT_10"]).ToString();
                                Facade.SaveCategoriasProductosWeb(idProducto, nombreWeb, habilitado,
                                    nombreProducto, PrioridadHome, PrioridadCategoria, stockSeguridad, codigoEcommerce, Category1, Category2, Category3, Category4, Category5, Category6, Category7, Category8, Category9, Category10);

                            }

                            // Reloads once after all saves. The message reports the number of
                            // selected rows, not the count of successful saves.
                            BtnSearch_Click(null, null);
                            MessageHandler.ShowInformationMessage(this.ContainerWindow, $"Se modificaron {cantSeleccionados} productos.", wait);
                        }
                        else
                        {
                            MessageHandler.ShowInformationMessage(this.ContainerWindow, "No se modifico ningun producto.", wait);
                            return;
                        }
                    }
                    else
                    {
                        MessageHandler.ShowInformationMessage(this.ContainerWindow, "Debe seleccionar una web.", wait);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        private void bMassiveImport_ItemClick(object sender, ItemClickEventArgs e)
        {
            MassiveImportProduct();
        }

        private void bMassiveImportSKU_ItemClick(object sender, ItemClickEventArgs e)
        {
            MassiveImportSKU();
        }

        /// <summary>
        /// A second entry point to the SKU file import, next to the bMassiveImportSKU menu item.
        /// </summary>
        private void bImportMasivo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MassiveImportSKU();
        }

        /// <summary>
        /// Re-prices the rows already in the SKU grid under the newly chosen list without running
        /// the search again. It does nothing until the grid has been bound.
        /// </summary>
        private void CmbListaPrecioSKU_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            UpdatePriceListSKU(); 
        }
    }

}
