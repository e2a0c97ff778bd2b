/*
 * Edits the values of a product category as a two-level tree. For a top-level category the tree
 * lists its own values. For a sub-category it lists the parent category's values, and under each
 * one only the children that belong to this category. A private state (loading, browsing,
 * creating, editing) decides which buttons, fields and tree are active, and UpdateControls
 * re-applies it after every change. The New and Edit buttons each act twice: the first press opens
 * a draft or an edit, the second sends it to the server facade. DoSave and DoCancel finish or undo
 * whichever operation is open, using these same handlers.
 */
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System;
using IPoint.Commons.Properties;

namespace BeldeVik.Mantenimientos
{
    public partial class MtoCategoriaValores : CasoUso, INotifyPropertyChanged
    {
        /// <summary>
        /// Tree item last reported by the Selected event. It is compared with Root to tell a value
        /// from the root node, and its Header gives the parent for a new sub-value.
        /// </summary>
        TreeViewItem selected;
        /// <summary>
        /// Value that was selected before New opened a draft; it is restored as Actual once the
        /// draft has been created on the server.
        /// </summary>
        ValorCategoria actualTemp;
        private ValorCategoria _actual;
        /// <summary>
        /// Setting the state to browsing also clears IsModified, so a finished or cancelled
        /// operation leaves nothing pending.
        /// </summary>
        private State WndState
        {
            get { return _WndState; }
            set
            {
                if (value == State.BROWSING)
                    this.IsModified = false;
                _WndState = value;
            }
        }
        /// <summary>
        /// Starts in loading so that SelectionChanged ignores tree events raised while the
        /// constructor fills the tree.
        /// </summary>
        private State _WndState = State.LOADING;

        public CategoriaProducto Categoria { get; set; }
        public bool IsCategoriaFstLevel { get; set; }
        public string RootNombre { get; set; }
        public ObservableCollection<ValorCategoria> ListItems { get; set; }
        /// <summary>
        /// Value bound to the detail fields. The setter raises a change notification so the
        /// bindings follow when the whole object is replaced.
        /// </summary>
        public ValorCategoria Actual
        {
            get => _actual;
            set
            {
                _actual = value;
                RaisePropertyChanged<MtoCategoriaValores>(this, x => x.Actual);
            }
        }

        private enum State
        {
            LOADING,
            BROWSING,
            CREATING,
            EDITING
        }

        public MtoCategoriaValores(IIPointApp app, CategoriaProducto categoria)
            : base(app)
        {
            // Every server call below casts the facade to ServerFacade, so any other facade is
            // rejected up front.
            if (!(base.Facade is ServerFacade))
            {
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
            }
            ListItems = new ObservableCollection<ValorCategoria>();
            this.Categoria = categoria;
            this.IsCategoriaFstLevel = Categoria.CategoriaPadre == null;
            // For a sub-category, the parent's values form the top level. For example, with a
            // parent holding values A and B, the tree shows A and B, each holding only the
            // children whose IDCategoria equals this category's ID.
            CategoriaProducto auxCategoria = null;
            if (categoria.CategoriaPadre == null)
                auxCategoria = Categoria;
            else
                auxCategoria = Categoria.CategoriaPadre;

            RootNombre = auxCategoria.Nombre;
            this.Titulo = Labels.MtoCategoriaValores_Title + " " + Categoria.Nombre;
            InitializeComponent();

            List<ValorCategoria> valores = auxCategoria.Valores != null ? auxCategoria.Valores.ToList() : new List<ValorCategoria>();
            List<ValorCategoria> ListValues = new List<ValorCategoria>();
            foreach (var v in valores)
            {
                // Level records tree depth (1 = top, 2 = child), which New and the validation
                // handler use to decide where a new value may go.
                v.Level = 1;
                // Hijos is the displayed child collection and is rebuilt each time the window
                // opens. ValoresHijos holds every child of the value, whatever its category.
                if (v.Hijos != null)
                {
                    // Refresh Values of Hijos                    
                    v.Hijos.Clear();
                }
                else
                    v.Hijos = new ObservableCollection<ValorCategoria>();

                // A top-level category has no child level to show, so its values stay as leaves.
                if (!IsCategoriaFstLevel)
                {
                    foreach (var child in v.ValoresHijos.Where(x=>x.IDCategoria == categoria.ID).OrderBy(x => x.Valor))
                    {
                        child.Level = 2;
                        v.Hijos.Add(child);
                    }
                }
                ListValues.Add(v);
            }

            // OrderBy returns a new sequence and does not sort ListValues itself. The sorted copy
            // is what fills ListItems, so both levels end up ordered by Valor.
            ListValues.OrderBy(x => x.Valor).ToList().ForEach(x=> ListItems.Add(x));
            if (IsCategoriaFstLevel)
            {
                TxtPadre.Visibility = Visibility.Collapsed;
                LblPadre.Visibility = Visibility.Collapsed;
            }
            // Browsing is entered only after the tree is filled, which is when SelectionChanged
            // starts to react.
            this.WndState = State.BROWSING;
            if (this.Categoria != null)
                UpdateValorMask(Categoria);

            UpdateControls();
        }

        private void Tree_Selected(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only records the item; state checks happen in SelectionChanged.
                selected = e.OriginalSource as TreeViewItem;

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        private void SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // While a draft is open the selection must not replace Actual, or the draft would
                // be lost.
                if (WndState != State.LOADING && WndState != State.CREATING)
                {

                    Actual = (e.NewValue as ValorCategoria);
                    // Values in the tree can belong to the parent category or to this one, so the
                    // Valor mask follows the category of the selected value.
                    if (Actual != null)
                        UpdateValorMask(Actual.Categoria);
                    
                    UpdateControls();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// The first press, while browsing, prepares an unsaved draft. The second press, while
        /// creating, sends the draft to the server and puts the returned value into the tree.
        /// </summary>
        private void New_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    // The selected item's header is the parent candidate. It is null when nothing
                    // is selected or when the header is not a value.
                    var valorPadre = selected == null ? null : selected.Header as ValorCategoria;

                    if (WndState == State.BROWSING)
                    {
                        actualTemp = Actual;
                        Actual = new ValorCategoria();
                        // -1 marks the draft as not yet stored.
                        Actual.IDValorCategoria = -1;
                        // A sub-value is drafted only for a sub-category with a value (not the
                        // root) selected. Otherwise the draft is a top-level value of whichever
                        // category forms the top level.
                        if(selected != Root && !IsCategoriaFstLevel)
                        {
                            Actual.Level = 2;
                            Actual.ValorPadre = valorPadre;
                            Actual.Categoria = Categoria;
                        } else
                        {
                            Actual.Level = 1;
                            if (IsCategoriaFstLevel)
                                Actual.Categoria = Categoria;
                            else
                                Actual.Categoria = Categoria.CategoriaPadre;
                        }
                        // The code is proposed from the codes already present in the target
                        // category's values. When GetNextString yields null, the increment of an
                        // empty string is used instead.
                        var codigos = Actual.Categoria.Valores.Select(x => x.Codigo).ToList();
                        var nextEmpty = codigos.GetNextString();

                        Actual.Codigo = nextEmpty ?? string.Empty.IncrementString();

                        WndState = State.CREATING;
                        UpdateControls();
                        return;
                    }
                    else
                        if (WndState == State.CREATING)
                    {
                        // The parent is taken again from the current selection so that the parent
                        // ID sent to the server matches the tree.
                        if(valorPadre != null)
                            Actual.ValorPadre = valorPadre;

                        var cat = Actual.Categoria;
                        // The local copy is removed before the server call so the category (and
                        // the parent value) does not keep both it and the value the server returns.
                        cat.Valores.Remove(Actual);
                        Actual.ValorPadre?.ValoresHijos.Remove(Actual);
                        Actual = (base.Facade as ServerFacade).AddValorToCategoria(cat.GetEntityID(), Actual.Codigo, Actual.Valor, Actual.GetReferenceEntityID(x => x.ValorPadre), Actual.ColorRGB);
                        // The server returns a new object, so its Categoria is pointed back at the
                        // local category instance used by the rest of the tree.
                        Actual.Categoria = cat;

                        if (valorPadre != null)
                            Actual.ValorPadre = valorPadre;
                        // With a value selected (not the root), the new value is placed under
                        // that value's children, for a first-level category too; with no value
                        // selected it goes to the top-level list.
                        if (selected != Root && valorPadre != null)
                            valorPadre.Hijos.Add(Actual);
                        else
                            ListItems.Add(Actual);

                        // After creation, the detail fields show the value that was selected
                        // before New, not the new one.
                        Actual = actualTemp;
                        WndState = State.BROWSING;
                        UpdateControls();
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Acts as a toggle. In any state other than editing it switches to editing. In editing it
        /// returns to browsing and sends the code, value, colour and deleted flag to the server.
        /// </summary>
        private void Save2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                   
                    if (WndState == State.EDITING)
                    {
                        WndState = State.BROWSING;
                        (base.Facade as ServerFacade).UpdateValorCategoria(Actual.GetEntityID(), Actual.Codigo, Actual.Valor, Actual.ColorRGB, Actual.Borrado);
                    }
                    else
                        WndState = State.EDITING;
                    UpdateControls();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper waitCursor = base.WaitCursor())
                {
                    // Deletion is refused while the value has a child that is not flagged Borrado.
                    // For example, a value whose two children are both Borrado can still be
                    // deleted.
                    if (Actual.ValoresHijos.Count(x => !x.Borrado) > 0)
                    {
                        string message = ResourceHelper.FormatMessage(Messages.DeleteValorWithChildren, typeof(ValorCategoria));
                        MessageHandler.ShowErrorMessage(base.ContainerWindow, message, waitCursor);
                    }
                    else if (MessageHandler.ShowConfirmDeleteMessage(base.ContainerWindow, Actual, waitCursor))
                    {
                        (Facade as ServerFacade).DeleteValorCategoria(Actual.GetEntityID());
                        // A top-level value leaves both the category's list and the tree, whereas
                        // a sub-value only leaves its parent's displayed Hijos.
                        if (Actual.ValorPadre == null)
                        {
                            Categoria.Valores.Remove(Actual);
                            ListItems.Remove(Actual);
                        } else
                            Actual.ValorPadre.Hijos.Remove(Actual);
                    }
                }
            }
            catch (EntityNotFoundException NFEx)
            {
                ExceptionHandler.HandleException(NFEx, this);
                // A value already gone on the server is still dropped from the top-level lists
                // after the error is reported.
                Categoria.Valores.Remove(Actual);
                ListItems.Remove(Actual);
            } catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #region Events

        private void BtnColorEdit_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    // The chooser starts from the current colour, and Actual.Color changes only
                    // when the dialog returns true.
                    var cc = new IPoint.Commons.UI.Controls.ColorChooser(Actual.Color);
                    if (cc.ShowWindowDialog(waitCursor).Value)
                    {
                        Actual.Color = cc.Color;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Recomputes whether New and Save are enabled. It runs on field edits and is also called
        /// with null arguments from UpdateControls.
        /// </summary>
        private void ValidationField_EditValueChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                var HasValidationError = DevExpress.Xpf.Editors.ValidationService.GetHasValidationError(ValidationContainer);
                // New starts enabled when the fields validate outside editing, or whenever the
                // root is selected while browsing.
                var canEdit = (!HasValidationError && WndState != State.EDITING) || selected == Root && WndState == State.BROWSING;
                
                if(WndState != State.CREATING && canEdit)
                {
                    //the current selection is not the root
                    if(selected != Root)
                    {
                        // A value already at the deepest level for its category cannot take
                        // children: level 2 in a sub-category, level 1 in a top-level category.
                        // For example, with a top-level category and a level-1 value selected, New
                        // is disabled; with the root selected, New stays enabled.
                        if(!IsCategoriaFstLevel && Actual != null && Actual.Level == 2)
                        {
                            canEdit = false;
                        } else
                        if(IsCategoriaFstLevel && Actual != null && Actual.Level == 1)
                        {
                            canEdit = false;
                        }
                    }
                }
                BtnNew.IsEnabled = canEdit;
                // Save/Edit needs valid fields, no open draft, and a value rather than the root.
                BtnSave.IsEnabled = !HasValidationError && WndState != State.CREATING && selected != Root;
             }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion
        /// <summary>
        /// Applies the current state to the buttons, tree and fields; it must run after every state
        /// change.
        /// </summary>
        private void UpdateControls()
        {
            BtnNew.Content = WndState == State.CREATING ? Labels.BtnCrear : Labels.BtnNew;
            BtnSave.Content = WndState == State.EDITING ? Labels.BtnGuardar : Labels.BtnEditar;
          
            // The tree is usable only while browsing, so the selection cannot move Actual in the
            // middle of a draft or an edit.
            Tree.IsEnabled = WndState == State.BROWSING ? true : false;
            
            BtnCancel.IsEnabled = WndState == State.BROWSING ? false : true;
            
            BtnDelete.IsEnabled = (WndState == State.BROWSING && selected != Root) ? true : false;

            // Validation-based enabling runs after the state-based settings and can further
            // restrict New and Save.
            ValidationField_EditValueChanged(null, null);

            BtnSave.IsDefault = WndState == State.EDITING;
            // Enter triggers New while browsing or creating, and Edit/Save while editing.
            BtnNew.IsDefault = (new[] { State.BROWSING, State.CREATING }).Contains(WndState);

            // Detail fields are read-only only while browsing.
            UIHelper.SetReadOnlyFileds(new List<FrameworkElement> { TxtCodigo, TxtValor, TxtPadre, BtnColorEdit, chkBorrado }, IsReadOnly : WndState == State.BROWSING);
            TxtCodigo.Focus();
        }

        private void UpdateValorMask(CategoriaProducto categoria)
        {
            // Numeric categories restrict Valor to a numeric mask with the "d" format, while other
            // categories accept any text. Both allow an empty value.
            if (categoria.EsNumerico)
            {
                TxtValor.MaskType = DevExpress.Xpf.Editors.MaskType.Numeric; // To LONG
                TxtValor.Mask = "d";
                TxtValor.AllowNullInput = true;
            }
            else
            {
                TxtValor.MaskType = DevExpress.Xpf.Editors.MaskType.None;
                TxtValor.Mask = "";
                TxtValor.AllowNullInput = true;
            }
        }
        /// <summary>
        /// Completes an open draft or edit through the same click handlers. It returns false when
        /// nothing is pending.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            if (WndState == State.CREATING)
            {
                New_Click(null, null);
                return true;
            } else if(WndState == State.EDITING)
            {
                Save2_Click(null, null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Undoes the open operation, then always returns to browsing and reports success.
        /// </summary>
        protected override bool DoCancel(WaitCursorHelper wait)
        {
            if (WndState == State.EDITING)
            {
                if (Actual != null)
                {
                    // Edit changes are discarded by reloading the value from the server and
                    // swapping it into the list that shows it.
                    var origin = (Facade as ServerFacade).GetValoCategoriaByID(Actual.ID);
                    var padre = Actual.ValorPadre;
                    // The reloaded copy keeps the screen state and the parent shown in the tree,
                    // so a later cancel or delete finds it there.
                    origin.Level = Actual.Level;
                    origin.Hijos = Actual.Hijos;
                    if (padre != null)
                    {
                        origin.ValorPadre = padre;
                        // The stale object is replaced within the same collection; the reloaded
                        // copy is appended at the end of that collection.
                        padre.Hijos.Remove(Actual);
                        padre.Hijos.Add(origin);
                    }
                    else
                    {
                        ListItems.Remove(Actual);
                        ListItems.Add(origin);
                    }
                    Actual = origin;
                    RaisePropertyChanged(nameof(ListItems));
                }
            }
            else if (WndState == State.CREATING)
            {
                // The draft is taken out of its category's value list.
                if (Actual != null && Actual.Categoria != null)
                    Actual.Categoria.Valores.Remove(Actual);
                // A new sub-value's draft also leaves its parent value.
                Actual?.ValorPadre?.ValoresHijos.Remove(Actual);
            }
            WndState = State.BROWSING;
            UpdateControls();
            return true;
        }

        protected override void OnEscape(WaitCursorHelper wait)
        {
            // Escape cancels only when a draft or an edit is open.
            if (WndState != State.BROWSING)
                Cancel(wait);
        }
        protected override void OnClosing(object sender, System.ComponentModel.CancelEventArgs e, WaitCursorHelper wait)
        {
            // CasoResult is set only when the window closes with no open operation.
            if (WndState == State.BROWSING)
                this.CasoResult = true;

            //for the case of LookUps in the main view to be properly updated
            var window = Application.Current.MainWindow as BeldeVik.Principal2;
            // The main window's static lists are reloaded on every close, whatever the state.
            window.LoadStaticLists();
            base.OnClosing(sender, e, wait);
        }

        public override FrameworkElement ContentTitleElement => ContentTitle;
    }
}
