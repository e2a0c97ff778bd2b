/*
 * Edits a price list (ListaPrecio) and its per-SKU prices in a DevExpress grid, inside the
 * EntityEditForm framework. When an entity is set, OnActualSetted loads a ListaPrecioSelectionData
 * mirror holding every SKU price and wraps each one in a PrecioSKUObject in Precios, which the
 * grid reads. A nested helper fills the SKU attribute columns and the Selected checkbox column,
 * which is backed by PreciosSelected. Header handlers copy each edit from Actual into the mirror,
 * which feeds the preview and the real-price lookups. TipoPreciosLista sets the mode:
 * PorcentajeCosto edits prices directly, while CostoRecargo needs a base list and derives prices
 * after a percentage change; bulk apply, the per-product group editors and importing from another
 * list all branch on it. Removed rows are tracked in PreciosDeleted and saved with Precios, and
 * _isLoading suppresses handlers during loading and during forced mode reverts.
 */
namespace BeldeVik.Precios
{
    #region Using

    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;

    using IPoint.Commons.UI.Util;
    using IPoint.Common.BL;
    using IPoint.Server.BL;
    using IPoint.Entities;
    using IPoint.Commons.Utils;
    using IPoint.Commons.UI.Busquedas;
    using IPoint.Commons.UI.Interfaces;
    using IPoint.Commons.UI.BaseWindows;
    using IPoint.Commons.UI.Controls;
    using IPoint.Common.BL.ParamObjects;

    using Labels = BeldeVik.Properties.Labels;
    using IPoint.Commons.UI.Precios;
    using DevExpress.Xpf.Grid;
    using IPoint.Commons.UI;
    using System.Collections.ObjectModel;
    using DevExpress.Xpf.Editors;
    using System.Windows.Input;
    using IPoint.Commons.Interfaces;
    using IPoint.Commons.Properties;

    #endregion

    /// <summary>
    /// Interaction logic for MtoListaPrecios.xaml
    /// </summary>
    public partial class MtoListaPrecios : EntityEditForm<ListaPrecio>, INotifyPropertyChanged
    {
        #region Helper Classes

        /// <summary>
        /// Grid helper for this window. It routes the Selected checkbox column back to the window
        /// and fills each unbound column whose name starts with SKUHelper_ from the SKUEmpresa of
        /// the matching row in Precios. The base is built with the grid and a null second argument.
        /// </summary>
        public class ListaPreciosSKUHelper : SKUEmpresaHelper
        {
            /// <summary>
            /// Back reference to the owning window, used to reach Precios and the window's own
            /// Selected handling.
            /// </summary>
            MtoListaPrecios ListaPreciosWindow;

            public ListaPreciosSKUHelper(GridControl grid, MtoListaPrecios wnd) : base(grid, null)
            {
                ListaPreciosWindow = wnd;
            }

            /// <summary>
            /// For SKUHelper_ columns only reads are served; a write (IsGetData false) returns at
            /// once, so of the columns handled here only Selected accepts edits. Columns that are
            /// neither Selected nor prefixed SKUHelper_ are left untouched.
            /// </summary>
            protected override void CustomUnboundColumnData(GridColumnDataEventArgs e)
            {
                // The Selected column goes to the window for both get and set, before the
                // IsGetData check below could drop the set.
                if (e.Column.FieldName  == "Selected")
                    ListaPreciosWindow.CustomUnboundColumnData(e);
                else
                {
                    if (!e.IsGetData)
                        return;

                    if (e.Column.Name.StartsWith("SKUHelper_"))
                    {
                        object val = "";
                        // ListSourceRowIndex is used directly as an index into Precios, so this
                        // relies on the grid's source list being Precios in the same order. The
                        // window's own handler reads GridData.ItemsSource instead.
                        var precioSKUSel = ListaPreciosWindow.Precios[e.ListSourceRowIndex];
                        var skuempresa = precioSKUSel.Precio.SKUEmpresa;

                        // FieldName is compared against SKUHelper_ plus a field label, branch by
                        // branch in this order, and the first match wins.
                        if (e.Column.FieldName == ("SKUHelper_" + EntitiesFields.Entity_Talle))
                            val = skuempresa.Talle;
                        else if (e.Column.FieldName == ("SKUHelper_" + EntitiesFields.Entity_Calidad))
                            val = skuempresa.Calidad;
                        else if (e.Column.FieldName == "SKUHelper_EsSaldo")
                            val = skuempresa.EsSaldo;
                        else if (e.Column.FieldName == ("SKUHelper_" + EntitiesFields.Entity_Temporada))
                            val = skuempresa.TemporadaNombre;
                        else if (e.Column.FieldName == ("SKUHelper_" + EntitiesFields.Entity_Proveedor))
                            val = skuempresa.Proveedor;
                        else if (e.Column.FieldName == ("SKUHelper_" + Labels.Temporada_Codigo))
                        {
                            // A SKU with no temporada gets an empty cell; otherwise the code is
                            // looked up in _Temporadas by its IDTemporada.
                            if (skuempresa.IDTemporada.HasValue)
                                val = _Temporadas[skuempresa.IDTemporada.Value].Codigo;
                            else
                                val = null;
                        }
                        else if (e.Column.FieldName == ("SKUHelper_" + EntitiesFields.Property_Importado))
                            val = skuempresa.Importado;
                        else if (e.Column.FieldName == ("SKUHelper_" + EntitiesFields.Property_TagOn))
                            val = skuempresa.TagOn;
                        else if (e.Column.FieldName == ("SKUHelper_" + EntitiesFields.SKU_Bloqueado))
                            val = (skuempresa.EstadoSKU == EstadoSKU.Bloqueado);
                        else if (e.Column.FieldName == ("SKUHelper_" + EntitiesFields.Entity_UnidadGestion))
                        {
                            val = GetUnidadGestionNombre(skuempresa.IDUnidadGestion);
                        }
                        else if (e.Column.Tag != null)
                        {
                            // Category columns carry their category ID in Tag, unboxed here as
                            // long. The SKU-level value is preferred, the product-level value is
                            // used when the SKU has none for that category, and the cell gets null
                            // when neither has one.
                            var idCategoria = (long)e.Column.Tag;
                            val =
                                skuempresa.ValoresSKUTupla.Where(x => x.IDCategoria == idCategoria).Select(x => x.Valor).FirstOrDefault();

                            if (val == null)
                                val = skuempresa.ValoresProdcutoTupla.Where(x => x.IDCategoria == idCategoria).Select(x => x.Valor).FirstOrDefault();
                        }
                        else
                        {
                            // A SKUHelper_ column with no known field name and no Tag shows the
                            // literal text ERROR.
                            val = "ERROR";
                        }

                        e.Value = val;
                    }
                }
            }
        } 

        #endregion
        #region Properties

        /// <summary>
        /// Typed view of the base form's facade. The constructor throws when it is not a
        /// ServerFacade, so later uses can treat it as non-null.
        /// </summary>
        private ServerFacade Facade
        {
            get { return base.Facade as ServerFacade; }
        }

        /// <summary>
        /// Computed once in the constructor from the session's security entity and the user's
        /// permissions. It is not recomputed when another list is loaded.
        /// </summary>
        public bool TienePermisoCambiarListaPrecioBase
        {
            get;
            set;
        }

        /// <summary>
        /// Taken from PrincipalBase.AllTemporadas at construction; OnActualSetted picks
        /// SelectedTemporada from it by IDTemporada.
        /// </summary>
        public List<Temporada> Temporadas
        {
            get;
            set;
        }

        /// <summary>
        /// Set from Actual.IDTemporada while loading. CmbTemporada_SelectedIndexChanged copies it
        /// back into Actual, storing 0 when it is null.
        /// </summary>
        public Temporada SelectedTemporada
        {
            get;
            set;
        }

        /// <summary>
        /// Currency choices, fetched once at construction.
        /// </summary>
        public List<Moneda> Monedas
        {
            get;
            set;
        }

        /// <summary>
        /// One PrecioSKUObject per SKU in the list. This is the grid's row list, what SaveEntity
        /// sends, and what the index lookups through Precios.IndexOf rely on. Add and delete keep
        /// it in step with ListaSelectionActual.Precios.
        /// </summary>
        public List<PrecioSKUObject> Precios
        {
            get;
            set;
        }

        /// <summary>
        /// Rows checked in the Selected column; bulk apply and delete act on these. The checkbox
        /// handler tests membership by reference, while PreciosContainsSKU tests it by
        /// IDSKUEmpresa.
        /// </summary>
        public ObservableCollection<PrecioSKUObject> PreciosSelected
        {
            get;
            set;
        }

        /// <summary>
        /// Masks for the group editors, read from application resources when the window is created;
        /// GroupPrecioMask picks one of the two by mode.
        /// </summary>
        private string MaskPrecio = ((string)Application.Current.FindResource("MaskPositiveCurrencyTwoDecimals"));

        private string MaskPorcentaje = ((string)Application.Current.FindResource("MaskPercentajeTwoDecimals"));

        private ListBoxItem _SelectedInputType;
        /// <summary>
        /// Chooses the operation BtnAplicar performs, by Tag (Equals, Plus, Minus or Multiply). It
        /// prefixes the input mask with =, +, - or x so the operator shows in PrecioPorcentaje; a
        /// tag outside these four leaves the mask as it was.
        /// </summary>
        public ListBoxItem SelectedInputType
        {
            get
            {
                return _SelectedInputType;
            }

            set
            {
                _SelectedInputType = value;
                switch (value.Tag.ToString())
                {
                    case "Equals":
                        PrecioPorcentaje.Mask = "=" + Application.Current.FindResource("MaskPositiveDecimalTwoDecimals").ToString();
                        break;
                    case "Plus":
                        PrecioPorcentaje.Mask = "+" + Application.Current.FindResource("MaskPositiveDecimalTwoDecimals").ToString();
                        break;
                    case "Minus":
                        PrecioPorcentaje.Mask = "-" + Application.Current.FindResource("MaskPositiveDecimalTwoDecimals").ToString();
                        break;
                    case "Multiply":
                        PrecioPorcentaje.Mask = "x" + Application.Current.FindResource("MaskPositiveDecimalTwoDecimals").ToString();
                        break;
                }

            }
        }

        /// <summary>
        /// Starts true so handlers fired while the constructor and InitializeComponent run do
        /// nothing. It is raised again in OnActualSetted and around forced mode changes, so
        /// TipoPrecios_SelectionChanged and the ShowGridGroupPanel setter skip their work during
        /// those spans.
        /// </summary>
        private bool _isLoading = true;

        /// <summary>
        /// Every group-header TextEdit, registered as it loads. Handlers search it by Name (SinIVA
        /// or ConIVA) and by product code to clear the editors of one product.
        /// </summary>
        private List<TextEdit> PrecioGroupTextEdits = new List<TextEdit>();

        /// <summary>
        /// Selection-data mirror of Actual, holding every SKU price keyed by IDSKUEmpresa plus the
        /// header fields. Handlers copy header edits into it, and it is passed to
        /// GetPrecioRealSKUEmpresa, to the preview and to new rows.
        /// </summary>
        private ListaPrecioSelectionData ListaSelectionActual;

        /// <summary>
        /// IDs of price rows removed in this session, handed to SaveListaPrecios together with
        /// Precios.
        /// </summary>
        private List<long> PreciosDeleted;

        private ListaPreciosSKUHelper _skuHelper;

        /// <summary>
        /// False until RaiseActualChanged first runs, after which it stays true. It is forwarded to
        /// every SetPrecioComun and SetPorcentaje call in this class.
        /// </summary>
        private bool _SetPreciosModified = false;

        #endregion
        #region Constructors

        public MtoListaPrecios(IIPointApp app) : base(app)
        {
            // Fails at once, because every price operation here needs the ServerFacade methods.
            if (Facade == null)
                throw new NotImplementedException("Facade debe ser ServerFacade");

            PreciosSelected = new ObservableCollection<PrecioSKUObject>();

            Precios = new List<PrecioSKUObject>();

            PreciosDeleted = new List<long>();

            Temporadas = PrincipalBase.AllTemporadas;

            Monedas = Facade.GetAllEmptyObject<Moneda>(_QueryHelper);

            var ent = App.SessionManager.GetEntidadParaPermisoSeguridad();

            TienePermisoCambiarListaPrecioBase = Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.CAMBIAR_LISTA_PRECIO_BASE, ent, App.SessionManager.PermisosUsuario);

            // InitializeComponent must come before anything that touches named XAML elements.
            // GridData and SKUFilterControl are null until it runs, so the filter init, the helper
            // and the grouping follow it.
            this.InitializeComponent();

            SKUFilterControl.Init(Facade, _QueryHelper, App);

            // The helper is attached to GridData and supplies the unbound SKU and Selected column
            // values.
            _skuHelper = new ListaPreciosSKUHelper(GridData, this);

            // Rows start grouped by product code, the same field bGroupPrd toggles. ClearGrouping
            // runs first so this is the only grouping.
            GridData.ClearGrouping();
            GridData.GroupBy("Precio.SKUEmpresa.ProductoCodigo", false);

            // From here on the handlers are allowed to react.
            _isLoading = false;
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Loads the list by ID for the base form's selection.
        /// </summary>
        protected override ListaPrecio RetrieveSelectedEntity(long id)
        {
            return Facade.GetListaPreciosByID((long) id, _QueryHelper);
        }

        /// <summary>
        /// Edits in the bulk-apply input and in anything inside an SKUEmpresaFilter do not mark the
        /// entity modified; every other sender is passed to the base.
        /// </summary>
        public override void SetModified(FrameworkElement sender)
        {
            if (sender != PrecioPorcentaje && CommonsUIHelper.FindAncestor<SKUEmpresaFilter>(sender) == null)
                base.SetModified(sender);
        }
        
        /// <summary>
        /// After the base selection, an existing list that has a base list shows that base in
        /// BtnEditListaBase. For a null id nothing extra is done.
        /// </summary>
        public override bool Select<T>(long? id, WaitCursorHelper wait)
        {
            var result = base.Select<T>(id, wait);

            if (id != null)
            {
                if (Actual.ListaBase != null)
                    BtnEditListaBase.Entity = Actual.ListaBase.ListaPrecio;
            }

            return result;
        }

        protected override ListaPrecio NewItem(WaitCursorHelper wait)
        {
            var newitem = new ListaPrecio();
            // A new list belongs to the session's company.
            newitem.IDEmpresa = App.SessionManager.Empresa.ID;
            return newitem;
        }

        protected override void SaveEntity(WaitCursorHelper wait)
        {
            // Read before SaveListaPrecios, so the information message depends on whether the list
            // was new before saving.
            var isNew = Actual.IsNewEntity();

            // Saves the header, the current rows and the removed IDs in a single call.
            Facade.SaveListaPrecios(Actual, Precios, PreciosDeleted);

            if (isNew)
                MessageHandler.ShowInformationMessage(ContainerWindow, Labels.MtoListaPrecios_AsignarListaPrecioSucursal, wait);
        }

        /// <summary>
        /// This form offers no delete button.
        /// </summary>
        protected override Button DeleteButton
        {
            get { return null; }
        }

        protected override List<FrameworkElement> ControlsToFocus
        {
            get { return new List<FrameworkElement>() { TxtNombre }; }
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        protected override void OnActualSetted(WaitCursorHelper wait)
        {
            // With a base list the currency follows the base (see BtnEditListaBase_EntityChanged),
            // so the combo is disabled.
            if (Actual.ListaBase != null)
                this.CmbMoneda.IsEnabled = false;

            try
            {
                // Handlers fired by the bindings below see _isLoading and skip. The finally
                // restores it even when loading throws.
                _isLoading = true;
                // An existing list is loaded with all its SKU prices. A new list gets an empty
                // mirror built from Actual's current header values, including the base list's name
                // when there is one.
                if (!Actual.IsNewEntity())
                    ListaSelectionActual = Facade.GetListaPreciosWithAllSKUsLoaded((long)Actual.ID, true, _QueryHelper, SKUFilterControl.IncluirCategorias);
                else
                    ListaSelectionActual = new ListaPrecioSelectionData()
                    {
                        TipoListaPrecios = Actual.TipoListaPrecios,
                        TipoPreciosLista = Actual.TipoPreciosLista,
                        TipoRedondeo = Actual.TipoRedondeo,
                        MediaColorFuente = Actual.MediaColorFuente,
                        MediaColorFondo = Actual.MediaColorFondo,
                        ListaPrecioBaseNombre = Actual.ListaBase != null && Actual.ListaBase.ListaPrecio != null ? Actual.ListaBase.ListaPrecio.Nombre : null
                    };

                // Both lists are cleared in place, so the grid's source object stays the same and
                // a previous entity's selection is dropped.
                Precios.Clear();
                PreciosSelected.Clear();

                if (ListaSelectionActual != null)
                {
                    // Each stored price is paired with the real price of that SKU in the base list
                    // (ListaPrecioBase), and that price may be null.
                    foreach (var item in ListaSelectionActual.Precios.Values)
                    {
                        var precio = Facade.GetPrecioRealSKUEmpresa(ListaSelectionActual.ListaPrecioBase, item.IDSKUEmpresa);
                        Precios.Add(new PrecioSKUObject(item, precio));
                    }
                }

                // An IDTemporada of 0 means no temporada. Any other value must match an entry in
                // Temporadas, because First throws when nothing matches.
                if (Actual.IDTemporada != 0)
                    SelectedTemporada = Temporadas.Where(X => X.IDTemporada == Actual.IDTemporada).First();

                // Raised so the bindings re-read the new temporada and the new rows.
                RaisePropertyChanged<MtoListaPrecios>(this, x => x.SelectedTemporada);
                RaisePropertyChanged<MtoListaPrecios>(this, x => x.Precios);

                if (GridData != null)
                    GridData.RefreshData();

                TipoPrecios_SelectionChanged(null, null);

                // The bulk-apply operation resets to the first option for each loaded entity.
                DdbTxtInputTypeOpetions.SetSelectedIndex(0);

                // Base handling runs last, after the rows are in place.
                base.OnActualSetted(wait);
            }
            finally
            {
                _isLoading = false;
            }
        }
        
        protected override void RaiseActualChanged(WaitCursorHelper wait)
        {
            base.RaiseActualChanged(wait);

            // Every change notification from the base form also turns on _SetPreciosModified for
            // the price updates that follow.
            _SetPreciosModified = true;
        }

        /// <summary>
        /// Sets the background color on both Actual and the mirror, so the saved list and the
        /// preview agree. Cancelling the picker leaves both unchanged.
        /// </summary>
        private void ColorFondo_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var picker = new ColorChooser(Actual.MediaColorFondo);
                    if (picker.ShowWindowDialog(wait).Value)
                    {
                        Actual.MediaColorFondo = picker.Color;
                        this.ListaSelectionActual.MediaColorFondo = picker.Color;
                    }
                }
            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Same as the background picker, but for the font color; both Actual and the mirror are
        /// updated only when the dialog is accepted.
        /// </summary>
        private void ColorFuente_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var picker = new ColorChooser(Actual.MediaColorFuente);
                    if (picker.ShowWindowDialog(wait).Value)
                    {
                        Actual.MediaColorFuente = picker.Color;
                        this.ListaSelectionActual.MediaColorFuente = picker.Color;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion
        #region EventHandlers
        
        /// <summary>
        /// Runs when the price mode changes and does nothing while _isLoading is set. If any price
        /// was edited, the user must confirm, and declining flips TipoPreciosLista back.
        /// PorcentajeCosto resets prices and locks the price columns; CostoRecargo, allowed only
        /// with a base list, recomputes prices, shows the percentage column and unlocks the price
        /// columns.
        /// </summary>
        private void TipoPrecios_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    if (!_isLoading)
                    {
                        // A mode change counts as destructive only when some row's PrecioComun
                        // differs from its OriginalPrecio.
                        var dirty = false;

                        foreach(var p in Precios)
                        {
                            if (p.PrecioComun != p.Precio.OriginalPrecio)
                            {
                                dirty = true;
                                break;
                            }
                        }

                        // Pregunta si provoca cambios
                        if ((dirty && MessageHandler.ShowConfirmationMessage(ContainerWindow, Labels.MtoListaPrecios_ChangeTipoPreciosWaring, wait)) || !dirty)
                        {
                            // PorcentajeCosto: every price goes back to OriginalPrecio, dropping
                            // any edits, and the apply button and the input swap sides of the dock
                            // panel.
                            if (Actual.TipoPreciosLista == TipoPreciosLista.PorcentajeCosto)
                            {
                                foreach (var p in Precios)
                                    p.SetPrecioComun(p.Precio.OriginalPrecio, _SetPreciosModified);

                                DockPanel.SetDock(BtnAplicar, Dock.Left);
                                DockPanel.SetDock(GdPrecioPorcentaje, Dock.Right);

                                ColPorcentaje.Visible = false;

                                // Deshabilito ambas columnas
                                ColPrecio.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
                                ColPrecioMasIVA.AllowEditing = DevExpress.Utils.DefaultBoolean.False;

                                DkPnlPrecioPorcentaje.Margin = new Thickness(0, 10, 15, 0);

                                GridData.RefreshData();
                            }
                            // Con porcentaje
                            else if (Actual.TipoPreciosLista == TipoPreciosLista.CostoRecargo)
                            {
                                // CostoRecargo needs a base list. Each price is rebuilt from the
                                // real-price lookup against the mirror, and an SKU with no result
                                // gets 0.
                                if (Actual.ListaBase != null)
                                {
                                    foreach (var p in Precios)
                                    {
                                        var PrecioSKUBase = Facade.GetPrecioRealSKUEmpresa(ListaSelectionActual, p.Precio.IDSKUEmpresa);
                                        if (PrecioSKUBase != null)
                                            p.SetPrecioComun(PrecioSKUBase.Value, _SetPreciosModified);
                                        else
                                            p.SetPrecioComun(0, _SetPreciosModified);
                                    }

                                    DockPanel.SetDock(BtnAplicar, Dock.Right);
                                    DockPanel.SetDock(GdPrecioPorcentaje, Dock.Left);

                                    ColPorcentaje.Visible = true;

                                    // Habilito ambas columnas
                                    ColPrecio.AllowEditing = DevExpress.Utils.DefaultBoolean.True;
                                    ColPrecioMasIVA.AllowEditing = DevExpress.Utils.DefaultBoolean.True;

                                    DkPnlPrecioPorcentaje.Margin = new Thickness(0, 10, 60, 0);

                                    GridData.RefreshData();
                                }
                                else
                                {
                                    // Fuerza cambio silencioso
                                    try
                                    {
                                        // Without a base list the user is told, and the mode is
                                        // set back to PorcentajeCosto. _isLoading is raised so any
                                        // SelectionChanged this assignment triggers skips its
                                        // body, and e.Handled stops further routing of this event.
                                        _isLoading = true;
                                        MessageHandler.ShowInformationMessage(this.ContainerWindow, Labels.MtoListaPrecios_TipoPreciosPorcentajeWithNoBase, wait);
                                        Actual.TipoPreciosLista = TipoPreciosLista.PorcentajeCosto;
                                    }
                                    finally
                                    {
                                        _isLoading = false;
                                        e.Handled = true;
                                    }
                                }
                            }

                            // Reapplies the editable-column styling after AllowEditing changed
                            // above.
                            GridControlHelper.ReloadTableViewEditableColumnsStyle(GridData);
                        }
                        else if (dirty)
                        {
                            // Fuerza cambio silencioso
                            try
                            {
                                // The user declined, so the other mode is restored silently. With
                                // these two modes, flipping gives back the previous value.
                                _isLoading = true;
                                if (Actual.TipoPreciosLista == TipoPreciosLista.PorcentajeCosto)
                                    Actual.TipoPreciosLista = TipoPreciosLista.CostoRecargo;
                                else
                                    Actual.TipoPreciosLista = TipoPreciosLista.PorcentajeCosto;
                            }
                            finally
                            {
                                _isLoading = false;
                                e.Handled = true;
                            }
                        }

                        // Keeps the mirror's mode equal to Actual's whichever branch ran,
                        // including the forced reverts.
                        if (ListaSelectionActual != null && Actual != null)
                            ListaSelectionActual.TipoPreciosLista = Actual.TipoPreciosLista;

                        // The group editors' mask depends on the mode, so bindings are told to
                        // re-read it.
                        RaisePropertyChanged<MtoListaPrecios>(this, x => x.GroupPrecioMask);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        
        /// <summary>
        /// Clicking a mode radio button calls RaiseActualChanged, which also turns on
        /// _SetPreciosModified.
        /// </summary>
        private void RBListTipoPrecios_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    RaiseActualChanged(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Validates and applies a change of base list. Setting e.NewValue back to e.OldValue
        /// refuses the change.
        /// </summary>
        private void BtnEditListaBase_EntityChanged(object sender, EntityChangeEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    if (Actual == null)
                        return;

                    // CostoRecargo prices need a base list, so clearing the base is refused in
                    // that mode.
                    if (e.NewValue == null && Actual.TipoPreciosLista == TipoPreciosLista.CostoRecargo)
                    {
                        MessageHandler.ShowInformationMessage(this.ContainerWindow, Labels.MtoListaPrecios_ChangeToNullListaBase_WithTipoPorcentaje, wait);
                        e.NewValue = e.OldValue;
                        return;
                    }
                        
                    if (e.NewValue != null)
                    {
                        var listaBase = e.NewValue as ListaPrecio;

                        // An existing list keeps its currency, so a base list in another currency
                        // is refused. A new list instead takes the base list's currency.
                        if (!Actual.IsNewEntity() && !(listaBase.Moneda.Equals(Actual.Moneda)))
                        {
                            MessageHandler.ShowInformationMessage(this.ContainerWindow, "!! La lista de Precios Base debe ser de la misma Moneda que la lista de Precios actual.", wait);
                            e.NewValue = e.OldValue;
                            return;
                        }

                        Actual.Moneda = listaBase.Moneda;
                        Actual.ListaBase = new ListaPrecioBase() { ListaPrecio = listaBase };

                        // The base list is loaded with all its SKU prices into the mirror, where
                        // GetPrecioRealSKUEmpresa reads it.
                        ListaSelectionActual.ListaPrecioBase = Facade.GetListaPreciosWithAllSKUsLoaded((long)listaBase.ID, true, _QueryHelper, SKUFilterControl.IncluirCategorias);
                    }
                    else
                    {
                        Actual.ListaBase = null;
                        ListaSelectionActual.ListaPrecioBase = null;
                    }

                    // The currency stays read-only while a base list is set, matching the adoption
                    // of the base currency above.
                    this.CmbMoneda.IsReadOnly = (e.NewValue != null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        
        /// <summary>
        /// This handler and the header handlers below copy one field from Actual into
        /// ListaSelectionActual, doing nothing until both exist. The mirror is what the preview
        /// receives.
        /// </summary>
        private void TxtNombre_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            try
            {
                if (this.ListaSelectionActual == null || Actual == null)
                    return;

                ListaSelectionActual.Nombre = Actual.Nombre;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        
        private void TxtDescripcion_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            try
            {
                if (this.ListaSelectionActual == null || Actual == null)
                    return;

                ListaSelectionActual.Descripcion = Actual.Descripcion;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        private void CmbMoneda_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ListaSelectionActual == null || Actual == null)
                    return;

                // No currency is stored as an empty name.
                ListaSelectionActual.Moneda = Actual.Moneda != null ? Actual.Moneda.Nombre : "";
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        
        private void CmbTemporada_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ListaSelectionActual == null || Actual == null)
                    return;

                // No selection stores an empty name and ID 0, the value OnActualSetted treats as
                // no temporada.
                ListaSelectionActual.Temporada = SelectedTemporada != null ? SelectedTemporada.Nombre : "";
                Actual.IDTemporada = SelectedTemporada != null ? SelectedTemporada.ID : 0;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        private void TipoLista_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (ListaSelectionActual == null || Actual == null)
                    return;

                ListaSelectionActual.TipoListaPrecios = Actual.TipoListaPrecios;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void CmbRedondeo_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            try
            {
                if (this.ListaSelectionActual == null || Actual == null)
                    return;

                ListaSelectionActual.TipoRedondeo = Actual.TipoRedondeo;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Selects exactly the rows visible now, after search and show-selected filtering, and
        /// replaces any earlier selection. BeginDataUpdate and EndDataUpdate batch the many
        /// collection changes into one grid update.
        /// </summary>
        private void bSelAll_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    GridData.BeginDataUpdate();

                    PreciosSelected.Clear();
                    var visibleRows = GridControlHelper.GetVisibleRows<PrecioSKUObject>(GridData);
                    foreach (var item in visibleRows)
                        PreciosSelected.Add(item);

                    GridData.EndDataUpdate();
                    GridData.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Clears the whole selection in one batched grid update.
        /// </summary>
        private void bSelNone_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    GridData.BeginDataUpdate();

                    PreciosSelected.Clear();

                    GridData.EndDataUpdate();
                    GridData.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Toggling show-selected only needs a refresh, because GridData_CustomRowFilter reads
        /// bShowSel.IsChecked on every row.
        /// </summary>
        private void bShowSel_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                GridControlHelper.ChangeFocusedRowAndSetBack(GridData);
                using (WaitCursor())
                {
                    GridData.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// When checked, groups by product code as the constructor does; when unchecked, removes
        /// all grouping.
        /// </summary>
        private void bGroupPrd_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                if (bGroupPrd.IsChecked.Value)
                {
                    GridData.GroupBy("Precio.SKUEmpresa.ProductoCodigo", false);
                }
                else
                    GridData.ClearGrouping();

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The preview gets the mirror and the PrecioSKUSelectionData of every row, whether visible
        /// or not.
        /// </summary>
        private void bPreview_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    GridControlHelper.ChangeFocusedRowAndSetBack(GridData);
                    ListaPreciosPreview.ShowListaPreciosPreview(App, ListaSelectionActual, this.Precios.Select(x => x.Precio).ToList(), wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Prints what the grid's table view shows.
        /// </summary>
        private void bPrint_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                ListaPreciosPreview.PrintListaPrecios(GridData.View as TableView, this);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Adds SKUs picked in a multi-selection popup. SKUs already in Precios are skipped, which
        /// also keeps the keyed add to ListaSelectionActual.Precios clear of duplicate keys while
        /// both collections hold the same SKUs.
        /// </summary>
        private void bAdd_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var win = SKUEmpresaSelection.GetMulti(new BeldeVikApp(), wait, false);

                    if (win.ShowPopup(this.ContainerWindow, wait))
                    {
                        var skus = Facade.GetSKUsEmpresaForListaPrecio(win.SelectedItemsList.Select(x => x.ID).ToList(), _QueryHelper);

                        foreach (var item in skus)
                        {
                            if (!PreciosContainsSKU(item.ID, Precios))
                            {
                                // New rows point to the mirror and carry the SKU's data as
                                // selection data.
                                PrecioSKUSelectionData newItem = new PrecioSKUSelectionData()
                                {
                                    IDListaPrecio = ListaSelectionActual.ID,
                                    IDSKUEmpresa = item.ID,
                                    ListaPrecio = ListaSelectionActual,
                                    SKUEmpresa = new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(item) as SKUEmpresaSelectionData
                                };

                                // When the base list has a real price for the SKU, it becomes both
                                // the current and the original price. When the lookup returns
                                // null, Precio keeps its default.
                                var precio = Facade.GetPrecioRealSKUEmpresa(ListaSelectionActual.ListaPrecioBase, item.ID);
                                if (precio != null)
                                {
                                    newItem.Precio = (decimal)precio;
                                    newItem.OriginalPrecio = (decimal)precio;
                                }

                                // The row goes into Precios and, keyed by SKU, into the mirror, so
                                // the grid, the preview and the lookups all see it.
                                Precios.Add(new PrecioSKUObject(newItem, precio));

                                ListaSelectionActual.Precios.Add(newItem.IDSKUEmpresa, newItem);
                            }
                        }

                        GridData.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Removes every checked row, or tells the user when nothing is checked.
        /// </summary>
        private void bDelSel_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    GridControlHelper.ChangeFocusedRowAndSetBack(GridData);
                    if (PreciosSelected.Count <= 0)
                    {
                        MessageHandler.ShowInformationMessage(ContainerWindow, Labels.MtoListaPrecios_DeleteEmpty, wait);
                    }
                    else
                    {
                        // Each pass takes the first selected row and removes it, and i-- cancels
                        // the loop's increment, so the loop runs until PreciosSelected is empty.
                        // With 3 selected rows, i goes 0, -1, 0 three times while Count falls 3,
                        // 2, 1, 0.
                        for (int i = 0; i < PreciosSelected.Count; i++)
                        {
                            var item = PreciosSelected[0];
                            Precios.Remove(item);
                            ListaSelectionActual.Precios.Remove(item.Precio.IDSKUEmpresa);
                            // The row's ID is remembered so SaveListaPrecios can remove it.
                            PreciosDeleted.Add(item.Precio.ID);
                            PreciosSelected.Remove(item);
                            i--;
                        }

                        GridData.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Groups start expanded when the grid loads.
        /// </summary>
        private void GridData_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                GridData.ExpandAllGroups();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Checks every SKU of the focused row's product that is visible now (visible index 0 or
        /// more) and not yet selected, refreshing only those rows. It acts only when raised by a
        /// MenuItem.
        /// </summary>
        private void CtxSelectAllPrecios_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    if (sender is MenuItem)
                    {
                        PrecioSKUObject prod = GridData.GetFocusedRow() as PrecioSKUObject;
                        if (prod != null)
                        {
                            var prods = Precios.Where(x => x.Precio.SKUEmpresa.IDProducto == prod.Precio.SKUEmpresa.IDProducto).ToList();
                            foreach (PrecioSKUObject item in prods)
                            {
                                // Row handles come from the position in Precios, so this relies on
                                // Precios being the grid's list.
                                var handle = GridData.GetRowHandleByListIndex(Precios.IndexOf(item));
                                int index = GridData.GetRowVisibleIndexByHandle(handle);
                                if (index >= 0 && !PreciosContainsSKU(item.Precio.IDSKUEmpresa, PreciosSelected.ToList()))
                                {
                                    PreciosSelected.Add(item);
                                    GridData.RefreshRow(handle);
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

        /// <summary>
        /// Unchecks every SKU of the focused row's product, including rows hidden by the filter,
        /// which the select counterpart skips.
        /// </summary>
        private void CtxUnselectAllPrecios_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    PrecioSKUObject prod = GridData.GetFocusedRow() as PrecioSKUObject;
                    if (prod != null)
                    {
                        var prods = Precios.Where(x => x.Precio.SKUEmpresa.IDProducto == prod.Precio.SKUEmpresa.IDProducto).ToList();
                        foreach (PrecioSKUObject item in prods)
                        {
                            PreciosSelected.Remove(item);
                            var handle = GridData.GetRowHandleByListIndex(Precios.IndexOf(item));
                            GridData.RefreshRow(handle);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion
        #region ObjectMethods

        /// <summary>
        /// Backs the Selected checkbox column with PreciosSelected. Checking a cell adds the row
        /// once and unchecking removes it, both marking the form modified through
        /// SetModified(GridData); a read returns membership. It is called from
        /// ListaPreciosSKUHelper.
        /// </summary>
        private void CustomUnboundColumnData(GridColumnDataEventArgs e)
        {
            try
            {
                var obj = (PrecioSKUObject)((IList)GridData.ItemsSource)[e.ListSourceRowIndex];
                if (e.IsSetData)
                {
                    if ((bool)e.Value)
                    {
                        if (!PreciosSelected.Contains(obj))
                        {
                            PreciosSelected.Add(obj);
                            SetModified(GridData);
                        }
                    }
                    else
                    {
                        PreciosSelected.Remove(obj);
                        SetModified(GridData);
                    }
                }
                else if (e.IsGetData)
                {
                    e.Value = PreciosSelected.Contains(obj);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Row visibility combines the search result (IsVisible) with, when show-selected is
        /// checked, membership of the row's SKU in PreciosSelected.
        /// </summary>
        private void GridData_CustomRowFilter(object sender, RowFilterEventArgs e)
        {
            try
            {
                var obj = GridData.GetRowByListIndex(e.ListSourceRowIndex) as PrecioSKUObject;
                if (obj != null)
                {
                    if (bShowSel.IsChecked.Value)
                        e.Visible = obj.IsVisible && PreciosContainsSKU(obj.Precio.IDSKUEmpresa, PreciosSelected.ToList());
                    else
                        e.Visible = (obj.IsVisible);
                    // Only hidden rows are marked handled, so a row judged visible here still goes
                    // through the grid's own filter.
                    e.Handled = !e.Visible;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Applies the value in PrecioPorcentaje to each selected row with the operation chosen in
        /// SelectedInputType.
        /// </summary>
        private void BtnAplicar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // BeginDataUpdate comes before the try body and EndDataUpdate sits in finally, so
                // the pair stays balanced on the early return below or on an exception.
                GridData.BeginDataUpdate();

                using (var wait = WaitCursor())
                {
                    if (PrecioPorcentaje.EditValue == null)
                        return;

                    GridControlHelper.ChangeFocusedRowAndSetBack(GridData);
                    if (PreciosSelected.Count <= 0)
                    {
                        // The empty-selection message names the field the mode edits: Precio in
                        // PorcentajeCosto, Porcentaje in CostoRecargo.
                        var nom = Actual.TipoPreciosLista == TipoPreciosLista.PorcentajeCosto ? EntitiesFields.Property_Precio : EntitiesFields.PrecioSKU_Porcentaje;
                        MessageHandler.ShowInformationMessage(ContainerWindow, string.Format(Labels.MtoListaPrecios_AplicarEmpty, nom), wait);
                    }
                    else
                    {
                        foreach (var item in PreciosSelected)
                        {
                            // Para actualizar los botones y demás del BackGroundColor dependiendo de los precios modificados.

                            GridColumn fakeCol = new GridColumn();

                            // The operation is read from SelectedInputType's Tag for each row. An
                            // unmatched tag changes nothing, but the row still goes through the
                            // change handler.
                            var tag = SelectedInputType.Tag.ToString();
                            switch (tag)
                            {
                                // PorcentajeCosto changes PrecioComun directly. CostoRecargo
                                // changes the percentage and then takes the price from
                                // GetPrecioRealSKUEmpresa, keeping the old price when that returns
                                // null. With a price of 100 and input 15, Equals gives 15, Plus
                                // 115 and Minus 85; Multiply with 1.1 gives 110.
                                case "Equals":

                                    if (Actual.TipoPreciosLista == TipoPreciosLista.PorcentajeCosto)
                                    {
                                        item.SetPrecioComun((decimal)PrecioPorcentaje.EditValue, _SetPreciosModified);
                                        fakeCol.Name = "ColPrecio";
                                    }
                                    else if (Actual.TipoPreciosLista == TipoPreciosLista.CostoRecargo)
                                    {
                                        // The decimal input is converted to double because
                                        // SetPorcentaje takes a double.
                                        item.SetPorcentaje(Convert.ToDouble((decimal)PrecioPorcentaje.EditValue), _SetPreciosModified);
                                        fakeCol.Name = "ColPorcentaje";
                                        var precio = Facade.GetPrecioRealSKUEmpresa(ListaSelectionActual, item.Precio.IDSKUEmpresa);
                                        if (precio != null)
                                            item.SetPrecioComun(precio.Value, _SetPreciosModified);
                                    }

                                    break;
                                case "Plus":
                                    if (Actual.TipoPreciosLista == TipoPreciosLista.PorcentajeCosto)
                                    {
                                        item.SetPrecioComun(item.PrecioComun + ((decimal)PrecioPorcentaje.EditValue), _SetPreciosModified);
                                        fakeCol.Name = "ColPrecio";
                                    }
                                    else if (Actual.TipoPreciosLista == TipoPreciosLista.CostoRecargo)
                                    {
                                        item.SetPorcentaje(item.Porcentaje +(Convert.ToDouble((decimal)PrecioPorcentaje.EditValue)), _SetPreciosModified);
                                        fakeCol.Name = "ColPorcentaje";
                                        var precio = Facade.GetPrecioRealSKUEmpresa(ListaSelectionActual, item.Precio.IDSKUEmpresa);
                                        if (precio != null)
                                            item.SetPrecioComun(precio.Value, _SetPreciosModified);
                                    }
                                        
                                    break;
                                case "Multiply":
                                    if (Actual.TipoPreciosLista == TipoPreciosLista.PorcentajeCosto)
                                    {
                                        item.SetPrecioComun(item.PrecioComun * ((decimal)PrecioPorcentaje.EditValue), _SetPreciosModified);
                                        fakeCol.Name = "ColPrecio";
                                    }
                                    else if (Actual.TipoPreciosLista == TipoPreciosLista.CostoRecargo)
                                    {
                                        item.SetPorcentaje(item.Porcentaje * (Convert.ToDouble((decimal)PrecioPorcentaje.EditValue)), _SetPreciosModified);
                                        fakeCol.Name = "ColPorcentaje";
                                        var precio = Facade.GetPrecioRealSKUEmpresa(ListaSelectionActual, item.Precio.IDSKUEmpresa);
                                        if (precio != null)
                                            item.SetPrecioComun(precio.Value, _SetPreciosModified);
                                    }

                                    break;
                                case "Minus":
                                    if (Actual.TipoPreciosLista == TipoPreciosLista.PorcentajeCosto)
                                    {
                                        item.SetPrecioComun(item.PrecioComun - ((decimal)PrecioPorcentaje.EditValue), _SetPreciosModified);
                                        fakeCol.Name = "ColPrecio";
                                    }
                                    else if (Actual.TipoPreciosLista == TipoPreciosLista.CostoRecargo)
                                    {
                                        item.SetPorcentaje(item.Porcentaje - (Convert.ToDouble((decimal)PrecioPorcentaje.EditValue)), _SetPreciosModified);
                                        fakeCol.Name = "ColPorcentaje";
                                        var precio = Facade.GetPrecioRealSKUEmpresa(ListaSelectionActual, item.Precio.IDSKUEmpresa);
                                        if (precio != null)
                                            item.SetPrecioComun(precio.Value, _SetPreciosModified);
                                    }
                                        
                                    break;
                            }

                            // Sends each row through the cell-change handler, so it is marked
                            // modified and its product's group editors are cleared. fakeCol is a
                            // new column, so the ColPorcentaje recomputation there does not run a
                            // second time; only its Name tells which column changed.
                            TableView_CellValueChanged(sender, new CellValueChangedEventArgs(null, GridControlHelper.GetTableView(GridData), GridData.GetRowHandleByListIndex(Precios.IndexOf(item)), fakeCol, null, null));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            finally 
            {
                GridData.EndDataUpdate();
                GridData.RefreshData();
            }
        }

        private void PrecioPorcentaje_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // While the input has focus, Enter triggers BtnAplicar as the default button;
                // LostFocus turns this off again.
                BtnAplicar.IsDefault = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void PrecioPorcentaje_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                BtnAplicar.IsDefault = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void PrecioGroup_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Each key press in a product's group editor applies at once to that product: the
        /// PorcentajeCosto mode sets prices and the other mode sets percentages. Empty text is
        /// ignored.
        /// </summary>
        private void PrecioGroup_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                TextEdit txtBox = (sender as TextEdit);

                if (string.IsNullOrEmpty(txtBox.Text))
                    return;

                if (Actual.TipoPreciosLista == TipoPreciosLista.PorcentajeCosto)
                {
                    PrecioProducto_KeyUp(txtBox);
                }
                else
                {
                    PorcentajeProducto_KeyUp(txtBox);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Sets every visible row of the editor's product to the typed value, as PrecioComun for
        /// SinIVA and as PrecioMasIVA for ConIVA. It then clears the other editor of the same
        /// product, so only the one used keeps a value.
        /// </summary>
        private void PrecioProducto_KeyUp(TextEdit sender)
        {
            if (sender == null || sender.EditValue == null)
                return;

            try
            {
                GridData.BeginDataUpdate();

                decimal val = (decimal)(sender.EditValue);

                // The editor's DataContext is the group's SKUEmpresaSelectionData, and its
                // ProductoCodigo picks the rows.
                var skuSel = ((SKUEmpresaSelectionData)(sender).DataContext);
                // Only visible rows change, so SKUs of the product hidden by the filter keep their
                // price.
                var precios = GridControlHelper.GetVisibleRows<PrecioSKUObject>(GridData);

                var listPrecios = precios.Where(x => x.Precio.SKUEmpresa.ProductoCodigo.Equals(skuSel.ProductoCodigo)).ToList();

                if (sender.Name.Equals("SinIVA"))
                {
                    listPrecios.ForEach(x => x.SetPrecioComun(val, _SetPreciosModified));

                    var PrecioGroupTextEditsConIVA = PrecioGroupTextEdits.Where(x => x.Name == "ConIVA" && x.DataContext is SKUEmpresaSelectionData && (x.DataContext as SKUEmpresaSelectionData).ProductoCodigo == skuSel.ProductoCodigo).ToList();
                    PrecioGroupTextEditsConIVA.ForEach(x => x.EditValue = null);
                }
                else if (sender.Name.Equals("ConIVA"))
                {
                    listPrecios.ForEach(x => x.SetPrecioMasIVA(val, _SetPreciosModified));

                    var PrecioGroupTextEditsSinIVA = PrecioGroupTextEdits.Where(x => x.Name == "SinIVA" && x.DataContext is SKUEmpresaSelectionData && (x.DataContext as SKUEmpresaSelectionData).ProductoCodigo == skuSel.ProductoCodigo).ToList();
                    PrecioGroupTextEditsSinIVA.ForEach(x => x.EditValue = null);
                }

                // The editor passed as sender is neither PrecioPorcentaje nor inside the filter,
                // so SetModified reaches the base form.
                SetModified(sender);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            finally
            {
                GridData.EndDataUpdate();
                GridData.RefreshData();
            }
        }

        /// <summary>
        /// Sets the percentage on every row of the editor's product, visible or not, and recomputes
        /// each price from the real-price lookup; a null lookup leaves the price unchanged. Typing
        /// 25 sets Porcentaje to 25 on all SKUs of that product.
        /// </summary>
        private void PorcentajeProducto_KeyUp(TextEdit sender)
        {
            if (sender == null || sender.EditValue == null)
                return;

            try
            {
                GridData.BeginDataUpdate();

                double val = Convert.ToDouble((decimal)(sender.EditValue));

                var skuSel = ((SKUEmpresaSelectionData)(sender).DataContext);

                var listPrecios = this.Precios.Where(x => x.Precio.SKUEmpresa.ProductoCodigo.Equals(skuSel.ProductoCodigo)).ToList();

                foreach (var s in listPrecios)
                {
                    s.SetPorcentaje(val, _SetPreciosModified);
                    var precio = Facade.GetPrecioRealSKUEmpresa(ListaSelectionActual, s.Precio.IDSKUEmpresa);
                    if (precio != null)
                        s.SetPrecioComun(precio.Value, _SetPreciosModified);
                }
                SetModified(sender);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            finally
            {
                GridData.EndDataUpdate();
                GridData.RefreshData();
            }
        }

        private void TableView_LayoutUpdated(object sender, EventArgs e)
        {
            try
            {
                // Column widths can change on any layout pass, and raising these keeps the
                // group-header editors aligned with the price or percentage column.
                RaisePropertyChanged<MtoListaPrecios>(this, x => x.GroupPrecioWidth);
                RaisePropertyChanged<MtoListaPrecios>(this, x => x.GroupPrecioHeaderWidth);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The getter always reports true. The setter turns the table view's group panel on and
        /// notifies, and _isLoading skips it while loading and blocks re-entry from its own
        /// notification.
        /// </summary>
        public bool ShowGridGroupPanel
        {
            get 
            {
                return true;
            }
            set
            {
                if (!_isLoading)
                {
                    try
                    {
                        _isLoading = true;

                        GridControlHelper.GetTableView(GridData).ShowGroupPanel = true;

                        RaisePropertyChanged<MtoListaPrecios>(this, x => x.ShowGridGroupPanel);
                    }
                    finally
                    {
                        _isLoading = false;
                    }
                }
            }
        }

        /// <summary>
        /// Right-hand space for the group editors, measured from the Precio column in
        /// PorcentajeCosto and from the Porcentaje column otherwise.
        /// </summary>
        public double GroupPrecioWidth
        {
            get 
            {
                if (Actual.TipoPreciosLista == TipoPreciosLista.PorcentajeCosto)
                    return GetColumnRightSpace(ColPrecio);
                else
                    return GetColumnRightSpace(ColPorcentaje);
            }
        }

        /// <summary>
        /// Picks the currency mask in PorcentajeCosto and the percentage mask in the other mode.
        /// </summary>
        public string GroupPrecioMask
        {
            get
            {
                if (Actual.TipoPreciosLista == TipoPreciosLista.PorcentajeCosto)
                    return MaskPrecio;
                else
                    return MaskPorcentaje;
            }
        }

        public double GroupPrecioHeaderWidth
        {
            get
            {
                // Width left for the group header text: the grid's width minus the editor space
                // minus 80.
                return this.GridData.ActualWidth - GroupPrecioWidth - 80;
            }
        }

        public bool ShowPrecioMasIVAInput
        {
            get
            {
                // True only in PorcentajeCosto.
                return Actual.TipoPreciosLista == TipoPreciosLista.PorcentajeCosto;
            }
        }

        /// <summary>
        /// After a cell edit, marks the row modified through GridControlHelper and recomputes the
        /// price when the percentage column was edited. It then clears the group editors of the
        /// row's product, since they no longer describe every row.
        /// </summary>
        private void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                var precio = GridData.GetRow(e.RowHandle) as PrecioSKUObject;
                if (precio != null)
                {
                    GridControlHelper.SetModified(GridData, e, this);

                    // A percentage edit only updates Porcentaje, so the price is fetched again
                    // here. A null lookup keeps the old price.
                    if (e.Column == ColPorcentaje)
                    {
                        var newprecio = Facade.GetPrecioRealSKUEmpresa(ListaSelectionActual, precio.Precio.IDSKUEmpresa);
                        if (newprecio != null)
                                precio.SetPrecioComun(newprecio.Value, _SetPreciosModified);
                    }

                    var PrecioGroupTextEditsGroup = PrecioGroupTextEdits.Where(x => x.DataContext is SKUEmpresaSelectionData && (x.DataContext as SKUEmpresaSelectionData).ProductoCodigo == precio.Precio.SKUEmpresa.ProductoCodigo).ToList();
                    PrecioGroupTextEditsGroup.ForEach(x => x.EditValue = null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        /// <summary>
        /// Runs the SKU filter and marks each row visible only when its SKU is in the result, then
        /// RefreshData reruns GridData_CustomRowFilter. An empty result hides every row.
        /// </summary>
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var resultList = SKUFilterControl.ExcecuteSearch(wait);
                    var ids = resultList.Select(x => x.ID).ToList();

                    for (int i = 0; i < this.Precios.Count; i++)
                    {
                        var precio = this.Precios[i];
                        precio.IsVisible = ids.Contains(precio.Precio.IDSKUEmpresa);
                    }

                    GridData.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears only the filter inputs; rows keep their IsVisible until the next search.
                if (SKUFilterControl != null)
                    SKUFilterControl.ClearFilter();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private object BtnEditListaBase_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            // The typed code is looked up as a list name.
            return Facade.GetListaPrecioByNombre(code, _QueryHelper);
        }

        private object BtnEditListaBase_SearchButtonClick(WaitCursorHelper wait)
        {
            // Lets the user pick a base list, refusing with an error one whose Nombre equals the
            // current list's. The full entity is fetched by ID because the selection returns
            // selection data.
            var compuesto = SelectEntity<ListaPrecio>(wait);
            if (compuesto != null)
            {
                var isEntity = compuesto as ListaPrecioSelectionData;
                if (isEntity.Nombre.Equals(Actual.Nombre))
                {
                    MessageHandler.ShowErrorMessage(this.ContainerWindow, Labels.MtoListaPrecios_ListaBaseEqualsActual, wait);
                    return null;
                }

                return Facade.GetObjectByID<ListaPrecio>(compuesto.ID, _QueryHelper);
            }

            return null;
        }

        private bool PreciosContainsSKU(long idSKUEmpresa, IEnumerable<PrecioSKUObject> list)
        {
            // Matches by IDSKUEmpresa rather than by reference, so a different PrecioSKUObject for
            // the same SKU counts as present.
            return list.Where(x => x.Precio.IDSKUEmpresa == idSKUEmpresa).Any();
        }

        private void PrecioGroup_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Registers each group editor as it loads, so later handlers can find it by name
                // and product.
                PrecioGroupTextEdits.Add(sender as TextEdit);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        
        /// <summary>
        /// Measures how far the group editor must sit from the right so that it lines up with the
        /// given column.
        /// </summary>
        private double GetColumnRightSpace(GridColumn column)
        {
            double sobret = 0f;
            foreach (GridColumn item in GridControlHelper.GetTableView(GridData).VisibleColumns)
            {
                sobret += item.ActualDataWidth;
            }
            
            // Width of the view left after all visible columns and a margin of 70, never below 0.
            var auxsob = this.GridData.View.ActualWidth - sobret - 70;
            var sobr = 0d;
            if (auxsob > 0)
                sobr = auxsob;

            // Walks from the rightmost visible column leftward, adding widths until the target is
            // reached, then adds 100. With a view of 1000, widths 200, 300 and 150 and the middle
            // column as target, the sum is 650 and the leftover 280; adding 150 gives 430, and
            // reaching the target returns 530.
            foreach (GridColumn item in GridControlHelper.GetTableView(GridData).VisibleColumns.OrderByDescending(x => x.VisibleIndex))
            {
                if (item == column)
                    return sobr += 100;
                sobr += item.ActualDataWidth;
            }

            // A column that is not among the visible ones gives 100.
            return 100;
        }

        /// <summary>
        /// Copies prices from another chosen list into this one, refusing a list with the current
        /// name. The popup fields and the computation depend on the mode. SKUs not yet in Precios
        /// are added to Precios and to the mirror, while SKUs already present change only when the
        /// overwrite box is checked.
        /// </summary>
        private void LnkAgregarPreciosOtraLista_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var compuesto = SelectEntity<ListaPrecio>(wait);
                    if (compuesto != null)
                    {
                        var isEntity = compuesto as ListaPrecioSelectionData;
                        if (isEntity.Nombre.Equals(Actual.Nombre))
                        {
                            MessageHandler.ShowErrorMessage(this.ContainerWindow, Labels.MtoListaPrecios_ListaBaseEqualsActual, wait);
                            return;
                        }

                        // Si es lista por valor
                        if (Actual.TipoPreciosLista == TipoPreciosLista.PorcentajeCosto)
                        {
                            // Value mode: a common factor, 0 by default, multiplies each source
                            // price.
                            var popup = new MessageInputPopup(Labels.MtoListaPrecios_AgregarPreciosOtraLista_PopupTitle);
                            popup.AddTextField(EntitiesFields.Property_ListaPrecio, null, false, null, null, isEntity.Nombre, true);
                            popup.AddTextField(Labels.MtoListaPrecios_AgregarPreciosOtraLista_Popup_Factor_Comun, Labels.MtoListaPrecios_AgregarPreciosOtraLista_Popup_Factor_ComunTip, true, MaskType.Numeric, "n8", 0m);
                            popup.AddBoolField(Labels.MtoListaPrecios_AgregarPreciosOtraLista_Popup_SobreescribirPrecios, Labels.MtoListaPrecios_AgregarPreciosOtraLista_Popup_SobreescribirPreciosTip, false,false);
                            var result = popup.ShowWindowDialog(wait);
                            if (result == true)
                            {
                                var value = (decimal)popup.GetFieldValue(Labels.MtoListaPrecios_AgregarPreciosOtraLista_Popup_Factor_Comun);
                                var sobreescribir = (bool)popup.GetFieldValue(Labels.MtoListaPrecios_AgregarPreciosOtraLista_Popup_SobreescribirPrecios);

                                var ListaPreciosSel = Facade.GetListaPreciosWithAllSKUsLoaded(compuesto.ID, false, _QueryHelper, SKUFilterControl.IncluirCategorias);

                                foreach (var item in ListaPreciosSel.Precios.Values)
                                {

                                    // A source price of 200 with factor 1.25 gives 250, used as
                                    // both the current and the original price. A factor left at 0
                                    // sets prices to 0.
                                    decimal precio = item.Precio * value;
                                    var precioExist = this.Precios.Where(x => x.Precio.IDSKUEmpresa == item.IDSKUEmpresa).FirstOrDefault();
                                    if (precioExist == null)
                                    {
                                        var nuevoPrecio = new PrecioSKUObject(item, precio);
                                            nuevoPrecio.SetPrecioComun(precio, _SetPreciosModified);
                                            nuevoPrecio.Precio.OriginalPrecio = precio;
                                        Precios.Add(nuevoPrecio);
                                        // The source list's item object itself is stored in the
                                        // mirror under its SKU.
                                        ListaSelectionActual.Precios.Add(item.IDSKUEmpresa, item);
                                    }
                                    else if(sobreescribir)
                                    {
                                        precioExist.SetPrecioComun(precio, _SetPreciosModified);
                                        precioExist.Precio.OriginalPrecio = precio;
                                        // Overwriting also resets PrecioBaseReal to the new price.
                                        precioExist.PrecioBaseReal = precio;
                                    }
                                }

                                GridData.RefreshData();
                            }
                        }
                        else if (Actual.TipoPreciosLista == TipoPreciosLista.CostoRecargo)
                        {
                            // Percentage mode: one percentage, 0 by default, is applied to every
                            // copied SKU.
                            var popup = new MessageInputPopup(Labels.MtoListaPrecios_AgregarPreciosOtraLista_PopupTitle);
                            popup.AddTextField(EntitiesFields.Property_ListaPrecio, null, false, null, null, isEntity.Nombre, true);
                            popup.AddTextField(Labels.MtoListaPrecios_AgregarPreciosOtraLista_Popup_Factor_Porcentaje, Labels.MtoListaPrecios_AgregarPreciosOtraLista_Popup_Factor_PorcentajeTip, true, MaskType.Numeric, "P", 0m);
                            popup.AddBoolField(Labels.MtoListaPrecios_AgregarPreciosOtraLista_Popup_SobreescribirPrecios, Labels.MtoListaPrecios_AgregarPreciosOtraLista_Popup_SobreescribirPreciosTip, false, false);

                            var result = popup.ShowWindowDialog(wait);
                            if (result == true)
                            {
                                var value = (decimal)popup.GetFieldValue(Labels.MtoListaPrecios_AgregarPreciosOtraLista_Popup_Factor_Porcentaje);
                                var sobreescribir = (bool)popup.GetFieldValue(Labels.MtoListaPrecios_AgregarPreciosOtraLista_Popup_SobreescribirPrecios);

                                var ListaPreciosSel = Facade.GetListaPreciosWithAllSKUsLoaded(compuesto.ID, false,_QueryHelper, SKUFilterControl.IncluirCategorias);

                                foreach (var item in ListaPreciosSel.Precios.Values)
                                {
                                    // The source item's price is replaced by the real price
                                    // against this list's mirror when one is found.
                                    var precio = Facade.GetPrecioRealSKUEmpresa(ListaSelectionActual, item.IDSKUEmpresa);
                                    if (precio != null)
                                    {
                                        item.Precio = precio.Value;                    
                                        item.OriginalPrecio = precio.Value;
                                    }
                                    
                                    var precioExist = this.Precios.Where(x => x.Precio.IDSKUEmpresa == item.IDSKUEmpresa).FirstOrDefault();
                                    if (precioExist == null)
                                    {
                                        var nuevoPrecio = new PrecioSKUObject(item, precio);
                                        nuevoPrecio.SetPorcentaje((double)value, _SetPreciosModified);
                                        nuevoPrecio.Precio.OriginalPorcentaje = (double)value;
                                        // Price = PrecioBaseReal × (1 + value/100). With a base of
                                        // 80 and a value of 25 this is 80 × 1.25 = 100.
                                        nuevoPrecio.SetPrecioComun(nuevoPrecio.PrecioBaseReal * (1 + (value / 100)), _SetPreciosModified);
                                        Precios.Add(nuevoPrecio);
                                        ListaSelectionActual.Precios.Add(item.IDSKUEmpresa, item);
                                    }
                                    else if(sobreescribir)
                                    {
                                        precioExist.SetPorcentaje((double)value, _SetPreciosModified);
                                        precioExist.Precio.OriginalPorcentaje = (double)value;
                                        // The same formula applies to an existing row when
                                        // overwrite is checked, after its percentage and original
                                        // percentage are set to the new value.
                                        precioExist.SetPrecioComun(precioExist.PrecioBaseReal * (1 + (value / 100)), _SetPreciosModified);
                                    }
                                }

                                GridData.RefreshData();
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
    }
}
