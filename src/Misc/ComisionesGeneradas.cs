/*
 * Shows the commissions generated for a branch, a date range, an employee, an employee type and a
 * recalculated-only flag, and lets the user open a row's document or recalculate commissions. The
 * constructor fills the filter properties. SearchDocsButton_Click sends them to the facade and
 * binds the result to GridDataDocs. The recalculation button opens a popup pre-filled from the
 * filters, checks the dates, calls ReGenerateComisionVendedor, reports the count and runs the
 * search again. Two links open RecalculoComision, either unscoped or for the focused row's
 * recalculation ID.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Controls;
using IPoint.Entities;
using IPoint.Commons.Utils;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Server.BL;
using IPoint.Commons.Properties;
using IPoint.Commons.UI.Util;
using System.Data;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using IPoint.Common.BL;
using IPoint.Promociones.Commons.DTOS;
using IPoint.Commons.UI.Busquedas;
using System.Windows.Media;
using BeldeVik.Properties;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Lógica de interacción para ComisionesGeneradas.xaml
    /// </summary>
    public partial class ComisionesGeneradas : CasoUso
    {
        /// <summary>
        /// The base facade is cast with as, so this yields null if it is not a ServerFacade.
        /// </summary>
        public ServerFacade Facade
        {
            get { return base.Facade as ServerFacade; }
        }
        /// <summary>
        /// Branches offered by the screen; when the session has a branch, only that branch is kept.
        /// </summary>
        public List<Sucursal> Sucursales { get; set; }
        /// <summary>
        /// Filter values read by SearchDocsButton_Click; all but TipoEmpleado and
        /// SoloComisionesRecalculadas also seed the recalculation popup.
        /// </summary>
        public Sucursal SucursalD { get; set; }
        public DateTime? FechaDesdeD { get; set; }
        public DateTime? FechaHastaD { get; set; }
        public TipoEmpleado TipoEmpleado { get; set; }
        public Empleado Empleado { get; set; }
        public Boolean SoloComisionesRecalculadas { get; set; }


        public ComisionesGeneradas(IIPointApp app) : base(app)
        {
            IsModificationControlEnabled = false;
            var sucursal = SessionManager.GetInstance().Sucursal;
            Sucursales = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper);
            // RemoveAll keeps only the entry whose ID matches the session branch; with no session
            // branch the full list stays and SucursalD is null.
            if (sucursal != null)
                Sucursales.RemoveAll(x => x.ID != sucursal.ID);
            SucursalD = sucursal;
            // The start date defaults to the first day of the current month, and the end date
            // stays null.
            FechaDesdeD = DateTimeUtil.GetFirstDayOfMonth(DateTime.Today);
            InitializeComponent();
            // GridDataDocs and the XAML resources exist only after InitializeComponent, so this
            // call and the lookup below must follow it.
            SetManinGridForCasosUsoGridView(GridDataDocs);

            (this.Resources["tipoEmpleadoLookup"] as CollectionViewSource).Source = Facade.GetAllObject<TipoEmpleado>(_QueryHelper);
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        private void SearchDocsButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The wait cursor lasts until the using block ends, including while an exception
                // unwinds to the catch.
                using (WaitCursor())
                {

                    // Each filter goes to the server as an ID or value; with no employee chosen,
                    // Empleado?.User short-circuits and null is sent.
                    var data = this.Facade.GetComisionesGeneradas(SucursalD.GetEntityID(), FechaDesdeD, FechaHastaD, Empleado?.User.GetEntityID(), TipoEmpleado.IdOrNull(), SoloComisionesRecalculadas, _QueryHelper);
                    // The grid's source is replaced with the new result rather than merged with
                    // the previous one.
                    GridDataDocs.ItemsSource = data;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        private void GridDataDocs_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    // A null e means the call came from ViewDocumentD_ItemClick. Otherwise the
                    // action runs only when the double-click landed inside a CellItemsControl, so
                    // clicks on headers or empty grid space do nothing.
                    if (e == null || UIHelper.TryFindParent<CellItemsControl>(e.OriginalSource as DependencyObject) != null)
                    {
                        var item = GridControlHelper.GetFocusedItem<ComisionGeneradas>(GridDataDocs);
                        if (item == null)
                            return;

                        // The document is opened by the focused row's IDDocumento with
                        // TipoDoc.None, and the wait cursor is handed on.
                        App.ViewDocument(Application.Current.MainWindow, TipoDoc.None, item.IDDocumento, wait);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        /// <summary>
        /// Reuses the double-click handler with null event arguments, which skips the cell hit test
        /// and acts on the focused row.
        /// </summary>
        private void ViewDocumentD_ItemClick(object sender, ItemClickEventArgs e) => GridDataDocs_MouseDoubleClick(sender, null);

        /// <summary>
        /// Shows the employee selection popup and returns the chosen Empleado reloaded by ID, or
        /// null when the popup is cancelled or nothing is selected.
        /// </summary>
        private Object SearchEmpleadoClick(WaitCursorHelper wait)
        {
            var siu = SingletonEntitySelectionWindow<Cliente, EmpleadoSelection>.GetSingle(this.App, wait);
            if (siu.ShowPopup(ContainerWindow, wait) && siu.SelectedItem != null)
                return this.Facade.GetObjectByID<Empleado>(siu.SelectedItem.ID, this._QueryHelper, true);
            return null;
        }

        /// <summary>
        /// Takes the first employee matching the code and reloads it with its User; returns null
        /// when nothing matches.
        /// </summary>
        private Object SearchEmpleadoByCode(String code, WaitCursorHelper wait)
        {
            var cliente = this.Facade.GetEmpleadosByFilter(code).FirstOrDefault();
            if (cliente == null)
                return null;
            return this.Facade.GetObjectByID<Empleado>(cliente.ID, this._QueryHelper, true, x => x.User);
        }

        private void bRecalcularComisiones_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The recalculation button is hidden when running as the Comercial application.
                if(App.ApplicationID == ApplicationID.Comercial)
                {
                    (sender as BarButtonItem).IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bRecalcularComisiones_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    MessageInputPopup popup = new MessageInputPopup(Labels.ComisionesGeneradas_RecalcularComisiones, isShowingPopup: true, isActionsBarVisible: true);
                    // Only employee types with PuedeSerVendedorFactura set are offered, sorted by
                    // name.
                    var tiposEmpleados = Facade.GetAllObject<TipoEmpleado>(_QueryHelper).
                        Where(x => x.PuedeSerVendedorFactura == true).
                        OrderBy(x => x.Nombre).
                        ToList();
                    // Uses Sucursales, so a session-restricted screen offers only its own branch.
                    var sucursales = Sucursales.OrderBy(s => s.Nombre).ToList();
                    var vendedores = Facade.GetAllEmptyObject<Empleado>(_QueryHelper, true, x => x.User).OrderBy(s => s.User.NombreUsuario).ToList();
                    popup.AddComboField(EntitiesFields.Property_Vendedor, null, false, vendedores, "User.NombreUsuario", Empleado?.User);
                    popup.AddComboField(EntitiesFields.Property_Sucursal, null, false, sucursales, "Nombre", SucursalD);
                    popup.AddDateField(EntitiesFields.Property_FechaDesde, null, true, "dd/MM/yyyy HH:mm:ss", FechaDesdeD);
                    // The end date defaults to the filter end or today, plus 23:59:59. For
                    // example, an end date at 00:00 becomes 23:59:59 of that day, so the whole day
                    // is covered.
                    var fecha = FechaHastaD != null ? FechaHastaD.Value : DateTime.Today;
                    popup.AddDateField(EntitiesFields.Property_FechaHasta, null, true, "dd/MM/yyyy HH:mm:ss", fecha.Add(new TimeSpan(23, 59, 59)));
                    popup.AddComboField(EntitiesFields.Property_TipoEmpleado, null, false, tiposEmpleados, "Nombre", null);

                    // ShowWindowDialog returns a nullable bool; null is treated like a cancel.
                    if (popup.ShowWindowDialog(wait) ?? false)
                    {
                        var vendedorD = (Empleado)popup.GetFieldValue(EntitiesFields.Property_Vendedor);
                        var sucursalD = (Sucursal)popup.GetFieldValue(EntitiesFields.Property_Sucursal);
                        var fechaDesdeD = (DateTime)popup.GetFieldValue(EntitiesFields.Property_FechaDesde);
                        var fechaHastaD = (DateTime)popup.GetFieldValue(EntitiesFields.Property_FechaHasta);
                        var tipoEmpleado = (TipoEmpleado)popup.GetFieldValue(EntitiesFields.Property_TipoEmpleado);
                        // A start date after the end date is rejected before any recalculation
                        // runs.
                        if (fechaDesdeD > fechaHastaD)
                        {
                            MessageHandler.ShowErrorMessage(ContainerWindow, Labels.ComisionesGeneradas_ErrorFechas, wait);
                            return;
                        }

                        // With a type chosen but no seller, the recalculation covers every seller
                        // of that type. The user is asked to confirm with the type name shown, and
                        // declining aborts.
                        if (vendedorD == null && tipoEmpleado != null)
                        {
                            if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, StringUtils.FormatString(Labels.ComisionesGeneradas_ActualizarVendedores, tipoEmpleado.Nombre), wait))
                                return;
                        }

                        // Unset popup fields are sent as null IDs, which leaves that filter open.
                        var comisionesAplicadas = Facade.ReGenerateComisionVendedor(
                            fechaDesdeD,
                            fechaHastaD,
                            vendedorD?.User.GetEntityID(),
                            sucursalD?.GetEntityID(),
                            tipoEmpleado?.GetEntityID()
                        );
                        // A null result is reported as zero commissions.
                        var cantidadComisionesAplicadas = comisionesAplicadas?.Count ?? 0;

                        MessageHandler.ShowInformationMessage(ContainerWindow, StringUtils.FormatString(Labels.ComisionesGeneradas_ResultadoComisionesGeneradas, cantidadComisionesAplicadas), wait);
                        // The refresh uses the screen's own filter properties, not the values
                        // entered in the popup.
                        SearchDocsButton_Click(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Builds a brush from a semicolon-separated byte list, falling back to black.
        /// </summary>
        public Brush ComisionVendedorColorReal
        {
            get
            {
                if (!"".IsNullOrWhiteSpace())
                {
                    var split = "".Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    // Three parts are read as R, G, B and four as A, R, G, B; any other count
                    // gives black.
                    if (split.Length == 3)
                        return new SolidColorBrush(Color.FromRgb(byte.Parse(split[0]), byte.Parse(split[1]), byte.Parse(split[2])));
                    if (split.Length == 4)
                        return new SolidColorBrush(Color.FromArgb(byte.Parse(split[0]), byte.Parse(split[1]), byte.Parse(split[2]), byte.Parse(split[3])));
                }
                return Brushes.Black;
            }
        }

        private void LnkRecalculoComisiones_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    // A null ID opens the recalculation window without tying it to a grid row.
                    var win = new RecalculoComision(App, null);
                    win.ShowPopup(ContainerWindow, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void LnkRecalculoComisionesSingle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var item = GridControlHelper.GetFocusedItem<ComisionGeneradas>(GridDataDocs);
                    if (item == null)
                        return;

                    // Opens the recalculation window for the focused row's IDRecalculo; nothing
                    // happens when no row is focused.
                    var win = new RecalculoComision(App, item.IDRecalculo);
                    win.ShowPopup(ContainerWindow, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
                }
