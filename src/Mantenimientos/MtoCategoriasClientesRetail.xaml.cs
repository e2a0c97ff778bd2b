/*
 * Maintenance screen for retail customer categories, built on the MtoBasico base, where each
 * category carries a detail grid of per-branch rows (CategoriaClienteRetailSucursal). Initialize
 * loads branches, price lists and currencies, narrows the branches to the session's branch when
 * one is set, and binds the two lookups; ReloadData repeats that loading later. The detail toolbar
 * is built in code only once the grid, bar manager and bar container have all raised Loaded, and
 * UpdateControls then toggles its new and delete buttons from the edit state and the focused row.
 * Saving first rejects a category that has two rows for the same branch, then hands off to the
 * base DoSave.
 */
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using BeldeVik.Properties;
using IPoint.Common.BL.Utils;
using IPoint.Commons;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Interaction logic for MtoCategoriasClientesRetail.xaml
    /// </summary>
    public partial class MtoCategoriasClientesRetail : MtoBasico<CategoriaClienteRetail>, INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned in Controls_Loaded when the element tagged "GridSucursales" loads; it stays
        /// null until then, which UpdateControls checks for.
        /// </summary>
        GridControl GridSucursales;

        /// <summary>
        /// The session's branch when there is one; otherwise null, and new detail rows fall back to
        /// the first entry of _AllSucursales.
        /// </summary>
        Sucursal _Sucursal = null;
        /// <summary>
        /// Source of the SucursalLookup; reduced to a single element when the session has a branch.
        /// </summary>
        List<Sucursal> _AllSucursales;
        List<ListaPrecio> _AllListasPrecio;

        BarManager DetailBarManager;
        /// <summary>
        /// Assigned only by CreateBarManagerItemsAndBars, so both stay null until the toolbar
        /// exists.
        /// </summary>
        BarButtonItem BtnBarNewDetail, BtnBarDeleteDetail;
        BarContainerControl BarConfigSucursalesContainer;

        /// <summary>
        /// Hides the inherited property by casting Facade, which exposes the server calls this
        /// screen needs (SaveCategoriaClienteRetail, GetListasPreciosByFilters).
        /// </summary>
        public new ServerFacade ServerFacade
        {
            get { return (ServerFacade)Facade; }
        }
        public List<Moneda> Monedas { get; set; }
        /// <summary>
        /// Holds only the currencies whose ID equals the company's local currency ID; empty if none
        /// matches.
        /// </summary>
        public List<Moneda> MonedaLocal { get; set; }

        public MtoCategoriasClientesRetail(IIPointApp app) : base(app) { }

        protected override List<CategoriaClienteRetail> NewItemList()
        {

            return ServerFacade.GetAllObject<CategoriaClienteRetail>(_QueryHelper, true, x => x.Sucursales[0].Sucursal, x => x.Sucursales);

        }

        protected override void SaveEntity(CategoriaClienteRetail e, IPoint.Commons.Utils.WaitCursorHelper wait)
        {
            ServerFacade.SaveCategoriaClienteRetail(e);
        }

        protected override MtoBasico<CategoriaClienteRetail>.InitParams Initialize()
        {
            // Sorted by name for display in the lookups; ReloadData loads the same lists without
            // this ordering.
            _AllSucursales = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper, true).OrderBy(x => x.Nombre).ToList();
            _AllListasPrecio = Facade.GetAllEmptyObject<ListaPrecio>(_QueryHelper, true).OrderBy(x => x.Nombre).ToList();
            Monedas = Facade.GetAllEmptyObject<Moneda>(this._QueryHelper, true);
            MonedaLocal = Monedas.Where(x => x.IDMoneda == App.SessionManager.Empresa.IDMonedaLocal).ToList();

            // With a session branch, the lookup offers only that branch, so detail rows can be
            // assigned to no other.
            if (App.SessionManager.Sucursal != null)
            {
                _Sucursal = Facade.GetEmptyObjectByID<Sucursal>(App.SessionManager.Sucursal.ID, _QueryHelper, true);
                _AllSucursales = new List<Sucursal> { _Sucursal };
            }

            // MtoControl and its resources come from the XAML, so the lookup sources can only be
            // set after this call.
            InitializeComponent();

            (MtoControl.Resources["SucursalLookup"] as System.Windows.Data.CollectionViewSource).Source = _AllSucursales;
            (MtoControl.Resources["ListaPrecioLookup"] as System.Windows.Data.CollectionViewSource).Source = _AllListasPrecio;

            return new InitParams { ControlBasico = MtoControl };
        }

        public override void ReloadData()
        {

            // Same loading as Initialize but unsorted, and Monedas and MonedaLocal are not
            // refreshed here.
            _AllSucursales = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper, true);
            _AllListasPrecio = Facade.GetAllEmptyObject<ListaPrecio>(_QueryHelper, true);

            if (App.SessionManager.Sucursal != null)
            {
                _Sucursal = Facade.GetEmptyObjectByID<Sucursal>(App.SessionManager.Sucursal.ID, _QueryHelper, true);
                _AllSucursales = new List<Sucursal> { _Sucursal };
            }
            (MtoControl.Resources["SucursalLookup"] as System.Windows.Data.CollectionViewSource).Source = _AllSucursales;
            (MtoControl.Resources["ListaPrecioLookup"] as System.Windows.Data.CollectionViewSource).Source = _AllListasPrecio;

        }


        /// <summary>
        /// Runs on each row selection and starts change tracking on the selected category's branch
        /// rows; skipped when nothing is selected.
        /// </summary>
        public override void RowSelected()
        {
            if (Actual != null)
            {
                Actual.Sucursales.StartCollectionTrackings();
            }
        }

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // Groups the detail rows by branch, comparing Sucursal through its own equality.
            // Example: rows for branches A, B, A give a group for A with two rows, so an error
            // naming A is shown and the save is cancelled by returning false.
            var sucGrouping = Actual.Sucursales.GroupBy(x => new { x.Sucursal }).ToList();
            foreach (var item in sucGrouping)
            {
                if (item.Count() > 1)
                {
                    MessageHandler.ShowErrorMessage(this.ContainerWindow, string.Format(Labels.MtoCategoriasClientesRetail_Unique_Sucursal, item.Key.Sucursal.Nombre), wait);
                    return false;
                }
            }
            
            // Reached only when each branch appears at most once in the detail.
            return base.DoSave(closing, wait);
        }
        public override void UpdateControls()
        {
            // Does nothing until the toolbar has been built, because the grid and buttons are
            // assigned later from Loaded events.
            if (BtnBarDeleteDetail == null || GridSucursales == null || BtnBarNewDetail == null) return;
            bool edit = this.State == EditState.EDIT;
            // Both detail buttons are enabled only while the state is not EDIT, and delete also
            // needs a focused row. Example: state EDIT leaves both disabled whatever row is
            // focused.
            BtnBarDeleteDetail.IsEnabled = !edit && GridControlHelper.GetFocusedItem<CategoriaClienteRetailSucursal>(GridSucursales) != null;
            BtnBarNewDetail.IsEnabled = !edit;

        }




        #region Implementacion de los validadores de la lista detalle

        /// <summary>
        /// Opens the selection for price lists; returns null if the user cancels, otherwise reloads
        /// the full price list by the chosen ID.
        /// </summary>
        object SearchListaPrecioClick(WaitCursorHelper wait)
        {
            var selectedItemData = SelectEntity<ListaPrecio>(wait);

            if (selectedItemData == null)
                return null;   //la accion de seleccion fue cancelada

            return Facade.GetObjectByID<ListaPrecio>(selectedItemData.ID, null, true);   //obtiene el objeto que fue seleccionado para adicionarlo a la entidad Actual
        }

        /// <summary>
        /// Searches price lists by the typed code and keeps only the first match; null when there
        /// is none.
        /// </summary>
        object SearchListaPrecioByCode(string code, WaitCursorHelper wait)
        {
            ListaPrecioSelectionData selectedItemData = ServerFacade.GetListasPreciosByFilters(code, null, false).FirstOrDefault();
            if (selectedItemData == null)
                return null;   //no se encontro ninguna ListaPrecio con el codigo escrito por el usuario

            //obtiene el objeto que fue seleccionado para adicionarlo a la entidad Actual 
            return Facade.GetObjectByID<ListaPrecio>(selectedItemData.ID, null, true);
        }

        #endregion

        #region Codigo para implementar la barra de opciones del detalle
        /// <summary>
        /// Shared Loaded handler for three elements, told apart by their Tag. Each call stores one
        /// reference, and the toolbar is built once all three are known, whatever order they load
        /// in; a missing Tag makes ToString throw, which the catch reports.
        /// </summary>
        private void Controls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                switch ((sender as FrameworkElement).Tag.ToString())
                {
                    case "GridSucursales": GridSucursales = (sender as GridControl); break;
                    case "DetailBarManager": DetailBarManager = (sender as BarManager); break;
                    case "BarConfigSucursalesContainer": BarConfigSucursalesContainer = (sender as BarContainerControl); break;
                }

                if (GridSucursales != null && DetailBarManager != null && BarConfigSucursalesContainer != null)
                    CreateBarManagerItemsAndBars();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bNewConfigSucursal_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                UIHelper.HandleNewItem(GridSucursales);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bRemoveConfigSucursal_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Without a focused row there is nothing to remove, so the click is ignored.
                CategoriaClienteRetailSucursal item = GridControlHelper.GetFocusedItem<CategoriaClienteRetailSucursal>(GridSucursales);
                if (item == null) return;

                // Removes the focused row from the grid and from the category's Sucursales
                // collection.
                this.RemoveFromGrid<CategoriaClienteRetailSucursal>(GridSucursales, Actual.Sucursales);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #region validaciones del grid table

        /// <summary>
        /// Marks an empty cell as a critical error, but only in visible columns, so a hidden column
        /// may stay empty.
        /// </summary>
        private void GridColumn_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                if (e.Value == null && e.Column.Visible)
                    e.SetError(string.Format(IPoint.Commons.Properties.Messages.Validation_Empty, e.Column.Header.ToString()), DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Row-level check that the branch is set, independent of whether its column is visible.
        /// </summary>
        private void TableView_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            try
            {
                // A null row value is left without error.
                if (e.Value == null)
                    return;

                CategoriaClienteRetailSucursal ccrsuc = (CategoriaClienteRetailSucursal)e.Value;
                if (ccrsuc.Sucursal == null)
                    e.SetError(string.Format(IPoint.Commons.Properties.Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(Sucursal).Name)),
                               DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);


            }

            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Any cell edit in the detail grid marks the screen as modified.
        /// </summary>
        private void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                SetModified(GridSucursales);
            }

            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        /// <summary>
        /// Gives each new detail row a default branch: the session branch, else the first branch
        /// loaded. With an empty branch list First throws, and the catch reports it.
        /// </summary>
        private void TableView_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            try
            {
                var sucursal = _Sucursal ?? _AllSucursales.First();
                var categoriaRetSuc = (CategoriaClienteRetailSucursal)((sender as TableView).Grid).GetRow(e.RowHandle);
                categoriaRetSuc.Sucursal = sucursal;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion
        /// <summary>
        /// Builds four buttons (new, delete, up, down) and one bar that links them by name, placed
        /// in the container named ListBarDetail.
        /// </summary>
        private void CreateBarManagerItemsAndBars()
        {
            if (DetailBarManager != null)
            {
                // Returns early when items already exist, so a repeated Loaded does not add
                // duplicate buttons.
                if (DetailBarManager.Items.Any())
                    return;

                (DetailBarManager.Bars as Collection<Bar>).Clear();
                (DetailBarManager.Items as Collection<BarItem>).Clear();

                // New and delete start disabled; UpdateControls enables them later.
                BarButtonItem barBtnNew = new BarButtonItem()
                {
                    Name = "bNewDetail",
                    Style = (Style)System.Windows.Application.Current.Resources["BarBtnNew"],
                    IsEnabled = false
                };

                BarButtonItem barBtnDelete = new BarButtonItem()
                {
                    Name = "bRemoveDetail",
                    Style = (Style)System.Windows.Application.Current.Resources["BarBtnDelete"],
                    IsEnabled = false
                };

                // Up and down get no click handlers; they run the grid's move-row commands against
                // the detail grid's view.
                BarButtonItem barBtnUp = new BarButtonItem()
                {
                    Name = "bUpDetail",
                    Style = (Style)System.Windows.Application.Current.Resources["BarBtnMoveUp"],
                    Command = GridCommands.MovePrevRow,
                    CommandTarget = GridSucursales.View
                };

                BarButtonItem barBtnDown = new BarButtonItem()
                {
                    Name = "bDownDetail",
                    Style = (Style)System.Windows.Application.Current.Resources["BarBtnMoveDown"],
                    Command = GridCommands.MoveNextRow,
                    CommandTarget = GridSucursales.View
                };


                ///Configuro los eventos de cada boton
                barBtnNew.ItemClick += new ItemClickEventHandler(bNewConfigSucursal_ItemClick);
                // Only new and delete need handlers, since the move buttons work through commands.
                barBtnDelete.ItemClick += new ItemClickEventHandler(bRemoveConfigSucursal_ItemClick);

                (DetailBarManager.Items as Collection<BarItem>).Add(barBtnNew);
                (DetailBarManager.Items as Collection<BarItem>).Add(barBtnDelete);
                (DetailBarManager.Items as Collection<BarItem>).Add(barBtnUp);
                (DetailBarManager.Items as Collection<BarItem>).Add(barBtnDown);

                // Kept so UpdateControls can enable and disable these two buttons.
                BtnBarNewDetail = barBtnNew;
                BtnBarDeleteDetail = barBtnDelete;

                Bar tmpBar = new Bar();
                tmpBar.Caption = Properties.Labels.OptionsBarCaption;
                tmpBar.UseWholeRow = DefaultBoolean.True;
                tmpBar.AllowQuickCustomization = DefaultBoolean.False;
                tmpBar.ShowDragWidget = false; //oculta el icono negro de la esquina superior izquieda para mover la barra
                tmpBar.GlyphSize = GlyphSize.Small;
                // This container name must match the Name given to BarConfigSucursalesContainer at
                // the end of this method.
                tmpBar.DockInfo = new BarDockInfo { ContainerName = "ListBarDetail" };    //Este barDockInfo le indica el container en el que se va a poner la barra
                // Links find their items by Name, so these strings must match the names given to
                // the buttons above.
                tmpBar.ItemLinks.Add(new BarButtonItemLink { BarItemName = "bNewDetail" });
                tmpBar.ItemLinks.Add(new BarButtonItemLink { BarItemName = "bRemoveDetail" });
                tmpBar.ItemLinks.Add(new BarItemLinkSeparator());
                tmpBar.ItemLinks.Add(new BarButtonItemLink { BarItemName = "bUpDetail" });
                tmpBar.ItemLinks.Add(new BarButtonItemLink { BarItemName = "bDownDetail" });
                tmpBar.ItemLinks.Add(new BarItemLinkSeparator());

                (DetailBarManager.Bars as Collection<Bar>).Add(tmpBar);

                // Gives the container the name the bar's DockInfo refers to, so the bar is placed
                // inside it.
                BarConfigSucursalesContainer.Name = "ListBarDetail";

            }
        }

        #endregion  // Codigo para implementar la barra de opciones del detalle
    }
}
