/*
 * Shows per-SKU stock availability for one branch in a grid whose period columns are built at run
 * time. A query fetches rows from the server facade, drops the columns and totals from the last
 * query, then adds an entries, exits and available column with a sum total for each distinct
 * period key. The grid's unbound-data callback fills those cells by reading the period back out of
 * each column's field name. The updatingUI flag is set while columns are rebuilt, which keeps that
 * callback idle until the grid is refreshed. Prices from an optional price list are written into
 * each row, and the filter's unit change toggles a size column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Entities;
using IPoint.Commons.UI.BaseWindows;
using DevExpress.Xpf.Grid;
using IPoint.Server.BL;
using IPoint.Commons.Utils;
using IPoint.Commons.UI.Controls;
using IPoint.Common.BL;
using IPoint.Commons.UI;
using IPoint.Commons.UI.Util;
using IPoint.Commons.UI.Interfaces;

namespace BeldeVik.Stock
{
    public partial class Disponible : CasoUso
    {
        /// <summary>
        /// Marks generated columns so RemoveExistingColumns can tell them apart from columns
        /// declared in XAML.
        /// </summary>
        private const string DynamicColumnTag = "DynamicColumn";
        /// <summary>
        /// Each field name is one of these prefixes plus the period key, e.g. "Salida_3"; the
        /// unbound-data handler splits on the first underscore to recover the key.
        /// </summary>
        private const string ColPrefixEntrada = "Entrada_";
        private const string ColPrefixSalida = "Salida_";
        private const string ColPrefixDisponible = "Disponible_";

        /// <summary>
        /// Price list from the last query that included prices; cleared by BtnClear_Click.
        /// </summary>
        private ListaPrecioSelectionData ListaPrecioSelection;

        private ServerFacade Facade { get { return base.Facade as ServerFacade; } }

        #region Public properties
        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
        public Sucursal Sucursal { get; set; }
        public List<SKUEmpresaDisponible> DisponibleSKUs { get; set; }
        public List<Sucursal> Sucursales { get; set; }
        #endregion

        /// <summary>
        /// Works on GridData and resolves a row index to its SKU through the current
        /// DisponibleSKUs, so it always sees the latest query result.
        /// </summary>
        SKUEmpresaSelectionDataHelper _SKUHelper;

        public Disponible(IIPointApp app)
            : base(app)
        {
            IsModificationControlEnabled = false;

            // The default range runs from the first day of this month to the last day of the month
            // three months later, e.g. from 1 May to 31 August.
            FechaDesde = DateTimeUtil.GetFirstDayOfCurrentMonth();
            FechaHasta = DateTimeUtil.GetLastDayOfMonth(FechaDesde.AddMonths(3).Year, FechaDesde.AddMonths(3).Month);
            this.Sucursales = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper, true);
            // Single requires exactly one branch with the session's ID and throws otherwise;
            // without a session branch the first one is used, or null if there are none.
            if (App.SessionManager.Sucursal != null)
                this.Sucursal = Sucursales.Single(x => x.ID == App.SessionManager.Sucursal.ID);
            else
                this.Sucursal = Sucursales.FirstOrDefault();

            // GridData and SKUFilterControl exist only after InitializeComponent, so the helper
            // and filter setup must follow it.
            InitializeComponent();

            this._SKUHelper = new SKUEmpresaSelectionDataHelper(this.GridData,
                idx => this.DisponibleSKUs[idx].SKUEmpresa);

            this.SKUFilterControl.Init(Facade, _QueryHelper, App);
            this.SKUFilterControl.UnidadGestionChanged += new EventHandler<UnidadGestionChangedEventArgs>(SKUFilterControl_UnidadGestionChanged);
        }

        #region CasoUso implementation
        public override FrameworkElement ContentTitleElement
        {
            get { return null; }
        }
        #endregion

        private void BtnConsultar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    GridControlHelper.HandleSearch(this.GridData, wait, waitCursor =>
                        {
                            // Set before any column is touched so GridData_CustomUnboundColumnData
                            // returns early while columns and data are out of step.
                            updatingUI = true;
                            this.GridData.BeginInit();
                            try
                            {
                                this.RemoveExistingColumns();

                                // Period keys that already have columns; without it each SKU
                                // sharing a period would add a duplicate set of three columns.
                                List<int> periodosYaProcesados = new List<int>();
                                // Only FechaHasta bounds the query here; the null argument is
                                // passed as is.
                                this.DisponibleSKUs = Facade.GetSKUsEmpresaDisponible(this.SKUFilterControl.GetFilter(),
                                    IDsHelper.GetEntityID<Sucursal>(Sucursal), 
                                    null, 
                                    FechaHasta,
                                    PrincipalBase.SKUFilterUnidadesGestionAll, 
                                    this.SKUFilterControl.IncluirCategorias,
                                    _QueryHelper);

                                // Agregar dinamicamente las columnas con los datos obtenidos, de la disponibilidad
                                bool alternate = false;
                                var bandedViewStripeColorContent = (FindResource("AlteranteCellStyle") as Style);
                                // Columns and prices are only built when rows came back; an empty
                                // result leaves just the static columns.
                                if (this.DisponibleSKUs.Any())
                                {
                                    foreach (SKUEmpresaDisponible c in this.DisponibleSKUs)
                                    {
                                        // Salteamos los que estan todos en cero.
                                        if (c.AreAllZero())
                                            continue;

                                        foreach(var kvp in c.Disponible)
                                        {                                            
                                            if (periodosYaProcesados.Contains(kvp.Key))
                                                continue;
                                            periodosYaProcesados.Add(kvp.Key);

                                            // Toggled once per period, so all three columns of a
                                            // period share a stripe and neighbouring periods
                                            // alternate, e.g. first striped, second plain, third
                                            // striped.
                                            alternate = !alternate;
                                            GridColumn colEntradas = new GridColumn();
                                            // Key 0 is the period before the monthly ones; any
                                            // other key is used as a month number of the current
                                            // year, so it must be between 1 and 12.
                                            if (kvp.Key == 0)
                                                colEntradas.Header = Properties.Labels.Disponible_Col_EntradasPrevio;
                                            else
                                                colEntradas.Header = Properties.Labels.Disponible_Col_Entradas.FormatString(new DateTime(DateTime.Today.Year, kvp.Key, 1));
                                            colEntradas.FieldName = ColPrefixEntrada + kvp.Key;
                                            colEntradas.AllowEditing = DevExpress.Utils.DefaultBoolean.True;
                                            colEntradas.Width = 60;
                                            colEntradas.FixedWidth = true;
                                            colEntradas.Tag = DynamicColumnTag;
                                            // Integer unbound type is what the unbound-data
                                            // handler checks for before parsing the period from
                                            // the field name.
                                            colEntradas.UnboundType = DevExpress.Data.UnboundColumnType.Integer;
                                            if (alternate)
                                                colEntradas.CellStyle = bandedViewStripeColorContent;
                                            GridData.Columns.Add(colEntradas);
                                            // Each dynamic column gets a sum total;
                                            // RemoveExistingColumns clears these again on the next
                                            // query.
                                            this.GridData.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, colEntradas.FieldName);

                                            GridColumn colSalidas = new GridColumn();
                                            if (kvp.Key == 0)
                                                colSalidas.Header = Properties.Labels.Disponible_Col_SalidasPrevio;
                                            else
                                                colSalidas.Header = Properties.Labels.Disponible_Col_Salidas.FormatString(new DateTime(DateTime.Today.Year, kvp.Key, 1));
                                            colSalidas.FieldName = ColPrefixSalida + kvp.Key;
                                            colSalidas.AllowEditing = DevExpress.Utils.DefaultBoolean.True;
                                            colSalidas.Width = 60;
                                            colSalidas.FixedWidth = true;
                                            colSalidas.Tag = DynamicColumnTag;
                                            colSalidas.UnboundType = DevExpress.Data.UnboundColumnType.Integer;
                                            if (alternate)
                                                colSalidas.CellStyle = bandedViewStripeColorContent;
                                            GridData.Columns.Add(colSalidas);
                                            this.GridData.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, colSalidas.FieldName);

                                            GridColumn colDisponible = new GridColumn();
                                            if (kvp.Key == 0)
                                                colDisponible.Header = Properties.Labels.Disponible_Col_DisponiblePrevio;
                                            else
                                                colDisponible.Header = Properties.Labels.Disponible_Col_Disponible.FormatString(new DateTime(DateTime.Today.Year, kvp.Key, 1));
                                            colDisponible.FieldName = ColPrefixDisponible + kvp.Key;
                                            colDisponible.AllowEditing = DevExpress.Utils.DefaultBoolean.True;
                                            colDisponible.Width = 60;
                                            colDisponible.FixedWidth = true;
                                            colDisponible.Tag = DynamicColumnTag;
                                            colDisponible.UnboundType = DevExpress.Data.UnboundColumnType.Integer;
                                            if (alternate)
                                                colDisponible.CellStyle = bandedViewStripeColorContent;
                                            GridData.Columns.Add(colDisponible);
                                            this.GridData.TotalSummary.Add(DevExpress.Data.SummaryItemType.Sum, colDisponible.FieldName);
                                        }
                                    }
                                    // The price column stays hidden unless prices are requested
                                    // and a price list is chosen.
                                    this.ColPrecio.Visible = false;
                                    if (this.SKUFilterControl.IncluirPrecios && this.SKUFilterControl.ListaPrecios != null)
                                    {
                                        this.ColPrecio.Visible = true;
                                        this.ListaPrecioSelection = Facade.GetListaPreciosWithAllSKUsLoaded(SKUFilterControl.ListaPrecios.ID, true, _QueryHelper);
                                        foreach(var row in this.DisponibleSKUs)
                                        {
                                            PrecioSKUSelectionData precio = null;
                                            // SKUs missing from the list get no price and keep
                                            // whatever Precio they already held.
                                            this.ListaPrecioSelection.Precios.TryGetValue(row.SKUEmpresa.ID, out precio);
                                            if(precio != null)
                                                row.Precio = "{0} {1:0,0.00}".FormatString(this.ListaPrecioSelection.MonedaSimbolo, precio.PrecioMasIVA);
                                        }
                                    }
                                }
                                this.FilterExpander.IsExpanded = false;
                                // Notifies bindings so the grid picks up the new list.
                                this.RaisePropertyChanged(this, x => x.DisponibleSKUs);
                            }
                            finally
                            {
                                // Cleared before EndInit and RefreshData so the refresh can pull
                                // values into the new columns.
                                updatingUI = false;
                                this.GridData.EndInit();
                                this.GridData.RefreshData();
                            }
                        }
                    );
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        /// <summary>
        /// True only while BtnConsultar_Click rebuilds the grid.
        /// </summary>
        bool updatingUI = false;

        private void RemoveExistingColumns()
        {
            try
            {               
                // Copied to a list first because removing from Columns while enumerating it would
                // fail.
                var columnasAEliminar = this.GridData.Columns.Where(x => x.Tag != null && x.Tag.ToString() == DynamicColumnTag).ToList();
                columnasAEliminar.ForEach(x => this.GridData.Columns.Remove(x));

                var itemsParaEliminar = new List<GridSummaryItem>();
                // Every total except StockActual belongs to a dynamic column; they are gathered
                // first and removed afterwards for the same reason as the columns.
                foreach (GridSummaryItem item in this.GridData.TotalSummary)
                    if (item.FieldName != "StockActual") 
                        itemsParaEliminar.Add(item);
                foreach (GridSummaryItem item in itemsParaEliminar)
                    this.GridData.TotalSummary.Remove(item);
            }
            finally
            { }
        }

        /// <summary>
        /// Resets only the filter and stored price list; the grid keeps its current rows and
        /// columns.
        /// </summary>
        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListaPrecioSelection = null;
                if (SKUFilterControl != null)
                    SKUFilterControl.ClearFilter();
            }
            catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void GridData_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            // Skips filling while columns are being rebuilt.
            if (updatingUI)
                return;

            try
            {
                if (e.IsGetData && e.Column != null)
                {
                    // ListSourceRowIndex indexes the source list, so it points at the right SKU
                    // whatever the grid's sorting.
                    var row = DisponibleSKUs[e.ListSourceRowIndex];                    
                    if (e.Column.UnboundType == DevExpress.Data.UnboundColumnType.Integer)
                    {
                        var fieldName = e.Column.FieldName;
                        // Takes the text after the first underscore, e.g. "Entrada_7" gives 7 and
                        // "Disponible_0" gives 0.
                        var sufix = int.Parse(fieldName.Substring(fieldName.IndexOf("_") + 1));
                        // A SKU without that period leaves the cell at its default value.
                        if (row.Disponible.ContainsKey(sufix))
                        {
                            var dispon = row.Disponible[sufix];
                            if (fieldName.Contains(ColPrefixEntrada))
                                e.Value = dispon.Entradas;
                            else if (fieldName.Contains(ColPrefixSalida))
                                e.Value = dispon.Salidas;
                            else if (fieldName.Contains(ColPrefixDisponible))
                                e.Value = dispon.Disponible;

                            // Zero amounts become null so those cells show blank instead of 0.
                            if ((double)e.Value == 0)
                                e.Value = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void SKUFilterControl_UnidadGestionChanged(object sender, UnidadGestionChangedEventArgs e)
        {
            try
            {
               
                // The size column is shown only when a unit is selected and that unit uses sizes.
                this._SKUHelper.TalleColumn.Visible = e.NewValue != null && e.NewValue.UsaTalles;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private object SearchListaPrecioClick(WaitCursorHelper wait)
        {
            // Lets the user pick a price list through the selection dialog and returns it.
            return this.SelectEntity<ListaPrecio>(wait);
        }
        private object SearchListaPrecioByCode(string code, WaitCursorHelper wait)
        {
            // Returns the first price list matching the code, or null when none matches.
            return Facade.GetListasPreciosByFilters(code, null).FirstOrDefault();
        }
    }
}
