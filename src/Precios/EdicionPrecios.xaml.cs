/*
 * Loads SKU prices for several price lists of the session's company into a DataTable, shows them
 * in an editable grid and saves the edited cells back. A query rebuilds the table each time: ten
 * fixed columns, then five columns per selected list, filled from the SKUs that match the filter
 * control. For each list, the stored net price is the base from which the displayed price is
 * derived, with or without tax according to ShowPreciosConIVA. Category checkboxes are rebuilt for
 * the focused row's management unit. They let one edited price spread to similar rows. Saving
 * sends only the cells that changed, as net prices, in a single Facade call.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Precios
{
    public partial class EdicionPrecios : CasoUso
    {
        /// <summary>
        /// Lists shown as columns in the current table, sorted by ID. Column creation, row filling,
        /// DoSave and RefreshPreciosIva all walk them in this same order. Each query sets it again.
        /// </summary>
        private List<ListaPrecio> ListasSelected;

        private SKUEmpresaSelectionDataHelper _skuHelper;
        /// <summary>
        /// SKU data keyed by ID_SKUEMPRESA for every loaded row. PrepareDataStructures replaces it
        /// with an empty dictionary and the query fills it. The focused-row, propagation and helper
        /// lookups index it directly, so a row missing here throws KeyNotFoundException.
        /// </summary>
        private Dictionary<long, SKUEmpresaSelectionData> SKUsEmpresaDatas;
        /// <summary>
        /// Every management unit keyed by ID, so the focused SKU's unit can be resolved without
        /// another query.
        /// </summary>
        private Dictionary<long, UnidadGestion> _UnidadesGestionLookup;
        /// <summary>
        /// IDs of the categories whose checkboxes are checked. ActualizarPreciosIguales requires a
        /// matching value on each of them. It is cleared whenever the checkboxes are rebuilt.
        /// </summary>
        private List<long> _selectedIdsCategoriaProducto;

        private ServerFacade Facade
        {
            get { return base.Facade as ServerFacade; }
        }

        public List<ListaPrecio> ListasPrecios { get; set; }
        /// <summary>
        /// Grid source whose primary key is ID_SKUEMPRESA. DoSave's Rows.Find relies on that key.
        /// </summary>
        public DataTable PreciosData { get; set; }
        public UnidadGestion SelectedUG { get; set; }

        /// <summary>
        /// Prefix shared by the editable price column in the DataTable and the name of its grid
        /// column. The per-list columns are found by it.
        /// </summary>
        private string COLUMN_NAME_PREFIX = "PRECIO_";
        public EdicionPrecios(IIPointApp app)
            : base(app)
        {
            // A session company is required because the offered lists are filtered by its ID.
            if (base.App.SessionManager.Empresa == null)
                throw new ErrorDeProgramacionException("No se puede entrar a ConsolidadoStock si la empresa es nula.");

            _selectedIdsCategoriaProducto = new List<long>();
            ShowPreciosConIVA = true;
            _UnidadesGestionLookup = PrincipalBase.SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias.ToDictionary(x => x.ID);

            InitializeComponent();
            SKUFilterControl.Init((IPoint.Common.BL.CommonFacade)Facade, base._QueryHelper, base.App);

            // Only active lists of the session company are offered, loaded with their currency.
            // Currency is read later for the column tag and the save parameters.
            ListasPrecios = ((IPoint.Common.BL.CommonFacade)Facade).GetAllEmptyObject<ListaPrecio>(base._QueryHelper, true, x => x.Moneda)
                .Where(x => x.IDEmpresa == base.App.SessionManager.Empresa.ID && x.Activa).ToList();

            // The helper's callback maps a row index to SKU data by reading ID_SKUEMPRESA from
            // that row of PreciosData. It therefore depends on PreciosData and SKUsEmpresaDatas
            // matching each other.
            _skuHelper = new SKUEmpresaSelectionDataHelper(this.GridData, this.showCategories, this.BarManager, (int idx) =>
            {
                DataRow row = this.PreciosData.Rows[idx];
                return this.SKUsEmpresaDatas[row.Field<long>("ID_SKUEMPRESA")];
            });

            RaisePropertyChanged(this, (EdicionPrecios x) => x.ListasPrecios);

        }

        protected override System.Windows.Media.Visual ModificationControlContainer
        {
            get { return null; }
        }
        public override FrameworkElement ContentTitleElement
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Builds one SKUPrecioEdit for each changed cell of each modified row and selected list.
        /// It sends them all in one Facade call, then accepts the changes so those rows stop
        /// counting as modified.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            if (PreciosData != null)
            {
                // Only rows in Modified state are read. GetChanges returns a separate table, so
                // values are written back through Rows.Find on the live table. A null result means
                // nothing was edited, and the method returns true without calling base.DoSave.
                DataTable changes = PreciosData.GetChanges(DataRowState.Modified);
                if (changes == null) return true;
                EnumerableRowCollection<DataRow> rows = changes.AsEnumerable();

                List<IPoint.Common.BL.ParamObjects.SKUPrecioEdit> result = new List<IPoint.Common.BL.ParamObjects.SKUPrecioEdit>();
                foreach (DataRow row in rows)
                {
                    foreach (ListaPrecio lp in ListasSelected)
                    {

                        decimal value = row.Field<decimal>(this.COLUMN_NAME_PREFIX + lp.ID.ToString());
                        decimal originalValue = row.Field<decimal>("PRECIOORIGINAL_" + lp.ID.ToString());
                        // A cell counts as edited only if it differs from PRECIOORIGINAL_. That
                        // column holds the same figure as displayed, with or without tax, so
                        // switching the tax display alone never produces saves.
                        if (value != originalValue)
                        {
                            long idSKUEmpresa = row.Field<long>("ID_SKUEMPRESA");
                            double ivaTasa = row.Field<double>("PRODUCTO_IMPUESTO_TASA");
                            long idPrecioSKU = row.Field<long>("IDPRECIOSKU_" + lp.ID.ToString());
                            bool esHeredado = row.Field<bool>("ESHEREDADO_" + lp.ID.ToString());

                            IPoint.Common.BL.ParamObjects.SKUPrecioEdit paramPrecio = new IPoint.Common.BL.ParamObjects.SKUPrecioEdit()
                            {
                                IDPrecioSKU = idPrecioSKU,
                                IDListaPrecio = lp.ID,
                                IDSKUEmpresa = idSKUEmpresa,
                                Precio = value,
                                EsHeredado = esHeredado,
                                TipoListaPrecio = lp.TipoListaPrecios,
                                SimboloMoneda = lp.Moneda.Simbolo
                            };

                            if (ShowPreciosConIVA)
                            {
                                // Displayed prices include tax in this mode, so the saved price is
                                // converted back to net. For example, 121 shown at a rate of 21
                                // gives 121 / 1.21 = 100.
                                paramPrecio.Precio = (paramPrecio.Precio / (1 + (decimal)ivaTasa / 100));
                            }
                            result.Add(paramPrecio);

                            // After this edit the price belongs to the list itself, so the
                            // inherited flag is cleared. The net original is updated so that
                            // RefreshPreciosIva rebuilds from the new price.
                            if (esHeredado)
                                PreciosData.Rows.Find(idSKUEmpresa).SetField<bool>("ESHEREDADO_" + lp.ID.ToString(), false);
                            PreciosData.Rows.Find(idSKUEmpresa).SetField<decimal>("PRECIOORIGINALSINIVA_" + lp.ID.ToString(), paramPrecio.Precio);
                        }
                    }
                }

                Facade.SaveEdicionPrecios(result);
                // Marks every row Unchanged, so the next GetChanges does not resend these rows.
                PreciosData.AcceptChanges();
                this.GridData.RefreshData();
            }

            return base.DoSave(closing, wait);
        }

        /// <summary>
        /// Validate handlers were attached only when each grid column was created, so they are
        /// detached here from every column named with the prefix.
        /// </summary>
        protected override void OnClosed(object sender, EventArgs e, WaitCursorHelper wait)
        {
            base.OnClosed(sender, e, wait);

            List<GridColumn> gridcols = GridData.Columns.Where(x => x.Name.StartsWith(this.COLUMN_NAME_PREFIX)).ToList();
            gridcols.ForEach(x => x.Validate -= PrecioEdit_Validate);
        }

        /// <summary>
        /// Rebuilds the whole table and its columns for the lists selected now and the current SKU
        /// filter.
        /// </summary>
        private void BtnConsultar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = base.WaitCursor())
                {
                    if (PreciosData != null)
                    {
                        // Any pending change of any row state prompts the user. Yes saves first
                        // and stops if saving fails. No continues, and the edits are lost when the
                        // table is rebuilt. Cancel leaves everything as it is.
                        DataTable changes = PreciosData.GetChanges();
                        if (changes != null && changes.AsEnumerable().Any())
                        {
                            MessageConfirmationResult result = MessageHandler.ShowConfirmationMessageCancel(base.ContainerWindow,
                                IPoint.Commons.Properties.Messages.Confimation_SaveBeforeExit, wait);
                            switch (result)
                            {
                                case MessageConfirmationResult.Yes:
                                    if (!base.Save(false, wait))
                                        return;
                                    break;
                                case MessageConfirmationResult.No:
                                    break;
                                case MessageConfirmationResult.Cancel:
                                    return;
                            }
                        }
                    }

                    // Sorted by ID so that column creation and row filling walk the lists in the
                    // same order.
                    this.ListasSelected = this.LstListas.SelectedItems.Cast<ListaPrecio>().OrderBy(x => x.ID).ToList();
                    // Lists of type CostoRecargo cannot be edited here. They are removed with a
                    // message, both from ListasSelected and from the list box selection.
                    List<ListaPrecio> pcListeP = ListasSelected.Where(x => x.TipoPreciosLista == TipoPreciosLista.CostoRecargo).ToList();
                    if (pcListeP.Any())
                    {
                        MessageHandler.ShowInformationMessage(base.ContainerWindow, Labels.EdicionPrecios_ListaPorcentajeSelected, wait);
                        foreach (ListaPrecio lps in pcListeP)
                        {
                            ListasSelected.Remove(lps);
                            this.LstListas.SelectedItems.Remove(lps);
                        }
                    }

                    // This BeginDataUpdate is paired with the EndDataUpdate inside the search
                    // callback.
                    GridData.BeginDataUpdate();
                    GridData.ItemsSource = null;

                    // The new table must exist before the per-list columns are added to it.
                    this.PrepareDataStructures();
                    foreach (ListaPrecio lista in this.ListasSelected)
                        this.CreateListaPreciosColumn(lista);

                    GridControlHelper.HandleSearch(GridData, wait,
                        (WaitCursorHelper waitCursor) =>
                        {
                            List<SKUEmpresaSelectionData> selectedSKUsData = Facade.GetSKUsEmpresaByFilter(SKUFilterControl.GetFilter(),
                                null, PrincipalBase.SKUFilterUnidadesGestionAll, true, false, null, false, null, _QueryHelper);

                            List<EntityID<ListaPrecio>> idsListasPrecio = this.ListasSelected.Select(p => new EntityID<ListaPrecio>(p.IDListaPrecio)).ToList();

                            List<IPoint.Common.BL.ParamObjects.SKUPrecioEdit> list = Facade.GetPreciosSKU(selectedSKUsData, idsListasPrecio, base._QueryHelper);
                            foreach (IPoint.Common.BL.ParamObjects.SKUPrecioEdit precio in list)
                            {
                                // A SKU can come back once per list, so only its first occurrence
                                // is stored.
                                if (!this.SKUsEmpresaDatas.ContainsKey(precio.IDSKUEmpresa))
                                    this.SKUsEmpresaDatas.Add(precio.IDSKUEmpresa, precio.SKU);
                            }
                            // Each group becomes one table row, and the group key supplies the
                            // fixed columns.
                            List<IGrouping<SKUEmpresaSelectionData, IPoint.Common.BL.ParamObjects.SKUPrecioEdit>> preciosGroup = list.GroupBy(x => x.SKU).ToList();
                            foreach (var by in preciosGroup)
                            {
                                object[] data = new object[PreciosData.Columns.Count];
                                data[0] = by.Key.ID;
                                data[1] = by.Key.CodigoInterno;
                                data[2] = by.Key.EsSaldo;
                                data[3] = by.Key.Calidad;
                                data[4] = by.Key.Talle;
                                data[5] = by.Key.TemporadaNombre;
                                data[6] = by.Key.Producto;
                                data[7] = by.Key.ProductoCodigo;
                                data[8] = by.Key.ImpuestoTasa;
                                data[9] = by.All(x => x.Precio == 0);
                                // Indices 0–9 are fixed. Then each list in ListasSelected gets
                                // five slots, in this order: PRECIO_, PRECIOORIGINAL_,
                                // PRECIOORIGINALSINIVA_, IDPRECIOSKU_, ESHEREDADO_. With two
                                // lists, the first fills 10–14 and the second fills 15–19.
                                int column = 9;
                                foreach (ListaPrecio lista in this.ListasSelected)
                                {
                                    var precioLista = by.Where(x => x.IDListaPrecio == lista.ID).FirstOrDefault();
                                    // When a list has no price for this SKU, its five slots are
                                    // skipped and stay null, which keeps later lists aligned.
                                    if (precioLista == null)
                                    {
                                        column += 5;
                                        continue;
                                    }
                                    // All three price slots get the same value. RefreshPreciosIva
                                    // then recomputes the displayed and original columns from the
                                    // net one.
                                    data[++column] = precioLista.Precio;
                                    data[++column] = precioLista.Precio;
                                    data[++column] = precioLista.Precio;
                                    data[++column] = precioLista.IDPrecioSKU;
                                    data[++column] = precioLista.EsHeredado;
                                }
                                PreciosData.Rows.Add(data);
                            }
                            RefreshPreciosIva();
                            // Accepting here keeps the loaded values and the tax recomputation
                            // from counting as edits.
                            PreciosData.AcceptChanges();
                            GridData.ItemsSource = this.PreciosData;
                            GridData.EndDataUpdate();
                            GridData.RefreshData();
                            GridControlHelper.ReloadTableViewEditableColumnsStyle(GridData);

                            FilterExpander.IsExpanded = false;
                            // The price modification panel is shown only when some price was
                            // returned.
                            stkMainModificacionPrecios.Visibility = list.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

                            // The CALIDAD column is shown and used as the first grouping only when
                            // the rows span more than one distinct quality.
                            var distinctCalidades = preciosGroup.Select(x => x.Key.IDCalidad).Distinct().Count();
                            GridData.Columns["CALIDAD"].Visible = distinctCalidades > 1;
                            GridData.Columns["CALIDAD"].GroupIndex = distinctCalidades > 1 ? 0 : -1;
                        }, null);
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(Ex, this);
            }
        }

        public void PrintGrid_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = base.WaitCursor())
                {
                    // Builds the print header text. The names of the selected lists are joined
                    // inside braces, for example "Listas = { A, B }", followed by the SKU filter
                    // description.
                    string filterAsString = "Filtro Artículos:  ";

                    if (ListasSelected.Any())
                    {
                        filterAsString += "Listas = { ";
                        foreach (ListaPrecio l in ListasSelected)
                            filterAsString += l.Nombre + ", ";
                        // Removes the separator left after the last list name.
                        if (filterAsString.EndsWith(", "))
                            filterAsString = filterAsString.Substring(0, filterAsString.Length - 2);
                        filterAsString += " }";
                    }
                    filterAsString += SKUFilterControl.GetFilterAsString();

                    GridControlHelper.PrintGridPreview(e.Item, base.ContainerWindow,
                        base.App.SessionManager.Sucursal, base.App.SessionManager.Usuario, base.Titulo, wait, filterAsString);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bShowWithPrecio_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Refreshing runs GridData_CustomRowFilter again with the toggle's new state.
                GridData.RefreshData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void GridData_CustomRowFilter(object sender, RowFilterEventArgs e)
        {
            try
            {
                DataRowView row = this.GridData.GetRowByListIndex(e.ListSourceRowIndex) as DataRowView;
                if (row != null)
                {
                    // When the toggle is checked, rows whose prices are all zero are hidden.
                    // Otherwise every row passes. Handled is set only when a row is hidden, so
                    // visible rows still go through the grid's own filter.
                    e.Visible = this.bShowWithPrecio.IsChecked == true ? !row.Row.Field<bool>("TODOS_PRECIOS_CERO") : true;
                    e.Handled = !e.Visible;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void chkCatProducto_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking the master box unchecks each category checkbox. Each one's Unchecked
            // handler then removes its ID from the selection.
            foreach (var o in this.stkModificacionPrecios.Children)
                ((CheckBox)o).IsChecked = false;
        }

        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            // Checking any category also checks the master box, which turns on propagation in
            // PrecioEdit_Validate. Tag holds the category ID and is unboxed as long.
            if (this.chkCatProducto.IsChecked.HasValue && !this.chkCatProducto.IsChecked.Value)
                this.chkCatProducto.IsChecked = true;
            _selectedIdsCategoriaProducto.Add((long)((CheckBox)sender).Tag);
        }

        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_selectedIdsCategoriaProducto.Contains((long)((CheckBox)sender).Tag))
                _selectedIdsCategoriaProducto.Remove((long)((CheckBox)sender).Tag);
        }

        #region "Metodos"

        /// <summary>
        /// Releases the previous table and unbinds the grid, then starts an empty dictionary and a
        /// table holding only the fixed columns. Grid columns for lists are kept between queries
        /// but hidden here. CreateListaPreciosColumn shows those of the selected lists again, so
        /// deselected lists stay hidden rather than removed.
        /// </summary>
        private void PrepareDataStructures()
        {
            if (PreciosData != null)
            {
                PreciosData.AcceptChanges();
                PreciosData.Clear();
                PreciosData.Dispose();

                GridData.ItemsSource = null;
                GridData.RefreshData();
            }
            SKUsEmpresaDatas = new Dictionary<long, SKUEmpresaSelectionData>();
            PreciosData = new DataTable();
            DataColumn id_SKUEmpresaCol = new DataColumn("ID_SKUEMPRESA", typeof(long));
            PreciosData.Columns.Add(id_SKUEmpresaCol);
            // The primary key is needed by Rows.Find in DoSave.
            PreciosData.PrimaryKey = new DataColumn[] { id_SKUEmpresaCol, };
            PreciosData.Columns.Add("CODIGO_INTERNO", typeof(string));
            PreciosData.Columns.Add("ES_SALDO", typeof(bool));
            PreciosData.Columns.Add("CALIDAD", typeof(string));
            PreciosData.Columns.Add("TALLE", typeof(string));
            PreciosData.Columns.Add("TEMPORADA", typeof(string));
            PreciosData.Columns.Add("PRODUCTO_NOMBRE", typeof(string));
            PreciosData.Columns.Add("PRODUCTO_CODIGO", typeof(string));
            PreciosData.Columns.Add("PRODUCTO_IMPUESTO_TASA", typeof(double));
            PreciosData.Columns.Add("TODOS_PRECIOS_CERO", typeof(bool));

            List<GridColumn> gridcols = GridData.Columns.Where(x => x.Name.StartsWith(this.COLUMN_NAME_PREFIX)).ToList();
            gridcols.ForEach(x => { x.Visible = x.ShowInColumnChooser = false; });
        }

        /// <summary>
        /// Adds a list's five data columns in the order BtnConsultar_Click fills them. Only the
        /// PRECIO_ column is bound to a grid column. The other four serve comparison, tax
        /// conversion and saving.
        /// </summary>
        private void CreateListaPreciosColumn(ListaPrecio lista)
        {
            string fieldName = this.COLUMN_NAME_PREFIX + lista.ID.ToString();
            PreciosData.Columns.Add(fieldName, typeof(Decimal));
            PreciosData.Columns.Add("PRECIOORIGINAL_" + lista.ID.ToString(), typeof(decimal));
            PreciosData.Columns.Add("PRECIOORIGINALSINIVA_" + lista.ID.ToString(), typeof(decimal));
            PreciosData.Columns.Add("IDPRECIOSKU_" + lista.ID.ToString(), typeof(long));
            PreciosData.Columns.Add("ESHEREDADO_" + lista.ID.ToString(), typeof(bool));

            string name = String.Format(COLUMN_NAME_PREFIX + "{0}", lista.ID);
            GridColumn col = GridData.Columns.Where(x => x.Name == name).FirstOrDefault();

            // A grid column is created only once per list, with its Validate handler. On later
            // queries it is only shown again, so the handler is never attached twice.
            if (col == null)
            {
                col = new GridColumn() { FieldName = fieldName };
                col.Name = name;
                col.HeaderToolTip = lista.Descripcion;
                col.Header = lista.Nombre;
                col.Visible = true;
                col.Width = new GridColumnWidth(80);
                col.AllowEditing = DevExpress.Utils.DefaultBoolean.True;
                col.UnboundType = DevExpress.Data.UnboundColumnType.Decimal;
                col.FixedWidth = true;
                // Item1 carries the list ID, which PrecioEdit_Validate reads. Item2 carries the
                // currency symbol.
                col.Tag = new Tuple<long, string>(lista.ID, lista.Moneda.Simbolo);
                col.Validate += new GridCellValidationEventHandler(PrecioEdit_Validate);

                GridData.Columns.Add(col);
            }
            else
            {
                col.Visible = col.ShowInColumnChooser = true;
            }

            col.CellTemplate = this.FindResource("PrecioEditTemplate") as DataTemplate;
        }

        #endregion

        #region "IVA"

        private void chkPreciosIvaInc_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            try
            {
                // With no data loaded, only the flag changes.
                if (PreciosData == null)
                {
                    this.ShowPreciosConIVA = this.chkPreciosIvaInc.IsChecked.Value;
                    return;
                }

                // Closing the editor and moving the focus away and back commits a pending cell
                // edit to the DataTable, so GetChanges sees it.
                GridData.View.CloseEditor();
                GridData.View.MoveNextRow();
                GridData.View.MovePrevRow();
                using (WaitCursorHelper wait = base.WaitCursor())
                {
                    if (PreciosData != null)
                    {
                        DataTable changes = PreciosData.GetChanges();
                        if (changes != null && changes.AsEnumerable().Any())
                        {
                            MessageConfirmationResult result = MessageHandler.ShowConfirmationMessageCancel(base.ContainerWindow,
                                IPoint.Commons.Properties.Messages.Confimation_SaveBeforeExit, wait);
                            switch (result)
                            {
                                case MessageConfirmationResult.Yes:
                                    if (!base.Save(false, wait))
                                        return;
                                    break;
                                case MessageConfirmationResult.No:
                                    break;
                                case MessageConfirmationResult.Cancel:
                                    return;
                            }
                        }
                    }

                    // If the user chose No, RefreshPreciosIva rewrites PRECIO_ from the net
                    // originals, discarding the unsaved edits. AcceptChanges then keeps the
                    // rewritten values from counting as edits.
                    this.ShowPreciosConIVA = this.chkPreciosIvaInc.IsChecked.Value;
                    this.RefreshPreciosIva();
                    this.PreciosData.AcceptChanges();
                    this.GridData.RefreshData();
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(Ex, this);
            }
        }

        /// <summary>
        /// Recomputes each list's displayed and original price from the stored net price. For
        /// example, net 100 at a rate of 21 gives 121 when tax is shown and 100 otherwise. Both
        /// columns get the same value, so DoSave sees no edit.
        /// </summary>
        private void RefreshPreciosIva()
        {
            if (PreciosData == null)
                return;

            foreach (DataRow row in PreciosData.AsEnumerable())
            {
                double ivaTasa = row.Field<double>("PRODUCTO_IMPUESTO_TASA");

                foreach (ListaPrecio lp in ListasSelected)
                {
                    decimal siniva = row.Field<decimal>("PRECIOORIGINALSINIVA_" + lp.ID.ToString());
                    decimal iva = siniva;
                    if (ShowPreciosConIVA)
                        iva = siniva * (1 + (decimal)ivaTasa / 100);
                    row.SetField<decimal>("PRECIOORIGINAL_" + lp.ID.ToString(), iva);
                    row.SetField<decimal>(COLUMN_NAME_PREFIX + lp.ID.ToString(), iva);
                }
            }
        }

        /// <summary>
        /// When true, grid prices include tax and DoSave divides the tax back out before saving.
        /// The constructor starts it as true.
        /// </summary>
        public bool ShowPreciosConIVA { get; set; }

        #endregion "IVA"

        #region Filtros Modificacion Precio

        /// <summary>
        /// Detaches the handlers from the old checkboxes before removing them and resets the
        /// selected IDs, since the new boxes belong to another unit. It then adds one checkbox for
        /// each inherited structure of SelectedUG that defines the SKU, in display order.
        /// </summary>
        private void LoadFiltrosModificacionPrecio()
        {
            string prefix = "CHKCATEGORIA_";
            foreach (var obj in stkModificacionPrecios.Children)
            {
                ((CheckBox)obj).Checked -= checkBox_Checked;
                ((CheckBox)obj).Unchecked -= checkBox_Unchecked;
            }
            stkModificacionPrecios.Children.Clear();
            _selectedIdsCategoriaProducto.Clear();
            var estructurasCategoria = SelectedUG.EstructurasUnidadesGestionHeredadas.Where(x => x.DefineSKU).OrderBy(x => x.OrdenDespliegue).ToList();
            foreach (EstructuraUnidadGestion cat in estructurasCategoria)
            {
                CheckBox chkBox = new CheckBox();
                chkBox.Name = prefix + cat.IDCategoria.ToString();
                chkBox.Content = cat.Categoria.Nombre;
                chkBox.Margin = new Thickness(5, 0, 0, 0);
                chkBox.VerticalAlignment = VerticalAlignment.Center;
                chkBox.Tag = cat.IDCategoria;
                chkBox.Checked += checkBox_Checked;
                chkBox.Unchecked += checkBox_Unchecked;
                stkModificacionPrecios.Children.Add(chkBox);
            }

        }

        #endregion Filtros Modificacion Precio

        #region Modificacion de precio

        /// <summary>
        /// Rebuilds the category checkboxes only when the focused SKU belongs to a different
        /// management unit. Moving between rows of the same unit keeps the current selection.
        /// </summary>
        private void TableView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            try
            {
                DataRowView row = GridControlHelper.GetFocusedItem<DataRowView>(GridData);
                if (row == null)
                    return;

                SKUEmpresaSelectionData sku = SKUsEmpresaDatas[row.Row.Field<long>("ID_SKUEMPRESA")];
                long idUG = sku.IDUnidadGestion;
                if (SelectedUG != null && SelectedUG.ID == idUG)
                    return;

                SelectedUG = _UnidadesGestionLookup[idUG];
                LoadFiltrosModificacionPrecio();
            }
            catch (Exception Ex)
            {
                ExceptionHandler.HandleException(Ex, this);
            }
        }

        /// <summary>
        /// Copies an edited price to every row with the same product and quality whose value
        /// matches the edited SKU's on each selected category. With no category selected, every row
        /// of that product and quality gets the price. For example, with category 7 selected and
        /// the edited SKU at value 3, rows at value 3 are updated and rows at value 4 are skipped.
        /// The edited row matches itself. Writing the cell marks rows Modified, so DoSave picks
        /// them up.
        /// </summary>
        private void ActualizarPreciosIguales(long idListaPrecios, DataRowView modifiedRow, decimal precio)
        {
            if (modifiedRow == null)
                return;

            Dictionary<long, TuplaCategoriaValor> dictCats = new Dictionary<long, TuplaCategoriaValor>();
            SKUEmpresaSelectionData row = SKUsEmpresaDatas[modifiedRow.Row.Field<long>("ID_SKUEMPRESA")];
            foreach (long idCat in _selectedIdsCategoriaProducto)
            {
                dictCats.Add(idCat, row.GetValorCategoria(idCat));
            }

            foreach (DataRow currRow in this.PreciosData.Rows)
            {
                bool Ok = true;

                SKUEmpresaSelectionData sku = SKUsEmpresaDatas[currRow.Field<long>("ID_SKUEMPRESA")];
                if (sku.IDProducto == row.IDProducto && sku.IDCalidad == row.IDCalidad)
                {
                    foreach (long idCat in dictCats.Keys)
                    {
                        // With nullable comparison, null equals null, so two SKUs that both lack a
                        // value for the category count as matching.
                        long? valorCatRow = sku.GetValorCategoria(idCat).IDValor;
                        long? valorCatOrigin = dictCats[idCat].IDValor;
                        if (valorCatRow != valorCatOrigin)
                        {
                            Ok = false;
                            break;
                        }
                    }
                    if (Ok)
                        currRow.SetField<decimal>(this.COLUMN_NAME_PREFIX + idListaPrecios.ToString(), precio);
                }
            }
        }

        /// <summary>
        /// Runs on each price cell validation. Propagation happens only when the master box is not
        /// unchecked and the new value is a decimal.
        /// </summary>
        private void PrecioEdit_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
        {
            if (chkCatProducto.IsChecked == false)
                return;

            long idListaPrecios = ((Tuple<long, string>)e.Column.Tag).Item1;
            DataRowView modifiedRow = e.Row as DataRowView;
            decimal? precio = e.Value as decimal?;
            if (!precio.HasValue)
                return;

            this.ActualizarPreciosIguales(idListaPrecios, modifiedRow, precio.Value);
        }

        #endregion
    }
}
