/*
 * Maintenance screen for promotion rules, meaning `Promocion` entities of type `PROMOCIONES`. It
 * lists, creates, copies, saves and deletes them through the server facade. The condition, CADA
 * and action texts are edited in popups and compiled before any save. A side grid of test
 * invoices, either simulated or loaded from stored ones, lets the user run the current rule and
 * see the discounts and messages it produces. The base class supplies `Actual`, the edit `State`
 * and the save cycle. Controls inside templates are captured by their `Tag` as they initialize,
 * and the test bar is built only once the grid, bar manager and bar container have all been
 * captured.
 */
using DevExpress.Xpf.Layout.Core;
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Busquedas;
using BeldeVik.Misc;
using IPoint.Promociones.Commons;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace BeldeVik.Mantenimientos
{
    public partial class MtoReglasPromociones : MtoBasico<Promocion>, INotifyPropertyChanged
    {

        /// <summary>
        /// Companies loaded in `Initialize`; they feed the `EmpresasLookup` view source and let
        /// `NewItem` pick the instance matching the session company, so `Initialize` must have run
        /// first.
        /// </summary>
        private List<Empresa> Empresas;

        /// <summary>
        /// Uses `as`, so this is null whenever `Facade` is not a `ServerFacade`.
        /// </summary>
        public ServerFacade ServerFacade
        {
            get
            {
                return Facade as ServerFacade;
            }
        }

        /// <summary>
        /// Last compile result shown to the user. The setter raises no notification, so every
        /// writer calls `RaisePropertyChanged` itself.
        /// </summary>
        public string MensajeCompilacion { get; set; }

        /// <summary>
        /// Compile status images, captured by `Tag` in `Controls_Initialized`; `DoCompilar` shows
        /// exactly one of them.
        /// </summary>
        Image ImgCompOK;
        Image ImgCompError;

        /// <summary>
        /// Test grid and its toolbar host, captured by `Tag`. The toolbar is built only when all
        /// three are non-null.
        /// </summary>
        private DevExpress.Xpf.Grid.GridControl GridTest;
        private DevExpress.Xpf.Bars.BarManager DetailBarManager;
        private DevExpress.Xpf.Bars.BarContainerControl ListBarDetail;

        /// <summary>
        /// One row of the test grid: an invoice plus the message from the last rule run, which is
        /// either the rule's screen message or an exception text.
        /// </summary>
        public class TestFacturaPromo
        {
            public Factura Factura { get; set; }
            public string Mensaje { get; set; }
        }

        /// <summary>
        /// In-memory test invoices. They are not saved with the rule, and their results are cleared
        /// whenever the selected rule changes.
        /// </summary>
        public List<TestFacturaPromo> FacturasTest { get; set; }

        /// <summary>
        /// Product categories read once in the constructor and handed to every rule execution.
        /// </summary>
        private List<CategoriaProducto> AllCategorias;

        /// <summary>
        /// Edit buffer for the rule colour: `ActualChanged` fills it from `RealColor` (black when
        /// there is no rule), and `SaveEntity` writes it back.
        /// </summary>
        public System.Windows.Media.Color Color { get; set; }

        /// <summary>
        /// Whether the facade reports the current rule as already used; recomputed on each
        /// selection change and false when nothing is selected.
        /// </summary>
        public bool ReglaUtilizada { get; set; }

        public MtoReglasPromociones(IIPointApp app) : base(app)
        {
            FacturasTest = new List<TestFacturaPromo>();
            AllCategorias = PrincipalBase.AllCategoriasProducto;
        }

        /// <summary>
        /// Loads every promotion together with its group navigation path, then keeps only
        /// `PROMOCIONES` rules; when the session has a company, only that company's rules are kept
        /// as well.
        /// </summary>
        protected override List<Promocion> NewItemList()
        {
            if (App.SessionManager.Empresa != null)
                return ServerFacade.GetAllObject<Promocion>(true, x => x.PromocionesEnGrupo[0].PromocionesGrupo).Where(x => x.IDEmpresa == App.SessionManager.Empresa.ID && x.TipoPromocionComision == TipoPromocionComision.PROMOCIONES).ToList();
            else
                return ServerFacade.GetAllObject<Promocion>(true, x => x.PromocionesEnGrupo[0].PromocionesGrupo).Where(x => x.TipoPromocionComision == TipoPromocionComision.PROMOCIONES).ToList();
        }

        /// <summary>
        /// Order matters. The rule must compile first, since any non-empty message aborts with an
        /// error; then the validity range is checked. Only after both does the base save run.
        /// Compiling here also updates the status images.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            if (!StringUtils.IsNullOrWhiteSpace(DoCompilar()))
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.MtoReglasComisionesPopup_SaveNoCompila, wait);
                return false;
            }
            else if (!ValidateVigencia())
                return false;
            return base.DoSave(closing, wait);
        }

        /// <summary>
        /// Copies the colour buffer into `RealColor` before saving, so a colour chosen in the
        /// editor is what gets stored.
        /// </summary>
        protected override void SaveEntity(Promocion e, WaitCursorHelper wait)
        {
            e.RealColor = Color;
            Facade.SaveReglaPromocion(e);
        }

        protected override void DeleteEntity(Promocion e, WaitCursorHelper wait)
        {
            ServerFacade.DeletePromocion(e.GetEntityID());
        }

        /// <summary>
        /// A new rule starts now and is typed `PROMOCIONES`. With a session company, `Empresa` is
        /// the matching instance from `Empresas`, or null if none matches (`FirstOrDefault`), so
        /// the lookup editor can show it.
        /// </summary>
        public override object NewItem()
        {
            if (App.SessionManager.Empresa != null)
                return new Promocion()
                {
                    Empresa = Empresas.Where(x => x.ID == App.SessionManager.Empresa.ID).FirstOrDefault(),
                    TipoPromocionComision = TipoPromocionComision.PROMOCIONES,
                    VigenciaDesde = DateTime.Now
                };
            else return new Promocion()
            {
                TipoPromocionComision = TipoPromocionComision.PROMOCIONES,
                VigenciaDesde = DateTime.Now
            };
        }

        /// <summary>
        /// Copies the rule texts and display fields, prefixes the name with the copy label, enables
        /// the copy and starts it ten minutes from now while keeping the original end date.
        /// Example: at 09:00 the copy starts at 09:10, so an original end of 09:05 would make
        /// `ValidateVigencia` reject its save.
        /// </summary>
        public override object NewItemCopy()
        {
            Promocion cp = new Promocion()
            {
                Empresa = Actual.Empresa,
                TipoPromocionComision = Actual.TipoPromocionComision,
                Nombre = IPoint.Commons.UI.Properties.Labels.CreateCopy_ItemName + " " + Actual.Nombre,
                Habilitada = true,
                Descripcion = Actual.Descripcion,
                MensajePantalla = Actual.MensajePantalla,
                TextoAccion = Actual.TextoAccion,
                TextoCADA = Actual.TextoCADA,
                TextoCondicion = Actual.TextoCondicion,
                TipoPromocion = Actual.TipoPromocion,
                Color = Actual.Color,
                VigenciaDesde = DateTime.Now.AddMinutes(10),
                VigenciaHasta = Actual.VigenciaHasta
            };
            return cp;
        }
        /// <summary>
        /// `InitializeComponent` must run before `MtoControl` is touched. Companies are then loaded
        /// and bound to the `EmpresasLookup` resource, and removing and copying are enabled.
        /// </summary>
        protected override InitParams Initialize()
        {
            InitializeComponent();
            Empresas = ServerFacade.GetAllEmptyObject<Empresa>(_QueryHelper);
            (MtoControl.Resources["EmpresasLookup"] as CollectionViewSource).Source = Empresas;
            return new InitParams { ControlBasico = MtoControl, CanRemove = true, CanCreateCopy = true };
        }

        
        /// <summary>
        /// Runs on each selection change. It resets the compile feedback, loads the colour buffer,
        /// lets the base update, re-notifies the nested validity paths, clears test results that
        /// belonged to the previous rule and asks the server whether the new rule is in use.
        /// </summary>
        public override void ActualChanged()
        {
            // The images can still be null if their `Initialized` events have not fired yet.
            if (ImgCompOK != null && ImgCompError != null)
            {
                ImgCompOK.Visibility = ImgCompError.Visibility = System.Windows.Visibility.Hidden;
            }
            MensajeCompilacion = "";
            RaisePropertyChanged(x => x.MensajeCompilacion);
            this.Color = System.Windows.Media.Colors.Black;
            if (Actual != null)
                this.Color = Actual.RealColor;
            RaisePropertyChanged(x => x.Color);

            base.ActualChanged();

            // Path-style notifications so editors bound to `Actual.VigenciaDesde` and
            // `Actual.VigenciaHasta` refresh.
            RaisePropertyChanged("Actual.VigenciaDesde");
            RaisePropertyChanged("Actual.VigenciaHasta");

            // Clears each row's message and the invoice-level and line-level rule discounts, so
            // old results are not shown against a different rule.
            FacturasTest.ForEach(x =>
            {
                x.Mensaje = "";
                x.Factura.DescuentoPromoReglas = 0;
                x.Factura.Lineas.ToList().ForEach(l => l.DescuentoPromoReglas = 0);
            });
            if (GridTest != null)
                GridTest.RefreshData();
            // Makes a server query on every selection change; false when `Actual` is null.
            ReglaUtilizada = Actual != null && Facade.IsReglaPromocionUtilizada(Actual.GetEntityID(), _QueryHelper);
            RaisePropertyChanged(x => x.ReglaUtilizada);
        }

        public override void UpdateControls()
        {
            base.UpdateControls();
        }

        /// <summary>
        /// Shared `Initialized` handler for templated controls, keyed by their `Tag` string;
        /// unknown tags are ignored. It may fire several times, which is harmless because the
        /// toolbar builder returns early once items exist. A sender that is not a
        /// `FrameworkElement` throws and ends up in the exception handler.
        /// </summary>
        private void Controls_Initialized(object sender, EventArgs e)
        {
            try
            {
                switch (StringUtils.ToStringOrEmpty((sender as FrameworkElement).Tag))
                {
                    case "ImgCompOK":
                        ImgCompOK = sender as Image;
                        break;
                    case "ImgCompError":
                        ImgCompError = sender as Image;
                        break;
                    case "GridTest":
                        GridTest = sender as DevExpress.Xpf.Grid.GridControl;
                        break;
                    case "DetailBarManager":
                        DetailBarManager = sender as DevExpress.Xpf.Bars.BarManager;
                        break;
                    case "ListBarDetail":
                        ListBarDetail = sender as DevExpress.Xpf.Bars.BarContainerControl;
                        break;
                }

                if (GridTest != null && DetailBarManager != null && ListBarDetail != null)
                    CreateBarManagerItemsAndBars();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// With a session company every rule belongs to it and `NewItem` assigns it, so the company
        /// editor is collapsed.
        /// </summary>
        private void EmpresaItem_Initialized(object sender, EventArgs e)
        {
            try
            {
                if (App.SessionManager.Empresa != null)
                    (sender as FrameworkElement).Visibility = System.Windows.Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// For the same reason the company column is hidden, removed from the column chooser and
        /// ungrouped (`GroupIndex -1`), since every row would show the same value.
        /// </summary>
        private void MtoControl_GridLoaded(object sender, EventArgs e)
        {
            try
            {
                if (App.SessionManager.Empresa != null)
                {
                    DevExpress.Xpf.Grid.GridColumn col = MtoControl.Grid.Columns["Empresa.Nombre"];
                    col.Visible = col.ShowInColumnChooser = false;
                    col.GroupIndex = -1;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Manual compile: an empty result becomes a success text, otherwise the compiler message
        /// is shown as is.
        /// </summary>
        private void BtnCompilar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    string resultado = DoCompilar();
                    if (StringUtils.IsNullOrWhiteSpace(resultado))
                        MensajeCompilacion = "Compilación Satisfactoria.";
                    else
                        MensajeCompilacion = resultado;
                    RaisePropertyChanged(x => x.MensajeCompilacion);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Outside edit mode (`NONE`) the condition opens read-only in a `TextViewer`, and only if
        /// it has text. In edit mode the `CONDICION` popup is prefilled; on acceptance the text is
        /// stored, the editor is marked modified and the entity change is raised.
        /// </summary>
        private void BtnEditCondicion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (this.State == EditState.NONE)
                    {
                        if (StringUtils.IsNullOrWhiteSpace(Actual.TextoCondicion)) return;
                        TextViewer tv = new TextViewer(Actual.TextoCondicion);
                        tv.ShowWindowDialog(wait);
                    }
                    else
                    {
                        MtoReglasComisionesPopup popup = new MtoReglasComisionesPopup(App, MtoReglasComisionesPopup.PopupType.CONDICION, Actual.TextoCondicion);
                        if (popup.ShowPopup(ContainerWindow, wait))
                        {
                            Actual.TextoCondicion = popup.ReglaText;

                            SetModified(sender as FrameworkElement);
                            RaiseActualChanged();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Same view/edit pattern as the condition button, applied to the CADA text with the `CADA`
        /// popup type.
        /// </summary>
        private void BtnEditCada_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (this.State == EditState.NONE)
                    {
                        if (StringUtils.IsNullOrWhiteSpace(Actual.TextoCADA)) return;
                        TextViewer tv = new TextViewer(Actual.TextoCADA);
                        tv.ShowWindowDialog(wait);
                    }
                    else
                    {
                        MtoReglasComisionesPopup popup = new MtoReglasComisionesPopup(App, MtoReglasComisionesPopup.PopupType.CADA, Actual.TextoCADA);
                        if (popup.ShowPopup(ContainerWindow, wait))
                        {
                            Actual.TextoCADA = popup.ReglaText;

                            SetModified(sender as FrameworkElement);
                            RaiseActualChanged();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Same view/edit pattern again, applied to the action text with the `ACCION` popup type.
        /// </summary>
        private void BtnEditAccion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (this.State == EditState.NONE)
                    {
                        if (StringUtils.IsNullOrWhiteSpace(Actual.TextoAccion)) return;
                        TextViewer tv = new TextViewer(Actual.TextoAccion);
                        tv.ShowWindowDialog(wait);
                    }
                    else
                    {
                        MtoReglasComisionesPopup popup = new MtoReglasComisionesPopup(App, MtoReglasComisionesPopup.PopupType.ACCION, Actual.TextoAccion);
                        if (popup.ShowPopup(ContainerWindow, wait))
                        {
                            Actual.TextoAccion = popup.ReglaText;

                            SetModified(sender as FrameworkElement);
                            RaiseActualChanged();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Opens the invoice simulator for the current rule and appends its resulting `Invoice` as
        /// a new test row once the popup closes.
        /// </summary>
        private void bNewFacturaTest_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    SimulacionFacturas2 fastInv = new SimulacionFacturas2(App, wait, Actual);
                    fastInv.ShowPopup(ContainerWindow, wait);
                    FacturasTest.Add(new TestFacturaPromo()
                    {
                        Factura = fastInv.Invoice
                    });
                    RaisePropertyChanged(x => x.FacturasTest);
                    GridTest.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Picks a stored invoice, reloads it by ID and loads the header relations and line product
        /// graph that the rule engine reads. It then adds the invoice as a row and resets every
        /// row's results, whether or not a selection was made.
        /// </summary>
        private void bAddFacturaTest_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    FacturaSelection facturaSelect = GetSingle<Factura, FacturaSelection>(App, wait, false, false);
                    facturaSelect.DoViewOnSelect = false;
                    if (facturaSelect.ShowPopup(ContainerWindow, wait))
                    {
                        Factura inv = Facade.GetEmptyObjectByID<Factura>(facturaSelect.SelectedItem.ID, _QueryHelper);
                        Facade.LoadPropertiesIfNull<Factura>(inv, _QueryHelper,
                            x => x.TipoDocumento,
                            x => x.Moneda,
                            x => x.Sucursal.POSs,
                            x => x.Sucursal.Direccion,
                            x => x.Vendedor.Empleado,
                            x => x.Cajero.Empleado,
                            x => x.ListaPrecio.Moneda,
                            x => x.Cliente.CuentasSistExterno[0].SistemaExterno);

                        // `Direcciones` exists only on `ClienteRetail`, so other client types skip
                        // this load.
                        if (inv.Cliente is ClienteRetail)
                            Facade.LoadPropertiesIfNull<ClienteRetail>(inv.Cliente as ClienteRetail, _QueryHelper,
                                x => x.Direcciones
                            );
                            
                        // The line graph goes through the forced loader rather than the if-null
                        // loader used for the header.
                        Facade.LoadPropertiesForced<Factura>(inv, _QueryHelper,
                            x => x.Lineas[0].SKUEmpresa.CodigosBarras,
                            x => x.Lineas[0].SKUEmpresa.SKU.Producto,
                            x => x.Lineas[0].SKUEmpresa.SKU.Talle,
                            x => x.Lineas[0].SKUEmpresa.ProductoEmpresa.Impuesto,
                            x => x.Lineas[0].SKUEmpresa.ProductoEmpresa.Producto.Temporada,
                            x => x.Lineas[0].SKUEmpresa.SKU.Valores,
                            x => x.Lineas[0].SKUEmpresa.Calidad,
                            x => x.Lineas[0].SKUEmpresa.ProductoEmpresa.Producto.ValoresCategoria
                            );

                        FacturasTest.Add(new TestFacturaPromo()
                        {
                            Factura = inv
                        });
                        // A failure loading external-system data is ignored; the invoice stays in
                        // the list.
                        try
                        {
                            Facade.LoadClienteSistemasExternosProperties(inv);
                        }
                        catch { }
                    }

                    FacturasTest.ForEach(x =>
                    {
                        x.Mensaje = "";
                        x.Factura.DescuentoPromoReglas = 0;
                        x.Factura.Lineas.ToList().ForEach(l => l.DescuentoPromoReglas = 0);
                    });
                    RaisePropertyChanged(x => x.FacturasTest);
                    GridTest.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Removes the selected grid rows from `FacturasTest` through the base helper, then
        /// refreshes bindings and the grid.
        /// </summary>
        private void bRemoveFacturaTest_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                RemoveFromGrid(GridTest, FacturasTest);
                RaisePropertyChanged(x => x.FacturasTest);
                GridTest.RefreshData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Only simulated invoices (`IsNewEntity`) can be edited; stored invoices get an error
        /// message. The simulator reopens on the row's invoice, and its result replaces `Factura`
        /// on that same row.
        /// </summary>
        private void bEditFacturaTest_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    TestFacturaPromo item = GridTest.GetFocusedRow() as TestFacturaPromo;
                    if (item == null) return;
                    if (!item.Factura.IsNewEntity())
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.MtoReglasPromociones_EditFactura_OnlySimulacion, wait);
                        return;
                    }

                    SimulacionFacturas2 fastInv = new SimulacionFacturas2(App, wait, Actual, item.Factura);
                    fastInv.ShowPopup(ContainerWindow, wait);
                    int index = FacturasTest.IndexOf(item);
                    item.Factura = fastInv.Invoice;
                    RaisePropertyChanged(x => x.FacturasTest);
                    GridTest.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Runs the current rule against every test invoice. Each row is reset first, and line
        /// point factors go back to 1. The engine's actions are then applied to the row. An
        /// exception on one invoice becomes that row's message, and the loop continues with the
        /// next invoice.
        /// </summary>
        private void bExecTest_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    foreach (TestFacturaPromo TestFacturaPromo in FacturasTest)
                    {
                        TestFacturaPromo.Mensaje = "";
                        TestFacturaPromo.Factura.DescuentoPromoReglas = 0;
                        TestFacturaPromo.Factura.Lineas.ToList().ForEach(l =>
                        {
                            l.DescuentoPromoReglas = 0;
                            l.FactorPuntosGeneradosPromociones = 1;
                        }
                        );
                        // A detached copy built from `Actual`'s current, possibly unsaved, fields.
                        // It is forced to enabled so that even a disabled rule can be tested.
                        Promocion promocion = new Promocion
                        {
                            Descripcion = Actual.Descripcion,
                            Habilitada = true,
                            MensajePantalla = Actual.MensajePantalla,
                            Nombre = Actual.Nombre,
                            TextoAccion = Actual.TextoAccion,
                            TextoCADA = Actual.TextoCADA,
                            TextoCondicion = Actual.TextoCondicion,
                            TipoPromocion = Actual.TipoPromocion,
                            TipoPromocionComision = Actual.TipoPromocionComision,
                            VigenciaDesde = Actual.VigenciaDesde,
                            VigenciaHasta = Actual.VigenciaHasta,
                        };

                        try
                        {
                            // Business variables effective at the current time are fetched again
                            // for each invoice.
                            List<VariableNegocio> variables = Facade.GetEffectiveVariablesNegocio(DateTime.Now, _QueryHelper);
                            // The engine takes a group, so the copied rule is wrapped in a
                            // one-member group.
                            PromocionesGrupo promocionesGrupo = new PromocionesGrupo();
                            promocionesGrupo.PromocionesEnGrupo.Add(new PromocionEnGrupo()
                                { Promocion = promocion });

                            List<PromoAction> listaAcciones = SimulacionFacturas2.EjecutarPromocionesComisiones(
                                Facade as IPoint.Server.BL.ServerFacade, TestFacturaPromo.Factura, 
                                promocionesGrupo,
                                false, AllCategorias, variables, TipoPromocionComision.PROMOCIONES
                            );

                            if (listaAcciones != null)
                            {
                                foreach (var accion in listaAcciones)
                                {
                                    // Actions apply in list order, so a later transaction discount
                                    // overwrites an earlier one. Example: a line-discount action
                                    // of 10 for article 7 followed by a transaction-discount
                                    // action of 5 sets the line with `InvoiceArticleID` 7 to 10
                                    // and the invoice to 5.
                                    if (accion.ShowMessage)
                                        TestFacturaPromo.Mensaje = Actual.MensajePantalla;

                                    if (accion.Action == PromoActionsEnum.DescuentoTransaccion)
                                        TestFacturaPromo.Factura.DescuentoPromoReglas = (double)accion.Discount;

                                    else if (accion.Action == PromoActionsEnum.DescuentoLinea)
                                    {
                                        // An action whose article matches no line is ignored.
                                        FacturaLinea line = TestFacturaPromo.Factura.Lineas.Where(x => x.InvoiceArticleID == accion.InvoiceArticleID).FirstOrDefault();
                                        if (line != null)
                                            line.DescuentoPromoReglas = (double)accion.Discount;
                                    }
                                }
                            }
                        }
                        catch (Exception err)
                        {
                            TestFacturaPromo.Mensaje = err.Message;
                        }
                    }
                    GridTest.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Returns null when the rule compiles or when there is no rule, and the
        /// `BusinessException` message when it does not; any other exception reaches the caller.
        /// Both images must already be captured, because it sets them directly: OK is shown first
        /// and swapped for error on failure.
        /// </summary>
        private string DoCompilar()
        {
            try
            {
                ImgCompOK.Visibility = System.Windows.Visibility.Visible;
                ImgCompError.Visibility = System.Windows.Visibility.Hidden;
                if (Actual == null) return null;

                Facade.CompilarPromocion(Actual, true);

                return null;
            }
            catch (BusinessException bex)
            {
                ImgCompError.Visibility = System.Windows.Visibility.Visible;
                ImgCompOK.Visibility = System.Windows.Visibility.Hidden;
                return bex.Message;
            }
        }

        /// <summary>
        /// Builds the test toolbar once, since existing items cause an early return. It creates
        /// five buttons wired to the test handlers and registers them on the manager. Then it adds
        /// a bar that links them by `Name`, docked to the container named `ListBarDetail`, with the
        /// run button pushed to the far end.
        /// </summary>
        private void CreateBarManagerItemsAndBars()
        {
            if (DetailBarManager != null)
            {
                if (DetailBarManager.Items.Any()) return;

                DetailBarManager.Bars.Clear();
                DetailBarManager.Items.Clear();

                DevExpress.Xpf.Bars.BarButtonItem bAdd = new DevExpress.Xpf.Bars.BarButtonItem()
                {
                    Name = "bAddDetail",
                    Content = Properties.Labels.MtoReglasPromociones_AddFacturaExistente,
                    Style = Application.Current.Resources["BarBtnNew"] as Style
                };

                DevExpress.Xpf.Bars.BarButtonItem bNew = new DevExpress.Xpf.Bars.BarButtonItem()
                {
                    Name = "bNewDetail",
                    Content = Properties.Labels.MtoReglasPromociones_NewSimulacionFactura,
                    Style = Application.Current.Resources["BarBtnNew"] as Style
                };

                DevExpress.Xpf.Bars.BarButtonItem bEdit = new DevExpress.Xpf.Bars.BarButtonItem()
                {
                    Name = "bEditDetail",
                    Style = Application.Current.Resources["BarBtnEdit"] as Style
                };

                DevExpress.Xpf.Bars.BarButtonItem bRemove = new DevExpress.Xpf.Bars.BarButtonItem()
                {
                    Name = "bRemoveDetail",
                    Style = Application.Current.Resources["BarBtnDelete"] as Style
                };

                DevExpress.Xpf.Bars.BarButtonItem bExec = new DevExpress.Xpf.Bars.BarButtonItem()
                {
                    Name = "bExecDetail",
                    Content = Properties.Labels.MtoReglasPromociones_EjecutarPromocion
                };

                bAdd.ItemClick += bAddFacturaTest_ItemClick;
                bNew.ItemClick += bNewFacturaTest_ItemClick;
                bEdit.ItemClick += bEditFacturaTest_ItemClick;
                bRemove.ItemClick += bRemoveFacturaTest_ItemClick;
                bExec.ItemClick += bExecTest_ItemClick;

                DetailBarManager.Items.Add(bAdd);
                DetailBarManager.Items.Add(bNew);
                DetailBarManager.Items.Add(bEdit);
                DetailBarManager.Items.Add(bRemove);
                DetailBarManager.Items.Add(bExec);

                DevExpress.Xpf.Bars.Bar OptionsBar = new DevExpress.Xpf.Bars.Bar()
                {
                    Caption = Properties.Labels.OptionsBarCaption,
                    UseWholeRow = DevExpress.Utils.DefaultBoolean.True,
                    AllowQuickCustomization = DevExpress.Utils.DefaultBoolean.False,
                    ShowDragWidget = false,
                    GlyphSize = DevExpress.Xpf.Bars.GlyphSize.Small,
                    DockInfo = new DevExpress.Xpf.Bars.BarDockInfo() { ContainerName = "ListBarDetail" },
                    ItemLinks =
                            {
                                    new DevExpress.Xpf.Bars.BarButtonItemLink() { BarItemName = bAdd.Name, BarItemDisplayMode = DevExpress.Xpf.Bars.BarItemDisplayMode.ContentAndGlyph },
                                    new DevExpress.Xpf.Bars.BarButtonItemLink() { BarItemName = bNew.Name, BarItemDisplayMode = DevExpress.Xpf.Bars.BarItemDisplayMode.ContentAndGlyph },
                                    new DevExpress.Xpf.Bars.BarButtonItemLink() { BarItemName = bEdit.Name },
                                    new DevExpress.Xpf.Bars.BarButtonItemLink() { BarItemName = bRemove.Name },
                                    new DevExpress.Xpf.Bars.BarButtonItemLink() { BarItemName = bExec.Name, Alignment = DevExpress.Xpf.Bars.BarItemAlignment.Far },
                            }
                };

                DetailBarManager.Bars.Add(OptionsBar);

                // The container's name must equal the bar's `DockInfo.ContainerName` for the bar
                // to dock into it.
                ListBarDetail.Name = "ListBarDetail";
            }
        }

        /// <summary>
        /// A click on the condition text acts like its edit button; the CADA and action texts below
        /// do the same.
        /// </summary>
        private void txtCondicion_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            BtnEditCondicion_Click(sender, e);
        }

        private void txtCada_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            BtnEditCada_Click(sender, e);
        }

        private void txtAccion_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            BtnEditAccion_Click(sender, e);
        }

        /// <summary>
        /// Ignored outside edit mode, and a cleared value keeps the current start. Only values not
        /// earlier than now are written. Example: at 10:00, picking 09:30 leaves
        /// `Actual.VigenciaDesde` unchanged, while 10:30 is stored.
        /// </summary>
        private void VigenciaDesde_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            try
            {
                if (State == EditState.NONE)
                {
                    return;
                }

                if (e.NewValue == null)
                {
                    return;
                }

                DateTime value = (DateTime)e.NewValue;
                
                if (value >= DateTime.Now)
                {
                    Actual.VigenciaDesde = value;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Clearing the editor makes the rule open-ended. A value is stored only if it is not
        /// earlier than the start, so an end equal to the start is accepted.
        /// </summary>
        private void VigenciaHasta_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            try
            {
                if (State == EditState.NONE)
                {
                    return;
                }

                if (e.NewValue == null)
                {
                    Actual.VigenciaHasta = null;
                    return;
                }

                DateTime value = (DateTime)e.NewValue;

                if (value >= Actual.VigenciaDesde)
                {
                    Actual.VigenciaHasta = value;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// The `BusinessException` is thrown inside its own `try` so that `ExceptionHandler` shows
        /// it as a warning and the method returns false. An open end date always passes, and a null
        /// `Actual` also lands in the handler and returns false.
        /// </summary>
        private bool ValidateVigencia()
        {
            try
            {
                if (Actual.VigenciaHasta.HasValue && Actual.VigenciaDesde > Actual.VigenciaHasta)
                {
                    throw new BusinessException("La fecha final de vigencia debe ser mayor que la inicial", ExceptionType.WARNING);
                }

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
                return false;
            }
        }
    }
}
