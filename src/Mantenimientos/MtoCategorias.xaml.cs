/*
 * Drives a maintenance screen for product categories. The constructor loads the top-level
 * categories into a tree. Selecting a node sets `Actual` and fills the `Valores` grid with that
 * category's non-deleted values. Toolbar and button handlers add, edit, delete or merge categories
 * and values through `ServerFacade`, then patch the local tree collections to match. `WndState`
 * gates which handlers act, and `selected` records the clicked tree item so code can tell the
 * `Root` node apart from a real category.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BeldeVik.Mantenimientos
{
    public partial class MtoCategorias : CasoUso, INotifyPropertyChanged
    {
        /// <summary>
        /// Re-entrancy guard for `ChBxNumeric_Checked`: it is true only while that handler is
        /// itself setting `EsNumerico` back to false.
        /// </summary>
        Boolean isConvertingTipoCat = false;
        /// <summary>
        /// Every later call casts `Facade` to `ServerFacade`, so any other facade is rejected here,
        /// before anything is loaded.
        /// </summary>
        public MtoCategorias(IIPointApp app)
            : base(app)
        {
            if (Facade is ServerFacade == false)
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            WndState = State.LOADING;
            using (WaitCursor())
            {
                // All categories are fetched, but only those without a parent are kept as roots;
                // children are reached through each root's `CategoriasHijas`.
                List<CategoriaProducto> categorias = ((ServerFacade)Facade).GetAllCategoriaProducto(true, _QueryHelper);
                categorias = categorias.Where(x => x.CategoriaPadre == null).ToList();
                // `ListItems` is assigned before `InitializeComponent`. Its setter raises no
                // change notification, so bindings only see a value that is already in place when
                // they first read it.
                ListItems = new System.Collections.ObjectModel.ObservableCollection<CategoriaProducto>(categorias);
            }

            InitializeComponent();
            // Switching out of `LOADING` lets `SelectionChanged` react from now on; any selection
            // events raised while the components initialise are ignored.
            WndState = State.BROWSING;
            UpdateControls();
        }
        
        /// <summary>
        /// `LOADING` and `CREATING` make `SelectionChanged` ignore tree changes, the numeric check
        /// only validates outside `BROWSING`, and `DoCancel` undoes work according to `EDITING` or
        /// `CREATING`.
        /// </summary>
        public enum State
        {
            LOADING, BROWSING, CREATING, EDITING
        }

        public State WndState { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<CategoriaProducto> ListItems { get; set; }

        private CategoriaProducto actual;
        /// <summary>
        /// Raises `PropertyChanged` on every set, so bindings to the current category refresh even
        /// when the same object is assigned again.
        /// </summary>
        public CategoriaProducto Actual 
        { 
            get
            {
                return actual;
            }
            set
            {
                actual = value;
                RaisePropertyChanged(this, x => x.Actual);
            }
        }

        /// <summary>
        /// Tree item last raised through `Tree_Selected`; it is compared with `Root` and its
        /// `Header` is read as the parent category for new entries.
        /// </summary>
        private TreeViewItem selected;
        private void Tree_Selected(object sender, RoutedEventArgs e)
        {
            try
            {
                // `OriginalSource` is the item actually selected, not the control whose handler
                // caught the bubbling event.
                selected = e.OriginalSource as TreeViewItem;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void SelectionChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            try
            {
                if (WndState != State.LOADING && WndState != State.CREATING)
                {
                    // A selected node whose header is not a `CategoriaProducto` yields null, and
                    // the method returns without touching the grid.
                    Actual = e.NewValue as CategoriaProducto;
                    if (Actual == null)
                        return;

                    // The `Root` node has no values of its own, so the grid gets an empty list
                    // instead of data.
                    if (selected == Root)
                        Valores.ItemsSource = new List<ValorCategoria>();
                    else
                    {
                        using (WaitCursorHelper wait = WaitCursor())
                        {
                            GridControlHelper.HandleSearch(Valores, wait, (waitCursor) =>
                                                                          {
                                                                              // Values are loaded only when not yet present, and
                                                                              // deleted ones (`Borrado`) are filtered out of the
                                                                              // grid.
                                                                              Facade.LoadPropertiesIfNull(Actual, _QueryHelper, x => x.Valores);
                                                                              Valores.ItemsSource = Actual.Valores.Where(x => x.Borrado == false);
                                                                          }
                            );
                        }
                    }
                    UpdateControls();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bRemoveCategoria_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {

                if (Actual == null)
                    return;

                // A category with active children cannot be deleted; the user gets an error and
                // nothing is sent to the server.
                if (Actual.TieneHijasActivas)
                {
                    String msg = String.Format(Messages.DeleteCategoriaWithChildren, ResourceHelper.GetEntytyDisplayName(typeof(CategoriaProducto).Name));
                    MessageHandler.ShowErrorMessage(ContainerWindow, msg);
                    return;
                }

                if (MessageHandler.ShowConfirmDeleteMessage(ContainerWindow, Actual))
                {
                    using (WaitCursor())
                    {
                        (Facade as ServerFacade).DeleteCategoria(Actual.GetEntityID());
                        // The server delete runs first; if it throws, the handler below reports it
                        // and the local tree stays unchanged. A root is removed from `ListItems`,
                        // a child from its parent's `CategoriasHijas`.
                        if (Actual.CategoriaPadre == null)
                            ListItems.Remove(Actual);
                        else
                            Actual.CategoriaPadre.CategoriasHijas.Remove(Actual);

                        UpdateControls();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bEditCategoria_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (Actual == null)
                return;

            try
            {
                EditCatgoria(Actual);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bAddCategoria_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
               // The parent is the category shown on the last clicked tree item; choosing `Root`
               // counts as no parent.
               CategoriaProducto parent = selected == null ? null : selected.Header as CategoriaProducto;
               if (parent != null && selected == this.Root)
                   parent = null;

               // Declining the confirmation does not cancel the addition; it creates the category
               // at top level instead.
               if (parent != null && MessageHandler.ShowConfirmationMessage(this.ContainerWindow, IPoint.Commons.Utils.StringUtils.FormatString(Properties.Labels.MtoCategoria_NewOnParent, parent), null, null) == false)
               {
                   parent = null;
               }

                CategoriaProducto cat = new CategoriaProducto();
                if(parent != null)
                    cat.IDCatProdpadre = parent.ID;
                EditCatgoria(cat);
                // If the draft is still a new entity, as when the popup was cancelled, nothing is
                // added to the tree.
                if (cat.IsNewEntity() == true)
                    return;

                using (WaitCursor())
                {
                    // The category is read again by its ID after the editor returns, so the tree
                    // holds the saved object rather than the draft. When the popup was cancelled,
                    // nothing was saved and the tree is left as it was.
                    cat = Facade.GetEmptyObjectByID<CategoriaProducto>(cat.ID, _QueryHelper);

                    // Only a top-level category is appended to `ListItems` here, and the values
                    // grid is emptied.
                    if (parent == null)
                    {
                        ListItems.Add(cat); 
                        Valores.ItemsSource = new List<ValorCategoria>();
                    }
                    UpdateControls();
                }
                
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Shows the edit popup prefilled from `cat`. On OK it copies the fields back into `cat`,
        /// so the caller sees them, then persists: a new entity is saved whole, an existing one is
        /// updated by ID with the individual field values. Exceptions go up to the calling handler.
        /// </summary>
        private void EditCatgoria(CategoriaProducto cat)
        {
            try
            {
                MessageInputPopup popup = new MessageInputPopup(StringUtils.FormatString("Edición de Categoria ", cat.Nombre));
                // The parent field is shown only for child categories.
                if (cat.CategoriaPadre != null)
                    popup.AddTextField(EntitiesFields.Property_CategoriaPadre,isRequired: false, value: cat.CategoriaPadre,enabled: true);

                // The code field is shown but disabled, so the value written back is the one
                // passed in. Masks are taken from the `TxtCodigo`, `TxtNombre` and
                // `TxtCantDigitos` controls so the popup enforces the same input formats.
                popup.AddTextField(EntitiesFields.Property_Codigo, isRequired: true, maskType: TxtCodigo.MaskType, mask: TxtCodigo.Mask, value: cat.Codigo, enabled: false);
                popup.AddTextField(EntitiesFields.Property_Nombre, isRequired: true, maskType: TxtNombre.MaskType, mask: TxtNombre.Mask, value: cat.Nombre);
                popup.AddTextField(EntitiesFields.Property_CantidadDigitos, isRequired: true, maskType: TxtCantDigitos.MaskType, mask: TxtCantDigitos.Mask, value: cat.CantidadDigitos);
                popup.AddBoolField(EntitiesFields.Property_EsNumerica, value: cat.EsNumerico);
                popup.AddBoolField(EntitiesFields.CategoriaProducto_PermiteRepetirCodigos, value: cat.PermiteRepetirCodigos);

                if (popup.ShowWindowDialog() == true)
                {
                    String codigo = (String)popup.GetFieldValue(EntitiesFields.Property_Codigo);
                    string nombre = (String)popup.GetFieldValue(EntitiesFields.Property_Nombre);
                    int cantDigitos = (int)popup.GetFieldValue(EntitiesFields.Property_CantidadDigitos);
                    bool esNumerico = (bool)popup.GetFieldValue(EntitiesFields.Property_EsNumerica);
                    bool permiteRepetirCodigos = (bool)popup.GetFieldValue(EntitiesFields.CategoriaProducto_PermiteRepetirCodigos);

                    // Por si se pasó como referencia
                    cat.Codigo = codigo;
                    cat.Nombre = nombre;
                    cat.CantidadDigitos = cantDigitos;
                    cat.EsNumerico = esNumerico;
                    cat.PermiteRepetirCodigos = permiteRepetirCodigos;

                    using (WaitCursor())
                    {
                        if (cat.IsNewEntity() == true)
                            (Facade as ServerFacade).SaveCategoria(cat);
                        else
                            (Facade as ServerFacade).UpdateCategoria(cat.GetEntityID(), codigo, nombre, cantDigitos, esNumerico, permiteRepetirCodigos);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Merges two values of a leaf category. The products holding the chosen value are moved to
        /// the other value on the server, and the first value is deleted. Every path ends with a
        /// message to the user.
        /// </summary>
        private void UnificarClick(WaitCursorHelper wait)
        {
            if (Actual == null)
            {
                MessageHandler.ShowInformationMessage(this.ContainerWindow, "Seleccione la categoria que desea unificar.", wait);
                return;
            }
            else if (actual.TieneHijasActivas == true)
            {
                MessageHandler.ShowInformationMessage(this.ContainerWindow, "La categoria tiene hijas, debe seleccionar una categoria \"de ultimo escalon\".", wait);
                return;
            }
            else if (actual.Valores.Where(x => !x.Borrado).Count() < 2)
            {
                MessageHandler.ShowInformationMessage(this.ContainerWindow, "La categoria seleccionada debe tener al menos dos valores para unificar.", wait);
                return;
            }

            // Both combos share this list, sorted by `Valor`, so the same value can be picked
            // twice; that case is caught below.
            List<ValorCategoria> valorCategorias = Actual.Valores.Where(x => x.Borrado == false).OrderBy(x => x.Valor).ToList();

            MessageInputPopup popup = new MessageInputPopup("Unificar Valores de Categoria");
            popup.AddLabel(null, null, "Categoria a unificar: " + actual.Nombre);
            popup.AddComboField("Valor a eliminar", required: true, list: valorCategorias, displayMemberPath: "ValorYCodigo", value: null, tooltip: "Seleccione el Valor a eliminar");
            popup.AddComboField("Actualizar Productos a", required: true, list: valorCategorias, displayMemberPath: "ValorYCodigo", value: null);

            if (popup.ShowWindowDialog(wait) == true)
            {
                ValorCategoria componenteAEliminar = popup.GetFieldValue("Valor a eliminar") as ValorCategoria;
                ValorCategoria componenteDelQueSeActualizanLosProductosQueLoTienen = popup.GetFieldValue("Actualizar Productos a") as ValorCategoria;

                if (componenteAEliminar.Equals(componenteDelQueSeActualizanLosProductosQueLoTienen))
                {
                    MessageHandler.ShowInformationMessage(this.ContainerWindow, "Debe seleccionar dos valores diferentes para unificar. \nValores seleccionados: " + componenteAEliminar.ToString() + " y " + componenteDelQueSeActualizanLosProductosQueLoTienen.ToString(), wait);
                    return;
                }

                bool isPopupOK = MessageHandler.ShowConfirmationMessage(popup, "Se eliminará el valor " + componenteAEliminar.ToString() + " y se pasaran todos los productos que lo contienen al valor " + componenteDelQueSeActualizanLosProductosQueLoTienen.ToString(), wait, labelOk: "Aceptar", labelCancel: "Cancelar");
                if (isPopupOK)
                {
                    long idCatDelQueSeActualizanLosProductosQueLoTienen = componenteDelQueSeActualizanLosProductosQueLoTienen.ID;
                    long idComponenteAEliminar = componenteAEliminar.ID;

                    (Facade as ServerFacade).UnificarValroresCategorias(idCatDelQueSeActualizanLosProductosQueLoTienen, idComponenteAEliminar);
                    // The local list is patched instead of reloaded, then re-filtered so the grid
                    // only shows non-deleted values.
                    Actual.Valores.Remove(componenteAEliminar);
                    List<ValorCategoria> newListSourceList = Actual.Valores.Where(x => !x.Borrado).ToList();
                    Valores.ItemsSource = newListSourceList;
                    MessageHandler.ShowInformationMessage(this.ContainerWindow, "Operacion realizada con éxito.", wait);
                }
                else
                {
                    MessageHandler.ShowInformationMessage(this.ContainerWindow, "Operacion cancelada, no se unificaron valores.", wait);
                }
            }
            else
            {
                MessageHandler.ShowInformationMessage(this.ContainerWindow, "Operacion cancelada, no se unificaron valores.", wait);
            }
        }

        /// <summary>
        /// Opens the value editor for `Actual`. A child category may only get values once its
        /// parent has some; after a confirmed edit the values are reloaded from the server.
        /// </summary>
        private void ValoresClick(WaitCursorHelper wait)
        {

            if (Actual == null)
                return;

            bool ok = true;

            // Si la categoria tiene De Padre, comprueba si el padre tiene componentes
            if (Actual.CategoriaPadre != null)
            {
                // The parent's values may not be loaded yet, so they are fetched before being
                // counted. The count includes deleted values.
                Facade.LoadPropertiesIfNull<CategoriaProducto>(Actual.CategoriaPadre, _QueryHelper, x => x.Valores);
                if (Actual.CategoriaPadre.Valores.Count <= 0)
                {
                    ok = false;
                    MessageHandler.ShowErrorMessage(this.ContainerWindow, ResourceHelper.GetExceptionMsg("categoriaPadreWithoutValores", Actual.CategoriaPadre.Nombre, Actual.Nombre), wait);
                }
            }

            if (ok)
            {
                // The editor receives its own `BeldeVikApp` built on the same facade, plus the
                // current category.
                MtoCategoriaValores mto = new MtoCategoriaValores(new BeldeVikApp(Facade as ServerFacade), Actual);
                if (mto.ShowPopup(this.ContainerWindow, wait) == true)
                {
                    GridControlHelper.HandleSearch(Valores, wait, (waitCursor) =>
                                                                  {
                                                                      // A forced load, unlike the IfNull load in
                                                                      // `SelectionChanged`, because the editor may have
                                                                      // changed the values on the server while the cached
                                                                      // list is already filled.
                                                                      Facade.LoadPropertiesForced(Actual, _QueryHelper, x => x.Valores);
                                                                      Valores.ItemsSource = Actual.Valores.Where(x => x.Borrado == false);
                                                                  }
                    );
                }
            }
        }

        private void BtnValores_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The wait helper is passed down so the messages and popups shown by
                // `ValoresClick` are given the same helper.
                using (WaitCursorHelper wait = WaitCursor())
                {
                    ValoresClick(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnUnificar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    UnificarClick(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ValoresView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // Only a double click that lands on a grid row opens the editor, and it edits
                    // the whole category's values, not just the clicked row.
                    FrameworkElement data = ValoresView.GetRowElementByMouseEventArgs(e);
                    if (data != null)
                        ValoresClick(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ChBxNumeric_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // Setting `EsNumerico` below can trigger this handler again through bindings;
                    // the flag makes that nested call do nothing.
                    if (isConvertingTipoCat == true)
                        return;

                    // Validation only runs outside `BROWSING`.
                    if (WndState != State.BROWSING)
                    {
                        if (Actual != null && Actual.Valores.Any())
                        {
                            // Every value, deleted ones included, must parse as a long. With
                            // values "10" and "A3", "A3" fails, so the user gets an error and
                            // `EsNumerico` is reset to false. Decimals such as "1.5" fail too.
                            foreach (ValorCategoria valor in Actual.Valores)
                            {
                                long num;
                                if (long.TryParse(valor.Valor, out num) == false)
                                {
                                    MessageHandler.ShowErrorMessage(this.ContainerWindow, ResourceHelper.GetExceptionMsg("invalidaConvertionTipoCategoria"), wait);
                                    try
                                    {
                                        isConvertingTipoCat = true;
                                        Actual.EsNumerico = false;
                                    }
                                    finally
                                    {
                                        isConvertingTipoCat = false;
                                    }
                                    return;
                                }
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

        #region Utils

        void UpdateControls()
        {
        }

        #endregion  Utils

        #region Acciones externas

        /// <summary>
        /// Selects the given category in the tree, then opens its value editor. `ValoresClick`
        /// reads `Actual`, which is set by `SelectionChanged` rather than here.
        /// </summary>
        public void SelectCategoriaAndEditValores(CategoriaProducto categoria, WaitCursorHelper wait)
        {
            TreeViewHelper.SelectItem(Tree, categoria);
            ValoresClick(wait);
        }

        #endregion  Acciones externas

        #region State managment

        protected override bool DoCancel(WaitCursorHelper wait)
        {
            if (WndState == State.EDITING)
            {
                // Edits are discarded by reloading the category from the server with its values
                // and parent, replacing the object held in `Actual`.
                Actual = Facade.GetObjectByID<CategoriaProducto>(Actual.ID, _QueryHelper, true, x => x.Valores, x => x.CategoriaPadre);
            }
            else if (WndState == State.CREATING)
            {
                // A category being created is removed from wherever it was inserted: the root list
                // when `Root` is selected, otherwise the selected parent's children.
                if (selected == this.Root)
                    ListItems.Remove(Actual);
                else
                {
                    CategoriaProducto parentCategoria = selected.Header as CategoriaProducto;
                    if (parentCategoria != null)
                    {
                        parentCategoria.CategoriasHijas.Remove(Actual);
                        // The grid is rebuilt from a copy of the parent's full value list; unlike
                        // elsewhere, deleted values are not filtered out.
                        List<ValorCategoria> newValoresList = new List<ValorCategoria>();
                        foreach (ValorCategoria valor in parentCategoria.Valores)
                            newValoresList.Add(valor);

                        Valores.ItemsSource = newValoresList;
                    }
                }
            }
            // Whatever the previous state, the screen returns to browsing and cancellation always
            // reports success.
            WndState = State.BROWSING;
            UpdateControls();
            return true;
        }

        protected override void OnEscape(WaitCursorHelper wait)
        {
            // Escape only cancels when an edit or creation is in progress; it calls the base class
            // `Cancel`.
            if (WndState != State.BROWSING)
                Cancel(wait);
        }

        #endregion  State managment

        #region ContentTitle

        /// <summary>
        /// Exposes the `ContentTitle` element from the markup as this screen's title element.
        /// </summary>
        public override FrameworkElement ContentTitleElement
        {
            get
            {
                return ContentTitle;
            }
        }

        #endregion  ContentTitle
    }
}
