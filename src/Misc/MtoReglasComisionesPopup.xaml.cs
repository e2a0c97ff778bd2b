/*
 * Implements a popup editor for one part of a promotion rule: the condition, the "CADA" clause or
 * the action, chosen by PopupType. The user builds the text in DDTarget by dragging items from the
 * lists or double-clicking them. Each insert goes in at the caret, padded with spaces, and is then
 * passed to the item's delegate. The constructor wires the drag-drop handlers, sets the title and
 * initial text, and only then calls LoadLists, whose CADA branch reads that text. DoCompilar wraps
 * the text in a temporary Promocion and compiles it through the facade; the Compile button and
 * DoSave both rely on it. AddingItem links the last insert to later Tab presses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Data;
using System.Drawing.Imaging;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Server.BL;
using IPoint.Entities;
using IPoint.Commons.UI.Interfaces;
using IPoint.Promociones.Commons;
using BeldeVik.Mantenimientos;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for MtoReglasComisionesPopup.xaml
    /// </summary>
    public partial class MtoReglasComisionesPopup : CasoUso
    {
        /// <summary>
        /// Selects which rule part is edited, and so the title suffix, which property trees and
        /// lists are loaded, and how DoCompilar fills the test promotion.
        /// </summary>
        public enum PopupType { CONDICION, ACCION, CADA };
        public PopupType PopupTextType { get; set; }
        /// <summary>
        /// Item most recently inserted by drop or double-click, or the initial CADA template. Tab
        /// presses in DDTarget go to its TabPressedDelegate; while it is null, Tab is left alone.
        /// </summary>
        ReglaEdicionItem AddingItem = null;

        /// <summary>
        /// Returns the editor text as it stands, including the padding spaces every insert adds.
        /// </summary>
        public String ReglaText
        {
            get { return DDTarget.Text; }
        }


        public MtoReglasComisionesPopup(IIPointApp app, PopupType type, string text)
            : base(app)
        {
            // The facade must be a ServerFacade, or the constructor throws before any handler is
            // attached.
            if (!(Facade is ServerFacade))
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
            PopupTextType = type;
            // The helper is cleared before this popup attaches its drop and can-start handlers.
            DragDropHelper.ClearHelper();
            DragDropHelper.ItemDropped += DragDropHelper_ItemDropped;
            DragDropHelper.CanStartDragging += DragDropHelper_CanStartDragging;

            this.InitializeComponent();
            switch (type)
            {
                case PopupType.ACCION:
                    Titulo += " (Acción)"; break;
                case PopupType.CADA:
                    Titulo += " (Cada)"; break;
                case PopupType.CONDICION:
                    Titulo += " (Condición)"; break;
            }
            // Titulo is changed after InitializeComponent, so the change is raised for bindings to
            // pick it up.
            RaisePropertyChanged(this, x => x.Titulo);

            // A null text becomes a single space. In CADA mode LoadLists treats whitespace-only
            // text as empty and writes the CADA template instead.
            this.DDTarget.Text = text ?? " ";
            // Must run after the text is set, because the CADA branch decides from DDTarget.Text
            // whether to insert the template.
            LoadLists();
        }

        #region Save, Close

        public override FrameworkElement ContentTitleElement { get { return this.ContentTitle; } }


        /// <summary>
        /// Compiles first; a non-empty message is shown under the editor and in an error box, and
        /// false aborts the save. On success, CasoResult is set and the popup closes itself unless
        /// the close is already under way.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            this.MsgCompilacion.Text = DoCompilar();
            if (!this.MsgCompilacion.Text.IsNullOrWhiteSpace())
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.MtoReglasComisionesPopup_SaveNoCompila, wait);
                return false;
            }
            
            base.CasoResult = true;
            if (!closing) this.Close(wait);
            return true;
        }
        #endregion

        #region Drag&Drop

        /// <summary>
        /// Only decides for ReglaEdicionItem drags, where disabled items cannot be dragged; other
        /// drag data leaves e.CanStart as it was.
        /// </summary>
        void DragDropHelper_CanStartDragging(object sender, DragDropCanStartDraggingArgs e)
        {
            try
            {
                var item = e.DraggedData as ReglaEdicionItem;
                if (item == null)
                    return;
                e.CanStart = item.IsEnabled;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void DragDropHelper_ItemDropped(object sender, DragDropEventArgs e)
        {
            try
            {
                // Only drops on the editor count; the item goes in at the caret that
                // DDLayer_PreviewMouseMove keeps under the pointer while dragging.
                if (e.DropTarget.Equals(this.DDTarget))
                {
                    var item = e.Content as ReglaEdicionItem;
                    if (item == null || !item.IsEnabled)
                        return;
                    AddingItem = item;
                    AddText(item);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Inserts the code padded by spaces at the caret and moves the caret past it. Example:
        /// text "A&gt;B", caret 3, Codigo "AND" gives "A&gt;B AND " with the caret at 3+5=8.
        /// </summary>
        private void AddText(ReglaEdicionItem data)
        {
            var idx = this.DDTarget.CaretIndex;
            var s = " " + data.Codigo + " ";
            this.DDTarget.Text = this.DDTarget.Text.Insert(idx, s);
            this.DDTarget.CaretIndex = idx + s.Length;
            // The delegate gets idx, the index of the leading space, so the quoted and bracketed
            // operator delegates search from there and find this copy, not an earlier one.
            data.ItemAddedDelegate(this.DDTarget, data, idx);
            
            SetModified(this.DDTarget);
        }

        /// <summary>
        /// While a drag is in progress, the editor is focused, any selection is dropped, a trailing
        /// space is ensured and the caret follows the character nearest the pointer (snapping to
        /// text), so the drop lands there.
        /// </summary>
        private void DDLayer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (DragDropHelper.IsDragging)
                {
                    this.DDTarget.Focus();
                    this.DDTarget.SelectionStart = 0;
                    this.DDTarget.SelectionLength = 0;
                    if (!this.DDTarget.Text.EndsWith(" "))
                        this.DDTarget.Text += " ";
                    this.DDTarget.CaretIndex = this.DDTarget.GetCharacterIndexFromPoint(e.GetPosition(this.DDTarget), true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion
        #region Compilar
        /// <summary>
        /// DoCompilar returns null on success, which is shown as the success text; otherwise its
        /// error message is shown.
        /// </summary>
        private void BtnCompilar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    string s = this.DoCompilar();
                    if (s.IsNullOrWhiteSpace())
                        this.MsgCompilacion.Text = "Compilación Satisfactoria.";
                    else
                        this.MsgCompilacion.Text = s;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        /// <summary>
        /// Shared double-click handler for list and tree entries. It focuses the editor first so
        /// the insert goes in at its caret.
        /// </summary>
        private void List_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var doLater = this.DDTarget.Focus();
                ReglaEdicionItem item = null;
                // A ListBoxItem carries the item as Content, a TreeViewItem as Header; any other
                // sender leaves item null and nothing is inserted.
                if (sender is ListBoxItem)
                    item = (sender as ListBoxItem).Content as ReglaEdicionItem;
                else if (sender is TreeViewItem)
                    item = (sender as TreeViewItem).Header as ReglaEdicionItem;
                else
                    WindowExtensions.BreakIntoDebugger();
                if (item == null || !item.IsEnabled)
                    return;
                AddingItem = item;
                AddText(item);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
       }

        /// <summary>
        /// Only Tab is forwarded, and only after an insert. The delegate's return value decides
        /// whether the key is marked handled.
        /// </summary>
        private void DDTarget_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (AddingItem == null)
                    return;
                if (e.Key == Key.Tab)
                {
                    e.Handled = AddingItem.TabPressedDelegate(this.DDTarget, AddingItem);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Opens the variables maintenance with a null selection as a popup, then reloads the
        /// variables list so changes show up.
        /// </summary>
        private void bNewVariable_Click(object sender, RoutedEventArgs e)
        {
            using (var wait = WaitCursor())
            {
                var mto = new MtoVariablesNegocio(App);
                mto.Select<VariableNegocio>(null, wait);
                mto.ShowPopup(ContainerWindow, wait);
                LoadListVariablesNegocio();
            }
        }

        private void bEditVariable_Click(object sender, RoutedEventArgs e)
        {
            using (var wait = WaitCursor())
            {
                var item = this.ListVariables.SelectedItem as ReglaEdicionItem;
                // Only entries that carry InternalItemID, which LoadListVariablesNegocio sets from
                // the variable's ID, can be edited.
                if (item == null || !item.InternalItemID.HasValue)
                    return;
                var mto = new MtoVariablesNegocio(App);
                mto.Select<VariableNegocio>(item.InternalItemID, wait);
                mto.ShowPopup(ContainerWindow, wait);
                LoadListVariablesNegocio();
            }
        }

        private void LoadLists()
        {
            LoadListVariablesNegocio();

            //Operadores
            var entries = Facade.GetPromocionesOperacionesValidas().Select(x => x.Trim());
            var qops = new List<ReglaEdicionItem>();
            foreach (var op in entries)
            {
                // Operators wrapped in quotes or brackets get a delegate that selects the text
                // between the delimiters after insertion. Example: Codigo of length 5 found at i
                // selects from i+1 for 3 characters. The two branches are identical.
                if (op.StartsWith("\"") && op.EndsWith("\""))
                {
                    qops.Add(new ReglaEdicionItem(op, op, true, (txt, item, idx) => {
                        txt.Focus();
                        // The selection is cleared first, so if the code is not found nothing
                        // stays selected.
                        txt.Select(0, 0);
                        int i = txt.Text.IndexOf(item.Codigo, idx);
                        if (i != -1)
                            txt.Select(i + 1, item.Codigo.Length - 2);
                    }));
                }
                else if (op.StartsWith("(") && op.EndsWith(")"))
                {
                    qops.Add(new ReglaEdicionItem(op, op, true, (txt, item, idx) => {
                        txt.Focus();
                        txt.Select(0, 0);
                        int i = txt.Text.IndexOf(item.Codigo, idx);
                       if (i != -1)
                            txt.Select(i + 1, item.Codigo.Length - 2);
                    }));

                }
                else
                    qops.Add(new ReglaEdicionItem(op, op, true));
            }
            // Stored as a List sorted by Display; the CADA branch casts ItemsSource back to List
            // and inserts at its front.
            this.ListOperadores.ItemsSource = qops.OrderBy(x => x.Display).ToList();

            LoadFunciones();

            LoadListSistemasExtenos();

            switch (this.PopupTextType)
            {
                case PopupType.ACCION:
                    this.ItemAcciones.Visibility = Visibility.Visible;
                    // Action mode shows the article property root first, then the invoice root.
                    var facturaItems = GetArticulosItems();
                    facturaItems.AddRange(GetFacturaItems());
                    this.TreeProps.ItemsSource = facturaItems;//Props
                    
                    var acciones = Facade.GetPromocionesAcciones();
                    // Param1 and Param2 of each action are passed on to its item.
                    this.ListAcciones.ItemsSource = acciones.Select(x => new ReglaEdicionItem(x.Codigo, x.Descripcion, true, x.Param1, x.Param2)).OrderBy(x => x.Display).ToList();                   

                    break;
                // The six operators inserted below each go to index 0. They end up in reverse
                // order of insertion, ahead of the sorted operators.
                case PopupType.CADA:
                    this.ItemAcciones.Visibility = Visibility.Collapsed;
                    this.TreeProps.ItemsSource = GetArticulosItems();//Props
                    var cada = new ReglaEdicionItem("CADA", "CADA", true, "cantidad", "condición" );
                    // Blank text gets the template " CADA ". Its delegate runs once DDTarget has
                    // loaded, with index 0, and AddingItem is set so Tab reaches it.
                    if ((this.DDTarget.Text ?? "").Trim().IsNullOrWhiteSpace())
                    {
                        this.AddingItem = cada;
                        this.DDTarget.Focus();
                        this.DDTarget.Text = " " + cada.Codigo + " ";
                        this.DDTarget.Loaded += (a,b) => {
                            this.DDTarget.Select(0, 0);
                            cada.ItemAddedDelegate(this.DDTarget, cada, 0);
                        };
                    }
                    (this.ListOperadores.ItemsSource as List<ReglaEdicionItem>).Insert(0, new ReglaEdicionItem("Cada", "Cada x artículos", true, "cantidad", "condición"));
                    (this.ListOperadores.ItemsSource as List<ReglaEdicionItem>).Insert(0, new ReglaEdicionItem("ForEach", "For Each x", true, "qty", "condition"));
                    (this.ListOperadores.ItemsSource as List<ReglaEdicionItem>).Insert(0, new ReglaEdicionItem("CadaMismos", "Cada x artículos iguales", true, "cantidad", "condición"));
                    (this.ListOperadores.ItemsSource as List<ReglaEdicionItem>).Insert(0, new ReglaEdicionItem("ForEachSame", "For Each x same articles", true, "qty", "condition"));
                    (this.ListOperadores.ItemsSource as List<ReglaEdicionItem>).Insert(0, new ReglaEdicionItem("CadaSumaImporte", "Cada suma de importe de los artículos", true, "qty", "condition"));
                    (this.ListOperadores.ItemsSource as List<ReglaEdicionItem>).Insert(0, new ReglaEdicionItem("ForEachAmountSum", "For Each articles amount sum", true, "qty", "condition"));

                    break;
                case PopupType.CONDICION:
                    this.ItemAcciones.Visibility = Visibility.Collapsed;
                    // Condition mode shows only the invoice property tree and keeps the actions
                    // list collapsed.
                    this.TreeProps.ItemsSource = GetFacturaItems();//Props
                    break;
            }
        }

        /// <summary>
        /// Functions without Param1 are inserted as a complete call "Codigo()". The others insert
        /// the bare code and pass their parameters to the item. Display is the bare code in both
        /// cases.
        /// </summary>
        private void LoadFunciones()
        {
            List<ReglaFuncion> funciones = Facade.GetPromocionesFunciones();
            var rulef = new List<ReglaEdicionItem>();
            foreach (var f in funciones)
            {
                if (f.Param1 == null)
                    rulef.Add(new ReglaEdicionItem(f.Codigo + "()", f.Codigo, true));
                else
                    rulef.Add(new ReglaEdicionItem(f.Codigo, f.Codigo, true, f.Param1, f.Param2));
            }
            this.ListFunciones.ItemsSource = rulef.OrderBy(x => x.Display).ToList();
        }

        private void LoadListVariablesNegocio()
        {
            // An empty filter is passed. The value shows ActualValue, or, when that is null,
            // LastValue in angle brackets: LastValue 5 gives "<<5>>" and both null give "<<>>".
            List<VariableNegocioSelectionData> vars = Facade.GetVariablesNegocioByFilters("");
            this.ListVariables.ItemsSource = vars.Select(x => {
                var title = x.Nombre;
                string value = (x.ActualValue == null) ? ("<<" + (x.LastValue?.ToString() ?? "") + ">>") : (x.ActualValue?.ToString() ?? "");
                return new ReglaEdicionItem(title, value, true, x.ID);
            }).OrderBy(x => x.Display).ToList();
        }

        /// <summary>
        /// Builds one tree root per external-system property through ReglaEdicionItem.GetItem.
        /// </summary>
        private void LoadListSistemasExtenos()
        {
            var tree = new List<ReglaEdicionItem>();
            var props = Facade.GetPromocionesPropiedadesSistemasExternos();
            foreach (var prop in props)
            {
                tree.Add(ReglaEdicionItem.GetItem(prop));
            }

            this.TreeSistemasExternos.ItemsSource = tree;
        }

        /// <summary>
        /// Wraps the invoice property root in a one-element list and flags it IsFirstLevel.
        /// </summary>
        private List<ReglaEdicionItem> GetFacturaItems()
        {
            var ruleprop = Facade.GetPromocionesPorpiedadesFactura();
            var node = ReglaEdicionItem.GetItem(ruleprop);
            node.IsFirstLevel = true;
            return new List<ReglaEdicionItem> { node };
        }

        /// <summary>
        /// Same as GetFacturaItems, but for the article property root.
        /// </summary>
        private List<ReglaEdicionItem> GetArticulosItems()
        {
            var ruleprop = Facade.GetPromocionesPorpiedadesArticulo();
            var node = ReglaEdicionItem.GetItem(ruleprop);
            node.IsFirstLevel = true;
            return new List<ReglaEdicionItem> { node };
        }

        /// <summary>
        /// Builds a temporary PROMOCION with only the edited part taken from the editor. The other
        /// parts get fixed placeholders, "1=1" as condition and "NaDa()" as action, so the compiler
        /// sees a complete rule. Operations are checked only in action mode.
        /// </summary>
        private string DoCompilar()
        {
            var entry = new Promocion();
            entry.TipoPromocionComision = TipoPromocionComision.PROMOCION;

            bool checkOperations = true;
            switch (this.PopupTextType)
            {
                case PopupType.CONDICION:
                    entry.TextoCondicion = this.DDTarget.Text;
                    entry.TextoCADA = "";
                    entry.TextoAccion = "";
                    checkOperations = false;
                    break;
                case PopupType.CADA:
                    entry.TextoCondicion = "1=1";
                    entry.TextoCADA = this.DDTarget.Text;
                    entry.TextoAccion = "NaDa()";
                    checkOperations = false;
                    break;
                case PopupType.ACCION:
                    entry.TextoCondicion = "1=1";
                    entry.TextoCADA = "";
                    entry.TextoAccion = this.DDTarget.Text;
                    break;
            }
            try
            {
                // Success shows the OK image and returns null. A BusinessException shows the error
                // image and returns its message; other exceptions reach the caller.
                Facade.CompilarPromocion(entry, checkOperations);
                this.ImgCompOK.Visibility = Visibility.Visible;
                this.ImgCompError.Visibility = Visibility.Collapsed;
                return null;
            }
            catch (BusinessException ex)
            {
                this.ImgCompError.Visibility = Visibility.Visible;
                this.ImgCompOK.Visibility = Visibility.Collapsed;
                return ex.Message;
            }
        }

    }
}
