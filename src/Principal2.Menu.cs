/*
 * Starts the application's main window and routes each menu click to a screen or an action. The
 * constructor takes the facade from the session, loads static lists and start parameters, fills
 * the status bar and sets up periodic update checks. CreateCasoUso maps the clicked item's name to
 * a new CasoUso. Actions run at once and return null, and items named with a report or gadget-page
 * prefix are resolved from their Tag or from the name itself. Gadget pages are looked up among the
 * existing gadget windows and their content loaded as they open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using DevExpress.Xpf.Bars;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Stock;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Busquedas;
using BeldeVik.Controls;
using BeldeVik.Ediciones;
using BeldeVik.Ediciones.Productos;
using BeldeVik.Ediciones.Seguridad;
using BeldeVik.Ediciones.Sucursales;
using BeldeVik.Mantenimientos;
using BeldeVik.Misc;
using BeldeVik.Precios;
using BeldeVik.Stock;
using BeldeVik.Util;

namespace BeldeVik
{
    // The main window's start and its one dispatch from a menu item to a screen or an action.
    public partial class Principal2
    {
        /// <summary>
        /// Prefix of the buttons for the user's gadget pages. The rest of the name is the page
        /// number, so SubMenu_GadgetWindow_3 opens page 3.
        /// </summary>
        const string DynamicGadgetWnd_BarButtonName = "SubMenu_GadgetWindow_";
        /// <summary>
        /// Page number that OpenGadgetWindow looks up for the Home item.
        /// </summary>
        const int HomeGadgetWindowNumero = -1111;
        static readonly object _loadStaticListsLock = new object();

        /// <summary>
        /// True while a Login opened by CambiarUsuario may replace this window.
        /// </summary>
        bool _IsChangingUser;
        bool CheckingUpdateVersion, ShowingUpdateSuccessfullMsg;
        Version AppUpdateingVersion;
        Squirrel.UpdateManager _SquirrelUpdateManager;
        BackgroundWorker AppUpdateCheck;
        DispatcherTimer UpdateTimer;
        readonly List<BarButtonItem> _GadgetBarItemsToAdd = new List<BarButtonItem>();
        readonly List<NotificacionSelectionData> _Notificaciones = new List<NotificacionSelectionData>();

        /// <summary>
        /// Bound as the ItemsSource of NotificacionesList, so additions and removals show in the
        /// list.
        /// </summary>
        public ObservableCollection<NotificationWrapper> Notificaciones { get; } = new ObservableCollection<NotificationWrapper>();
        /// <summary>
        /// Taken from the session once, in the constructor.
        /// </summary>
        public ServerFacade Facade { get; private set; }
        ParametroInst ParamCheckInterval, NombreEmpresaParam, EnableBetaFunctionsParam;

        public Principal2(bool downloadExtensiones)
        {
            // The session supplies the facade and the user, company, group and branch shown below.
            SessionManager session = SessionManager.GetInstance();
            Facade = session.ServerFacade;
            // InitializeComponent must run before any named control, such as NotificacionesList or
            // the status bar items, is used.
            InitializeComponent();
            NotificacionesList.ItemsSource = Notificaciones;

            // Static lists and start parameters load before the status bar and the timer are set
            // up. ParamCheckInterval is read only after LoadInitParams.
            LoadStaticLists();
            LoadInitParams(session.GrupoComercial, downloadExtensiones);

            sbUser.Content = session.Usuario.NombreUsuario;
            // Without a company, the status bar shows the commercial group's name; with neither,
            // it stays empty.
            sbEmpresa.Content = session.Empresa != null ? session.Empresa.Nombre : session.GrupoComercial?.Nombre;
            sbSucursal.Content = session.Sucursal?.Nombre;
            // The date shown comes from the facade, not the local clock.
            sbFechaActual.Content = Facade.GetFechaActual().ToShortDateString();

            // The worker's DoWork and completion handlers are wired once, here.
            AppUpdateCheck = new BackgroundWorker();
            AppUpdateCheck.DoWork += AppUpdateCheck_DoWork;
            AppUpdateCheck.RunWorkerCompleted += AppUpdateCheck_RunWorkerCompleted;
            // The update interval parameter is in minutes; none or 0 checks only at start.
            int minutes = ParamCheckInterval != null ? ParamCheckInterval.GetInt() : 0;
            if (minutes > 0)
            {
                // For example, a parameter of 30 makes a tick every 30 minutes.
                UpdateTimer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(minutes) };
                // DispatcherTimer ticks on the UI thread, so the wait cursor can be created
                // directly inside the handler.
                UpdateTimer.Tick += (s, e) =>
                {
                    // Each tick asks for an async check. A failure is only logged, so a timer tick
                    // never raises an error dialog.
                    try { using (WaitCursorHelper wait = new WaitCursorHelper(this)) CheckForUpdates(wait, async: true); }
                    catch (Exception ex) { LogHelper.LogUnhandledException(ex, this); }
                };
                UpdateTimer.Start();
            }
        }

        /// <summary>
        /// Returns the screen for a menu item, or null when the item only runs an action.
        /// </summary>
        protected override CasoUso CreateCasoUso(BarButtonItem item, WaitCursorHelper wait)
        {
            // Each screen gets its own BeldeVikApp, tied to the identity of the clicked item.
            BeldeVikApp app = new BeldeVikApp(new CasoUsoID(item));
            // The cases use nameof on the generated menu fields, so renaming an item breaks the
            // build instead of falling through to the error at the end.
            switch (item.Name)
            {
                // Maintenance screens
                case nameof(SubMenu_Areas): return new MtoAreas(app);
                case nameof(SubMenu_Calidades): return new MtoCalidades(app);
                case nameof(SubMenu_CanalesVenta): return new MtoCanalesVenta(app);
                case nameof(SubMenu_TiposClientesRetail): return new MtoCategoriasClientesRetail(app);
                case nameof(SubMenu_FallasMercaderia): return new MtoFallas(app);
                case nameof(SubMenu_GruposSucursales): return new MtoGruposSucursales(app);
                case nameof(SubMenu_IdTarjetasCreditoBanco): return new MtoIdTarjetasBanco(app);
                case nameof(SubMenu_Impuestos): return new MtoImpuestos(app);
                case nameof(SubMenu_LugaresExhibicion): return new MtoLugaresExhibicion(app);
                case nameof(SubMenu_Monedas): return new MtoMonedas(app);
                case nameof(SubMenu_MotivosReimpresionDocs): return new MtoMotivosReimpresionDocumentos(app);
                case nameof(SubMenu_Talles): return new MtoTalles(app);
                case nameof(SubMenu_Tallerias): return new MtoTallerias(app);
                case nameof(SubMenu_TarjetasFidelizacion): return new MtoTarjetasFidelizacion(app);
                case nameof(SubMenu_TerminosPago): return new MtoTerminosPago(app);
                case nameof(SubMenu_TiposAsuntoClientes): return new MtoTiposAsuntoClientes(app);
                case nameof(SubMenu_TiposEmpleado): return new MtoTiposEmpleado(app);
                case nameof(SubMenu_TiposFalla): return new MtoTiposFalla(app);
                case nameof(SubMenu_TiposMediosPago): return new MtoTiposMedioPago(app);
                case nameof(SubMenu_TiposMovCaja): return new MtoTiposMovimientoCaja(app);
                case nameof(SubMenu_TiposMovStock): return new MtoTiposMovimientoStock(app);
                case nameof(SubMenu_TiposProducto): return new MtoTiposProducto(app);
                case nameof(SubMenu_Unidades): return new MtoUnidades(app);
                case nameof(SubMenu_Zonas): return new MtoZonas(app);
                case nameof(SubMenu_RolesAndFunciones): return new MtoRoles(app);
                case nameof(SubMenu_SistemasExternos): return new MtoSistemasExternos(app);
                case nameof(SubMenu_CotizacionInterbancaria): return new MtoCotizacionInterbancaria(app);
                // Some items reuse one selection window per entity type through GetView instead of
                // creating a new screen.
                case nameof(SubMenu_Productos): return SingletonEntitySelectionWindow<Producto, ProductoSelection>.GetView(app);
                case nameof(SubMenu_ProductosEmpresa): return SingletonEntitySelectionWindow<ProductoEmpresa, ProductoEmpresaSelection>.GetView(app);
                case nameof(SubMenu_MantConfigSKU): return new ConfiguracionSKUEmpresa(app);
                case nameof(SubMenu_MantenimientoCodigos): return new MtoCodigosBarra(app);
                case nameof(SubMenu_AsignacionProductosEmpresas): return new AsignacionProdcutosEmpresa(app);
                case nameof(SubMenu_ProductosEmpresaImagenes): return new ProductosFotos(app);
                case nameof(SubMenu_Temporadas): return new MtoTemporadas(app);
                case nameof(SubMenu_Categorias): return new MtoCategorias(app);
                case nameof(SubMenu_ConfiguracionCategoriasWeb): return new ConfiguracionCategoriasWeb(app);
                case nameof(SubMenu_ConfiguracionStocks): return new ConfiguracionStocks(app);
                case nameof(SubMenu_PropProductos): return new MtoPropiedades(app);
                case nameof(SubMenu_PropSKU): return new MtoPropiedadesSKU(app);
                case nameof(SubMenu_ConversionUnidades): return new MtoConversionUnidades(app);
                case nameof(SubMenu_DisponibleStock): return new Disponible(app);
                case nameof(SubMenu_MovimientosStockManual): return new StockMovimientoManual(app);
                case nameof(SubMenu_StockAuditMovHold): return new AuditoriaMovHold(app);
                case nameof(SubMenu_ConsultaEntradaSalida): return new ConsultaEntradaSalida(app);
                case nameof(SubMenu_PasajeLiqSaldo): return new PasajeLiquidacionSaldo(app);
                case nameof(SubMenu_StockPedidos): return new PedidoEdit(app);
                case nameof(SubMenu_ListasPrecios): return ListaPrecioSelection.GetView(app);
                case nameof(SubMenu_EdicionPrecios): return new EdicionPrecios(app);
                // Companies and franchises share one screen; the flag picks franchises.
                case nameof(SubMenu_Empresas): return new MtoEmpresas(app, false);
                case nameof(SubMenu_Franquicias): return new MtoEmpresas(app, true);
                case nameof(SubMenu_Sucursales): return SingletonEntitySelectionWindow<Sucursal, SucursalSelection>.GetView(app);
                case nameof(SubMenu_Depositos): return SingletonEntitySelectionWindow<Deposito, DepositoSelection>.GetView(app);
                case nameof(SubMenu_ObjetivosSucursal): return new MtoObjectivosSucursal(app);
                case nameof(SubMenu_MensajesFacturacion): return new MensajesFacturacion(app);
                case nameof(SubMenu_TiposMediosPagoSucursal): return new MtoMediosPagoSucursal(app);
                case nameof(SubMenu_PlanesPagoSucursal): return new MtoPlanesPagoSucursal(app);
                case nameof(SubMenu_TiposDocumentoPOS): return new MtoTiposDocumentoPOS(app);
                // The employee editor runs its selection at once, with no preset entity, under the
                // caller's wait cursor.
                case nameof(SubMenu_Empleados): { var empleado = new EmpleadoEdit(app); empleado.Select<Empleado>(null, wait); return empleado; }
                case nameof(SubMenu_CambioTipoEmpleado): return new MtoCambioTipoEmpleado(app);
                case nameof(SubMenu_TopesDescuentoEmpleados): return new TopesDescuentoEmpleados(app);
                case nameof(SubMenu_LimitesEmpleados): return new LimitesEmpleados(app);
                case nameof(SubMenu_Proveedores): return ProveedorSelection.GetView(app);
                case nameof(SubMenu_CuponesPromo): return SingletonEntitySelectionWindow<CuponPromo, CuponPromoSelection>.GetView(app);
                case nameof(SubMenu_ConsultaSimulacionFacturas): return SingletonEntitySelectionWindow<Factura, SimulacionFacturaSelection>.GetView(app);
                case nameof(SubMenu_ConsultaFacturas): return FacturaSelection.GetInstanceForViewFacturas(app);
                case nameof(SubMenu_ConsultaRecibos): return SingletonEntitySelectionWindow<Recibo, ReciboSelection>.GetView(app);
                case nameof(SubMenu_ConsultaMovimientosCaja): return new ConsultaMovimientosCaja(app);
                case nameof(SubMenu_ConsultaFidelizacionClientes): return SingletonEntitySelectionWindow<FidelizacionCliente, FidelizacionClienteSelection>.GetView(app);
                case nameof(SubMenu_ConsultaCancelacionVales): return new CancelacionVales(app);
                case nameof(SubMenu_ControlDescuentos): return new ControlDescuentos(app);
                case nameof(SubMenu_TarjetasCredito): return new ConfigTarjetas(app);
                case nameof(SubMenu_AsignacionPermisos): return new AsignacionPermisos(app);
                case nameof(SubMenu_VariablesNegocio): return SingletonEntitySelectionWindow<VariableNegocio, VariableNegocioSelection>.GetView(app);
                case nameof(SubMenu_TiposDocumento): return new MtoTiposDocumento(app);
                case nameof(SubMenu_ParametrosSistema): return new ConfigParametros(app);
                case nameof(SubMenu_Cotizaciones): return new MtoCotizaciones(app);
                case nameof(SubMenu_ImagenFondoPOS): return new CambiarImgFondoPOS(app);
                case nameof(SubMenu_PapeleraReciclaje): return new PapeleraDeReciclaje(app);
                case nameof(SubMenu_AdminTareas): return new AdministradorTareas(app);
                case nameof(SubMenu_MantenimientoConsultasSQL): return new MtoConsultaSQL(app);
                case nameof(SubMenu_CuentasContables): return new MtoCuentasContables(app);
                case nameof(SubMenu_ConfigContable): return new ConfigContable(app);
                case nameof(SubMenu_MapeoCodigosConversionSistemas): return new MtoCodigosConversionSistemas(app);
                case nameof(SubMenu_DataImportFormat): return new MtoDataImportFormat(app);
                case nameof(SubMenu_ImportPlanDiario): return new ImportPlanDiario(app);
                case nameof(SubMenu_LogsInterfaces): return new LogsInterfaces(app);
                case nameof(SubMenu_PasajeCalidad): return new PasajeCalidad(app);
                case nameof(SubMenu_Estructuras): return new MtoEstructuras(app);
                case nameof(SubMenu_ReposicionLocales): return new ReposicionLocales(app);
                case nameof(SubMenu_RotacionStock): return new RotacionStock(app);
                case nameof(SubMenu_ReglasComisiones): return new MtoReglasComisiones(app);
                case nameof(SubMenu_CategoriasProductoWeb): return new CategoriasProductoWeb(app);
                case nameof(SubMenu_ComisionesGeneradas): return new ComisionesGeneradas(app);
                case nameof(SubMenu_SimulacionFacturas): return new SimulacionFacturas(app);
                case nameof(SubMenu_ConciliacionTC): return new ConciliacionTC(app, wait);
                case nameof(SubMenu_ImportProductos): return new ImportProductos(app);
                case nameof(SubMenu_SincroControl): return new AlertaSincronizacion(app);
                // Cash counts open a selection screen in view mode.
                case nameof(SubMenu_ConsultaArqueos): return new ArqueoSelection(app, SelectionType.ViewSelection);
                case nameof(SubMenu_ReglasPromociones): return new MtoReglasPromociones(app);
                case nameof(SubMenu_GruposPromociones): return new MtoGrupoReglasPromociones(app);
                case nameof(SubMenu_GruposComisiones): return new MtoGrupoReglasComisiones(app);
                case nameof(SubMenu_ConsultaSKU): return new ConsultaArticulo(app);

                // Gadget pages
                case nameof(SubMenu_Home): return OpenGadgetWindow(HomeGadgetWindowNumero);
                // Gadget page management runs as actions and returns null, so no new screen is
                // opened.
                case nameof(SubMenu_AddGadgetWindow): AddGadgetWindow_MenuClick(wait); return null;
                case nameof(SubMenu_EditGadgetWindow): EditGadgetWindow_MenuClick(wait); return null;
                case nameof(SubMenu_RemoveGadgetWindow): RemoveGadgetWindow_MenuClick(wait); return null;
                case nameof(SubMenu_AddGadget): AddGadget_MenuClick(wait); return null;
                case nameof(SubMenu_MainDashboard): return new MainDashboard(app, wait);

                // Actions
                case nameof(SubMenu_Cambio_Usuario): CambiarUsuario(); return null;
                case nameof(SubMenu_ReloadStaticLists): LoadStaticLists(); return null;
                // Called without the async argument that the timer's check passes.
                case nameof(SubMenu_Update): CheckForUpdates(wait); return null;
                case nameof(SubMenu_UpdateExtensiones): DownloadExtensions(sbUpdatingApp); return null;
                // The inbox item and the status bar notification button share one path: refresh
                // the list, then open the popup.
                case nameof(SubMenu_Notificaciones_Inbox):
                case nameof(sbNewNotifs):
                    RefershNotifications();
                    NewNotificationsPopup.IsOpen = true;
                    return null;
                case nameof(SubMenu_ActualizarCostosFacturas): ActualizarCostosFacturas(wait); return null;
                case nameof(SubMenu_SubdiarioIVA): GenerateSubDiarioIVA(wait); return null;
                case nameof(SubMenu_SubdiarioIngresosEgresos): GenerateSubDiarioIngresosEgresos(wait); return null;
                case nameof(SubMenu_VentasMinoristas): GenerateVentasMinoristasReport(wait); return null;
                case nameof(SubMenu_VerChangeLog): AbrirChangelog(wait); return null;
                case nameof(SubMenu_CanalYoutube): AbrirCanalYouTube(wait); return null;
            }
            // Custom report buttons carry their ConsultaSQL in Tag, and its ID opens the SQL query
            // screen.
            if (item.Name.StartsWith(ReporteCustom_BarButtonName))
                return new ConsultasSQL(app, ((ConsultaSQL)item.Tag).GetEntityID(), null);
            // The page number is parsed from the name after the prefix; a non-numeric suffix makes
            // int.Parse throw.
            if (item.Name.StartsWith(DynamicGadgetWnd_BarButtonName))
                return OpenGadgetWindow(int.Parse(item.Name.Substring(DynamicGadgetWnd_BarButtonName.Length)));
            // Any other name is a menu item with no screen or action mapped to it.
            throw new ErrorDeProgramacionException("No hay pantalla para el item de menú " + item.Name);
        }

        /// <summary>The user's gadget page of this number, its gadgets loaded on first opening.</summary>
        private GadgetWindow OpenGadgetWindow(int numero)
        {
            // Only gadget windows that already exist are searched. A missing number is reported as
            // a warning, not an error.
            GadgetWindow wnd = GadgetsContainerWindows.OfType<GadgetWindow>().FirstOrDefault(x => x.NumeroGadgetWindow == numero)
                ?? throw new BusinessException("No se encontró la página de gadgets " + numero, ExceptionType.Warning);
            // A page closed before is still the content of its closed panel.
            foreach (var panel in DockManagerPrincipal.ClosedPanels.Where(x => x.Content == wnd))
                panel.Content = null;
            // Runs on every call, passing the window's own GadgetWindowUsr.
            LoadGadgetWindowContent(wnd.GadgetWindowUsr, wnd);
            return wnd;
        }

        /// <summary>A notification opens its task and is marked read.</summary>
        private void NotificacionesList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // A double-click with nothing selected does nothing.
                if (!(NotificacionesList.SelectedItem is NotificationWrapper n)) return;
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                    OpenNotificacionTask(n.Notification, true, wait);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>Opens the login for another user; it closes this window when that user signs in.</summary>
        private void CambiarUsuario()
        {
            // The flag is set before the login shows, so it holds for as long as the login is
            // open.
            _IsChangingUser = true;
            Login login = new Login();
            // If this window is still the main one when the login closes, no other user took over,
            // so the flag is cleared. Otherwise it stays set.
            login.Closed += (s, e) => { if (Application.Current.MainWindow == this) _IsChangingUser = false; };
            // Show is modeless, so this window stays usable behind the login.
            login.Show();
        }
    }
}
