/*
 * Maintains groups of commission rules, which are PromocionesGrupo records of type PorcComision.
 * It also offers a test area where invoices are run through the current group to preview the
 * seller's commission. Controls inside templates are captured by their Tag in
 * Controls_Initialized, and the detail and test toolbars are built once all of them exist.
 * ActualChanged copies the current group's branches and PromocionEnGrupo rows into the branch list
 * and ListDetail. The user edits those copies, DoSave validates them, and SaveEntity writes
 * membership changes back to the entity before the server save. FacturasTest lives across group
 * changes, but every group change or list change resets its computed commissions.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Busquedas;
using BeldeVik.Misc;
using BeldeVik.Properties;
using IPoint.Promociones.Commons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using ItemClickEventArgs = DevExpress.Xpf.Bars.ItemClickEventArgs;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Interaction logic for MtoGrupoReglasComisiones.xaml
    /// </summary>
    public partial class MtoGrupoReglasComisiones : MtoBasico<PromocionesGrupo>
    {
        /// <summary>
        /// The base facade is cast with "as", so this is null when the base facade is not a
        /// ServerFacade.
        /// </summary>
        public new ServerFacade Facade => base.Facade as ServerFacade;
        /// <summary>
        /// These control fields are assigned only in Controls_Initialized, matched by Tag. They
        /// stay null until their control initializes, which is why ActualChanged, UpdateControls
        /// and the bar builder check them first.
        /// </summary>
        ListBoxEdit ListSucursales;
        GridControl DetailGrid;
        DevExpress.Xpf.Bars.BarManager DetailBarManager;
        DevExpress.Xpf.Bars.BarContainerControl ListBarDetail;
        DevExpress.Xpf.Bars.BarButtonItem BtnBarNewDetail;
        DevExpress.Xpf.Bars.BarButtonItem BtnBarDeleteDetail;
        GridControl GridTest;
        DevExpress.Xpf.Bars.BarContainerControl ListBarDetailTest;

        /// <summary>
        /// Bound as DetailGrid's ItemsSource and created together with it. It holds the same
        /// PromocionEnGrupo instances as the current group, so cell edits change the entity rows
        /// directly, while additions and removals are reconciled in SaveEntity.
        /// </summary>
        public ObservableCollection<PromocionEnGrupo> ListDetail { get; set; }

        /// <summary>
        /// Loaded in Initialize. NewItem takes its branch and company instances from these lists,
        /// so new groups reference the same objects the lookups show.
        /// </summary>
        List<Empresa> Empresas;
        List<Sucursal> Sucursales;
        /// <summary>
        /// Test invoices, each wrapped in a TestFacturaPromo. The commission columns are reset to 0
        /// and an empty color whenever the current group changes or an invoice is added.
        /// </summary>
        public List<MtoReglasPromociones.TestFacturaPromo> FacturasTest { get; set; }
        /// <summary>
        /// Loaded once here and passed to every commission simulation in bExecTest_ItemClick.
        /// </summary>
        List<CategoriaProducto> AllCategorias;

        public MtoGrupoReglasComisiones(IIPointApp app) : base(app)
        {
            // Created before anything else can read it, because ActualChanged iterates it.
            FacturasTest = new List<MtoReglasPromociones.TestFacturaPromo>();
            AllCategorias = Facade.GetAllEmptyObject<CategoriaProducto>(_QueryHelper, true);
            MtoControl.Grid.Columns["TipoPromocionComision"].ReadOnly = true; // the screen's filter fixes it
        }

        /// <summary>
        /// Loads all groups with their branches and promotions, then filters in memory to
        /// PorcComision. If the session has a company, only that company's groups are kept. For
        /// example, with session company 3, a PorcComision group of company 4 is dropped.
        /// </summary>
        protected override List<PromocionesGrupo> NewItemList()
        {
            if (App.SessionManager.Empresa != null)
                return Facade.GetAllObject<PromocionesGrupo>(_QueryHelper, true, x => x.Sucursales, x => x.PromocionesEnGrupo[0].Promocion)
                    .Where(x => x.IDEmpresa == App.SessionManager.Empresa.ID && x.TipoPromocionComision == TipoPromocionComision.PorcComision).ToList();
            else
                return Facade.GetAllObject<PromocionesGrupo>(_QueryHelper, true, x => x.Sucursales, x => x.PromocionesEnGrupo[0].Promocion)
                    .Where(x => x.TipoPromocionComision == TipoPromocionComision.PorcComision).ToList();
        }

        /// <summary>
        /// Branch membership is rebuilt from the list box selection. Groups no longer selected are
        /// removed first, then newly selected ones are added. Each Except result is materialized
        /// with ToList so the lazy query is not still reading the collection being changed.
        /// </summary>
        protected override void SaveEntity(PromocionesGrupo e, WaitCursorHelper wait)
        {
            List<Sucursal> selSucursales = ListSucursales.SelectedItems.Cast<Sucursal>().ToList();
            e.Sucursales.Except(selSucursales).ToList()
                .ForEach(x => e.Sucursales.Remove(x));
            selSucursales.Except(e.Sucursales).ToList()
                .ForEach(x => e.Sucursales.Add(x));

            // Rows the user removed from ListDetail go through RemoveWithDelete, and rows that are
            // only in ListDetail are added. The whole group is then sent to SaveGrupoPromociones.
            e.PromocionesEnGrupo.Except<PromocionEnGrupo>(ListDetail).ToList()
               .ForEach(x => e.PromocionesEnGrupo.RemoveWithDelete(x));
            ListDetail.Except(e.PromocionesEnGrupo).ToList()
                .ForEach(x => e.PromocionesEnGrupo.Add(x));          

            Facade.SaveGrupoPromociones(e);
        }

        protected override InitParams Initialize()
        {
            // The lookup sources below are set after the XAML is loaded, because the resources
            // they fill come from it.
            this.InitializeComponent();

            // Branches are sorted by name for the list and lookup. The company and employee-type
            // lists feed the grid lookups through the CollectionViewSource resources.
            Sucursales = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper, true).OrderBy(x => x.Nombre).ToList();
            Empresas = Facade.GetAllEmptyObject<Empresa>(_QueryHelper, true);
            (Resources["EmpresasLookup"] as CollectionViewSource).Source = Empresas;
            (Resources["SucursalLookup"] as CollectionViewSource).Source = Sucursales;
            (Resources["TipoEmpleadoLookup"] as CollectionViewSource).Source = Facade.GetAllEmptyObject<TipoEmpleado>(_QueryHelper, true).OrderBy(x => x.Nombre);
            
            // Copy and remove are enabled, which routes to NewItemCopy and Delete/DeleteEntity.
            var initParams = new InitParams
            {
                ControlBasico = MtoControl,
                CanCreateCopy = true,
                CanRemove = true,
            };

            return initParams;
        }

        /// <summary>
        /// al cambiar el caso de uso
        /// </summary>
        public override void ActualChanged()
        {
            // retomo el estado pasado a READ
            if (ListSucursales != null)
            {
                // Clears the selection one item at a time, always removing index 0 until the count
                // reaches zero, so the list starts empty before the new group's branches are
                // selected.
                while (ListSucursales.SelectedItems.Count > 0)
                {
                    ListSucursales.SelectedItems.Remove(ListSucursales.SelectedItems[0]);
                }
            }

            // Without a current group or a captured list box, the method stops here, and
            // ListDetail keeps whatever rows it held. Delete clears them in that case.
            if (Actual == null || ListSucursales == null) return;

            foreach (Sucursal suc in Actual.Sucursales)
                ListSucursales.SelectedItems.Add(suc);

            Actual.PromocionesEnGrupo.StartCollectionTrackings();

            // Reinicio test
            FacturasTest.ForEach(x =>
            {
                // Zeroes earlier test results so commissions computed for another group are not
                // shown against this one.
                x.Factura.ComisionVendedor = 0;
                x.Factura.ComisionVendedorColor = "";
            });
            GridTest.RefreshData();

            // inicializar lista de detalles
            ListDetail.Clear();
            if (Actual != null)
            {
                foreach (var d in Actual.PromocionesEnGrupo)
                {                    
                    // Adds the entity's own row instances, not copies, so grid edits go straight
                    // to the group.
                    ListDetail.Add(d);
                }
            }
        }

        /// <summary>
        /// estado del caso de uso
        /// </summary>
        public override void UpdateControls()
        {
            // The detail buttons exist only after CreateDetailBarManagerItemsAndBars has run, so
            // nothing is done before then.
            if (BtnBarDeleteDetail != null && DetailGrid != null && BtnBarNewDetail != null)
            {
                bool isState = State == EditState.READ;
                // Delete is enabled only outside READ state and while a detail row is focused. New
                // only needs the non-READ state. The branch list is editable only when the session
                // is not tied to a single branch.
                BtnBarDeleteDetail.IsEnabled = !isState && DetailGrid.GetFocusedItem<PromocionEnGrupo>() != null;
                BtnBarNewDetail.IsEnabled = !isState;
                ListSucursales.IsEnabled = App.SessionManager.Sucursal == null;
            }
        }

        /// <summary>
        /// After the base delete, a null current group means ActualChanged returned early and left
        /// the old detail rows in ListDetail. They are cleared here, and the screen is flagged as
        /// modified.
        /// </summary>
        protected override void Delete(WaitCursorHelper wait)
        {
            // borro los detalles también en memoria
            base.Delete(wait);

            if (Actual == null)
            {
                ListDetail.Clear();
                IsModified = true;
            }
        }

        protected override void DeleteEntity(PromocionesGrupo e, WaitCursorHelper wait)
        {
            // Deletion is done on the server by the entity's ID alone.
            Facade.DeletePromocionesGrupo(e.GetEntityID());
        }

        /// <summary>
        /// crear un item nuevo
        /// </summary>
        /// <returns></returns>
        public override object NewItem()
        {
            // A new group starts now and is always of type PorcComision, matching the list filter.
            var newItem = new PromocionesGrupo
            {
                VigenciaDesde = DateTime.Now,
                TipoPromocionComision = TipoPromocionComision.PorcComision,
            };

            // With a session branch, that branch is preselected. First throws if the branch is not
            // in Sucursales. The company uses FirstOrDefault and stays null when not found.
            if (App.SessionManager.Sucursal != null)
                newItem.Sucursales.Add(Sucursales.Where(x => x.ID == App.SessionManager.Sucursal.ID).First());

            if (App.SessionManager.Empresa != null)
                newItem.Empresa = Empresas.Where(x => x.ID == App.SessionManager.Empresa.ID).FirstOrDefault();
            
            return newItem;
        }

        /// <summary>
        /// Copiar un item
        /// </summary>
        /// <returns></returns>
        public override object NewItemCopy()
        {
            // Copies header fields, including the original validity dates, and prefixes the name
            // with the copy label.
            var newItem = new PromocionesGrupo
            {
                VigenciaDesde = Actual.VigenciaDesde,
                VigenciaHasta = Actual.VigenciaHasta,
                TipoPromocionComision = Actual.TipoPromocionComision,
                Descripcion = Actual.Descripcion,
                Nombre = IPoint.Commons.UI.Properties.Labels.CreateCopy_ItemName + " " + Actual.Nombre,
                Empresa = Actual.Empresa,
            };

            // Branches are shared references to the same Sucursal objects.
            foreach (Sucursal suc in Actual.Sucursales)
                newItem.Sucursales.Add(suc);

            // Each detail row becomes a new PromocionEnGrupo with the same values, so the copy
            // never shares rows with the original, only the Promocion and TipoEmpleado they point
            // to.
            foreach (PromocionEnGrupo pro in Actual.PromocionesEnGrupo)
                newItem.PromocionesEnGrupo.Add(new PromocionEnGrupo
                {
                    DeshabilitarPlanPagosConDtoFactura = pro.DeshabilitarPlanPagosConDtoFactura,
                    DeshabilitarPlanPagosCuotasMayor = pro.DeshabilitarPlanPagosCuotasMayor,
                    Orden = pro.Orden,
                    TipoEmpleado = pro.TipoEmpleado,
                    Promocion = pro.Promocion,
                    PtajeComision = pro.PtajeComision,
                    PtajePagaTercero = pro.PtajePagaTercero,
                });

            return newItem;
        }

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // Groups rows by promotion ID and employee type ID. For example, two rows for
            // promotion 5 with employee type 2 form a group of count 2 and block the save. The
            // same promotion with types 2 and 3 is allowed.
            var repetidos = ListDetail.GroupBy(x => new { X = x.Promocion.ID, Y = x.IDTipoEmpleado })
                .Select(x => x.Count())
                .Where(x => x > 1).Any();

            if (repetidos)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, Labels.MtoGrupoReglasComisiones_ComisionesRepetidas, wait);
                return false;
            }

            // Validar las comisiones en 0
            var comisionescero = ListDetail.Where(x => x.Comision <= 0).Any();
            if (comisionescero)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, Labels.MtoGrupoRelgasComisiones_ComisionesEnCero, wait);
                return false;
            }

            return base.DoSave(closing, wait);
        }

        #region Handlers para las promociones del paquete
        /// <summary>
        /// Moving the focus re-evaluates whether the delete button can be enabled.
        /// </summary>
        private void DetailView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                UpdateControls();
                PromocionEnGrupo focused = DetailGrid.GetFocusedItem<PromocionEnGrupo>();
                if (focused == null) return;           
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// Opens a multi-selection of promotions limited to the current group's company and to
        /// PorcComision. It therefore relies on Actual being set.
        /// </summary>
        private void NewDetail_Click(object sender, RoutedEventArgs ea)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var selWindow = PromocionSelection.GetMulti(App, wait, true);
                    selWindow.EmpresaFilter = Actual.Empresa;
                    selWindow.Tipo = TipoPromocionComision.PorcComision;
                    selWindow.ClearFilteredItems();
                    if (selWindow.ShowPopup(ContainerWindow, wait))
                    {
                        foreach (var item in selWindow.SelectedItemsList)
                        {
                            // Orden is recomputed per item from the list as it grows. With orders
                            // 1, 2, 3 and two promotions chosen, the new rows get 4 and 5. An
                            // empty list starts at 1.
                            var orden = ListDetail.Any() ? ListDetail.Max(x => x.Orden) + 1 : 1;
                            var promo = new PromocionEnGrupo
                            {
                                Orden = orden,
                                Promocion = Facade.GetEmptyObjectByID<Promocion>(item.ID, _QueryHelper, true)
                            };

                            ListDetail.Add(promo);
                            IsModified = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The focused row is captured before RemoveFromGrid takes it out of ListDetail. Its Orden
        /// is still needed afterwards to close the gap.
        /// </summary>
        private void DeleteDetail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selected = DetailGrid.GetFocusedItem<PromocionEnGrupo>();
                if (selected == null) return;
                                
                RemoveFromGrid(DetailGrid, ListDetail);
                selected.Promocion = null;
                // Rows after the removed one shift down by one. Removing order 2 from 1, 2, 3, 4
                // turns 3 and 4 into 2 and 3.
                var aux = ListDetail.Where(x => x.Orden > selected.Orden).ToList();
                aux.ForEach( x => x.Orden--);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Handlers Controles
        /// <summary>
        /// One Initialized handler serves several controls, which are told apart by their Tag
        /// string.
        /// </summary>
        private void Controls_Initialized(object sender, EventArgs e)
        {
            try
            {
                var tag = (sender as FrameworkElement).Tag.ToStringOrEmpty();
                switch (tag)
                {
                    case "ListSucursales":
                        ListSucursales = sender as ListBoxEdit;
                        break;

                    // The company editor is hidden when the session already fixes the company.
                    case "ItemEmpresa":
                        if (App.SessionManager.Empresa != null)
                            (sender as FrameworkElement).Visibility = Visibility.Collapsed;
                        break;

                    case "DetailGrid":
                        DetailGrid = sender as GridControl;
                        // ListDetail is created here, not in the constructor, so it exists only
                        // once the grid is known.
                        ListDetail = new ObservableCollection<PromocionEnGrupo>();
                        DetailGrid.ItemsSource = ListDetail;
                        break;

                    case "DetailBarManager":
                        DetailBarManager = sender as DevExpress.Xpf.Bars.BarManager;
                        break;

                    case "ListBarDetail":
                        ListBarDetail = sender as DevExpress.Xpf.Bars.BarContainerControl;
                        break;
                    case "ListBarDetailTest":
                        ListBarDetailTest = sender as DevExpress.Xpf.Bars.BarContainerControl;
                        break;
                    case "GridTest":
                        GridTest = sender as GridControl;
                        break;
                }

                // Comprobar si todos los controles están inicializados, para su inicialización
                if (DetailGrid != null && DetailBarManager != null && ListBarDetail != null &&
                    GridTest != null && ListBarDetailTest != null)
                    CreateDetailBarManagerItemsAndBars();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// al cargar la lista
        /// </summary>
        private void MtoControl_GridLoaded(object sender, EventArgs e)
        {
            try
            {
                // si estamos en el caso de uso de una empresa puntual, ocultar la columna de empresa
                if (App.SessionManager.Empresa != null)
                {
                    var col = MtoControl.Grid.Columns["Empresa.Nombre"];
                    col.Visible = col.ShowInColumnChooser = false;
                    col.GroupIndex = -1;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Detail promotions are chosen per company, so changing the company while rows exist asks
        /// for confirmation. On yes, the rows are marked deleted and cleared. On no, the edit is
        /// cancelled.
        /// </summary>
        private void CmbEmpresas_EditValueChanging(object sender, EditValueChangingEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    // Value changes caused by focus moves or source refreshes are ignored, so only
                    // user edits prompt.
                    if (IsChangingFocus || IsRefreshingSource) return;

                    if (ListDetail.Any())
                        if (MessageHandler.ShowConfirmationMessage(ContainerWindow, Labels.MtoGrupoReglasComisiones_ChangeEmpresaConfirmation, wait))
                        {
                            ListDetail.ToList().ForEach(x => x.MarkAsDeleted());
                            ListDetail.Clear();
                        }
                        else
                        {
                            e.IsCancel = true;
                            e.Handled = true;
                        }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                // Any detail cell edit flags the screen as modified through the grid helper.
                DetailGrid.SetModified(e, this);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TableView_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                // Only the two percentage columns trigger a redraw of their row, so values shown
                // in the row reflect the new percentage.
                if (e.Column.FieldName == "PtajeComision" || e.Column.FieldName == "PtajePagaTercero")
                {
                    DetailGrid.RefreshRow(e.RowHandle);
                }              
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #region Manejadores y creación barra de eventos en detalles de promociones en grupo y prueba
        /// <summary>
        /// Builds the toolbar items and the two bars in code. The guard on existing items makes
        /// repeated calls do nothing.
        /// </summary>
        private void CreateDetailBarManagerItemsAndBars()
        {
            if (DetailBarManager == null) return;
            if (DetailBarManager.Items.Any()) return;

            // The containers are given names because each bar's DockInfo finds its container by
            // ContainerName.
            ListBarDetail.Name = "ListBarDetail";
            ListBarDetailTest.Name = "ListBarDetailTest";

            DetailBarManager.Bars.Clear();
            DetailBarManager.Items.Clear();

            // The detail new and delete buttons start disabled. UpdateControls enables them
            // through BtnBarNewDetail and BtnBarDeleteDetail, which are assigned below.
            DevExpress.Xpf.Bars.BarButtonItem bNewDetail = new DevExpress.Xpf.Bars.BarButtonItem
            {
                Name = "bNewDetail",
                Style = Application.Current.Resources["BarBtnNew"] as System.Windows.Style,
                IsEnabled = false,
            };

            DevExpress.Xpf.Bars.BarButtonItem bRemoveDetail = new DevExpress.Xpf.Bars.BarButtonItem
            {
                Name = "bRemoveDetail",
                Style = Application.Current.Resources["BarBtnDelete"] as System.Windows.Style,
                IsEnabled = false,
            };

            // Up and down are bound to the grid view's MovePrevRow and MoveNextRow commands. They
            // move the focused row of the detail grid and have no click handler of their own.
            DevExpress.Xpf.Bars.BarButtonItem bUpDetail = new DevExpress.Xpf.Bars.BarButtonItem
            {
                Name = "bUpDetail",
                Style = Application.Current.Resources["BarBtnMoveUp"] as System.Windows.Style,
                Command = DevExpress.Xpf.Grid.GridCommands.MovePrevRow,
                CommandTarget = DetailGrid.View,
            };

            DevExpress.Xpf.Bars.BarButtonItem bDownDetail = new DevExpress.Xpf.Bars.BarButtonItem
            {
                Name = "bDownDetail",
                Style = Application.Current.Resources["BarBtnMoveDown"] as System.Windows.Style,
                Command = DevExpress.Xpf.Grid.GridCommands.MoveNextRow,
                CommandTarget = DetailGrid.View,
            };

            // The five test buttons act on FacturasTest and GridTest. Their links go in the second
            // bar.
            DevExpress.Xpf.Bars.BarButtonItem bAdd = new DevExpress.Xpf.Bars.BarButtonItem
            {
                Name = "bAddTest",
                Style = Application.Current.Resources["BarBtnNew"] as System.Windows.Style,
                Content = Labels.MtoReglasPromociones_AddFacturaExistente,
            };

            DevExpress.Xpf.Bars.BarButtonItem bNew = new DevExpress.Xpf.Bars.BarButtonItem
            {
                Name = "bNewTest",
                Style = Application.Current.Resources["BarBtnNew"] as System.Windows.Style,
                Content = Labels.MtoReglasPromociones_NewSimulacionFactura,
            };

            DevExpress.Xpf.Bars.BarButtonItem bEdit = new DevExpress.Xpf.Bars.BarButtonItem
            {
                Name = "bEditTest",
                Style = Application.Current.Resources["BarBtnEdit"] as System.Windows.Style,
            };

            DevExpress.Xpf.Bars.BarButtonItem bRemove = new DevExpress.Xpf.Bars.BarButtonItem
            {
                Name = "bRemoveTest",
                Style = Application.Current.Resources["BarBtnDelete"] as System.Windows.Style,
            };

            DevExpress.Xpf.Bars.BarButtonItem bExec = new DevExpress.Xpf.Bars.BarButtonItem
            {
                Name = "bExecTest",
                Content = Labels.MtoGrupoReglasPromociones_EjecutarGrupoReglas,
            };

            #region Handlers
            // Each button's click is wired before the items are added to the manager.
            bNewDetail.ItemClick += NewDetail_Click;
            bRemoveDetail.ItemClick += DeleteDetail_Click;
            bAdd.ItemClick += bAddFacturaTest_ItemClick;
            bNew.ItemClick += bNewFacturaTest_ItemClick;
            bEdit.ItemClick += bEditFacturaTest_ItemClick;
            bRemove.ItemClick += bRemoveFacturaTest_ItemClick;
            bExec.ItemClick += bExecTest_ItemClick;
            #endregion
                        
            DetailBarManager.Items.Add(bNewDetail);
            DetailBarManager.Items.Add(bRemoveDetail);
            DetailBarManager.Items.Add(bUpDetail);
            DetailBarManager.Items.Add(bDownDetail);            
            DetailBarManager.Items.Add(bAdd);
            DetailBarManager.Items.Add(bNew);
            DetailBarManager.Items.Add(bEdit);
            DetailBarManager.Items.Add(bRemove);
            DetailBarManager.Items.Add(bExec);

            BtnBarNewDetail = bNewDetail;
            BtnBarDeleteDetail = bRemoveDetail;

            DevExpress.Xpf.Bars.Bar optionsBar = new DevExpress.Xpf.Bars.Bar
            {
                Caption = Labels.OptionsBarCaption,
                UseWholeRow = DevExpress.Utils.DefaultBoolean.True,
                AllowQuickCustomization = DevExpress.Utils.DefaultBoolean.False,
                ShowDragWidget = false,
                GlyphSize = DevExpress.Xpf.Bars.GlyphSize.Small,
                DockInfo = new DevExpress.Xpf.Bars.BarDockInfo { ContainerName = ListBarDetail.Name }
            };

            DevExpress.Xpf.Bars.Bar optionsBarTest = new DevExpress.Xpf.Bars.Bar
            {
                Caption = Labels.OptionsBarCaption,
                UseWholeRow = DevExpress.Utils.DefaultBoolean.True,
                AllowQuickCustomization = DevExpress.Utils.DefaultBoolean.False,
                ShowDragWidget = false,
                GlyphSize = DevExpress.Xpf.Bars.GlyphSize.Small,
                DockInfo = new DevExpress.Xpf.Bars.BarDockInfo { ContainerName = ListBarDetailTest.Name }
            };

            // Links refer to items by Name, so these strings must match the Name values set above.
            // The first bar holds the detail actions.
            optionsBar.ItemLinks.Add(new DevExpress.Xpf.Bars.BarButtonItemLink { BarItemName = "bNewDetail" });
            optionsBar.ItemLinks.Add(new DevExpress.Xpf.Bars.BarButtonItemLink { BarItemName = "bRemoveDetail" });
            optionsBar.ItemLinks.Add(new DevExpress.Xpf.Bars.BarItemLinkSeparator());
            optionsBar.ItemLinks.Add(new DevExpress.Xpf.Bars.BarButtonItemLink { BarItemName = "bUpDetail" });
            optionsBar.ItemLinks.Add(new DevExpress.Xpf.Bars.BarButtonItemLink { BarItemName = "bDownDetail" });
            optionsBar.ItemLinks.Add(new DevExpress.Xpf.Bars.BarItemLinkSeparator());
            optionsBarTest.ItemLinks.Add(new DevExpress.Xpf.Bars.BarButtonItemLink { BarItemName = "bAddTest", BarItemDisplayMode = DevExpress.Xpf.Bars.BarItemDisplayMode.ContentAndGlyph });
            optionsBarTest.ItemLinks.Add(new DevExpress.Xpf.Bars.BarButtonItemLink { BarItemName = "bNewTest", BarItemDisplayMode = DevExpress.Xpf.Bars.BarItemDisplayMode.ContentAndGlyph });
            optionsBarTest.ItemLinks.Add(new DevExpress.Xpf.Bars.BarButtonItemLink { BarItemName = "bEditTest" });
            optionsBarTest.ItemLinks.Add(new DevExpress.Xpf.Bars.BarButtonItemLink { BarItemName = "bRemoveTest" });
            // The run button is aligned to the far end of the test bar.
            optionsBarTest.ItemLinks.Add(new DevExpress.Xpf.Bars.BarButtonItemLink { BarItemName = "bExecTest", Alignment = DevExpress.Xpf.Bars.BarItemAlignment.Far });

            DetailBarManager.Bars.Add(optionsBar);
            DetailBarManager.Bars.Add(optionsBarTest);          
        }
        #endregion

        /// <summary>
        /// The commission percentage may not be lower than the row's third-party percentage. For
        /// example, 5 against a third-party 8 is rejected as a critical error.
        /// </summary>
        private void ColPtajeComision_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                double pc = (double)e.Value;
                PromocionEnGrupo drow = e.Row as PromocionEnGrupo;
                if (drow == null) return;
                if (pc < drow.PtajePagaTercero)
                    e.SetError(Labels.MtoGrupoReglasComisiones_PtajeComision_Validate, DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Mirror rule: the third-party percentage may not exceed the commission percentage. For
        /// example, 12 against a commission of 10 is rejected.
        /// </summary>
        private void ColPtajeTercero_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                double pt = (double)e.Value;
                PromocionEnGrupo drow = e.Row as PromocionEnGrupo;
                if (drow == null) return;
                if (pt > drow.PtajeComision)
                    e.SetError(Labels.MtoGrupoReglasComisiones_PtajeTerceros_Validate, DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);                               
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Opens the invoice simulation for the current group with no starting invoice, then adds
        /// the window's Invoice as a new test row.
        /// </summary>
        private void bNewFacturaTest_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var formToShow = new Misc.SimulacionFacturas2(App, wait, Actual, null);
                    formToShow.ShowPopup(ContainerWindow, wait);

                    FacturasTest.Add(new MtoReglasPromociones.TestFacturaPromo { Factura = formToShow.Invoice });
                    RaisePropertyChanged(this, x => x.FacturasTest);
                    GridTest.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Lets the user pick one saved invoice and loads it by ID, along with the related data the
        /// simulation reads.
        /// </summary>
        private void bAddFacturaTest_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var selWindow = FacturaSelection.GetSingle(App, wait, false);
                    selWindow.DoViewOnSelect = false;
                    if (selWindow.ShowPopup(ContainerWindow, wait))
                    {
                        var facturas = Facade.GetEmptyObjectByID<Factura>(selWindow.SelectedItem.ID, _QueryHelper, true);
                        // Header references are loaded only if still null, while the line, SKU,
                        // product and category data below is loaded with LoadPropertiesForced.
                        Facade.LoadPropertiesIfNull<Factura>(facturas, _QueryHelper,
                            x => x.TipoDocumento,
                            x => x.Moneda,
                            x => x.Sucursal.POSs,
                            x => x.Sucursal.Direccion,
                            x => x.Vendedor.Empleado,
                            x => x.Cajero.Empleado,
                            x => x.ListaPrecio.Moneda,
                            x => x.Cliente);

                        // Addresses are loaded only when the client is a ClienteRetail.
                        if (facturas.Cliente is ClienteRetail)
                            Facade.LoadPropertiesIfNull<ClienteRetail>(facturas.Cliente as ClienteRetail, _QueryHelper,
                            x => x.Direcciones);

                        Facade.LoadPropertiesForced<Factura>(facturas, _QueryHelper,
                            x => x.Lineas[0].SKUEmpresa.CodigosBarras,
                            x => x.Lineas[0].SKUEmpresa.SKU.Producto,
                            x => x.Lineas[0].SKUEmpresa.SKU.Talle,
                            x => x.Lineas[0].SKUEmpresa.ProductoEmpresa.Impuesto,
                            x => x.Lineas[0].SKUEmpresa.ProductoEmpresa.Producto.Temporada,
                            x => x.Lineas[0].SKUEmpresa.SKU.Valores,
                            x => x.Lineas[0].SKUEmpresa.ProductoEmpresa.Producto.ValoresCategoria);

                        FacturasTest.Add(new MtoReglasPromociones.TestFacturaPromo { Factura = facturas });
                    }

                    // Adding an invoice resets every test result, not just the new one, so all
                    // rows wait for a fresh run.
                    FacturasTest.ForEach(x =>
                    {
                        x.Factura.ComisionVendedor = 0;
                        x.Factura.ComisionVendedorColor = "";
                    });
                    RaisePropertyChanged(this, x => x.FacturasTest);
                    GridTest.RefreshData();
                }
            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bRemoveFacturaTest_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // RemoveFromGrid acts on GridTest's focused row. The property change and refresh
                // then update the test grid.
                RemoveFromGrid(GridTest, FacturasTest);
                RaisePropertyChanged(this, x => x.FacturasTest);
                GridTest.RefreshData();
            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bEditFacturaTest_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var deFac = GridTest.GetFocusedRow() as MtoReglasPromociones.TestFacturaPromo;
                    if (deFac == null) return;

                    // Only simulated invoices that are still new entities can be edited. A saved
                    // invoice only shows an error.
                    if (!deFac.Factura.IsNewEntity())
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Labels.MtoReglasPromociones_EditFactura_OnlySimulacion, wait);
                        return;
                    }

                    // The simulation window starts from the focused invoice, and its resulting
                    // Invoice replaces the row's Factura.
                    var formToShow = new Misc.SimulacionFacturas2(App, wait, Actual, deFac.Factura);
                    formToShow.ShowPopup(ContainerWindow, wait);

                    int i = FacturasTest.IndexOf(deFac);
                    deFac.Factura = formToShow.Invoice;

                    RaisePropertyChanged(this, x => x.FacturasTest);
                    GridTest.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Runs the current group's commission rules against every test invoice, using business
        /// variables effective now.
        /// </summary>
        private void bExecTest_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    foreach (var fac in FacturasTest)
                    {
                        try
                        {
                            var vars = Facade.GetEffectiveVariablesNegocio(DateTime.Now, _QueryHelper);

                            // The full category list and PorcComision are passed to the simulation
                            // together with the group being edited, including unsaved detail rows
                            // that are already in Actual.
                            List<PromoAction> actions = Misc.SimulacionFacturas2.EjecutarPromocionesComisiones(Facade, fac.Factura,
                                Actual, true, AllCategorias, vars, TipoPromocionComision.PorcComision);
                            if (actions != null)
                            {
                                foreach (var accion in actions)
                                {
                                    // Only Comision actions are applied. The action's Discount
                                    // becomes the seller commission, and the color comes from the
                                    // PromocionEnGrupo carried in Tag. With several such actions,
                                    // the last one wins.
                                    if (accion.Action == PromoActionsEnum.Comision)
                                    {
                                        fac.Factura.ComisionVendedor = (double)accion.Discount;
                                        fac.Factura.ComisionVendedorColor = (accion.Tag as PromocionEnGrupo).Promocion.Color;
                                    }
                                }

                                RaisePropertyChanged(this, x => x.FacturasTest);
                            }
                       }
                        catch (Exception ex)
                        {
                            // A failure on one invoice is stored in its Mensaje, and the loop
                            // moves on to the next invoice.
                            fac.Mensaje = ex.Message;
                            continue;
                        }
                    }
                    // The grid is refreshed once after all invoices have been processed.
                    GridTest.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
