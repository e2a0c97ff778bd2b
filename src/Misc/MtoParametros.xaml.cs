/*
 * Edits parameter values per entity of the commercial-group tree and saves them in one batch.
 * _inst holds every parameter instance loaded from the facade, with change tracking started on it.
 * The grid only ever shows the slice of _inst whose Entidad and IDEntidadSistema match the tree
 * node last selected, rebuilt by UpdateEntidad after each change. Added instances go into _inst,
 * and removed ones move from _inst into _deleted. DoSave sends both lists to the facade. The
 * second grid lists parameter definitions. On its tab the tree shows each node's value for the
 * focused definition, using MtoParametrosParamConverter, which reads CurrentParam from this
 * window. MtoParametrosTreeViewItemStyleSelector picks the root or child style from this window's
 * resources.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Util;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Markup;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for MtoParametros.xaml
    /// </summary>
    public partial class MtoParametros : CasoUso
    {
        /// <summary>
        /// Every parameter instance of all entities. The visible grid is always a filtered copy of
        /// it, so edits to instances show up here.
        /// </summary>
        private List<ParametroInst> _inst;
        /// <summary>
        /// Instances removed during this session, kept until save so the facade can delete them.
        /// </summary>
        private List<ParametroInst> _deleted;
        private GrupoComercial _gc;
        /// <summary>
        /// All parameter definitions with their possible values, loaded once. They serve as the
        /// definition grid's source and as the choices in the add popup.
        /// </summary>
        private List<Parametro> _params;

        public ObservableCollection<GrupoComercial> ListGC { get; set; }
        /// <summary>
        /// Read by MtoParametrosParamConverter, so tree values follow whichever definition is
        /// focused in the second grid.
        /// </summary>
        public Parametro CurrentParam { get { return GrdParamBis.GetFocusedRow() as Parametro; } }

        private IPoint.Commons.Interfaces.ISTEntity _entidadSistema;
        private Entidad _entidad;

        /// <summary>
        /// Column whose editor is swapped to fit the focused instance's parameter type.
        /// </summary>
        private GridColumn ValorCol { get { return GrdParam.Columns["ValorGenerico"]; } }

        public MtoParametros(IPoint.Commons.UI.Interfaces.IIPointApp app)
            : base(app)
        {
            if (!(Facade is ServerFacade)) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            InitializeComponent();

            // Loads the full commercial-group hierarchy, which becomes the single root of the
            // tree.
            _gc = ServerFacade.GetCompleteGrupoComercial(false, _QueryHelper);

            // ValoresPosibles is requested with the definitions because the Codigo editor uses it
            // as its list of values.
            GrdParamBis.ItemsSource = _params = Facade.GetAllObject<Parametro>(_QueryHelper, true, x => x.ValoresPosibles);

            ListGC = new ObservableCollection<GrupoComercial>();
            ListGC.Add(_gc);

            (Resources["paramConverter"] as MtoParametrosParamConverter).Mto = this;
            (Resources["itemStyleSelector"] as MtoParametrosTreeViewItemStyleSelector).Mto = this;

            _inst = Facade.GetAllObject<ParametroInst>(_QueryHelper, true);
            // Tracking has to start once the instances are loaded, so that later changes to this
            // list can be followed.
            _inst.StartCollectionTrackings();

            _deleted = new List<ParametroInst>();

            // Until a tree node is chosen, the root group is the current entity, so New works
            // straight away.
            _entidadSistema = _gc;
            _entidad = Entidad.GrupoComercial;

            RaisePropertyChanged(this, x => x.ListGC);
        }

        /// <summary>
        /// Both the current instances and the removed ones go to the facade in a single call. The
        /// window closes only when the save was not started by closing, and then the base save
        /// runs.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            (Facade as ServerFacade).SaveParametroInstList(_inst, _deleted);
            if (!closing) Close(wait);

            return base.DoSave(closing, wait);
        }

        public override FrameworkElement ContentTitleElement { get { return ContentTitle; } }

        #region hadlers

        private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // The grid may still be null while the window is being built. A null selection
                // leaves the current entity unchanged.
                if (GrdParam == null || e.NewValue == null) return;

                _entidadSistema = e.NewValue as IPoint.Commons.Interfaces.ISTEntity;

                // A node that is not an ISTEntity sets _entidadSistema to null. UpdateEntidad then
                // returns early and the grid keeps its previous rows.
                if (_entidadSistema != null)
                    _entidad = _entidadSistema.EstructuraToEntidad();

                UpdateEntidad();

                // Clearing focus and then moving to the first row makes the focus change fire even
                // when row 0 was already focused, so the value column's editor is set again for
                // the new rows.
                GrdParam.View.FocusedRowHandle = -1;
                GrdParam.View.MoveFirstRow();
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TableViewBis_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                using (new WaitCursorHelper(this))
                {
                    UpdateParameterView();
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void New_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // No entity is selected, so there is nothing to attach a new parameter to.
                if (_entidadSistema == null)
                    return;

                using (WaitCursorHelper wait = WaitCursor())
                {
                    ParametroSelPopup popup = new ParametroSelPopup(ContainerWindow, _params);

                    if (popup.ShowWindowDialog(wait) == false) return;

                    // Each parameter may appear at most once per entity. The match is on
                    // definition, entity type and entity ID, checked across all of _inst and not
                    // only the visible rows.
                    if (_inst.Any(x => x.Parametro.Equals(popup.SelectedParam)
                                    && x.Entidad == _entidad
                                    && x.IDEntidadSistema == _entidadSistema.ID))
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, BeldeVik.Properties.Labels.MtoParametros_ParametroDuplicado, wait);
                        return;
                    }

                    // The new instance is built for the current entity and then added to the
                    // master list. UpdateEntidad rebuilds the filtered grid source so the row
                    // appears.
                    ParametroInst parInst = new ParametroInst(_entidad, _entidadSistema.ID, popup.SelectedParam);

                    // Esto evita que pete la grid.
                    GrdParam.GetTableView().DataControl.CurrentColumn = GrdParam.Columns[0];

                    _inst.Add(parInst);

                    SetModified(GrdParam);
                    UpdateEntidad();
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Delete_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                ParametroInst parInst = GrdParam.GetFocusedRow() as ParametroInst;

                if (parInst == null)
                    return;

                // The row handle is saved so that focus can return to the same position after the
                // grid source is rebuilt.
                int row = GrdParam.View.FocusedRowHandle;

                // Esto evita que pete la grid.
                GrdParam.GetTableView().DataControl.CurrentColumn = GrdParam.Columns[0];

                // Only an instance that was actually removed is recorded for deletion, so the same
                // instance is not added to _deleted twice.
                if (_inst.Remove(parInst))
                {
                    _deleted.Add(parInst);
                    SetModified(GrdParam);
                }

                UpdateEntidad();

                try
                {
                    // If the old handle is no longer valid, for example after deleting the last
                    // row, focus falls back to the last remaining row.
                    GrdParam.View.FocusedRowHandle = row;
                }
                catch
                {
                    GrdParam.View.MoveLastRow();
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                GridControlHelper.SetModified(GrdParam, e, this);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TableView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                ParametroInst parInst = GrdParam.GetFocusedRow() as ParametroInst;
                if (parInst == null)
                    return;

                // The editor of the value column is chosen from the focused instance's parameter
                // type. A type not handled below leaves settings null, which clears any custom
                // editor.
                TipoParametro tipo = parInst.Parametro.TipoParametro;

                BaseEditSettings settings = null;

                switch (tipo)
                {
                    case TipoParametro.Codigo:
                        ComboBoxEditSettings lov = new ComboBoxEditSettings();
                        lov.ItemsSource = parInst.Parametro.ValoresPosibles;
                        settings = lov;
                        break;

                    case TipoParametro.String:
                        settings = new TextEditSettings();
                        break;

                    case TipoParametro.Text:
                        settings = new TextEditSettings();
                        break;

                    case TipoParametro.Entero:
                        // Whole numbers only, with the spinner stepping by 1.
                        settings = new SpinEditSettings() { IsFloatValue = false, Increment = 1 };
                        break;

                    case TipoParametro.Decimal:
                        TextEditSettings dec = new TextEditSettings();
                        dec.MaskType = MaskType.Simple;
                        // The mask pattern comes from an application-wide resource and is not
                        // defined here.
                        dec.Mask = Application.Current.Resources["MaskDecimalThreeDecimals"] as string;
                        settings = dec;
                        break;

                    case TipoParametro.Booleano:
                        ComboBoxEditSettings bool_settings = new ComboBoxEditSettings();
                        // Booleans are edited as a two-way choice from BooleanoConverter.Values,
                        // and BooleanoConverter produces the text shown for each value.
                        bool_settings.ItemsSource = BooleanoConverter.Values;
                        bool_settings.DisplayTextConverter = new BooleanoConverter();
                        settings = bool_settings;
                        break;
                }

                ValorCol.EditSettings = settings;
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void DXTabControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            try
            {
                // The tree is refreshed on entering the per-parameter tab, because its values
                // depend on the definition focused there.
                if ((sender as DXTabControl).SelectedItem == TabPorParametro)
                    UpdateParameterView();
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion hadlers

        #region methods

        private void UpdateEntidad()
        {
            if (_inst == null || _entidadSistema == null) return;
            // Builds a new list on each call, so the grid shows a snapshot. Added or removed
            // instances appear only after this runs again.
            GrdParam.ItemsSource = _inst.Where(x => x.Entidad == _entidad && x.IDEntidadSistema == _entidadSistema.ID).ToList();
        }

        private void UpdateParameterView()
        {
            if (ListGC == null) return;

            // Removing and re-adding the same root makes the tree regenerate its items. Converter
            // bindings then run again against the current CurrentParam.
            ListGC.Clear();

            ListGC.Add(_gc);

            RaisePropertyChanged(this, x => x.ListGC);
        }

        #endregion methods
    }

    /// <summary>
    /// Turns a tree node into the stored value of the focused parameter definition for that entity.
    /// If the binding parameter is "Visibility", it returns a Visibility instead.
    /// </summary>
    public class MtoParametrosParamConverter : MarkupExtension, System.Windows.Data.IValueConverter
    {
        public MtoParametros Mto { get; set; }

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns nothing at design time, when Mto and the facade are not set.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return null;

            IPoint.Commons.Interfaces.ISTEntity ste = value as IPoint.Commons.Interfaces.ISTEntity;
            if (ste == null || Mto.CurrentParam == null)
                return null;

            object ret = null;
            // The value is fetched from the facade on each conversion, not from the unsaved
            // instances in _inst.
            ParametroInst param = Mto.Facade.GetValorParametro(ste, Mto.CurrentParam.Codigo, false, Mto._QueryHelper);

            if (param != null)
                ret = param.ValorGenerico.ToString() == "" ? null : param.ValorGenerico.ToString();

            if (parameter is string && (string)parameter == "Visibility")
                return (ret == null ? Visibility.Collapsed : Visibility.Visible);
            else
                return ret;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The tree only displays these values, so no conversion back is provided.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Returning itself lets XAML use this converter directly as a markup extension.
        /// </summary>
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    public class MtoParametrosTreeViewItemStyleSelector : System.Windows.Controls.StyleSelector
    {
        public IPoint.Commons.UI.BaseWindows.CasoUso Mto { get; set; }

        public override System.Windows.Style SelectStyle(object item, System.Windows.DependencyObject container)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return null;

            // The commercial-group root gets "rootStyle" and every other node gets "childStyle",
            // both read from the window's resources.
            if (item is GrupoComercial)
                return Mto.Resources["rootStyle"] as Style;
            else
                return Mto.Resources["childStyle"] as Style;
        }
    }

    // Convertidor para LOVs de parámetros.
    public class MtoParametrosLovConverter : MarkupExtension, System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Sorts a parameter's possible values by Valor for display in the list.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return null;

            ICollection<ParametroValor> values = value as ICollection<ParametroValor>;

            // A value that is not an ICollection of ParametroValor becomes null here.
            return values.OrderBy(x => x.Valor);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
