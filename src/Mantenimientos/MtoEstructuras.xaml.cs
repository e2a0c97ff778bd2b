/*
 * A WPF screen for editing the ordered list of category structures (EstructuraUnidadGestion)
 * attached to a UnidadGestion picked from a tree. Root units and root categories are loaded
 * through the facade into two observable lists. Dropping a category onto the grid's drop target
 * adds a structure. Row buttons swap OrdenDespliegue values, and a checkbox and a values popup
 * decide which category values a structure uses. Edits go through SetModified. Changing the tree
 * selection asks whether to save, discard or cancel, and saving sends the selected unit to
 * ServerFacade. The shared loading flag mutes the tree, checkbox and default-value handlers while
 * other work is in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using BeldeVik.Misc;
using DevExpress.Xpf.Grid;
using IPoint.Entities;
using DevExpress.Xpf.LayoutControl;
using System.Linq.Expressions;
using IPoint.Common.BL.Utils;
using IPoint.Common.BL;
using IPoint.Commons.UI.Interfaces;
using IPoint.Server.BL;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.Utils;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Properties;
using IPoint.Commons.UI.Controls;
using System.Windows.Threading;
using DevExpress.Xpf.Editors;
using IPoint.Commons.Exceptions;
using DevExpress.Data;
using System.Reflection;

namespace BeldeVik.Mantenimientos
{
    public partial class MtoEstructuras : CasoUso
    {
        /// <summary>
        /// estructuraOldSeleced is the row recorded at the last focus change. ChbAllValores_Checked
        /// compares the focused row against it and only acts when they match, so checkbox events
        /// raised while focus is moving between rows are ignored.
        /// </summary>
        EstructuraUnidadGestion estructuraSelected, estructuraOldSeleced;
        UnidadGestion _selectedUnidad;
        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged. bNew and
        /// bEdi also raise it directly after their popups close.
        /// </summary>
        public UnidadGestion SelectedUnidad
        {
            get { return _selectedUnidad; }
            set
            {
                _selectedUnidad = value;
                RaisePropertyChanged(x => x.SelectedUnidad);
            }
        }
        /// <summary>
        /// Holds only units with no UnidadGestionPadre; LoadUnidadesAndCategorias fills it. Child
        /// units are not added here.
        /// </summary>
        public ObservableCollection<UnidadGestion> ListUnidades { get; set; }

        /// <summary>
        /// Holds only categories with no CategoriaPadre, filled the same way as ListUnidades.
        /// </summary>
        public ObservableCollection<CategoriaProducto> ListCategorias { get; set; }

        /// <summary>
        /// DoSave and bDel cast Facade to ServerFacade, so any other facade is rejected here before
        /// anything is built.
        /// </summary>
        public MtoEstructuras(IIPointApp app)
            : base(app)
        {
            if (!(Facade is ServerFacade))
                throw new IPoint.Commons.Exceptions.ErrorDeProgramacionException("Facade debe ser ServerFacade");

            using (WaitCursorHelper wait = WaitCursor())
            {
                // The collections are created before InitializeComponent so they already exist
                // while the markup is loaded.
                ListUnidades = new ObservableCollection<UnidadGestion>();
                ListCategorias = new ObservableCollection<CategoriaProducto>();

                InitializeComponent();

                LoadUnidadesAndCategorias(wait);

                // Clears the drag-drop helper before subscribing, so only this screen's drop
                // handler is attached. The same pair is repeated after the barcode popup closes.
                DragDropHelper.ClearHelper();
                DragDropHelper.ItemDropped += DragDropHelper_ItemDropped;

                // The screen comes up with loading true, so selection and checkbox events raised
                // during construction are ignored until this point.
                loading = false;
            }
        }

        /// <summary>
        /// Calls whose sender is named ChbAllValores do not reach the base modified logic. Every
        /// other sender, including the screen itself from DoEstructuraDelete, does.
        /// </summary>
        public override void SetModified(FrameworkElement sender)
        {
            if (sender.Name == "ChbAllValores")
                return;

            base.SetModified(sender);
        }


        /// <summary>
        /// Moves focus off the current row and back to the first one, so the grid leaves any row
        /// being edited before the unit is sent. Returns true even when no unit is selected and
        /// nothing is saved.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            EstructurasUG.View.FocusedRowHandle = -1;
            EstructurasUG.View.MoveFirstRow();

            if (SelectedUnidad != null)
            {
                ((ServerFacade)Facade).SaveUnidadGestion(SelectedUnidad);
            }
            return true;
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        /// <summary>
        /// Runs when the tree selection moves. If there are unsaved edits, it first asks whether to
        /// save (Yes), discard (No) or stay (Cancel), and only then rebinds the grid to the newly
        /// selected unit.
        /// </summary>
        private void TreeUnidades_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // Guards against re-entry. SetSelectedItem and TreeUnidadesRoot.IsSelected
                    // below raise this event again while loading is true, and those nested calls
                    // do nothing.
                    if (!loading)
                    {
                        try
                        {
                            loading = true;
                            bool change = true;
                            if (IsModified)
                            {
                                MessageConfirmationResult result = MessageHandler.ShowConfirmationMessageCancel(ContainerWindow, Messages.Confimation_SaveBeforeExit, wait);

                                if (result == MessageConfirmationResult.Yes)
                                {
                                    try
                                    {
                                        // If the save fails with a BusinessException, the tree is
                                        // put back on the unit being edited. The handler is
                                        // detached during that restore so the restore does not
                                        // re-enter, and the exception is rethrown to the outer
                                        // catch for display.
                                        Save(false, wait);
                                    }
                                    catch (BusinessException)
                                    {
                                        e.Handled = true;
                                        TreeUnidades.SelectedItemChanged -= TreeUnidades_SelectedItemChanged;
                                        SetSelectedItem(SelectedUnidad);
                                        TreeUnidades.SelectedItemChanged += TreeUnidades_SelectedItemChanged;
                                        change = false;
                                        throw;
                                    }
                                }
                                else if (result == MessageConfirmationResult.No)
                                {
                                    // Discard path: the unit is fetched again by ID through the
                                    // facade, and the modified flag is cleared before moving on.
                                    Facade.GetObjectByID<UnidadGestion>(SelectedUnidad.ID, _QueryHelper);
                                    IsModified = false;

                                    TreeUnidadesRoot.IsSelected = true;
                                }
                                else if (result == MessageConfirmationResult.Cancel)
                                {
                                    // Cancel keeps the old unit. The tree is reselected on it with
                                    // the handler detached, and change is set false so the grid
                                    // binding is left alone.
                                    e.Handled = true;
                                    TreeUnidades.SelectedItemChanged -= TreeUnidades_SelectedItemChanged;
                                    SetSelectedItem(SelectedUnidad);
                                    TreeUnidades.SelectedItemChanged += TreeUnidades_SelectedItemChanged;
                                    change = false;
                                }
                            }

                            if (change)
                            {
                                // Nullable tracking is stopped on the unit being left and started
                                // on the new one, so only the shown unit is tracked. The new value
                                // is null when the selected tree item is not a UnidadGestion.
                                SelectedUnidad.StopNulleableTracking();
                                SelectedUnidad = e.NewValue as UnidadGestion;
                                SelectedUnidad.StartNulleableTracking();
                                if (SelectedUnidad != null)
                                {
                                    // Binds the grid to the unit's own structure collection and
                                    // resets focus to the first row, which also updates
                                    // estructuraOldSeleced through the focus handler.
                                    SetEstructurasDataSource(SelectedUnidad.EstructurasUnidadesGestion);
                                    EstructurasUGView.FocusedRowHandle = -1;
                                    EstructurasUGView.MoveFirstRow();
                                }
                                else if (EstructurasUG != null)
                                {
                                    // With no unit selected, the grid is bound to an empty
                                    // collection.
                                    SetEstructurasDataSource();
                                    EstructurasUG.View.FocusedRowHandle = int.MinValue;
                                }
                            }

                        }
                        finally
                        {
                            loading = false;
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
        /// Starts true so handlers that fire before the constructor finishes are ignored. Several
        /// handlers set it true around their own work.
        /// </summary>
        bool loading = true;

        /// <summary>
        /// When focus leaves a row whose change tracker is not Unchanged, the screen is marked
        /// modified. This catches edits made on that row that no other handler reported. The newly
        /// focused row is then remembered for the next comparison.
        /// </summary>
        private void EstructurasUGView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                if (estructuraOldSeleced != null && !estructuraOldSeleced.ChangeTracker.State.Equals(ObjectState.Unchanged))
                    this.SetModified(sender as FrameworkElement);

                estructuraOldSeleced = EstructurasUG.GetFocusedRow() as EstructuraUnidadGestion;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Applies the "all values" checkbox to the focused structure, but only when that row is
        /// still the one recorded at the last focus change.
        /// </summary>
        private void ChbAllValores_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    if (!loading)
                    {
                        estructuraSelected = EstructurasUG.GetFocusedRow() as EstructuraUnidadGestion;
                        if (estructuraSelected.Equals(estructuraOldSeleced))
                        {
                            bool check = (bool)((CheckEdit)sender).IsChecked;
                            estructuraSelected.TodosValores = check;
                            if (estructuraSelected.ValorDefecto != null && !estructuraSelected.ValoresReales.Contains(estructuraSelected.ValorDefecto))
                                estructuraSelected.ValorDefecto = null;
                            // Setting focus to -1 and back to the same handle (for example 2, then
                            // -1, then 2) makes the grid redraw the row with its new values.
                            int idx = EstructurasUG.View.FocusedRowHandle;
                            EstructurasUG.View.FocusedRowHandle = -1;
                            EstructurasUG.View.MoveFocusedRow(idx);
                            this.SetModified(sender as FrameworkElement);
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
        /// Opens the values popup for the focused structure. MtoValoresEstructura marks the
        /// category's values through their Selected flag.
        /// </summary>
        private void SelectValoresButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    var estr = (EstructuraUnidadGestion)EstructurasUG.GetFocusedRow();
                    MtoValoresEstructura matu = new MtoValoresEstructura(App, estr);
                    if (matu.ShowPopup(ContainerWindow, wait))
                    {
                        // Syncs estr.Valores to the Selected flags. For example, with values A, B
                        // and C where the structure holds A, and the popup leaves B and C
                        // selected, B and C are added and A is removed. Each change marks the
                        // screen modified.
                        foreach (var valor in estr.Categoria.Valores)
                        {
                            if (valor.Selected && !estr.Valores.Contains(valor))
                            {
                                this.SetModified(sender as FrameworkElement);
                                estr.Valores.Add(valor);
                            }
                            else if (!valor.Selected && estr.Valores.Contains(valor))
                            {
                                this.SetModified(sender as FrameworkElement);
                                estr.Valores.Remove(valor);
                            }
                        }
                        // Refocusing the same row forces the grid to show the updated value list.
                        var idx = EstructurasUG.View.FocusedRowHandle;
                        EstructurasUG.View.FocusedRowHandle = -1;
                        EstructurasUG.View.FocusedRowHandle = idx;
                    }
                    // Selected lives on the category's shared value objects, so it is reset
                    // whether or not the popup was accepted. This way the next popup starts with
                    // nothing selected.
                    estr.Categoria.Valores.ToList().ForEach(x => x.Selected = false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The delete button starts disabled as soon as it is initialized.
        /// </summary>
        private void BtnDelelte_Initialized(object sender, System.EventArgs e)
        {
            try
            {
                (sender as ContentElement).IsEnabled = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Any cell edit in the structures grid marks the screen modified before the value is
        /// committed.
        /// </summary>
        private void EstructurasUGView_CellValueChanging(object sender, CellValueEventArgs e)
        {
            try
            {
                this.SetModified(sender as FrameworkElement);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// Only drops onto EstructurasDropTarget are handled, and the dragged content is expected
        /// to be a CategoriaProducto. A non-null message from CanAddCategoria is shown and the drop
        /// is abandoned.
        /// </summary>
        private void DragDropHelper_ItemDropped(object sender, DragDropEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (e.DropTarget.Equals(EstructurasDropTarget))
                    {
                        var item = (CategoriaProducto)e.Content;
                        var msg = CanAddCategoria(item);

                        if (msg != null)
                        {
                            MessageHandler.ShowErrorMessage(ContainerWindow, msg, wait);
                            return;
                        }

                        // The new structure starts with all values and takes the next display
                        // position. With three existing structures, OrdenDespliegue becomes 4,
                        // which keeps the order contiguous from 1.
                        var estructura = new EstructuraUnidadGestion()
                        {
                            Categoria = item,
                            TodosValores = true,
                            OrdenDespliegue = SelectedUnidad.EstructurasUnidadesGestion.Count + 1
                        };

                        SelectedUnidad.EstructurasUnidadesGestion.Add(estructura);
                        this.SetModified(sender as FrameworkElement);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Marks the screen modified when a default value is picked, unless both the previous
        /// default on the focused row and the new lookup selection are null. loading stays true
        /// while this runs and is reset in finally.
        /// </summary>
        private void ValorDefecto_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                loading = true;
                var lookUp = (e.Source as LookUpEditExtended).SelectedItem as ValorCategoria;

                if (EstructurasUG.GetFocusedRow() != null)
                {
                    ValorCategoria old = ((EstructuraUnidadGestion)EstructurasUG.GetFocusedRow()).ValorDefecto;
                    if(old!=null || lookUp != null) this.SetModified(sender as FrameworkElement);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            finally
            {
                loading = false;
            }

        }

        /// <summary>
        /// Swaps the focused structure with the one just above it. For example, orders 3 and 2
        /// become 2 and 3. This relies on OrdenDespliegue running 1..Count with no gaps, which the
        /// drop and delete paths maintain.
        /// </summary>
        private void RowUpButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var old = EstructurasUG.GetFocusedRow() as EstructuraUnidadGestion;
                if (old.OrdenDespliegue > 1)
                {
                    int idx = EstructurasUG.View.FocusedRowHandle;
                    var next = GetEstrucutraByOrdenDespliegue(old.OrdenDespliegue - 1);
                    old.OrdenDespliegue--;
                    next.OrdenDespliegue++;

                    this.SetModified(sender as FrameworkElement);
                    // The grid is rebound to the same collection, and focus is moved up one handle
                    // so it follows the moved row.
                    SetEstructurasDataSource(SelectedUnidad.EstructurasUnidadesGestion);
                    EstructurasUG.View.FocusedRowHandle = idx = idx - 1;
                }

                // RefreshData runs even when the first row could not move.
                EstructurasUG.RefreshData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Mirror of RowUpButton_Click. The focused structure trades places with the next one,
        /// which is only allowed while its order is below the structure count.
        /// </summary>
        private void RowDownButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var old = EstructurasUG.GetFocusedRow() as EstructuraUnidadGestion;
                if (old.OrdenDespliegue < SelectedUnidad.EstructurasUnidadesGestion.Count)
                {
                    int idx = EstructurasUG.View.FocusedRowHandle;
                    var next = GetEstrucutraByOrdenDespliegue(old.OrdenDespliegue + 1);
                    old.OrdenDespliegue++;
                    next.OrdenDespliegue--;

                    this.SetModified(sender as FrameworkElement);
                    SetEstructurasDataSource(SelectedUnidad.EstructurasUnidadesGestion);
                    // Focus is moved down one handle so it follows the moved row.
                    EstructurasUG.View.FocusedRowHandle = idx = idx + 1;
                }
                EstructurasUG.RefreshData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Opens the unit popup in non-edit mode with the current selection. When nothing is
        /// selected, the resulting unit is added to the root list. The main window's static lists
        /// are reloaded after any accepted popup.
        /// </summary>
        private void bNew_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    MtoUnidadesGestion matu = new MtoUnidadesGestion(App, false, SelectedUnidad, _QueryHelper);
                    if (matu.ShowPopup(ContainerWindow, wait))
                    {
                        matu.Actual = matu.Actual;
                        if (SelectedUnidad == null)
                            ListUnidades.Add(matu.Actual);
                        (Application.Current.MainWindow as Principal2).LoadStaticLists();
                    }
                    RaisePropertyChanged(x => x.SelectedUnidad);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Opens the unit popup in edit mode for the selected unit. If the popup comes back with a
        /// null Actual, the unit is removed from the root list.
        /// </summary>
        private void bEdi_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    MtoUnidadesGestion matu = new MtoUnidadesGestion(App, true, SelectedUnidad, _QueryHelper);
                    if (matu.ShowPopup(ContainerWindow, wait))
                    {
                        matu.Actual = matu.Actual;
                        if (matu.Actual == null)
                            ListUnidades.Remove(SelectedUnidad);
                    }
                    RaisePropertyChanged(x => x.SelectedUnidad);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        /// <summary>
        /// Deletion is refused with a specific message for the first dependency found, checked in
        /// this order: inventories, security permissions, products, then child units. Only a unit
        /// with none of these reaches the delete confirmation.
        /// </summary>
        private void bDel_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (SelectedUnidad.Inventarios.Count() > 0)
                        MessageHandler.ShowErrorMessage(ContainerWindow,
                            ResourceHelper.GetExceptionMsg("unidadGestionWithInventarios"), wait);
                    else if (SelectedUnidad.PermisosSeguridad.Count() > 0)
                        MessageHandler.ShowErrorMessage(ContainerWindow,
                            ResourceHelper.GetExceptionMsg("unidadGestionWithPermisosSeguridad"), wait);
                    else if (SelectedUnidad.Productos.Count() > 0)
                        MessageHandler.ShowErrorMessage(ContainerWindow,
                            ResourceHelper.GetExceptionMsg("unidadGestionWithProducto"), wait);
                    else if (SelectedUnidad.SubUnidadesGestion.Count() > 0)
                        MessageHandler.ShowErrorMessage(ContainerWindow,
                            ResourceHelper.GetExceptionMsg("unidadGestionWithChildren"), wait);
                    else if (MessageHandler.ShowConfirmDeleteMessage(ContainerWindow, SelectedUnidad, wait))
                    {
                        // The unit is kept in a local before deletion so the same instance can be
                        // removed from the root list afterwards. The modified flag is cleared
                        // because there is nothing left to save.
                        var deleted = SelectedUnidad;
                        ((ServerFacade)Facade).DeleteUnidadGestion(deleted);
                        IsModified = false;
                        ListUnidades.Remove(deleted);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Opens the barcode configuration popup for the selected unit. Afterwards the drag-drop
        /// helper is cleared and this screen's drop handler is attached again.
        /// </summary>
        private void bConfigCodB_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    Misc.ConfiguracionCodBarras codBarrs = new Misc.ConfiguracionCodBarras(App, SelectedUnidad);
                    codBarrs.ShowPopup(ContainerWindow, wait);
                    DragDropHelper.ClearHelper();
                    DragDropHelper.ItemDropped += DragDropHelper_ItemDropped;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Reloads both lists from the facade without checking for unsaved edits.
        /// </summary>
        private void bRef_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    LoadUnidadesAndCategorias(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Deletes the focused structure. A null row is ignored inside DoEstructuraDelete.
        /// </summary>
        private void beDel_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    DoEstructuraDelete(EstructurasUG.GetFocusedRow() as EstructuraUnidadGestion);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Saves through the base Save, which ends in DoSave.
        /// </summary>
        private void beSave_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    Save(false, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Deletes the row under the grid's context menu, which can differ from the focused row.
        /// Nothing happens if the menu was not opened on a row.
        /// </summary>
        private void bgDel_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    var cellMenuInfo = EstructurasUGView.GridMenu.MenuInfo as GridCellMenuInfo;
                    if (cellMenuInfo != null && cellMenuInfo.Row != null)
                        DoEstructuraDelete(EstructurasUG.GetRow(cellMenuInfo.Row.RowHandle.Value) as EstructuraUnidadGestion);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #region private methods

        /// <summary>
        /// The lambdas name the related data to fetch with each unit: its structures' categories
        /// with their values, defaults and chosen values. The [0] index only reaches into the
        /// collection inside the expression. Categories come with their parent and values.
        /// </summary>
        private void LoadUnidadesAndCategorias(WaitCursorHelper wait)
        {
            List<UnidadGestion> unidades = Facade.GetAllObject<UnidadGestion>(_QueryHelper, true,
                x => x.EstructurasUnidadesGestion[0].Categoria.Valores,
                x => x.EstructurasUnidadesGestion[0].ValorDefecto,
                x => x.EstructurasUnidadesGestion[0].Valores);
            List<CategoriaProducto> categorias = Facade.GetAllObject<CategoriaProducto>(_QueryHelper, true,
                x => x.CategoriaPadre, x => x.Valores);
            // Only entries without a parent are kept in each list; children are not added to
            // either list.
            ListUnidades.Clear();
            foreach (var item in unidades)
            {
                if (item.UnidadGestionPadre == null)
                    ListUnidades.Add(item);
            }
            ListCategorias.Clear();
            foreach (var item in categorias)
            {
                if (item.CategoriaPadre == null)
                    ListCategorias.Add(item);
            }
        }

        /// <summary>
        /// Returns the first blocking message, or null when the category may be added. A unit must
        /// be selected, the category must have at least one value, and it must not already be among
        /// the unit's Categorias.
        /// </summary>
        private string CanAddCategoria(CategoriaProducto categoria)
        {
            if (SelectedUnidad == null)
                return IPoint.Commons.Properties.Messages.Estructuras_UnidadNotSelected;
            if (categoria.Valores.Count == 0)
                return IPoint.Commons.Properties.Messages.Estructuras_CategoriaWithoutValores;
            foreach (var item in SelectedUnidad.Categorias)
            {
                if (item.Equals(categoria))
                    return IPoint.Commons.Properties.Messages.Estructuras_AddAlreadyAdded;
            }
            return null;
        }

        /// <summary>
        /// Removes the structure and closes the gap in the display order. For example, with orders
        /// 1 to 4 and order 2 deleted, 3 and 4 become 2 and 3. ToList takes a snapshot so the items
        /// can be renumbered while iterating.
        /// </summary>
        private void DoEstructuraDelete(EstructuraUnidadGestion estructura)
        {
            if (estructura != null)
            {
                int orden = estructura.OrdenDespliegue;
                SelectedUnidad.EstructurasUnidadesGestion.RemoveWithDelete(estructura);
                foreach (var item in SelectedUnidad.EstructurasUnidadesGestion.Where(x => x.OrdenDespliegue > orden).ToList())
                    item.OrdenDespliegue--;
                SetModified(this);
            }
        }

        /// <summary>
        /// Selects the tree item for a unit, or the root item for null. It calls TreeViewItem's
        /// non-public Select(bool) through reflection rather than going through IsSelected.
        /// </summary>
        private void SetSelectedItem(UnidadGestion ug)
        {
            TreeViewItem item = null;
            if (ug == null)
                item = TreeUnidadesRoot;
            else
                item = GetTreeViewItem(ug);
            var miSelect = typeof(TreeViewItem).GetMethod("Select", BindingFlags.NonPublic | BindingFlags.Instance);
            miSelect.Invoke(item, new object[] { true });
        }

        /// <summary>
        /// Checks the root header first, then searches the generated item containers recursively.
        /// </summary>
        private TreeViewItem GetTreeViewItem(UnidadGestion ug)
        {
            if (ug.Equals(TreeUnidadesRoot.Header))
                return TreeUnidadesRoot;
            return GetTreeViewItemRec(TreeUnidadesRoot, ug);
        }

        /// <summary>
        /// Looks for the unit among this item's direct containers, then descends into each child.
        /// Children whose container has not been generated, such as inside collapsed nodes, are
        /// skipped, so the result can be null.
        /// </summary>
        private TreeViewItem GetTreeViewItemRec(TreeViewItem item, UnidadGestion ug)
        {
            var ret = item.ItemContainerGenerator.ContainerFromItem(ug) as TreeViewItem;
            if (ret != null) return ret;
            foreach (var child in item.Items)
            {
                var container = item.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
                if (container == null) continue;
                var found = GetTreeViewItemRec(container, ug);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Returns the first structure with that order, or null if none matches.
        /// </summary>
        private EstructuraUnidadGestion GetEstrucutraByOrdenDespliegue(int orden)
        {
            return SelectedUnidad.EstructurasUnidadesGestion.Where(e => e.OrdenDespliegue == orden).FirstOrDefault();
        }

        /// <summary>
        /// Stops change tracking on the grid's current source before swapping it, then starts
        /// tracking on the new one, so only the bound collection is tracked. A null argument binds
        /// an empty collection.
        /// </summary>
        private void SetEstructurasDataSource(IEnumerable<EstructuraUnidadGestion> estructuras = null)
        {
            if (estructuras == null)
                estructuras = new ObservableCollection<EstructuraUnidadGestion>();

            IEnumerable<EstructuraUnidadGestion> dataSource = (IEnumerable<EstructuraUnidadGestion>)EstructurasUG.ItemsSource;
            IPoint.Entities.STEntityExtensions.StopCollectionTrackings(dataSource);
            EstructurasUG.ItemsSource = estructuras;
            IPoint.Entities.STEntityExtensions.StartCollectionTrackings(estructuras);
        }
        #endregion
    }
}
