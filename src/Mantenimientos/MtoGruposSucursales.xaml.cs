/*
 * Maintenance screen for GrupoSucursales records, each holding a Sucursales collection that is
 * edited in a detail grid. The detail grid, its bar manager and its bar container are captured as
 * each raises Loaded. Once all three are known, a toolbar with new, delete, move-up and move-down
 * buttons is built in code. New opens a multi-selection of Sucursal records and adds each one not
 * already in the group, marking the screen modified; delete passes the detail grid and the group's
 * Sucursales to RemoveFromGrid. Detail buttons are enabled only outside EditState.Show, and delete
 * also needs a focused Sucursal row.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;


namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Lógica de interacción para MtoGruposSucursales.xaml
    /// </summary>
    public partial class MtoGruposSucursales : MtoBasico<GrupoSucursales>
    {
        /// <summary>
        /// These controls are assigned by Controls_Loaded according to each element's Tag and stay
        /// null until that element has loaded.
        /// </summary>
        private GridControl DetailGrid;
        private BarManager DetailBarManager;
        /// <summary>
        /// The two button fields are set only when the toolbar is built, so UpdateDetailControls
        /// does nothing before then.
        /// </summary>
        private BarButtonItem BtnBarNewDetail;
        private BarButtonItem BtnBarDeleteDetail;
        private BarContainerControl ListBarDetail;

        public ServerFacade ServerFacade
        {
            get { return ((ServerFacade)Facade); }
        }

        public MtoGruposSucursales(IIPointApp app) : base(app)
        {
        }

        /*******************************************************/

        private void DetailView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                // Delete depends on having a focused Sucursal, so the buttons are refreshed
                // whenever the focused detail row moves.
                UpdateDetailControls();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        /*******************************************************/

        private void NewDetail_Click(object sender, RoutedEventArgs ea)
        {
            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    SucursalSelection caso = SucursalSelection.GetMulti(App, wait, false);

                    // If the popup returns false, the group is left untouched.
                    if (caso.ShowPopup(ContainerWindow, wait))
                    {
                        List<EntitySelectionData<Sucursal>> sucursalList = caso.SelectedItemsList;

                        foreach (EntitySelectionData<Sucursal> sucInfo in sucursalList)
                        {
                            // Each selected entry is reloaded by its ID through _QueryHelper, so
                            // the collection receives a Sucursal entity rather than the selection
                            // data; entries that come back null are skipped.
                            Sucursal suc = this.Facade.GetObjectByID<Sucursal>(sucInfo.ID, _QueryHelper, true);
                            if (suc != null)
                            {
                                // Contains skips branches already in the group, so re-selecting
                                // one neither duplicates it nor flags a change.
                                if (!Actual.Sucursales.Contains(suc)) {
                                    Actual.Sucursales.Add(suc);
                                    this.IsModified = true;
                                
                                }

                            }
                        }

                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        private void DeleteDetail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removal is delegated to the base RemoveFromGrid, given the detail grid and the
                // group's Sucursales collection.
                RemoveFromGrid(DetailGrid, Actual.Sucursales);
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }


        /*******************************************************/

        override protected List<GrupoSucursales> NewItemList()
        {
            // Passing x => x.Sucursales asks for each group to come back together with its
            // Sucursales, which the detail grid shows.
            return ServerFacade.GetAllObject<GrupoSucursales>(_QueryHelper, true, x => x.Sucursales);
        }

        override protected void SaveEntity(GrupoSucursales e, WaitCursorHelper wait)
        {
            ServerFacade.SaveGrupoSucursales(e);
        }

        override protected InitParams Initialize()
        {
            InitializeComponent();
            return new InitParams { ControlBasico = MtoControl };
        }

        override protected void Delete(WaitCursorHelper wait)
        {
            // After the base delete, a null Actual marks the screen as modified; otherwise the
            // flag is left as the base set it.
            base.Delete(wait);

            if (Actual == null)
                this.IsModified = true;
        }

        public override void UpdateControls()
        {
            base.UpdateControls();
            // The detail buttons are refreshed on every base control update, so edit-state changes
            // reach them too.
            UpdateDetailControls();
        }

        protected void UpdateDetailControls() {
            if ((BtnBarDeleteDetail != null && DetailGrid != null) &&
                (BtnBarNewDetail != null))
            {

                // In EditState.Show both detail buttons are disabled. In any other state New is
                // enabled, and Delete is enabled only while a Sucursal row is focused.
                bool bEnabled = (State != EditState.Show);

                BtnBarDeleteDetail.IsEnabled = (bEnabled && DetailGrid.GetFocusedItem<Sucursal>() != null);
                BtnBarNewDetail.IsEnabled = bEnabled;

            }
        }

        private void CreateBarManagerItemsAndBars()
        {

            // An early return when the manager already has items means repeated Loaded events
            // never build a second toolbar.
            if (DetailBarManager != null)
            {
                if (DetailBarManager.Items.Any())
                {
                    return;
                }
                DetailBarManager.Bars.Clear();
                DetailBarManager.Items.Clear();

                BarButtonItem bNewDetail = new BarButtonItem { Name = "bNewDetail", Style = (Style)Application.Current.Resources["BarBtnNew"] };
                BarButtonItem bDeleteDetail = new BarButtonItem { Name = "bRemoveDetail", Style = (Style)Application.Current.Resources["BarBtnDelete"] };
                // Up and down need no click handler: they run the grid's MovePrevRow and
                // MoveNextRow commands against the detail view.
                BarButtonItem bUpDetail = new BarButtonItem { Name = "bUpDetail", Style = (Style)Application.Current.Resources["BarBtnMoveUp"], Command = GridCommands.MovePrevRow, CommandTarget = DetailGrid.View };
                BarButtonItem bDownDetail = new BarButtonItem { Name = "bDownDetail", Style = (Style)Application.Current.Resources["BarBtnMoveDown"], Command = GridCommands.MoveNextRow, CommandTarget = DetailGrid.View };

                // Only New and Delete get handlers; both go through try/catch to ExceptionHandler.
                bNewDetail.ItemClick += new ItemClickEventHandler(NewDetail_Click);
                bDeleteDetail.ItemClick += new ItemClickEventHandler(DeleteDetail_Click);

                DetailBarManager.Items.Add(bNewDetail);
                DetailBarManager.Items.Add(bDeleteDetail);
                DetailBarManager.Items.Add(bUpDetail);
                DetailBarManager.Items.Add(bDownDetail);

                // Storing the buttons lets UpdateDetailControls start working from this point on.
                this.BtnBarNewDetail = bNewDetail;
                this.BtnBarDeleteDetail = bDeleteDetail;

                // The bar docks into the container named ListBarDetail, which is why that name is
                // assigned to the container further down.
                Bar bar = new Bar
                {
                    Caption = Properties.Labels.OptionsBarCaption,
                    UseWholeRow = DevExpress.Utils.DefaultBoolean.True,
                    AllowQuickCustomization = DevExpress.Utils.DefaultBoolean.False,
                    ShowDragWidget = false,
                    GlyphSize = GlyphSize.Small,
                    DockInfo = new BarDockInfo { ContainerName = "ListBarDetail" }
                };
                // Links find their items by the Name strings given above, so these strings must
                // match exactly.
                bar.ItemLinks.Add(new BarButtonItemLink { BarItemName = "bNewDetail" });
                bar.ItemLinks.Add(new BarButtonItemLink { BarItemName = "bRemoveDetail" });
                bar.ItemLinks.Add(new BarItemLinkSeparator());
                bar.ItemLinks.Add(new BarButtonItemLink { BarItemName = "bUpDetail" });
                bar.ItemLinks.Add(new BarButtonItemLink { BarItemName = "bDownDetail" });
                bar.ItemLinks.Add(new BarItemLinkSeparator());

                DetailBarManager.Bars.Add(bar);

                ListBarDetail.Name = "ListBarDetail";
            
            }

        }

        private void Controls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The three detail controls share this Loaded handler and are told apart by their
                // Tag; tags other than the three listed change nothing.
                switch ((sender as FrameworkElement).Tag.ToString())
                {
                    case "DetailGrid":
                        DetailGrid = sender as GridControl;
                        break;
                    case "DetailBarManager":
                        DetailBarManager = sender as BarManager;
                        break;
                    case "ListBarDetail":
                        ListBarDetail = sender as BarContainerControl;
                        break;
                }

                // The toolbar is built as soon as all three controls have loaded, whatever order
                // their Loaded events arrive in.
                if (DetailGrid != null && DetailBarManager != null && ListBarDetail != null) {
                    CreateBarManagerItemsAndBars();
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

    }
}
