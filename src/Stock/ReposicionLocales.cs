/*
 * Implements a WPF window that plans stock replenishment from one origin branch to an ordered list
 * of destination branches, shown in a pivot grid with one ReposicionClass line per SKU and branch.
 * The user picks destinations, adds products (which loads stock, per-branch SKU settings, size
 * curves and sales), then edits quantities in destination cells or runs one of three suggestion
 * algorithms. Both add to each line's Cantidad, and each algorithm run records its additions in
 * LastSugerencia so they can be rolled back. Accepting checks origin balances, turns positive
 * destination quantities into orders through the server facade and saves them. The order of
 * SucursalesDest sets the pivot's column order and the order in which the "in order" algorithms
 * fill branches, and that list can be saved to or loaded from an XML file of branch IDs.
 */
using IPoint.Commons.UI.BaseWindows;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.PivotGrid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using IPoint.Commons.Utils;
using WinControls = System.Windows.Controls;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.Interfaces;
using System.Threading.Tasks;
using IPoint.Entities;
using IPoint.Server.BL;
using IPoint.Server.BL.Model.ReportsDTO;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.Busquedas;
using BeldeVik.Busquedas;
using DevExpress.Xpf.Bars;
using System.Xml.Serialization;
using System.Xml;
using IPoint.Commons.Exceptions;
using IPoint.Common.BL;
using IPoint.Common.BL.Model;
using IPoint.Reports;
using Point = System.Drawing.Point;

namespace BeldeVik.Stock
{
    public partial class ReposicionLocales: CasoUso
    {
        /// <summary>
        /// The base facade is cast with "as", so this is null if the base holds another facade
        /// type. Every load, sales query and order creation in this window goes through it.
        /// </summary>
        private ServerFacade Facade { get { return base.Facade as ServerFacade; } }
        /// <summary>
        /// Holds one line per SKU and branch, including a line for the origin branch. It is the
        /// pivot grid's data source, and both cell edits and the suggestion algorithms change the
        /// Cantidad values in it.
        /// </summary>
        private List<ReposicionClass> Lineas;
        /// <summary>
        /// Every size keyed by IDTalle. PvtGrid_CustomFieldSort uses it to order SKUs of the same
        /// colour by size, and a missing ID there raises KeyNotFoundException, which goes to the
        /// exception handler.
        /// </summary>
        private Dictionary<long,Talle> AllTalles;
        private List<UnidadGestion> _Unidades;
        /// <summary>
        /// Static, so it is shared by every open instance of this window. Each product batch
        /// replaces it with the settings of that batch's SKUs for the destination and origin
        /// branches, and OnClosing sets it to null.
        /// </summary>
        public static List<SKUSucursal> SKUsSucursal;
        /// <summary>
        /// Static like SKUsSucursal, but it grows: each product batch appends the curves of its
        /// products to the existing list. GetStockMaximoSKU, RepartirStockEQ and LlevarStockMaximo
        /// look up a product's curve here and skip the line when none is found.
        /// </summary>
        public static List<CurvaTalles> CurvasTalles;
        public MostrarProductoRotStock MostrarProducto { get; set; }
        public MostrarSKURotStock MostrarSKU { get; set; }
        public Sucursal SucursalOrigen { get; set; }
        public ObservableCollection<Sucursal> SucursalesDest { get; set; }

        private DateTime _fechaVentaDesde;
        /// <summary>
        /// The setter raises change notification for the derived MesesParaCalculoInventario and not
        /// for FechaVentaDesde itself, so anything bound to the month count is refreshed whenever
        /// either date changes.
        /// </summary>
        public DateTime FechaVentaDesde 
        {
            get{return _fechaVentaDesde;}
            set{_fechaVentaDesde = value; RaisePropertyChanged("MesesParaCalculoInventario"); }
        }
        private DateTime _fechaVentaHasta;
        public DateTime FechaVentaHasta {
            get { return _fechaVentaHasta; }
            set { _fechaVentaHasta = value; RaisePropertyChanged("MesesParaCalculoInventario"); }
        }
        /// <summary>
        /// Counts 30-day months between the two sale dates. With the constructor defaults (today
        /// minus 360 days to today plus 1) the span is 361 days, giving about 12.03. An end date
        /// before the start gives a negative value.
        /// </summary>
        public double MesesParaCalculoInventario{
            get{return FechaVentaHasta.Subtract(FechaVentaDesde).TotalDays/30;}
        }
        public int Min_Meses_Inventario { get; set; }
        public int Max_Meses_Inventario { get; set; }
        /// <summary>
        /// These three values and SKU describe the focused grid row.
        /// ActualizarResumenFilaSeleccionada fills them, and they are nullable so they can start
        /// out empty.
        /// </summary>
        public int? StockSucOrigen { get; set; }
        public int? EnviarSucOrigen { get; set; }
        public int? SaldoSucOrigen { get; set; }
        public string SKU { get; set; }
        public List<Sucursal> Sucursales { get; set; }
        /// <summary>
        /// Records what the most recent suggestion run added, as SKU, branch and quantity.
        /// ResetLastSugerencia subtracts these amounts, and ResetData sets the list to null.
        /// </summary>
        public List<SugerenciaRepo> LastSugerencia { get; set; }
        /// <summary>
        /// When false, AgregarProductos_Click leaves out every SKU whose available stock at the
        /// origin is zero or less.
        /// </summary>
        public bool MostrarArtSinStockEnOrigen { get; set; }

        /// <summary>
        /// Holds the number of leading pivot columns that keyboard navigation treats as not
        /// editable. It starts at 4 and is moved up or down by the chkColumnas handlers.
        /// ActivateNextEditableCell wraps to column cantidadColumnasActivas + 1 on the next row.
        /// </summary>
        int cantidadColumnasActivas = 4;
        /// <summary>
        /// Set by TextEdit_KeyUp on keys other than Return and Tab, and cleared on mouse-down.
        /// UpdateCells does nothing while it is false, so a cell that only got focus doesn't write
        /// its value back.
        /// </summary>
        private bool _FocusedCellEdited = false;

        /// <summary>
        /// Sets the default sales period and inventory month range, loads branches, the origin
        /// parameter and sizes through the facade, then builds the UI. The origin default must be
        /// known before InitializeComponent, because the combo selection is set from it right
        /// after.
        /// </summary>
        public ReposicionLocales(IIPointApp app)
            : base(app)
        {
            FechaVentaDesde = DateTime.Today.AddDays(-360);
            FechaVentaHasta = DateTime.Today.AddDays(1); //FECHA CORTE
            Min_Meses_Inventario = 1;
            Max_Meses_Inventario = 3;

            // Every branch, ordered by name. This list is the source for the origin combo, for
            // destination selection and for resolving branch IDs read from a saved XML file.
            Sucursales = Facade.GetAllObject<Sucursal>(_QueryHelper, true).OrderBy(x => x.Nombre).ToList();
            _Unidades = PrincipalBase.SKUFilterUnidadesGestionAll;

            // The origin parameter is read at the session's branch level, or at company level when
            // the session has no branch.
            ISTEntity sucursalEmpresa = App.SessionManager.Sucursal ?? (ISTEntity)App.SessionManager.Empresa;

            ParametroInst paramSucOrigen = Facade.GetValorParametro(sucursalEmpresa, IPoint.Commons.Properties.ParametrosCodes.PEDIDO_REPOSICION_SUC_ORIGEN, true, _QueryHelper);

            // Starts with the first branch by name. When the parameter has a value, the branch
            // whose IDSucursal matches it is used instead, and FirstOrDefault leaves the origin
            // null if no branch has that ID.
            SucursalOrigen = Sucursales.FirstOrDefault();
            if (paramSucOrigen != null && paramSucOrigen.ValorObj != null)
                SucursalOrigen = Sucursales.FirstOrDefault(x => x.IDSucursal == (long)paramSucOrigen.ValorObj);
            SucursalesDest = new ObservableCollection<Sucursal>();

            MostrarArtSinStockEnOrigen = false;

            Lineas = new List<ReposicionClass>();
            // ToDictionary throws if two sizes share an IDTalle.
            AllTalles = Facade.GetAllTalles(true, _QueryHelper).ToDictionary(x => x.IDTalle);

            InitializeComponent();
            // The combo selections can only be set after InitializeComponent has created the
            // controls.
            CmbSucursalOrg.SelectedItem = SucursalOrigen;
            CmbBoxMostrarProducto.SelectedItem = MostrarProductoRotStock.PorCodigoProducto;
            CmbBoxMostrarSKU.SelectedItem = MostrarSKURotStock.PorCodigoSku;
            // Para que aparecieran todos
            RotacionReposicionUtils.AddUnboundColumnsToPivot(PvtGrid, MostrarProductoRotStock.PorCodigoProducto.ToString(),false);
            this.CmbBoxMostrarProducto.ItemsSource = MostrarProductoRotStockLabelConverter.Values;
            this.CmbBoxMostrarSKU.ItemsSource = MostrarSKURotStockLabelConverter.Values;
            IDProductosSel = new List<long>();

            // The row summary starts empty. Change notification is raised for each of these so the
            // bound controls clear once the window is built.
            this.StockSucOrigen = null;
            this.EnviarSucOrigen = null;
            this.SaldoSucOrigen = null;
            this.SKU = null;

            RaisePropertyChanged("StockSucOrigen");
            RaisePropertyChanged("EnviarSucOrigen");
            RaisePropertyChanged("SaldoSucOrigen");
            RaisePropertyChanged("SKU");
        }

        /// <summary>
        /// Supplies the title element and the grid that CasoUso uses as its title and as the
        /// container it watches for modifications.
        /// </summary>
        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        protected override Visual ModificationControlContainer
        {
            get { return PvtGrid; }
        }

        /// <summary>
        /// Only TextEdit senders mark the window as modified, so changes in combos or other
        /// controls don't trigger the unsaved-changes prompt.
        /// </summary>
        public override void SetModified(FrameworkElement sender)
        {
            if (sender is TextEdit)
                base.SetModified(sender);
        }

        /// <summary>
        /// With unsaved quantities the user is asked to confirm leaving without saving: a yes gives
        /// Accept and anything else gives Cancel. Without changes the base class decides.
        /// </summary>
        protected override CasoUso.PromptSaveResult PromptSave(WaitCursorHelper wait)
        {
            if (IsModified)
            {
                if (MessageHandler.ShowConfirmationMessage(Application.Current.MainWindow, IPoint.Commons.Properties.Messages.Confimation_ExitWithoutSave, wait))
                    return CasoUso.PromptSaveResult.Accept;
                return CasoUso.PromptSaveResult.Cancel;
            }
            else return base.PromptSave(wait);
        }

        /// <summary>
        /// The static lists are cleared only once the window really closes, so they stay filled if
        /// the user cancels closing at either prompt.
        /// </summary>
        protected override void OnClosing(object sender, System.ComponentModel.CancelEventArgs e, WaitCursorHelper wait)
        {
            // The first confirmation asks whether to close at all. Declining it cancels the close
            // before the base class's own checks run.
            if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, IPoint.Commons.Properties.Messages.ClossingWindows, wait))
            {
                e.Cancel = true;
            }
            else
            {
                // The base class can still cancel here, for example through PromptSave, so the
                // static lists are cleared only when e.Cancel stays false.
                base.OnClosing(sender, e, wait);
                if (!e.Cancel)
                {
                    SKUsSucursal = null;
                    CurvasTalles = null;
                }
            }
        }

        /// <summary>
        /// Takes the selected origin and removes it from the destinations, so one branch can't be
        /// both origin and destination. The previous origin is not added back to the destinations.
        /// </summary>
        private void ComboBoxEdit_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                this.SucursalOrigen = CmbSucursalOrg.SelectedItem as Sucursal;
                this.SucursalesDest.Remove(this.SucursalOrigen);
                RaisePropertyChanged<ReposicionLocales>(this, x => x.SucursalesDest);
                
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Lets the user pick products and adds lines for them at every destination and at the
        /// origin. It loads stock, per-branch SKU settings, size curves and sales for the batch,
        /// then refreshes the grid. Destinations must be chosen first, because stock is only
        /// requested for the branches chosen at that moment.
        /// </summary>
        private async void AgregarProductos_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (!SucursalesDest.Any())
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.ReposicionLocales_EmptySucursalesDestino, wait);
                        return;
                    }


                    // The multi-selection is cleared before the product picker opens, so earlier
                    // picks don't carry over.
                    SingletonEntitySelectionWindow<Producto, ProductoSelection>.ClearMultiSelection();
                    ProductoSelection sel = SingletonEntitySelectionWindow<Producto, ProductoSelection>.GetMulti(App, wait);    
          

                    if (sel.ShowPopup(Application.Current.MainWindow, wait))
                    {
                        if (IDProductosSel == null)
                            IDProductosSel = new List<long>();


                        // Once products are loaded, the branch selection and origin combo are
                        // locked and the filters collapse, because Lineas already holds lines for
                        // these exact branches.
                        BtnSelectSucursales.IsEnabled = false;
                        BtnLoadSucursales.IsEnabled = false;
                        CmbSucursalOrg.IsReadOnly = true;
                        FiltrosExpander.IsExpanded = false;
                        List<long> _SucursalesDestYOrigen = GetIDSucursalesDestinioUnionSucursalOrigenList();
                        List<long> _Productos = sel.SelectedItemsList.Select(x => x.ID).ToList();
                        // Every picked product is recorded in IDProductosSel, including products
                        // that already have lines. Those products are then dropped from the query
                        // list so that no duplicate lines are created.
                        IDProductosSel.AddRange(_Productos);
                        _Productos.RemoveAll(y => Lineas.Select(x => x.SKU.IDProducto).ToList().Contains(y));
                        // Returns one stock row per SKU and branch, for the destinations and the
                        // origin, for the products not loaded yet.
                        List<ConsultaStock> stocks = Facade.GetConsultaStockSKUsEmpresa(_Productos, _SucursalesDestYOrigen, true, _QueryHelper);
                        // Producto agregado, volvemos a cargar los datos, así aplica tallas y curvas
                        List<long> idsSKUs = stocks.Select(x => x.SKUEmpresaData.ID).Distinct().ToList();
                        // SKUsSucursal is replaced by the latest product batch, while CurvasTalles
                        // accumulates across batches. The suggestion algorithms read the curves for
                        // every line.
                        SKUsSucursal = Facade.GetSKUsSucursal(idsSKUs, _SucursalesDestYOrigen, _QueryHelper);
                       
                        List<long> idsProductos = stocks.Select(x => x.SKUEmpresaData.IDProducto).Distinct().ToList();
                        CurvasTalles = (CurvasTalles ?? new List<CurvaTalles>()).Concat(Facade.GetCurvasTallesProductos(idsProductos, _QueryHelper)).ToList();

                        // IDs of SKUs rejected for lacking origin stock. Stock rows for one SKU
                        // may arrive in any branch order, so both cases are covered. Destination
                        // rows read after the origin row are skipped by the else-if test. Lines
                        // added before the origin row are removed by the RemoveAll call.
                        List<long> SKUEmpresaDataSinStockEnOrigen = new List<long>();
                        foreach (var s in stocks)
                        {
                            // The per-branch settings for this SKU can be null. The algorithms
                            // then skip the line, because a null setting gives a stock maximum of
                            // 0.
                            SKUSucursal SKUsuc = SKUsSucursal.Where(x => x.IDSKUEmpresa == s.SKUEmpresaData.ID && x.IDSucursal == s.Sucursal.ID).FirstOrDefault();

                            // CantDisponibleTeorica is the value checked against zero at the
                            // origin, and it is passed as the line's stock. The warehouse,
                            // ordered, to-be-shipped and reserved quantities are passed on as
                            // separate values.
                            double stock = s.CantDisponibleTeorica;
                            double fisico = s.CantDeposito;
                            double cantPedida = s.CantPedida;
                            double cantARemitir = s.CantARemitir;
                            double cantReservada = s.CantReservada;

                            //si no quiero productos rojos(sin stock en la sucursal de origen)
                            if (!MostrarArtSinStockEnOrigen && stock <= 0 && s.Sucursal.ID == SucursalOrigen.ID)
                            {
                                SKUEmpresaDataSinStockEnOrigen.Add(s.SKUEmpresaData.ID);
                                Lineas.RemoveAll(x => x.SKU.ID == s.SKUEmpresaData.ID);
                            }
                            //si no los quiero y es el primero que ya no esté en la lista de los que no quiero
                            else if (!(!MostrarArtSinStockEnOrigen && SKUEmpresaDataSinStockEnOrigen.Contains(s.SKUEmpresaData.ID)))
                            {
                                Lineas.Add(new ReposicionClass(s.SKUEmpresaData, s.Sucursal, SucursalOrigen, stock, SKUsuc, 0, this, fisico, cantPedida, cantARemitir, cantReservada));
                            }
                        }

                        // LoadVentas runs the sales query on a worker thread and writes Ventas on
                        // the lines. The grid data source is set only the first time, because it
                        // keeps the same Lineas reference. Later batches only need ReloadData.
                        RaisePropertyChanged<ReposicionLocales>(this, x => x.Lineas);
                        await LoadVentas(idsSKUs);
                        
                        if (PvtGrid.DataSource == null)
                            PvtGrid.DataSource = Lineas;

                        PvtGrid.ReloadData();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Builds a fresh list of destination IDs with the origin ID appended. Stock, sales and SKU
        /// settings queries all use this list, so each query covers the origin's lines too.
        /// </summary>
        private List<long> GetIDSucursalesDestinioUnionSucursalOrigenList()
        {
            List<long> _SucursalesDestYOrigen = SucursalesDest.Select(x => x.ID).ToList();
            _SucursalesDestYOrigen.Add(SucursalOrigen.ID);
            return _SucursalesDestYOrigen;
        }

        /// <summary>
        /// Runs the unit-sales query for the given SKUs and all involved branches over
        /// FechaVentaDesde..FechaVentaHasta on a thread-pool task. The rows are keyed by (SKU,
        /// branch), and the loop then sets Ventas on every line in Lineas.
        /// </summary>
        private async Task LoadVentas(List<long> idsSKUs)
        {
            await Task.Run(() =>
            {
                // ToDictionary throws if the report returns two rows for the same SKU and branch
                // pair.
                var ventas = Facade.GetVentasPorArticulo(idsSKUs.Select(x => new SKUEmpresaSelectionData { ID = x }).ToList(),
                                        GetIDSucursalesDestinioUnionSucursalOrigenList(),
                                        FechaVentaDesde,
                                        FechaVentaHasta,
                                        CommonFacade.TipoReporteVentas.Unidades,
                                        _QueryHelper).ToDictionary(x => new Tuple<long, long>(x.IDSkuEmpresa, x.IDSucursal));

                foreach (ReposicionClass line in Lineas)
                {
                    RptVentasPorArticulo venta = null;
                    ventas.TryGetValue(new Tuple<long, long>(line.SKU.ID, line.Sucursal.ID), out venta);
                    // A line with no matching sales row gets 0 instead of keeping its previous
                    // value.
                    line.Ventas = venta == null ? 0 : venta.Unidades;
                }
            });
        }

        /// <summary>
        /// Reports whether Lineas already has a line for this SKU and branch, matching the branch
        /// by IDSucursal.
        /// </summary>
        private bool ContainsLinea(SKUEmpresaSelectionData skuEmpresaSel, Sucursal sucursal)
        {
            var optConLaLinea = Lineas.Where(x => x.SKU.ID == skuEmpresaSel.ID && x.Sucursal.IDSucursal == sucursal.IDSucursal)
                                .FirstOrDefault();
            return optConLaLinea!=null;

        }
        
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    Close(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Rebuilds the product-level pivot columns for the current product display mode, with or
        /// without product totals depending on the checkbox.
        /// </summary>
        private void chkTotalesProductosChecked(object sender, RoutedEventArgs e)
        {
            RotacionReposicionUtils.AddColumnsPivotMostrarProducto(PvtGrid, MostrarProducto.ToString(), ChkTotalesPorProducto.IsChecked.GetValueOrDefault());
        }
        
        /// <summary>
        /// Builds orders from every destination line with a positive Cantidad, as (SKU ID, branch
        /// ID, quantity) tuples. The facade creates the orders with the origin as the sending
        /// branch. Without lines the result is an empty list, and origin lines are never included.
        /// </summary>
        private List<PedidoSelectionData> GeneratePedidos() 
        {
            List<PedidoSelectionData> pedidos = new List<PedidoSelectionData>();

            if (Lineas != null && Lineas.Any())
            {
                List<Tuple<long, long, double>> lineas = Lineas.Where(l => l.Cantidad > 0 && 
                                                                           !(l.Sucursal.IDSucursal == this.SucursalOrigen.IDSucursal))
                    .Select(l => new Tuple<long, long, double>(l.SKU.ID, l.Sucursal.ID, l.Cantidad)).ToList();
                pedidos = Facade.CreatePedidosFromReposicionLocales(SucursalOrigen.GetEntityID(),
                                                                    lineas);

            }

            return pedidos;
        }



        /// <summary>
        /// Refuses to continue while any origin line has a negative Saldo. It then previews the
        /// generated orders, and if the user accepts it saves them, optionally as confirmed,
        /// reports the count and closes.
        /// </summary>
        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // Validacion de saldo de stock
                    bool saldosNegativos = Lineas.Any(x => x.IsSucursalOrigen && x.Saldo < 0);
                    if (saldosNegativos)
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, "Existen saldos negativos en la sucursal de origen", wait);
                        return;
                    }


                    List<PedidoSelectionData> pedidos = GeneratePedidos();
                    PreviewPedidosPopup popup = new PreviewPedidosPopup(this.App,
                                                                        pedidos, true);
                   
                    if(popup.ShowPopup(Application.Current.MainWindow, wait))
                    {
                        
                        if (pedidos == null)
                        {
                            // No tendria que llegar aquí
                            MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.ReposicionLocales_AcceptSinPedidos, wait);
                            return;
                        }

                        // ConfirmPedidos comes from the popup. Without it the orders keep whatever
                        // EstadoPedido the facade gave them.
                        if(popup.ConfirmPedidos)
                            pedidos.ForEach(ped => ped.EstadoPedido = EstadoPedido.Confirmado);

                        Facade.SavePedidos(pedidos);

                        MessageHandler.ShowInformationMessage(
                            ContainerWindow, String.Format(
                                Properties.Labels.ReposicionLocales_PedidosGenerados, 
                                pedidos.Count, 
                                EstadoPedido.Confirmado), 
                            wait);
                        // Clearing IsModified before Close makes PromptSave defer to the base
                        // class instead of asking about unsaved changes.
                        this.IsModified = false;
                        Close(wait);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Shows the orders that Accept would create without saving them. An empty result shows the
        /// no-orders error instead.
        /// </summary>
        private void BtnPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    List<PedidoSelectionData> pedidos = GeneratePedidos();
                    if(pedidos == null || pedidos.Count == 0)
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.ReposicionLocales_AcceptSinPedidos, wait);
                        return;
                    }
                    PreviewPedidosPopup popup = new PreviewPedidosPopup(this.App, pedidos, false);
                    popup.ShowPopup(Application.Current.MainWindow, wait);
                    
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Asks for a suggestion algorithm and its parameters, runs it over Lineas, and rebinds the
        /// grid. It needs at least one destination and one loaded line first.
        /// </summary>
        private void BtnReponer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {

                    if (!SucursalesDest.Any())
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.ReposicionLocales_EmptySucursalesDestino, wait);
                        return;
                    }

                    if (!Lineas.Any())
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.ReposicionLocales_EmptyProductos, wait);
                        return;
                    }

                    ReposicionLocalesPopup sugerir = new ReposicionLocalesPopup(SucursalesDest.ToList());
                    bool? dialog = sugerir.ShowWindowDialog(wait);
                    if (dialog == true)
                    {
                        // The new empty list replaces the previous run's record before the
                        // algorithm adds entries. Rollback then undoes only this run, and a popup
                        // with no Retorno leaves this empty list in place.
                        LastSugerencia = new List<SugerenciaRepo>();
                        if (sugerir.Retorno == null)
                            return;
                        switch (sugerir.Retorno.Algoritmo)
                        {
                            case ReposicionLocalesPopup.SugerenciaReposicion.AlgoritmoAbastecimiento.ALGORITMO_ABASTECIMIENTO_UTILIZAR_CONFIG_STOCK:
                                AlgoritmoAbastecimientoConfiguracionStock(sugerir.Retorno);
                                break;
                            case ReposicionLocalesPopup.SugerenciaReposicion.AlgoritmoAbastecimiento.ALGORITMO_ABASTECIMIENTO_ASEGURAR_DIAS_VENTA:
                                AlgoritmoAbastecimientoAsegurarDiasVenta(sugerir.Retorno);
                                break;
                            case ReposicionLocalesPopup.SugerenciaReposicion.AlgoritmoAbastecimiento.ALGORITMO_ABASTECIMIENTO_LLEVAR_PORCENTAJE_INDICADO_SUCURSAL:
                                AlgoritmoAbastecimientoLlevarPorcentajeSucursal(sugerir.Retorno);
                                break;
                        }

                        // The rollback button is enabled only when the run actually added
                        // something.
                        if (LastSugerencia != null && LastSugerencia.Count > 0)
                            BtnRollBackLastSugerncia.IsEnabled = true;
                        // The data source is set to null and then back to the same list to force
                        // the pivot to rebind, since the list reference itself never changes.
                        PvtGrid.DataSource = null;
                        PvtGrid.DataSource = Lineas;
                        PvtGrid.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Splits each origin line's positive balance among destinations by percentage, taken in
        /// Orden order. Each share is computed from the truncated starting total and capped at what
        /// is still unassigned. Example: Saldo 10.7 gives 10. With 50%, 30% and 30% the shares are
        /// 5, then 3, then min(3, 2) = 2, leaving 0.
        /// </summary>
        private void RepartirPtajeMax( List<ReposicionLocalesPopup.SucursalesPtajes> sucursalesPtajes)
        {
            foreach (ReposicionClass item in Lineas.Where(x => x.IsSucursalOrigen && x.Saldo > 0).ToList())
            {
                double aAsignar = Math.Truncate(item.Saldo);
                double total = aAsignar;
                foreach (ReposicionLocalesPopup.SucursalesPtajes ptajeData in sucursalesPtajes.Where(x => x.Ptaje > 0)
                                                                                               .OrderBy(x=>x.Orden))
                {
                    ReposicionClass itemSucDest = GetItem(item.SKU.ID, ptajeData.SucursalID);
                    if (itemSucDest == null)
                        continue;

                    // Lines link to their origin line only after SetItemOrigen, so it is called
                    // before the line's origin data is used.
                    if (itemSucDest.SucursalOrigenItem == null)
                        itemSucDest.SetItemOrigen();
                    
                    double aGenerarPedido = Math.Truncate(total * ptajeData.Ptaje / 100);
                    if (aGenerarPedido >= aAsignar)
                        aGenerarPedido = aAsignar;
                    aAsignar -= aGenerarPedido;

                    itemSucDest.Cantidad += aGenerarPedido;
                    LastSugerencia.Add(new SugerenciaRepo()
                    {
                        IDSKU = itemSucDest.SKU.ID,
                        Cantidad = aGenerarPedido,
                        IDSucursal = ptajeData.SucursalID
                    });
                }
            }
        }
        
        /// <summary>
        /// Adds one unit at a time to each destination line whose Saldo is below its stock maximum
        /// times the curve quantity for its size, going through destinations in list order. Full
        /// passes repeat until a pass changes nothing. Example: maximum 2 with curve quantity 3
        /// gives a ceiling of 6.
        /// </summary>
        private void RepartirStockEQ()
        {
            //El saldo de SucOrigen es mayor a 0
            //El saldo final en SucDest (Saldo + Qty [Reservas]) es menor que el stock max [Min/Max]
            //Si está vacía (Saldo final en SucDest = 0) me aseuro dejar al menos una unidad
            while (true)
            {
                bool huboAlgunCambio = false;
                foreach (Sucursal suc in SucursalesDest)
                {
                    foreach (ReposicionClass item in Lineas.Where(x => x.Sucursal.ID == suc.ID).ToList())
                    {
                        if (item.SucursalOrigenItem == null)
                            item.SetItemOrigen();

                        if (item.SucursalOrigenItem.Saldo <= 0)
                            continue;

                        // Lines without per-branch settings, without a curve for the product or
                        // without that size in the curve are skipped.
                        if (item.SKUSucursal == null)
                            continue;

                        //Busco la Curva de Talles del producto que quiero modificar
                        CurvaTalles curva = CurvasTalles.Where(x => x.Productos.Select(p => p.ID).Contains(item.SKU.IDProducto)).FirstOrDefault();
                        if (curva == null)
                            continue;

                        //Obtengo los items de la curva otbenida en el paso anterior
                        CurvaTallesItem itemCurva = curva.Items.Where(x => x.IDTalle == item.SKU.IDTalle).FirstOrDefault();
                        if (itemCurva == null)
                            continue;

                        if (item.SucursalOrigenItem.Saldo <= 0)
                        {
                            continue;
                        }
                        double stockMaxSit = item.SKUSucursal.StockMaximo.GetValueOrDefault() *
                                             itemCurva.Cantidad;

                        if (item.Saldo < stockMaxSit)
                        {
                            // An existing entry for this SKU and branch is reused and its quantity
                            // increased. A new entry starts at 0 before the increment.
                            SugerenciaRepo sug = LastSugerencia.Where(x => x.IDSKU == item.SKU.ID && x.IDSucursal == item.Sucursal.ID).FirstOrDefault();
                            if (sug == null)
                            {
                                sug = new SugerenciaRepo()
                                {
                                    IDSKU = item.SKU.ID,
                                    Cantidad = 0,
                                    IDSucursal = suc.ID
                                };
                            }
                            item.Cantidad += 1;
                            sug.Cantidad++;
                            LastSugerencia.Add(sug);
                            huboAlgunCambio = true;
                        }
                    }
                }
                if (!huboAlgunCambio)
                    return;
            }
        }

        /// <summary>
        /// In one pass, tops each destination line up to its stock maximum times the curve quantity
        /// for its size, limited by the origin line's Saldo. The Saldo test decides whether to act,
        /// and the amount is computed from Stock. Example: ceiling 6 and Stock 2 give 4, and origin
        /// Saldo 3 lowers it to 3.
        /// </summary>
        private void LlevarStockMaximo()
        {
            foreach (Sucursal suc in SucursalesDest)
            {
                foreach (ReposicionClass item in Lineas.Where(x => x.Sucursal.ID == suc.ID).ToList())
                {
                    if (item.SucursalOrigenItem == null)
                        item.SetItemOrigen();

                    if (item.SucursalOrigenItem.Saldo <= 0)
                        continue;

                    if (item.SKUSucursal == null)
                        continue;

                    //Busco la Curva de Talles del producto que quiero modificar
                    CurvaTalles curva = CurvasTalles.Where(x => x.Productos.Select(p => p.ID).Contains(item.SKU.IDProducto)).FirstOrDefault();
                    if (curva == null)
                        continue;

                    //Obtengo los items de la curva otbenida en el paso anterior
                    CurvaTallesItem itemCurva = curva.Items.Where(x => x.IDTalle == item.SKU.IDTalle).FirstOrDefault();
                    if (itemCurva == null)
                        continue;

                    double stockMaxSit = item.SKUSucursal.StockMaximo.GetValueOrDefault() * 
                                         itemCurva.Cantidad;


                    if (item.Saldo < stockMaxSit)
                    {
                        double cantidadNecesaria = stockMaxSit - item.Stock;
                        if (cantidadNecesaria <= 0)
                            continue;
                        if (cantidadNecesaria > item.SucursalOrigenItem.Saldo)
                            cantidadNecesaria = item.SucursalOrigenItem.Saldo;
                        item.Cantidad += cantidadNecesaria;
                        LastSugerencia.Add(new SugerenciaRepo()
                        {
                            IDSKU = item.SKU.ID,
                            Cantidad = cantidadNecesaria,
                            IDSucursal = suc.ID
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The up and down buttons move the destination in the row's Tag by one place. That order
        /// sets pivot column order and the fill order of the "in order" algorithms.
        /// </summary>
        private void RowUpButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MoveSucursal(-1, sender);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void RowDownButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MoveSucursal(+1, sender);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Removes the destination in the row's Tag from the list. Lines already loaded for that
        /// branch stay in Lineas.
        /// </summary>
        private void RowDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Sucursal sucursal = (sender as FrameworkElement).Tag as Sucursal;
                this.SucursalesDest.Remove(sucursal);
                RaisePropertyChanged<ReposicionLocales>(this, x => x.SucursalesDest);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Removes the branch and reinserts it at its old index plus i, clamped to 0..Count.
        /// Example: with 3 branches, moving the last one down removes it (Count 2) and computes 3,
        /// which is clamped to 2, so it stays last. Moving the first one up stays at 0.
        /// </summary>
        private void MoveSucursal(int i, object sender)
        {
            if (SucursalesDest.Count <= 1)
                return;

            Sucursal suc = (sender as FrameworkElement).Tag as Sucursal;

            int index = SucursalesDest.IndexOf(suc);

            SucursalesDest.Remove(suc);
            int newIndex = index + i;
            if (newIndex < 0) newIndex = 0;
            if (newIndex >= SucursalesDest.Count) newIndex = SucursalesDest.Count;
            SucursalesDest.Insert(newIndex, suc);
            RaisePropertyChanged<ReposicionLocales>(this, x => x.SucursalesDest);
        }

        /// <summary>
        /// Adds picked branches to the destinations in PrioridadRepo order, after the ones already
        /// listed. The current origin and branches already present are skipped.
        /// </summary>
        private void BtnSelectSucursales_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    SucursalSelection sel = SingletonEntitySelectionWindow<Sucursal, SucursalSelection>.GetMulti(App, wait);

                    if (sel.ShowPopup(ContainerWindow, wait))
                    {
                        // The picked items are matched back to the Sucursales list, so the same
                        // Sucursal instances are added. This lets Remove and Contains find them.
                        var sucSeleccionadas = Sucursales.Where(x => sel.SelectedItemsList.Select(y => y.ID).Contains(x.ID))
                                                         .OrderBy(x => x.PrioridadRepo)
                                                         .ToList();

                        sucSeleccionadas.Remove(SucursalOrigen);

                        foreach (Sucursal s in sucSeleccionadas)
                        {
                            if (!SucursalesDest.Contains(s))
                                SucursalesDest.Add(s);
                        }
                        RaisePropertyChanged<ReposicionLocales>(this, x => x.SucursalesDest);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Sets Cantidad to 0 on every destination line of each SKU that has an origin line, which
        /// clears both manual edits and suggestions. It then rebinds the grid and drops the
        /// suggestion record, so the rollback handler has nothing to undo.
        /// </summary>
        private void ResetData()
        {
            foreach (ReposicionClass item in Lineas.Where(x => x.IsSucursalOrigen))
            {
                foreach (Sucursal suc in SucursalesDest)
                {
                    ReposicionClass sucDestItem = GetReposicionClassFromSucursal(item, suc.ID);
                    if (sucDestItem == null)
                        continue;
                    sucDestItem.Cantidad = 0;
                }
            }



            PvtGrid.DataSource = null;
            PvtGrid.DataSource = Lineas;
            PvtGrid.RefreshData();
            LastSugerencia = null;
        }

        /// <summary>
        /// Subtracts each recorded suggestion from its line, but only when that line's Cantidad is
        /// still positive. Disabling the button stops the same record from being subtracted a
        /// second time through it.
        /// </summary>
        private void ResetLastSugerencia()
        {
            if (LastSugerencia == null)
                return;
            this.BtnRollBackLastSugerncia.IsEnabled = false;
            foreach (SugerenciaRepo repo in LastSugerencia)
            {
                ReposicionClass item = GetItem(repo.IDSKU, repo.IDSucursal);
                if (item != null && item.Cantidad > 0)
                    item.Cantidad -= repo.Cantidad;
            }
            PvtGrid.DataSource = null;
            PvtGrid.DataSource = Lineas;
            PvtGrid.RefreshData();
        }

        /// <summary>
        /// Looks up the line for a SKU and branch. When none exists it breaks into an attached
        /// debugger and otherwise returns null, so every caller has to check for null.
        /// </summary>
        internal ReposicionClass GetItem(SKUEmpresaSelectionData sku, Sucursal sucursal)
        {
            return GetItem(sku.ID, sucursal.ID);
        }

        internal ReposicionClass GetItem(long idSku, long IDSucursal)
        {
            ReposicionClass item = Lineas.Where(x => x.SKU.ID == idSku && x.Sucursal.IDSucursal == IDSucursal).FirstOrDefault();
            if (item == null && Debugger.IsAttached)
                Debugger.Break();

            return item;
        }

        /// <summary>
        /// Writes the edited value back to the underlying lines. With a multi-cell selection it
        /// writes to every selected cell, otherwise only to the sender's cell. It runs only after a
        /// real keystroke edit, and when anything changed it reloads the grid, refreshes the row
        /// summary and returns focus to the editor.
        /// </summary>
        void UpdateCells(TextEdit sender, WaitCursorHelper wait)
        {
            if (!_FocusedCellEdited)
                return;

            if (sender == null)
                throw new ErrorDeProgramacionException("No se puede pasar el sender = null a UpdateCellCantidad");

            // Resets the wait cursor that the caller's WaitCursor() turned on.
            WaitCursorHelper.ResetCursor(this);
            bool modified = false;
            int row = 0;
            if (PvtGrid.MultiSelection.SelectedCells.Any())
            {
                foreach (Point pt in PvtGrid.MultiSelection.SelectedCells)
                {
                    if (UpdateCell(pt.X, pt.Y, sender))
                        modified = true;

                    row = pt.Y;
                }
            }
            else
            {
                DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem item = sender.DataContext as DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem;

                if (item != null)
                {
                    if (UpdateCell(item.ColumnIndex, item.RowIndex, sender))
                        modified = true;

                    row = item.RowIndex;
                }
            }
            if (modified)
            {
                PvtGrid.ReloadData();

                ActualizarResumenFilaSeleccionada();
                ((UIElement)sender).Focus();
            }
        }

        /// <summary>
        /// Queued by TextEdit_KeyUp at ApplicationIdle. It searches the editors in the pivot's
        /// visual tree for the next editable cell to the right in the focused row. Past the last
        /// one, it wraps to column cantidadColumnasActivas + 1 of the next row, and only cells
        /// whose editors exist in the visual tree can be found.
        /// </summary>
        private void ActivateNextEditableCell(object sender, KeyEventArgs e)
        {
            

            int fila = PvtGrid.FocusedCell.Y;
            int columna = PvtGrid.FocusedCell.X;

            // With Tab the search starts one column earlier, so the focused column itself counts
            // as a candidate.
            if (e.Key == Key.Tab)
                columna -= 1;


            var items = DevExpress.Mvvm.UI.LayoutTreeHelper.GetVisualChildren(PvtGrid)
                .OfType<TextEdit>().Where(te => te.DataContext is DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem);

            var sameRow = items.Where(te => ((DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)te.DataContext).RowIndex == fila);

            TextEdit sigCelda = sameRow
                .Where(te => ((DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)te.DataContext).ColumnIndex > columna)
                .OrderBy(te => ((DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)te.DataContext).ColumnIndex)
                .FirstOrDefault();

            if (sigCelda != null)
            {
                DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem item = (DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)sigCelda.DataContext;
                PvtGrid.FocusedCell = new Point(item.ColumnIndex, item.RowIndex);
                sigCelda.Focus();
            }
            else // última columna, vuelta a la primera de la fila siguiente
            {
                sigCelda = items.Where(te => ((DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)te.DataContext).RowIndex == fila + 1)
                    .Where(te => ((DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)te.DataContext).ColumnIndex == cantidadColumnasActivas + 1).FirstOrDefault();

                if (sigCelda != null)
                {
                    DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem item = (DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)sigCelda.DataContext;
                    PvtGrid.FocusedCell = new Point(item.ColumnIndex, item.RowIndex);
                    sigCelda.Focus();
                }
            }


        }

        /// <summary>
        /// Mirrors ActivateNextEditableCell going left. Candidates must lie strictly between
        /// cantidadColumnasActivas and the start column. If none is found, it wraps to the
        /// highest-indexed editor of the previous row.
        /// </summary>
        private void ActivatePreviousEditableCell(object sender, KeyEventArgs e)
        {
            int fila = PvtGrid.FocusedCell.Y;
            int columna = PvtGrid.FocusedCell.X;

            // With Shift+Tab the start moves one column right, so the focused column itself counts
            // as a candidate.
            if (e.Key == Key.Tab && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                columna += 1;

            // A start inside the leading non-editable columns becomes 0, which leaves no candidate
            // in this row and forces the wrap to the previous row.
            if (columna < cantidadColumnasActivas)
                columna = 0;


            var items = DevExpress.Mvvm.UI.LayoutTreeHelper.GetVisualChildren(PvtGrid)
                .OfType<TextEdit>().Where(te => te.DataContext is DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem);

            var sameRow = items.Where(te => ((DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)te.DataContext).RowIndex == fila);

            TextEdit sigCelda = sameRow
                .Where(te => ((DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)te.DataContext).ColumnIndex < columna &&
                             ((DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)te.DataContext).ColumnIndex > cantidadColumnasActivas)
                .OrderByDescending(te => ((DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)te.DataContext).ColumnIndex)
                .FirstOrDefault();

            if (sigCelda != null)
            {
                DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem item = (DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)sigCelda.DataContext;
                PvtGrid.FocusedCell = new Point(item.ColumnIndex, item.RowIndex);
                sigCelda.Focus();
            }
            else // primera columna, vuelta a la última de la fila anterior
            {
                sigCelda = items.Where(te => ((DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)te.DataContext).RowIndex == fila - 1)
                .OrderByDescending(te => ((DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)te.DataContext).ColumnIndex).FirstOrDefault();

                if (sigCelda != null)
                {
                    DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem item = (DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)sigCelda.DataContext;
                    PvtGrid.FocusedCell = new Point(item.ColumnIndex, item.RowIndex);
                    sigCelda.Focus();
                }
            }


        }

        /// <summary>
        /// Focuses the editor in the same column of the row above, or of the row below for
        /// ActivateCellBelow. Nothing happens when that editor is not in the visual tree.
        /// </summary>
        private void ActivateCellAbove(object sender, KeyEventArgs e)
        {
            int fila = PvtGrid.FocusedCell.Y;
            int columna = PvtGrid.FocusedCell.X;

            var items = DevExpress.Mvvm.UI.LayoutTreeHelper.GetVisualChildren(PvtGrid)
                .OfType<TextEdit>().Where(te => te.DataContext is DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem);

            var anteriorFila = items
                .Where(te => ((DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)te.DataContext).RowIndex == fila - 1);

            TextEdit aboveCell = anteriorFila
                .Where(te => ((DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)te.DataContext).ColumnIndex == columna)
                .FirstOrDefault();

            if (aboveCell != null)
            {
                PvtGrid.FocusedCell = new Point(columna, fila - 1);
                aboveCell.Focus();
            }
        }

        private void ActivateCellBelow(object sender, KeyEventArgs e)
        {
            int fila = PvtGrid.FocusedCell.Y;
            int columna = PvtGrid.FocusedCell.X;

            var items = DevExpress.Mvvm.UI.LayoutTreeHelper.GetVisualChildren(PvtGrid)
                .OfType<TextEdit>().Where(te => te.DataContext is DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem);

            var proxFila = items
                .Where(te => ((DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)te.DataContext).RowIndex == fila + 1);

            TextEdit belowCell = proxFila
                .Where(te => ((DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)te.DataContext).ColumnIndex == columna)
                .FirstOrDefault();

            if (belowCell != null)
            {
                PvtGrid.FocusedCell = new Point(columna, fila + 1);
                belowCell.Focus();
            }
        }

        /// <summary>
        /// Reads the column's branch and origin flag and the row's SKU from the pivot, then sets
        /// the line's Cantidad from the editor value. It writes only to destination columns and
        /// returns true only when the value actually changed. A column without an origin flag value
        /// is ignored.
        /// </summary>
        private bool UpdateCell(int columnIndex, int rowIndex, TextEdit sender)
        {
            Sucursal sucursal = PvtGrid.GetFieldValue(FieldSucursal, columnIndex) as Sucursal;
            bool? sucursalOrigen = (bool?)PvtGrid.GetFieldValue(FieldSucOrg, columnIndex);


            if (!sucursalOrigen.HasValue)
                return false;

            SKUEmpresaSelectionData sku = PvtGrid.GetFieldValue(PvtGrid.Fields.Where(x => x.Name.Equals("FieldSKU")).FirstOrDefault(), rowIndex) as SKUEmpresaSelectionData;
            double cant = Convert.ToDouble(sender.EditValue);
            if (sku != null && sucursal != null && !sucursalOrigen.Value)
            {
                ReposicionClass item = GetItem(sku, sucursal);
                if (cant != item.Cantidad)
                {
                    item.Cantidad = cant;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Makes a click focus the pivot cell under the editor and clears the edit flag. It
        /// forwards a copy of the mouse-down as MouseDownEvent to the enclosing ScrollableAreaCell,
        /// so the grid's own cell handling sees the click.
        /// </summary>
        private void TextEdit_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                TextEdit txt = sender as TextEdit;

                // Failures while walking the editor's template are swallowed here. The focus call
                // below is still queued.
                try
                {
                    if (txt != null)
                    {
                        DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem item = txt.DataContext as DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem;

                        if (item != null)
                        {
                            PvtGrid.FocusedCell = new Point(item.ColumnIndex, item.RowIndex);
                        }

                    }

                    _FocusedCellEdited = false;

                    FrameworkElement element = (FrameworkElement)((FrameworkElement)txt).TemplatedParent;
                    if (element == null || element.Parent == null)
                        return;

                    DevExpress.Xpf.PivotGrid.Internal.ScrollableAreaCell sac = ((FrameworkElement)element.Parent).TemplatedParent as DevExpress.Xpf.PivotGrid.Internal.ScrollableAreaCell;

                    MouseButtonEventArgs newEventArgs = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton);
                    newEventArgs.RoutedEvent = Mouse.MouseDownEvent;
                    sac.RaiseEvent(newEventArgs);

                }
                catch
                {
                }

                // Focus is requested at Background priority, so it runs after the grid has
                // finished handling the click.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    txt.Focus();
                }));

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        /// <summary>
        /// Selecting all the text on focus makes typing replace the current quantity.
        /// </summary>
        private void TextEdit_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                ((TextEdit)sender).SelectAll();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        /// <summary>
        /// Leaving a cell commits its edit. Keyboard navigation relies on this, because moving
        /// focus to another cell triggers it.
        /// </summary>
        private void TextEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    UpdateCells(sender as TextEdit, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Marking the spin event handled stops the editor from changing the quantity by spinning.
        /// </summary>
        private void TextEdit_Spin(object sender, SpinEventArgs e)
        {
            try
            {
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        /// <summary>
        /// Return commits at once, and other keys except Tab mark the cell as edited, including
        /// arrow keys. Return, Tab and Right move to the next editable cell, Shift+Tab and Left to
        /// the previous one, Up and Down vertically. Each move validates the editor first and is
        /// queued at ApplicationIdle, after the key has been fully processed.
        /// </summary>
        private void TextEdit_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (e.Key == Key.Return)
                        UpdateCells(sender as TextEdit, wait);
                    else if(e.Key != Key.Tab)
                        _FocusedCellEdited = true;

                    if ((e.Key == Key.Return || (e.Key == Key.Tab && (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)) ||
                                                  e.Key == Key.Right)
                    {
                        (sender as TextEdit).DoValidate();
                        this.Dispatcher.BeginInvoke(new Action<object, KeyEventArgs>(ActivateNextEditableCell), System.Windows.Threading.DispatcherPriority.ApplicationIdle, sender, e);
                    }

                    if ((e.Key == Key.Tab && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) ||
                        e.Key == Key.Left)
                    {
                        (sender as TextEdit).DoValidate();
                        this.Dispatcher.BeginInvoke(new Action<object, KeyEventArgs>(ActivatePreviousEditableCell), System.Windows.Threading.DispatcherPriority.ApplicationIdle, sender, e);
                    }

                    if (e.Key == Key.Up)
                    {
                        (sender as TextEdit).DoValidate();
                        this.Dispatcher.BeginInvoke(new Action<object, KeyEventArgs>(ActivateCellAbove), System.Windows.Threading.DispatcherPriority.ApplicationIdle, sender, e);
                    }

                    if (e.Key == Key.Down)
                    {
                        (sender as TextEdit).DoValidate();
                        this.Dispatcher.BeginInvoke(new Action<object, KeyEventArgs>(ActivateCellBelow), System.Windows.Threading.DispatcherPriority.ApplicationIdle, sender, e);
                    }


                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #region Events

        /// <summary>
        /// Replaces the pivot's ordering for two fields. Branch columns put the origin first and
        /// then follow SucursalesDest order, and SKU rows sort by colour text and then by size
        /// through AllTalles. ActualizarResumenFilaSeleccionada relies on the origin columns coming
        /// first.
        /// </summary>
        private void PvtGrid_CustomFieldSort(object sender, PivotCustomFieldSortEventArgs e)
        {
            try
            {
                if (e.Field == FieldSucursal)
                {
                    Sucursal suc1 = e.Value1 as Sucursal;
                    Sucursal suc2 = e.Value2 as Sucursal;
                    if (suc1.IDSucursal == suc2.IDSucursal)
                    {
                        e.Result = 0;
                        e.Handled = true;
                    }
                    else if (suc1.IDSucursal == SucursalOrigen.IDSucursal)
                    {
                        e.Result = -1;
                        e.Handled = true;
                    }
                    else if (suc2.IDSucursal == SucursalOrigen.IDSucursal)
                    {
                        e.Result = 1;
                        e.Handled = true;
                    }
                    else
                    {
                        // A branch not in SucursalesDest gets IndexOf -1 and sorts before every
                        // listed destination.
                        int index1 = SucursalesDest.IndexOf(suc1);
                        int index2 = SucursalesDest.IndexOf(suc2);
                        e.Result = index1.CompareTo(index2);
                        e.Handled = true;
                    }
                }
                if (e.Field.Name == "FieldSKU")
                {

                    // When either value is null the handler returns without setting Handled, so
                    // the pivot's default order applies.
                    if (e.Value1 == null || e.Value2 == null)
                        return;
                    e.Handled = true;

                    string value1 = e.GetListSourceColumnValue(e.ListSourceRowIndex1, "SKU.Color")?.ToString() ?? "";
                    string value2 = e.GetListSourceColumnValue(e.ListSourceRowIndex2, "SKU.Color")?.ToString() ?? "";

                    int result = value1.CompareTo(value2);

                    if (result == 0)
                    {
                        // Equal colours fall back to size order. A missing size ID leaves Handled
                        // true with the default Result.
                        object objectIDTalle1 = e.GetListSourceColumnValue(e.ListSourceRowIndex1, "SKU.IDTalle");
                        object objectIDTalle2 = e.GetListSourceColumnValue(e.ListSourceRowIndex2, "SKU.IDTalle");
                        if (objectIDTalle1 == null || objectIDTalle2 == null)
                            return;
                        Talle t1 = AllTalles[(long)objectIDTalle1];
                        Talle t2 = AllTalles[(long)objectIDTalle2];

                        e.Result = t1.CompareTo(t2);

                    }
                    else
                        e.Result = result;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Sets header text. The Cantidad data field reads as send at the origin and receive at
        /// destinations, the SKU field follows the MostrarSKU mode, and the origin-flag field shows
        /// a label only for the origin.
        /// </summary>
        private void PvtGrid_FieldValueDisplayText(object sender, PivotFieldDisplayTextEventArgs e)
        {
            try
            {
                if (e.Field != null)
                {
                    if (e.FieldIndex >= 0 && e.Field == FieldCantidad)
                    {
                        bool sucOrg = ((bool?)e.GetFieldValue(FieldSucOrg, e.FieldIndex)).GetValueOrDefault();
                        if (sucOrg)
                            e.DisplayText = Properties.Labels.ReposicionLocales_Enviar;
                        else
                            e.DisplayText = Properties.Labels.ReposicionLocales_Recibir;
                    }
                    else if (e.Field != null && e.Field == PvtGrid.Fields.Where(x => x.Name.Equals("FieldSKU")).FirstOrDefault())
                    {
                        SKUEmpresaSelectionData sku = e.Value as SKUEmpresaSelectionData;
                        if (sku == null) return;
                        if (this.MostrarSKU.Equals(MostrarSKURotStock.PorCodigoSku))
                        {
                            e.DisplayText = sku.CodigoInterno + " ";
                        }
                        else if (this.MostrarSKU.Equals(MostrarSKURotStock.PorNombreSku))
                        {
                            // Quality codes "0" and "P" show the name without quality. When the
                            // chosen name is empty, the display falls back to the internal code
                            // with a trailing space, like the code mode.
                            if(sku.CalidadCod == "0" || sku.CalidadCod=="P")
                                e.DisplayText =  sku.NombreSinCalidad;
                            else
                                e.DisplayText = sku.Nombre;

                            if (e.DisplayText.IsNullOrEmpty())
                                e.DisplayText = sku.CodigoInterno + " ";
                        }
                        else if (this.MostrarSKU.Equals(MostrarSKURotStock.PorTalleColor))
                        {
                            e.DisplayText = sku.CodigoInternoTalleYColor;
                        }
                    }
                    else if (e.FieldIndex >= 0 && e.Field == FieldSucOrg)
                    {
                        bool sucOrg = ((bool?)e.GetFieldValue(FieldSucOrg, e.FieldIndex)).GetValueOrDefault();
                        if (sucOrg)
                            e.DisplayText = Properties.Labels.ReposicionLocales_SucursalOrigenValue;
                        else
                            e.DisplayText = "";
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Supplies values for unbound pivot fields from each row's SKU object, which is read
        /// through the FieldSKU field's binding. String fields are matched by name, and FieldSKU
        /// gets the SKU object itself so display and sort handlers can use it.
        /// </summary>
        private void PvtGrid_CustomUnboundFieldData(object sender, PivotCustomFieldDataEventArgs e)
        {
            try
            {
                PivotGridField fieldSku = PvtGrid.Fields
                                   .Where(x => x.Name.Equals("FieldSKU")).ToList().FirstOrDefault();
                if (fieldSku == null)
                    return;
                SKUEmpresaSelectionData sku = e.GetListSourceColumnValue(fieldSku.FieldName) as SKUEmpresaSelectionData;
                if (e.Field.UnboundType == DevExpress.Xpf.PivotGrid.FieldUnboundColumnType.String)
                {
                    // Single throws unless exactly one unit of management has the SKU's
                    // IDUnidadGestion. The exception handler catches it and the cell stays empty.
                    if (e.Field.Name == "Field_UnidadGestion") e.Value = _Unidades.Single(x => x.ID == sku.IDUnidadGestion).Nombre;
                    else if (e.Field.Name.StartsWith("Field_Cat_"))
                    {
                        // Category fields carry their CategoriaProducto in Tag. A SKU without a
                        // value for that category leaves the cell empty.
                        TuplaCategoriaValor valorCat = sku.GetValorCategoria((e.Field.Tag as CategoriaProducto).ID);
                        if (valorCat != null)
                            e.Value = valorCat.Valor;
                    }

                    else if (e.Field.Name == "Field_Talle")
                    {
                        e.Value = sku.Talle;
                    }
                    else if (e.Field.Name == "Field_Temporada")
                    {
                        e.Value = sku.TemporadaNombre;
                    }

                    else if (e.Field.Name == "Field_Calidad") e.Value = sku.Calidad;
                    else if (e.Field.Name == "Field_MostrarProducto_Codigo") e.Value = sku.ProductoCodigo;
                    else if (e.Field.Name == "Field_MostrarProducto_Nombre") e.Value = sku.Producto;
                    else if (e.Field.Name == "Field_MostrarProducto_CodigoYNombre") e.Value = sku.CodigoYNombreProducto;
                }

                if (e.Field.Name == "FieldSKU")
                    e.Value = sku;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void PvtGrid_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
       
        #endregion


        #region Algoritmos

        /// <summary>
        /// Suggests quantities from each destination's stock maximum, which GetStockMaximoSKU
        /// computes. The "in order" form fills destinations one by one in list order. The equitable
        /// form collects every destination's shortfall and splits the origin stock with
        /// RepartirEquitativamente.
        /// </summary>
        private void AlgoritmoAbastecimientoConfiguracionStock(ReposicionLocalesPopup.SugerenciaReposicion sugerencia)
        {
            if (sugerencia.Forma == ReposicionLocalesPopup.SugerenciaReposicion.FormaAbastecer.FORMA_ABASTECER_LLEVAR_MAXIMO_EN_ORDEN)
            {

                // With UtilizarStockDisponibleOrigen the origin's truncated Saldo limits what is
                // sent, and only lines with positive Saldo are used. Without it, every origin line
                // is used and each shortfall is filled in full.
                foreach (ReposicionClass item in Lineas.Where(x => x.IsSucursalOrigen && 
                                                (!sugerencia.UtilizarStockDisponibleOrigen || x.Saldo > 0)).ToList())
                {
                    double aAsignar = Math.Truncate(item.Saldo);
                    foreach (Sucursal suc in SucursalesDest)
                    {
                        ReposicionClass itemSucDest = GetItem(item.SKU.ID, suc.ID);
                        if (itemSucDest == null)
                            continue;

                        if (itemSucDest.SucursalOrigenItem == null)
                            itemSucDest.SetItemOrigen();
                        double stockMaxSit = GetStockMaximoSKU(itemSucDest);
                        if (stockMaxSit == 0)
                            continue;
                        // Example: truncated Saldo 10. Destination A with maximum 6 and Saldo 1
                        // needs 5, leaving 5. Destination B with maximum 8 and Saldo 2 needs 6,
                        // which is capped to 5, leaving 0, so the loop breaks before any later
                        // destination.
                        double aGenerarPedido = Math.Truncate(stockMaxSit) - itemSucDest.Saldo;
                        if (aGenerarPedido <= 0)
                            continue;
                        //Si el origen no tiene suficiente stock
                        if (aGenerarPedido >= aAsignar && sugerencia.UtilizarStockDisponibleOrigen)
                            aGenerarPedido = aAsignar;
                        aAsignar -= aGenerarPedido;

                        itemSucDest.Cantidad += aGenerarPedido;
                        LastSugerencia.Add(new SugerenciaRepo()
                        {
                            IDSKU = itemSucDest.SKU.ID,
                            Cantidad = aGenerarPedido,
                            IDSucursal = suc.ID
                        });
                        if (sugerencia.UtilizarStockDisponibleOrigen && aAsignar == 0)
                        {
                            break;
                        }
                    }
                }
            }

            else if (sugerencia.Forma == ReposicionLocalesPopup.SugerenciaReposicion.FormaAbastecer.FORMA_ABASTECER_REPARTIR_EQUITATIVAMENTE)
            {
                foreach (ReposicionClass item in Lineas.Where(x => x.IsSucursalOrigen && (!sugerencia.UtilizarStockDisponibleOrigen || x.Saldo > 0))
                                                        .ToList())
                {
                    double aAsignar = Math.Truncate(item.Saldo);
                    List<PedidoSucursal> sucHay = new List<PedidoSucursal>();
                    foreach (Sucursal suc in SucursalesDest)
                    {
                        ReposicionClass itemDestino = GetItem(item.SKU.ID, suc.ID);
                        if (itemDestino == null)
                            continue;

                        if (itemDestino.SucursalOrigenItem == null)
                            itemDestino.SetItemOrigen();
                        double stockMaxSit = GetStockMaximoSKU(itemDestino);
                        // A stock maximum of 0 means no settings, curve or size entry, so the
                        // destination is skipped instead of being filled to zero.
                        if (stockMaxSit == 0)
                            continue;
                        double aGenerarPedido = Math.Truncate(stockMaxSit) - itemDestino.Saldo;
                        if (aGenerarPedido <= 0)
                            continue;
                        // Each shortfall is first capped at the whole truncated Saldo.
                        // RepartirEquitativamente then splits that Saldo when the combined
                        // shortfalls exceed it.
                        if (aGenerarPedido >= aAsignar && sugerencia.UtilizarStockDisponibleOrigen)
                            aGenerarPedido = aAsignar;
                        if (!sugerencia.UtilizarStockDisponibleOrigen)
                        {
                            itemDestino.Cantidad += aGenerarPedido;
                            LastSugerencia.Add(new SugerenciaRepo()
                            {
                                IDSKU = itemDestino.SKU.ID,
                                Cantidad = aGenerarPedido,
                                IDSucursal = suc.ID
                            });
                        }
                        else
                        {
                            sucHay.Add(new PedidoSucursal()
                            {
                                item = itemDestino,
                                CantidadPedida = aGenerarPedido,
                                IDSucursal = suc.ID
                            });
                        }

                    }
                    if (sucHay.Any())
                        RepartirEquitativamente(item.SKU.ID, aAsignar, sucHay);
                }
            }
        }

        /// <summary>
        /// Suggests enough to cover a number of days of each destination's average daily sales in
        /// the chosen period, minus its current Saldo. The origin's available amount comes from
        /// LoadCantidadTotalEnOrigen, which can hold back a reserve of origin sales days. The "in
        /// order" form fills destinations in list order, and the equitable form collects needs for
        /// RepartirEquitativamente.
        /// </summary>
        private void AlgoritmoAbastecimientoAsegurarDiasVenta(ReposicionLocalesPopup.SugerenciaReposicion sugerencia)
        {
            if (sugerencia.AbastecimientoDiasVenta == null)
            {
                throw new ErrorDeProgramacionException(
                    $"No se cargaron los valores para el algoritmo: " +
                    $"{ReposicionLocalesPopup.SugerenciaReposicion.AlgoritmoAbastecimiento.ALGORITMO_ABASTECIMIENTO_ASEGURAR_DIAS_VENTA}");
            }
            // Unit sales per SKU and branch for the algorithm's own period, which is separate from
            // the window's sale dates.
            Dictionary<long, Dictionary<long, double>> VentaSKUPorSucursal = GetVentaSKUPorSucursal(
                                                      sugerencia.AbastecimientoDiasVenta.FechaDesde,
                                                      sugerencia.AbastecimientoDiasVenta.FechaHasta);

            if (sugerencia.Forma == ReposicionLocalesPopup.SugerenciaReposicion.FormaAbastecer.FORMA_ABASTECER_LLEVAR_MAXIMO_EN_ORDEN)
            {

                foreach (ReposicionClass itemOrigen in Lineas.Where(x => x.IsSucursalOrigen &&
                                                                         (!sugerencia.UtilizarStockDisponibleOrigen || x.Saldo > 0))
                                                             .ToList())
                {
                    int CantidadDiasVentaCalculo = (sugerencia.AbastecimientoDiasVenta.FechaHasta.Subtract(sugerencia.AbastecimientoDiasVenta.FechaDesde)).Days;
                    double cantidadDisponibleOrigen = LoadCantidadTotalEnOrigen(itemOrigen, sugerencia, VentaSKUPorSucursal);

                    if (sugerencia.UtilizarStockDisponibleOrigen && cantidadDisponibleOrigen <= 0)
                        continue;
                    foreach (Sucursal suc in SucursalesDest)
                    {

                        ReposicionClass itemSucursalDest = GetItem(itemOrigen.SKU.ID, suc.ID);
                        if (itemSucursalDest == null)
                            continue;

                        if (itemSucursalDest.SucursalOrigenItem == null)
                            itemSucursalDest.SetItemOrigen();
                        // The Ptaje value of the branch's SucursalesDias entry is the number of
                        // days to cover, and a destination without an entry raises an error.
                        ReposicionLocalesPopup.SucursalesPtajes SucDias = sugerencia.AbastecimientoDiasVenta.SucursalesDias
                                                                                    .Where(x => x.SucursalID == suc.ID)
                                                                                    .FirstOrDefault();
                        if (SucDias == null)
                            throw new ErrorDeProgramacionException(
                                $"No se cargaron los Días de Venta a Asegurar para la Sucursal: {suc.Nombre}");

                        double vtsDiasSuc = SucDias.Ptaje;

                        Dictionary<long, double> VentasSucOrigen = null;
                        VentaSKUPorSucursal.TryGetValue(itemOrigen.SKU.ID, out VentasSucOrigen);
                        if (VentasSucOrigen == null)
                            continue;

                        // A destination with no sales in the period gets nothing.
                        double VentasSucSKU = 0;
                        VentasSucOrigen.TryGetValue(suc.ID, out VentasSucSKU);
                        if (VentasSucSKU == 0)
                            continue;

                        // Example: 60 units sold over 30 days, 15 days to cover and Saldo 10 give
                        // 60 / 30 * 15 - 10 = 20. Banker's rounding makes 2.5 become 2 and 3.5
                        // become 4.
                        double aGenerarPedido = Math.Round((VentasSucSKU / CantidadDiasVentaCalculo) * vtsDiasSuc - itemSucursalDest.Saldo, 0, MidpointRounding.ToEven);
                        if (aGenerarPedido <= 0)
                            continue;

                        if (sugerencia.UtilizarStockDisponibleOrigen && aGenerarPedido >= cantidadDisponibleOrigen)
                            aGenerarPedido = cantidadDisponibleOrigen;
                        cantidadDisponibleOrigen -= aGenerarPedido;

                        itemSucursalDest.Cantidad += aGenerarPedido;
                        LastSugerencia.Add(new SugerenciaRepo()
                        {
                            IDSKU = itemSucursalDest.SKU.ID,
                            Cantidad = aGenerarPedido,
                            IDSucursal = suc.ID
                        });
                        if (sugerencia.UtilizarStockDisponibleOrigen && cantidadDisponibleOrigen == 0)
                        {
                            break;
                        }
                    }
                }
            }

            else if (sugerencia.Forma == ReposicionLocalesPopup.SugerenciaReposicion.FormaAbastecer.FORMA_ABASTECER_REPARTIR_EQUITATIVAMENTE)
            {
                // This form uses only origin lines with positive Saldo, whatever
                // UtilizarStockDisponibleOrigen says.
                foreach (ReposicionClass itemOrigen in Lineas.Where(x => x.IsSucursalOrigen && x.Saldo > 0)
                                                             .ToList())
                {
                    int CantidadDiasVentaCalculo = (sugerencia.AbastecimientoDiasVenta.FechaHasta.Subtract(sugerencia.AbastecimientoDiasVenta.FechaDesde)).Days;
                    double cantidadDisponibleOrigen = LoadCantidadTotalEnOrigen(itemOrigen, sugerencia, VentaSKUPorSucursal);

                    if (sugerencia.UtilizarStockDisponibleOrigen && cantidadDisponibleOrigen <= 0)
                        continue;
                    List<PedidoSucursal> sucHay = new List<PedidoSucursal>();
                    foreach (Sucursal suc in SucursalesDest)
                    {
                        ReposicionClass itemDestino = GetItem(itemOrigen.SKU.ID, suc.ID);
                        if (itemDestino == null)
                            continue;

                        if (itemDestino.SucursalOrigenItem == null)
                            itemDestino.SetItemOrigen();

                        ReposicionLocalesPopup.SucursalesPtajes SucDias = sugerencia.AbastecimientoDiasVenta.SucursalesDias
                                                            .Where(x => x.SucursalID == suc.ID)
                                                            .FirstOrDefault();
                        if (SucDias == null)
                            throw new ErrorDeProgramacionException(
                                $"No se cargaron los Días de Venta a Asegurar para la Sucursal: {suc.Nombre}");

                        double vtsDiasSuc = SucDias.Ptaje;

                        Dictionary<long, double> VentasSucOrigen = null;
                        VentaSKUPorSucursal.TryGetValue(itemOrigen.SKU.ID, out VentasSucOrigen);
                        if (VentasSucOrigen == null)
                            continue;

                        double VentasSucSKU = 0;
                        VentasSucOrigen.TryGetValue(suc.ID, out VentasSucSKU);
                        if (VentasSucSKU == 0)
                            continue;

                        double aGenerarPedido = Math.Round((VentasSucSKU / CantidadDiasVentaCalculo) * vtsDiasSuc - itemDestino.Saldo, 0, MidpointRounding.ToEven);
                        if (aGenerarPedido <= 0)
                            continue;

                        if (!sugerencia.UtilizarStockDisponibleOrigen)
                        {
                            itemDestino.Cantidad += aGenerarPedido;
                            LastSugerencia.Add(new SugerenciaRepo()
                            {
                                IDSKU = itemDestino.SKU.ID,
                                Cantidad = aGenerarPedido,
                                IDSucursal = suc.ID
                            });
                        }
                        else
                        {
                            sucHay.Add(new PedidoSucursal()
                            {
                                item = itemDestino,
                                CantidadPedida = aGenerarPedido,
                                IDSucursal = suc.ID
                            });
                        }

                    }
                    if (sucHay.Any())
                        RepartirEquitativamente(itemOrigen.SKU.ID, cantidadDisponibleOrigen, sucHay);
                }
            }
        }

        /// <summary>
        /// Sends fixed percentages of each origin line's positive Saldo to the destinations, after
        /// holding back PorcentajeReservaOrigen at the origin. Only the "in order" form is handled
        /// here, so other forms suggest nothing.
        /// </summary>
        private void AlgoritmoAbastecimientoLlevarPorcentajeSucursal(ReposicionLocalesPopup.SugerenciaReposicion sugerencia)
        {
            if (sugerencia.AbastecimientoPorcentaje == null)
            {
                throw new ErrorDeProgramacionException(
                    $"No se cargaron los valores para el algoritmo: " +
                    $"{ReposicionLocalesPopup.SugerenciaReposicion.AlgoritmoAbastecimiento.ALGORITMO_ABASTECIMIENTO_LLEVAR_PORCENTAJE_INDICADO_SUCURSAL}");
            }

            if (sugerencia.Forma == ReposicionLocalesPopup.SugerenciaReposicion.FormaAbastecer.FORMA_ABASTECER_LLEVAR_MAXIMO_EN_ORDEN)
            {
                foreach (ReposicionClass itemOrigen in Lineas.Where(x => x.IsSucursalOrigen && x.Saldo > 0)
                                                             .ToList())
                {
                    double PedidoTotal = 0;
                    double cantidadDisponibleOrigen = itemOrigen.Saldo;
                    // Example: Saldo 50 with a 10% reserve gives Truncate(50 - 5) = 45, and
                    // without a reserve Truncate(50) = 50.
                    double aGenerarPedido = (sugerencia.AbastecimientoPorcentaje.PorcentajeReservaOrigen > 0) ? 
                                             Math.Truncate(itemOrigen.Saldo -
                                                           itemOrigen.Saldo * sugerencia.AbastecimientoPorcentaje.PorcentajeReservaOrigen / 100) 
                        : Math.Truncate(itemOrigen.Saldo);
                    if(aGenerarPedido <= 0)
                        continue;
                    foreach (Sucursal suc in SucursalesDest)
                    {
                        ReposicionClass itemDestino = GetReposicionClassFromSucursal(itemOrigen, suc.ID);
                        if (itemDestino == null)
                            continue;
                        ReposicionLocalesPopup.SucursalesPtajes SucPorcentaje = sugerencia.AbastecimientoPorcentaje.SucursalesPorcentaje
                                                                                    .Where(x => x.SucursalID == suc.ID)
                                                                                    .FirstOrDefault();
                        if (SucPorcentaje == null)
                            throw new ErrorDeProgramacionException(
                                $"No se cargaron los Porcentajes para la Sucursal: {suc.Nombre}");

                        // Each branch's percentage is applied to the amount after the reserve.
                        // Example: balance 50 with 10% reserve leaves 45, and 30% of it gives 14.
                        double pedidoSuc = Math.Round(aGenerarPedido * SucPorcentaje.Ptaje / 100, 0, MidpointRounding.ToEven);
                        if (pedidoSuc <= 0)
                            continue;

                        // PedidoTotal adds each share before the stock-maximum cap. Units removed
                        // by the cap therefore don't count toward the remainder below.
                        PedidoTotal += pedidoSuc;

                        // With the limit on, a share is lowered to the truncated stock maximum
                        // when that maximum is nonzero and smaller.
                        if (sugerencia.AbastecimientoPorcentaje.LimitarStockMaximoPorSucursal)
                        {
                            double stockMaxSit = GetStockMaximoSKU(itemDestino);
                            if (stockMaxSit != 0 && stockMaxSit < pedidoSuc)
                                pedidoSuc = Math.Truncate(stockMaxSit);
                        }
                        itemDestino.Cantidad += pedidoSuc;
                        LastSugerencia.Add(new SugerenciaRepo()
                        {
                            IDSKU = itemDestino.SKU.ID,
                            Cantidad = pedidoSuc,
                            IDSucursal = suc.ID
                        });
                    }
                    //Si falta alguna unidad y el administradorIndicó que las reparta en la primer sucursal, las manda en 1ra Sucursal
                    if (sugerencia.AbastecimientoPorcentaje.Resto == ReposicionLocalesPopup.SugerenciaReposicion.RepartirResto.REPARTIR_RESTO_PRIMER_SUCURSAL && 
                        PedidoTotal < aGenerarPedido)
                    {
                        // Rounding can leave units over. Example: 45 split 50% and 50% gives 22.5,
                        // which rounds to 22 twice for a total of 44, so 1 unit goes to the first
                        // destination. The merge call adds it to that destination's existing
                        // entry.
                        Sucursal suc = SucursalesDest.First();
                        ReposicionClass itemRepOrigen = GetReposicionClassFromSucursal(itemOrigen, suc.ID);
                        if (itemRepOrigen != null)
                        {
                            itemRepOrigen.Cantidad += (aGenerarPedido - PedidoTotal);
                            AddSugerenciaRepoWithContainsControl(
                                new SugerenciaRepo {
                                    IDSKU = itemRepOrigen.SKU.ID,
                                    Cantidad = aGenerarPedido - PedidoTotal,
                                    IDSucursal = suc.ID});
                        }
                    }
                }
            }
        }


        #endregion

        /// <summary>
        /// Looks up the line for the origin line's SKU at another branch and links it to its origin
        /// line when that hasn't been done yet. It returns null when no such line exists.
        /// </summary>
        private ReposicionClass GetReposicionClassFromSucursal(ReposicionClass itemOrigen, long IDSucursal)
        {
            ReposicionClass itemDestino = GetItem(itemOrigen.SKU.ID, IDSucursal);
            if(itemDestino != null && itemDestino.SucursalOrigenItem == null)
                itemDestino.SetItemOrigen();
            return itemDestino;
        }

        /// <summary>
        /// Starts from the truncated origin Saldo. With UtilizarStockDisponibleOrigen, it holds
        /// back the origin's own daily sales times DiasReservaOrigen. Example: Saldo 40.6 gives 40,
        /// and 90 units over 30 days with 10 reserve days reserve 30, leaving 10. Without origin
        /// sales nothing is reserved, and the result can be negative.
        /// </summary>
        private double LoadCantidadTotalEnOrigen(ReposicionClass itemOrigen, ReposicionLocalesPopup.SugerenciaReposicion sugerencia,
                                                 Dictionary<long, Dictionary<long, double>> VentaSKUPorSucursal)
        {
            double cantidadDisponible = 0;
            try
            {
                cantidadDisponible = Math.Truncate(itemOrigen.Saldo);
                int CantidadDiasVentaCalculo = sugerencia.AbastecimientoDiasVenta.FechaHasta.Subtract(sugerencia.AbastecimientoDiasVenta.FechaDesde).Days;
                if (sugerencia.UtilizarStockDisponibleOrigen)
                {
                    Dictionary<long, double> VentasSucOrigen = null;
                    VentaSKUPorSucursal.TryGetValue(itemOrigen.SKU.ID, out VentasSucOrigen);
                    if (VentasSucOrigen == null)
                        return cantidadDisponible;

                    double VentasSucSKU = 0;
                    VentasSucOrigen.TryGetValue(itemOrigen.Sucursal.ID, out VentasSucSKU);
                    if (VentasSucSKU <= 0)
                        return cantidadDisponible;

                    double cantidadReservarSuc = Math.Truncate(VentasSucSKU / CantidadDiasVentaCalculo * sugerencia.AbastecimientoDiasVenta.DiasReservaOrigen);
                    cantidadDisponible -= cantidadReservarSuc;
                }
            }
            catch (Exception ex)
            {
                // On failure the value computed so far is returned, after the exception handler
                // runs.
                ExceptionHandler.HandleException(ex, this);
            }
            return cantidadDisponible;
        }

        private void LoadVariablesAlgoritmoAbastecimientoAsegurarDiasVenta(ReposicionLocalesPopup.SugerenciaReposicion sugerencia, long IDSucursal,
                                                                           ref ReposicionLocalesPopup.SucursalesPtajes SucursalDias, ref double DiasVentaSucursal)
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
        /// When the combined requests fit in CantidadOrigen, each gets its full request. Otherwise
        /// equal whole shares are handed out in rounds, and a request at or below the share is
        /// fully met and returns its unused share to the pool. Example: 10 units and requests 2, 6,
        /// 7 give shares of 3 (A gets 2, pool 2), then 1 each, ending at 2, 4 and 4.
        /// </summary>
        private void RepartirEquitativamente(long IDSKU, double CantidadOrigen, List<PedidoSucursal> PedidosSucursal)
        {
            try
            {
                if (!PedidosSucursal.Any())
                    return;
                PedidosSucursal = PedidosSucursal.Where(x => x.CantidadPedida > 0).ToList();
                if (PedidosSucursal.Sum(x => x.CantidadPedida) <= CantidadOrigen)
                {
                    foreach(PedidoSucursal pedido in PedidosSucursal)
                    {
                        pedido.item.Cantidad += pedido.CantidadPedida;
                        LastSugerencia.Add(new SugerenciaRepo
                        {
                            IDSKU = pedido.item.SKU.ID,
                            Cantidad = pedido.CantidadPedida,
                            IDSucursal = pedido.IDSucursal
                        });
                    }
                    return;
                }

                // The share is the truncated quotient and the pool keeps the modulo. Example: 10
                // over 3 requests gives share 3 and pool 1.
                double repartirAEquipo = Math.Truncate(CantidadOrigen / PedidosSucursal.Count);
                CantidadOrigen %= PedidosSucursal.Count;

                while (CantidadOrigen > 0 || repartirAEquipo > 0)
                {
                    List<long> sucHay = new List<long>(PedidosSucursal.Select(x => x.IDSucursal).ToList());
                    // When no whole share remains, leftover units go one each to requests in list
                    // order until the pool is used, and then the method ends.
                    if (repartirAEquipo == 0)
                    {
                        foreach (PedidoSucursal pedido in PedidosSucursal)
                        {
                            pedido.item.Cantidad += 1;
                            AddSugerenciaRepoWithContainsControl(new SugerenciaRepo
                            {
                                IDSKU = pedido.item.SKU.ID,
                                Cantidad = 1,
                                IDSucursal = pedido.IDSucursal
                            });
                            CantidadOrigen -= 1;
                            if (CantidadOrigen == 0)
                                break;
                        }
                        return;
                    }
                    foreach (long IDSucursal in sucHay)
                    {
                        PedidoSucursal pedido = PedidosSucursal.Where(x => x.IDSucursal == IDSucursal).First();
                        if (pedido == null)
                            continue;

                        SugerenciaRepo repo = null;
                        // CantidadPedida is lowered after a partial grant. A later round compares
                        // the share against what is still missing.
                        if (pedido.CantidadPedida <= repartirAEquipo)
                        {
                            PedidosSucursal.Remove(pedido);
                            CantidadOrigen += (repartirAEquipo - pedido.CantidadPedida);
                            pedido.item.Cantidad += pedido.CantidadPedida;
                            repo = new SugerenciaRepo
                            {
                                IDSKU = pedido.item.SKU.ID,
                                Cantidad = pedido.CantidadPedida,
                                IDSucursal = IDSucursal
                            };
                        }
                        else
                        {
                            pedido.item.Cantidad += repartirAEquipo;
                            pedido.CantidadPedida -= repartirAEquipo;
                            repo = new SugerenciaRepo
                            {
                                IDSKU = pedido.item.SKU.ID,
                                Cantidad = repartirAEquipo,
                                IDSucursal = IDSucursal
                            };
                        }
                        AddSugerenciaRepoWithContainsControl(repo);
                    }
                    // The next round's share and pool are computed from the pool alone, over the
                    // requests still open.
                    repartirAEquipo = Math.Truncate(CantidadOrigen / PedidosSucursal.Count);
                    CantidadOrigen %= PedidosSucursal.Count;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// When Contains reports the suggestion as present, using SugerenciaRepo's equality, the
        /// first entry with the same SKU and branch is replaced by one with the summed quantity.
        /// Example: an entry of 2 plus a new 1 becomes a single entry of 3. Otherwise the
        /// suggestion is appended.
        /// </summary>
        private void AddSugerenciaRepoWithContainsControl(SugerenciaRepo NuevaSugerencia)
        {
            if (LastSugerencia.Contains(NuevaSugerencia))
            {
                SugerenciaRepo actualLastSugerencia = LastSugerencia
                                                        .Where(sug => sug.IDSKU == NuevaSugerencia.IDSKU &&
                                                                        sug.IDSucursal == NuevaSugerencia.IDSucursal)
                                                        .First();
                SugerenciaRepo nuevaSugerencia = new SugerenciaRepo()
                {
                    IDSKU = actualLastSugerencia.IDSKU,
                    Cantidad = actualLastSugerencia.Cantidad + NuevaSugerencia.Cantidad,
                    IDSucursal = actualLastSugerencia.IDSucursal
                };
                LastSugerencia.Remove(actualLastSugerencia);
                LastSugerencia.Add(nuevaSugerencia);
            }
            else
                LastSugerencia.Add(NuevaSugerencia);
        }

        /// <summary>
        /// Returns the branch's StockMaximo times the curve quantity for the SKU's size. Example:
        /// maximum 4 and curve quantity 2 give 8. It returns 0 when the line has no settings, the
        /// product has no curve or the size is not in the curve, and callers treat 0 as "skip".
        /// </summary>
        private double GetStockMaximoSKU(ReposicionClass item)
        {
            double retorno = 0;
            try
            {
                if (item.SKUSucursal != null)
                {
                    CurvaTalles curvaTalles = CurvasTalles.Where(x => x.Productos.Select(p => p.ID).Contains(item.SKU.IDProducto)).FirstOrDefault();
                    if (curvaTalles != null)
                    {
                        CurvaTallesItem itemCurva = curvaTalles.Items.Where(x => x.IDTalle == item.SKU.IDTalle).FirstOrDefault();
                        if (itemCurva != null)
                            retorno = item.SKUSucursal.StockMaximo.GetValueOrDefault() * itemCurva.Cantidad;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            return retorno;
        }

        /// <summary>
        /// Builds a map from SKU ID to branch ID to units sold in the period, for every SKU in
        /// Lineas at the destinations and origin. A SKU without sales has no entry, and a duplicate
        /// branch within one SKU makes ToDictionary throw.
        /// </summary>
        private Dictionary<long, Dictionary<long, double>> GetVentaSKUPorSucursal(DateTime fechaDesde, DateTime fechaHasta)
        {
            Dictionary<long, Dictionary<long, double>> ventas = new Dictionary<long, Dictionary<long, double>>();
            var idsSKUs = Lineas.Select(x => x.SKU).Distinct().ToList();
            List<long> _SucursalesDestYOrigen = SucursalesDest.Select(x => x.ID).ToList();
            _SucursalesDestYOrigen.Add(SucursalOrigen.ID);
            List<IGrouping<long, RptVentasPorArticulo>> group = Facade.GetVentasPorArticulo(idsSKUs,
                                                _SucursalesDestYOrigen,
                                                fechaDesde,
                                                fechaHasta,
                                                CommonFacade.TipoReporteVentas.Unidades,
                                                _QueryHelper).GroupBy(x => x.IDSkuEmpresa).ToList();
            foreach (IGrouping<long, RptVentasPorArticulo> g in group)
            {
                ventas.Add(g.Key, g.ToDictionary(x => x.IDSucursal, y => y.Unidades));
            }
            return ventas;
        }

        public List<long> IDProductosSel { get; set; }

        /// <summary>
        /// Asks for an XML file and loads a saved destination list from it. Loading replaces the
        /// current destinations but does not touch the loaded lines.
        /// </summary>
        private void BtnLoadMovements_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (base.WaitCursor())
                {
                    Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
                    ofd.DefaultExt = ".xml";
                    ofd.Filter = "XML Files|*.xml";
                    var result = ofd.ShowDialog();
                    if (result == true)
                        LoadPreviousMovements(ofd.FileName);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void LoadPreviousMovements(string Path)
        {
            try
            {
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                {
                    // The file is copied into memory and rewound before deserializing, so the
                    // serializer reads from position 0.
                    MemoryStream tmpStream = new MemoryStream();

                    using (FileStream file = File.OpenRead(Path))
                    {
                        file.CopyTo(tmpStream);
                        tmpStream.Seek(0, System.IO.SeekOrigin.Begin);

                        XmlSerializer ser = new XmlSerializer(typeof(GuardarSucursalesSerializable));
                        GuardarSucursalesSerializable info = ser.Deserialize(tmpStream) as GuardarSucursalesSerializable;

                        // Branch IDs are resolved against Sucursales and unknown IDs are skipped.
                        // A repeated ID shows an error and stops the loop. An empty ID list leaves
                        // the current destinations unchanged.
                        if (info.IDSucursales.Any())
                        {
                            SucursalesDest = new ObservableCollection<Sucursal>();
                            foreach (long IDSucursal in info.IDSucursales)
                            {
                                if (SucursalesDest.Select(x => x.ID).Contains(IDSucursal))
                                {
                                    MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.ReposicionLocales_DuplicateSucursalesDestino, wait);
                                    SucursalesDest = null;
                                    break;
                                }
                                Sucursal suc = Sucursales.Where(x => x.IDSucursal == IDSucursal).FirstOrDefault();
                                if (suc != null)
                                    SucursalesDest.Add(suc);
                            }
                        }
                        RaisePropertyChanged<ReposicionLocales>(this, x => x.SucursalesDest);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures here are only logged, not shown through the exception handler.
                LogHelper.LogUnhandledException(ex);
            }
        }

        /// <summary>
        /// Converts between strings and UTF-8 bytes with a default UTF8Encoding.
        /// </summary>
        private String UTF8ByteArrayToString(Byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        private Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        private GuardarSucursalesSerializable PersistenteSucursales;
        private MovimientosReposicionSerializable Persistente;

        /// <summary>
        /// Applies the spin editor's value as the width of every pivot field. A value that doesn't
        /// parse as an integer goes to the exception handler.
        /// </summary>
        private void EditValueChanged_SEdtWitdh(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    int NewWitdht = int.Parse(e.NewValue.ToString());
                    PvtGrid.Fields.ToList().ForEach(x => x.Width = NewWitdht);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Each column checkbox that is checked or unchecked moves the count of leading
        /// non-editable columns that keyboard navigation skips.
        /// </summary>
        private void chkColumnas_Checked(object sender, RoutedEventArgs e)
        {
            cantidadColumnasActivas += 1;
        }

        private void chkColumnas_Unchecked(object sender, RoutedEventArgs e)
        {
            cantidadColumnasActivas -= 1;
        }

        /// <summary>
        /// After confirmation, clears every quantity to receive and the suggestion record.
        /// </summary>
        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            if(MessageHandler.ShowConfirmationMessage(ContainerWindow, Properties.Labels.ReposicionLocales_CancelarMovimientos))
            {
                ResetData();
            }
        }

        private void BtnRollBackLastSugerncia_Click(object sender, RoutedEventArgs e)
        {
            if (LastSugerencia == null)
                return;
            if (MessageHandler.ShowConfirmationMessage(ContainerWindow, Properties.Labels.ReposicionLocales_CancelarUltimaSugerencia))
            {
                ResetLastSugerencia();
            }
        }

        /// <summary>
        /// Writes the destination branch IDs, in their current order, to an XML file encoded as
        /// UTF-8. FileMode.Create overwrites an existing file, and cancelling the dialog writes
        /// nothing.
        /// </summary>
        private void BtnSaveMovements_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    PersistenteSucursales = new GuardarSucursalesSerializable();
                    PersistenteSucursales.IDSucursales = new List<long>();

                    if (PersistenteSucursales == null)
                        return;

                    Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                    sfd.FileName = "Sucursales_Reposiciones";
                    sfd.DefaultExt = ".xml";
                    sfd.Filter = "XML Files|*.xml";
                    
                    var result = sfd.ShowDialog();
                    if (result == true)
                    {
                        string fn = sfd.FileName;
                        if (SucursalesDest.Any())
                        {
                            foreach (Sucursal suc in SucursalesDest)
                                PersistenteSucursales.IDSucursales.Add(suc.IDSucursal);
                        }

                        XmlSerializer ser = new XmlSerializer(typeof(GuardarSucursalesSerializable));
                        MemoryStream tmpStream = new MemoryStream();
                        XmlTextWriter xtw = new XmlTextWriter(tmpStream, Encoding.UTF8);
                        ser.Serialize(xtw, PersistenteSucursales);

                        // The XmlTextWriter wrote into tmpStream, so its base stream holds the
                        // serialized XML that is copied to the file.
                        tmpStream = (MemoryStream)xtw.BaseStream;

                        FileStream file = new FileStream(fn, FileMode.Create, FileAccess.Write);
                        tmpStream.WriteTo(file);

                        file.Close();
                        tmpStream.Close();
                        xtw.Close();
                    }
                    else return;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// Selection changes and focus changes both refresh the summary of the focused row.
        /// </summary>
        private void PvtGrid_CellSelectionChanged_1(object sender, RoutedEventArgs e)
        {
            ActualizarResumenFilaSeleccionada();
        }

        private void PvtGrid_FocusedCellChanged(object sender, RoutedEventArgs e)
        {
            ActualizarResumenFilaSeleccionada();
        }

        /// <summary>
        /// Reads the focused row's field value as the SKU text, and the cells in columns 0, 1 and 2
        /// as origin stock, quantity to send and balance. This relies on PvtGrid_CustomFieldSort
        /// putting the origin's columns first. Convert.ToInt32 turns a null cell into 0.
        /// </summary>
        private void ActualizarResumenFilaSeleccionada()
        {

            int row = PvtGrid.FocusedCell.Y;

            PivotCellBaseEventArgs info = PvtGrid.GetCellInfo(0, row);

            if (info == null)
                return;

            PivotGridField rowField = info.RowField;

            if (rowField == null)
                return;

            var objeto = PvtGrid.GetFieldValue(rowField, row);
            string nombreSKU = objeto.ToString();

            int stckSucOrg = Convert.ToInt32(PvtGrid.GetFocusedCellInfo().GetCellValue(0, row));
            int enviaSucOrg = Convert.ToInt32(PvtGrid.GetFocusedCellInfo().GetCellValue(1, row));
            int saldoSucOrg = Convert.ToInt32(PvtGrid.GetFocusedCellInfo().GetCellValue(2, row));

            StockSucOrigen = stckSucOrg;
            EnviarSucOrigen = enviaSucOrg;
            SaldoSucOrigen = saldoSucOrg;
            SKU = nombreSKU;

            RaisePropertyChanged<ReposicionLocales>(this, x => StockSucOrigen);
            RaisePropertyChanged<ReposicionLocales>(this, x => EnviarSucOrigen);
            RaisePropertyChanged<ReposicionLocales>(this, x => SaldoSucOrigen);
            RaisePropertyChanged<ReposicionLocales>(this, x => SKU);
        }

        /// <summary>
        /// Returns the values of every row field for the focused row, or null when there are none
        /// or reading them fails.
        /// </summary>
        private object[] GetRowFieldValues(PivotGridControl pivotGridControl1)
        {
            PivotCellBaseEventArgs CellInfo = pivotGridControl1.GetCellInfo(0, pivotGridControl1.FocusedCell.Y);
            try
            {
                if (CellInfo.GetRowFields() != null)
                {
                    return CellInfo.GetRowFields()
                        .Select(f => CellInfo.GetFieldValue(f))
                        .ToArray<object>();
                }
                return null;
            }
            catch { return null; }
        }

        /// <summary>
        /// Rebuilds the product columns for the newly chosen display mode, keeping the
        /// product-totals setting.
        /// </summary>
        private void CmbBoxMostrarProducto_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            RotacionReposicionUtils.AddColumnsPivotMostrarProducto(PvtGrid, this.MostrarProducto.ToString(), ChkTotalesPorProducto.IsChecked.GetValueOrDefault());
        }

        private void PvtGrid_KeyUp(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Reloads sales for every distinct SKU in Lineas and refreshes the grid. The button is
        /// disabled and the progress bar shown while this runs, and the finally block restores both
        /// even after a failure.
        /// </summary>
        private async void RefreshVentaData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.btnLoadVentas.IsEnabled = false;
                this.progressBarr_LoadVentas.Visibility = Visibility.Visible;
                await this.LoadVentas(Lineas.Select(x => x.SKU.ID).Distinct().ToList());
                this.PvtGrid.ReloadData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            finally
            {
                this.btnLoadVentas.IsEnabled = true;
                this.progressBarr_LoadVentas.Visibility = Visibility.Collapsed;
            }
        }
    }


}
