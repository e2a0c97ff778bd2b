/*
 * Edits areas and the employees assigned to each one, on top of the MtoBasico maintenance base for
 * Area. The base drives the area list and calls back into NewItemList, RowSelected, SaveEntity and
 * Delete. RowSelected copies the selected area's visible employees into ListDetail, the detail
 * buttons edit that copy, and SaveEntity merges it back into the area before saving through
 * ServerFacade. The detail grid, its bar manager and its bar container arrive one by one through
 * Controls_Loaded, and the detail toolbar is built only once all three are known.
 */
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Interaction logic for MtoAreas.xaml
    /// </summary>
    public partial class MtoAreas : MtoBasico<Area>
    {
        /// <summary>
        /// Set in Controls_Loaded rather than by the designer, so it stays null until the matching
        /// control has loaded.
        /// </summary>
        private DevExpress.Xpf.Grid.GridControl DetailGrid;
        private DevExpress.Xpf.Bars.BarManager DetailBarManager;
        /// <summary>
        /// Created in CreateBarManagerItemsAndBars, which is why UpdateControls checks these
        /// buttons for null.
        /// </summary>
        private DevExpress.Xpf.Bars.BarButtonItem BtnBarNewDetail;
        private DevExpress.Xpf.Bars.BarButtonItem BtnBarDeleteDetail;
        private DevExpress.Xpf.Bars.BarContainerControl ListBarDetail;

        public ServerFacade ServerFacade
        {
            get
            {
                // Typed view of the base Facade; the cast throws if the window was given a facade
                // of another type.
                return (ServerFacade)Facade;
            }
        }

        /// <summary>
        /// Working copy of the current area's employees, bound as the detail grid's ItemsSource;
        /// changes reach the area only in SaveEntity.
        /// </summary>
        public ObservableCollection<Empleado> ListDetail { get; set; }

        public MtoAreas(IIPointApp app)
            : base(app)
        {
            ListDetail = new ObservableCollection<Empleado>();
        }

        private void DetailView_FocusedRowHandleChanged(object sender, DevExpress.Xpf.Grid.FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                // Moving the focus changes whether an employee row is focused, and that decides
                // whether the delete button is enabled.
                UpdateControls();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void NewDetail_Click(object sender, RoutedEventArgs ea)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    EmpleadoSelection selection = EmpleadoSelection.GetMulti(App, wait);
                    // When ShowPopup returns false nothing is added and IsModified is left as it
                    // was.
                    if (selection.ShowPopup(ContainerWindow, wait))
                    {
                        System.Collections.Generic.List<EntitySelectionData<Cliente>> selectedItems;
                        selectedItems = selection.SelectedItemsList;

                        foreach (EntitySelectionData<Cliente> item in selectedItems)
                        {
                            // Each selected ID is reloaded as a full Empleado through the facade.
                            Empleado emp = Facade.GetObjectByID<Empleado>(item.ID, _QueryHelper, true);

                            // Contains uses Empleado equality, so picking an employee already
                            // listed is skipped and does not mark the window modified.
                            if (!ListDetail.Contains(emp))
                            {
                                ListDetail.Add(emp);
                                IsModified = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void DeleteDetail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the working list changes here; the area loses the employee later, when
                // SaveEntity compares its Empleados with ListDetail.
                RemoveFromGrid(DetailGrid, ListDetail);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        protected override InitParams Initialize()
        {
            // InitializeComponent has to run here, since MtoControl, used just below, comes from
            // the XAML.
            InitializeComponent();

            // Creating and removing areas are turned off in the base toolbar; this window only
            // edits the employees of existing areas.
            return new InitParams
            {
                ControlBasico = MtoControl
                ,
                CanCreate = false
                ,
                CanRemove = false
            };
        }

        /// <summary>
        /// Devuelve la lista de items. Normalmente esto sera un metodo que use un Facade
        /// </summary>
        /// <returns></returns>
        protected override List<Area> NewItemList()
        {
            // Both expressions go to GetAllObject with the query helper; RowSelected and
            // SaveEntity later read Empleados from the areas returned here.
            return ServerFacade.GetAllObject<Area>(_QueryHelper, true,
                                                                   x => x.Empleados,
                                                                   x => x.Empleados[0].User);
        }

        protected override void SaveEntity(Area a, WaitCursorHelper wait)
        {
            // ToList() takes a snapshot before the loop, because removing from a.Empleados while
            // Except is still enumerating it would throw. Removals run before additions, and both
            // compare employees by Equals, so an employee in both lists stays untouched.
            // Only employees that the detail list could show are removed; hidden ones are kept.
            Empresa empresa = SessionManager.GetInstance().Empresa;
            a.Empleados.Except(ListDetail)
                .Where(x => !x.Borrado && (empresa == null || x.Empresa == null || x.Empresa.Equals(empresa)))
                .ToList().ForEach(x => a.Empleados.Remove(x));

            ListDetail.Except(a.Empleados).ToList().ForEach(x => a.Empleados.Add(x));

            // Runs after the merge, so the area is saved with its updated employee collection.
            ServerFacade.SaveArea(a);
        }

        protected override void Delete(WaitCursorHelper wait)
        {
            base.Delete(wait);

            // When the base leaves no current area, the detail list is emptied so it no longer
            // shows the removed area's employees.
            if (Actual == null)
            {
                ListDetail.Clear();
                IsModified = true;
            }
        }

        public override void UpdateControls()
        {
            // The detail controls load after the window, so early calls return here until
            // CreateBarManagerItemsAndBars has run.
            if (BtnBarDeleteDetail == null || DetailGrid == null || BtnBarNewDetail == null)
                return;

            bool viewing = State == EditState.View;

            // Example: in View state both buttons are disabled; in an editing state with no
            // focused row only the new button is enabled.
            BtnBarDeleteDetail.IsEnabled = !viewing && DetailGrid.GetFocusedItem<Empleado>() != null;
            BtnBarNewDetail.IsEnabled = !viewing;
        }

        public override void RowSelected()
        {
            base.RowSelected();


            // Cleared first so the list never mixes employees from two areas.
            ListDetail.Clear();
            if (Actual != null)
            {
                foreach (Empleado emp in Actual.Empleados)
                {
                    Empresa empresa = SessionManager.GetInstance().Empresa;
                    // Hides deleted employees and those of a company other than the session's; a
                    // null session company or a null employee company lets the employee through.
                    // SaveEntity uses the same test to decide what it may remove, so both tests
                    // must change together.
                    if (!emp.Borrado && (empresa == null || emp.Empresa == null || emp.Empresa.Equals(empresa)))
                        ListDetail.Add(emp);
                }
            }
        }

        public override void BarNewItemClicked()
        {
            base.BarNewItemClicked();

            // A new item starts with an empty detail list.
            ListDetail.Clear();
        }

        #region BarManager

        private void CreateBarManagerItemsAndBars()
        {
            if (DetailBarManager != null)
            {
                // Controls_Loaded can reach this method again; existing items mean the bar is
                // already built.
                if (DetailBarManager.Items.Any())
                    return;

                DetailBarManager.Bars.Clear();
                DetailBarManager.Items.Clear();

                // create bar items
                DevExpress.Xpf.Bars.BarButtonItem bNewDetail = new DevExpress.Xpf.Bars.BarButtonItem() { Name = "bNewDetail", Style = (Style)Application.Current.Resources["BarBtnNew"], IsEnabled = false };
                DevExpress.Xpf.Bars.BarButtonItem bRemoveDetail = new DevExpress.Xpf.Bars.BarButtonItem() { Name = "bRemoveDetail", Style = (Style)Application.Current.Resources["BarBtnDelete"], IsEnabled = false };
                // The move buttons run the grid's own row navigation against DetailGrid.View,
                // which is one reason DetailGrid must be loaded before this method runs.
                DevExpress.Xpf.Bars.BarButtonItem bUpDetail = new DevExpress.Xpf.Bars.BarButtonItem() { Name = "bUpDetail", Style = (Style)Application.Current.Resources["BarBtnMoveUp"], Command = DevExpress.Xpf.Grid.GridCommands.MovePrevRow, CommandTarget = DetailGrid.View };
                DevExpress.Xpf.Bars.BarButtonItem bDownDetail = new DevExpress.Xpf.Bars.BarButtonItem() { Name = "bDownDetail", Style = (Style)Application.Current.Resources["BarBtnMoveDown"], Command = DevExpress.Xpf.Grid.GridCommands.MoveNextRow, CommandTarget = DetailGrid.View };

                // Events
                bNewDetail.ItemClick += NewDetail_Click;
                bRemoveDetail.ItemClick += DeleteDetail_Click;

                // add bar items to parent bar manager
                DetailBarManager.Items.Add(bNewDetail);
                DetailBarManager.Items.Add(bRemoveDetail);
                DetailBarManager.Items.Add(bUpDetail);
                DetailBarManager.Items.Add(bDownDetail);

                // Keeping these references lets UpdateControls enable and disable the buttons,
                // which are created disabled; without them it keeps returning early.
                this.BtnBarNewDetail = bNewDetail;
                this.BtnBarDeleteDetail = bRemoveDetail;

                // create bars
                DevExpress.Xpf.Bars.Bar bar1 = new DevExpress.Xpf.Bars.Bar()
                {
                    Caption = Properties.Labels.OptionsBarCaption
                    ,
                    UseWholeRow = DevExpress.Utils.DefaultBoolean.False
                    ,
                    AllowQuickCustomization = DevExpress.Utils.DefaultBoolean.True
                    ,
                    ShowDragWidget = false
                    ,
                    GlyphSize = DevExpress.Xpf.Bars.GlyphSize.Small
                    ,
                    DockInfo = new DevExpress.Xpf.Bars.BarDockInfo() { ContainerName = "ListBarDetail" }
                };
                // Links find their items by BarItemName, so these strings must match the Name
                // values given to the items above.
                bar1.ItemLinks.Add(new DevExpress.Xpf.Bars.BarButtonItemLink() { BarItemName = "bNewDetail" });
                bar1.ItemLinks.Add(new DevExpress.Xpf.Bars.BarButtonItemLink() { BarItemName = "bRemoveDetail" });
                bar1.ItemLinks.Add(new DevExpress.Xpf.Bars.BarItemLinkSeparator());
                bar1.ItemLinks.Add(new DevExpress.Xpf.Bars.BarButtonItemLink() { BarItemName = "bUpDetail" });
                bar1.ItemLinks.Add(new DevExpress.Xpf.Bars.BarButtonItemLink() { BarItemName = "bDownDetail" });
                bar1.ItemLinks.Add(new DevExpress.Xpf.Bars.BarItemLinkSeparator());

                DetailBarManager.Bars.Add(bar1);

                // The bar docks by ContainerName, so the container's Name must equal ListBarDetail
                // for the bar to appear in it.
                this.ListBarDetail.Name = "ListBarDetail"; // hack

            }
        }

        private void Controls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each detail control raises this handler and is told apart by its Tag string.
                switch ((sender as FrameworkElement).Tag.ToString())
                {
                    case "DetailGrid":
                        this.DetailGrid = sender as DevExpress.Xpf.Grid.GridControl;
                        // Binding to the observable ListDetail lets the Clear and Add calls
                        // elsewhere show in the grid without rebinding.
                        DetailGrid.ItemsSource = ListDetail;
                        break;
                    case "DetailBarManager":
                        this.DetailBarManager = sender as DevExpress.Xpf.Bars.BarManager;
                        break;
                    case "ListBarDetail":
                        this.ListBarDetail = sender as DevExpress.Xpf.Bars.BarContainerControl;
                        break;
                }


                // The controls may load in any order, so the toolbar is built only after the last
                // of the three arrives.
                if (this.DetailGrid != null && this.DetailBarManager != null && this.ListBarDetail != null)
                    this.CreateBarManagerItemsAndBars();

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion BarManager

    }
}
