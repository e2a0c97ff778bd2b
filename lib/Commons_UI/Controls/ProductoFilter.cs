/*
 * A product filter panel built in code, with labelled editors in a wrap panel and an image option
 * plus search and clear buttons below. Init stores the facade and fills the lookups from the lists
 * held by PrincipalBase. GetFilter turns the editors into a ProductoFilterParam. The search button
 * and Enter work only when a DelegatedSearch or SearchExcecuted handler exists. ExcecuteSearch
 * then either hands the filter to DelegatedSearch or queries the facade and raises
 * SearchExcecuted, and choosing another management unit raises UnidadGestionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Properties;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Controls
{
    /// <summary>
    /// Carries the filter and the running wait cursor to a host that does the search itself.
    /// </summary>
    public class SKUSearchDelegatedEventArgs : EventArgs
    {
        public SKUSearchDelegatedEventArgs(ProductoFilterParam filter, WaitCursorHelper wait) { Filter = filter; WaitCursor = wait; }
        public ProductoFilterParam Filter { get; }
        public WaitCursorHelper WaitCursor { get; }
    }

    /// <summary>
    /// Carries the rows found by the built-in search and the running wait cursor.
    /// </summary>
    public class SearchSKUsEventArgs : EventArgs
    {
        public SearchSKUsEventArgs(List<EntitySelectionData> items, WaitCursorHelper wait) { FilteredObjects = items; WaitCursor = wait; }
        public List<EntitySelectionData> FilteredObjects { get; }
        public WaitCursorHelper WaitCursor { get; }
    }

    public class UnidadGestionChangedEventArgs : EventArgs
    {
        public UnidadGestionChangedEventArgs(UnidadGestion oldValue, UnidadGestion newValue) { OldValue = oldValue; NewValue = newValue; }
        public UnidadGestion OldValue { get; }
        public UnidadGestion NewValue { get; }
    }

    /// <summary>
    /// Filter of products: code, name, management unit, type, season and whether to bring images.
    /// ExcecuteSearch searches (or hands the filter to DelegatedSearch when the host handles it).
    /// </summary>
    public partial class ProductoFilter : UserControl
    {
        /// <summary>
        /// Protected so that derived filters can place extra fields in it through Add.
        /// </summary>
        protected readonly WrapPanel Campos = new WrapPanel();
        readonly TextBox _codigo = new TextBox { Width = 110 }, _nombre = new TextBox { Width = 200 }, _codigosBarras = new TextBox { Width = 150 };
        readonly ComboBox _unidad = Combo(), _tipo = Combo(), _temporada = Combo();
        readonly CheckBox _imagen = new CheckBox { Content = Labels.ProductoFilter_IncluirImagen, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4) };
        /// <summary>
        /// Starts collapsed; the Loaded handler shows it only when a search listener exists.
        /// </summary>
        readonly Button _buscar = new Button { Content = Labels.Selection_Search, MinWidth = 80, Margin = new Thickness(4), Visibility = Visibility.Collapsed };
        readonly Button _limpiar = new Button { Content = Labels.Selection_Clear, MinWidth = 80, Margin = new Thickness(4) };
        /// <summary>
        /// The unit last announced; UnidadGestionChanged reports it as the old value.
        /// </summary>
        UnidadGestion _unidadActual;

        public ProductoFilter()
        {
            Add(Labels.ProductoFilter_Codigo, _codigo);
            Add(Labels.ProductoFilter_Nombre, _nombre);
            Add(Labels.ProductoFilter_CodigosBarras, _codigosBarras);
            Add(Labels.ProductoFilter_UnidadGestion, _unidad);
            Add(Labels.ProductoFilter_TipoProducto, _tipo);
            Add(Labels.ProductoFilter_Temporada, _temporada);
            var botones = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            botones.Children.Add(_imagen);
            botones.Children.Add(_buscar);
            botones.Children.Add(_limpiar);
            var root = new DockPanel();
            DockPanel.SetDock(botones, Dock.Bottom);
            root.Children.Add(botones);
            root.Children.Add(Campos);
            Content = root;
            _unidad.SelectionChanged += (s, e) =>
            {
                var nueva = _unidad.SelectedItem as UnidadGestion;
                // The same instance raises nothing. A switch to null, as ClearFilter does, raises
                // the event with NewValue null.
                if (ReferenceEquals(nueva, _unidadActual)) return;
                var anterior = _unidadActual;
                _unidadActual = nueva;
                UnidadGestionChanged?.Invoke(this, new UnidadGestionChangedEventArgs(anterior, nueva));
            };
            _buscar.Click += (s, e) => Run(w => ExcecuteSearch(w));
            // ClearFilter is called with all false here, so the image option keeps its state.
            _limpiar.Click += (s, e) => Run(w => { ClearFilter(); ClearFilterClick?.Invoke(this, new RoutedEventArgs()); });
            PreviewKeyDown += (s, e) =>
            {
                // Enter bubbles here from any editor in the panel; without listeners it passes
                // through unhandled.
                if (e.Key != Key.Enter || !HasSearchListener) return;
                e.Handled = true;
                Run(w => ExcecuteSearch(w));
            };
            // Visibility is decided at each Loaded, so handlers added after loading show the
            // button only on the next load.
            Loaded += (s, e) => _buscar.Visibility = HasSearchListener ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Each lookup lists its items by their Nombre property.
        /// </summary>
        static ComboBox Combo() => new ComboBox { Width = 160, DisplayMemberPath = "Nombre" };

        /// <summary>
        /// Stacks the caption above the editor and appends the pair to the wrap panel, so fields
        /// keep the order they are added in.
        /// </summary>
        protected void Add(string label, FrameworkElement editor)
        {
            var p = new StackPanel { Margin = new Thickness(4) };
            p.Children.Add(new TextBlock { Text = label });
            p.Children.Add(editor);
            Campos.Children.Add(p);
        }

        void Run(Action<WaitCursorHelper> action)
        {
            try { using (var wait = new WaitCursorHelper(this)) action(wait); }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        /// <summary>
        /// Decides both whether Enter searches and whether the search button is visible.
        /// </summary>
        bool HasSearchListener => DelegatedSearch != null || SearchExcecuted != null;

        public event RoutedEventHandler ClearFilterClick;
        /// <summary>When handled, searching hands the filter to the host instead of searching.</summary>
        public event EventHandler<SKUSearchDelegatedEventArgs> DelegatedSearch;
        public event EventHandler<SearchSKUsEventArgs> SearchExcecuted;
        public event EventHandler<UnidadGestionChangedEventArgs> UnidadGestionChanged;

        /// <summary>
        /// Set only by Init; the built-in Search needs it, so Init must be called before a search
        /// that is not delegated.
        /// </summary>
        public CommonFacade Facade { get; private set; }
        public IIPointApp App { get; private set; }
        /// <summary>The query context the filter was given; the host may release it after Init.</summary>
        public QueryHelper _QueryHelper { get; set; }

        public bool IncludeImagenIsCheked => _imagen.IsChecked == true;

        /// <summary>Fills the lookups from the lists loaded at start.</summary>
        public virtual void Init(CommonFacade facade, QueryHelper qh, IIPointApp app = null)
        {
            Facade = facade;
            _QueryHelper = qh;
            App = app;
            // Management units are sorted by Nombre into a new list; types and seasons are used in
            // the order given.
            _unidad.ItemsSource = PrincipalBase.SKUFilterUnidadesGestionHabilitadas.OrderBy(x => x.Nombre).ToList();
            _tipo.ItemsSource = PrincipalBase.AllTipoProductos;
            _temporada.ItemsSource = PrincipalBase.AllTemporadas;
            _imagen.IsChecked = PrincipalBase.SKUFilterShowImagesByDefaultParam;
        }

        public virtual ProductoFilterParam GetFilter()
        {
            // Splits on spaces, commas and semicolons; e.g. "123, 456;789" gives three codes, and
            // blank text gives null rather than an empty list.
            var codigos = (_codigosBarras.Text ?? "").Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            return new ProductoFilterParam
            {
                CodigoInterno = Trimmed(_codigo.Text),
                Nombre = Trimmed(_nombre.Text),
                CodigosBarras = codigos.Count > 0 ? codigos : null,
                UnidadGestion = _unidad.SelectedItem as UnidadGestion,
                TipoProducto = _tipo.SelectedItem as TipoProducto,
                Temporada = _temporada.SelectedItem as Temporada,
                IncluirImagen = IncludeImagenIsCheked
            };
        }

        /// <summary>
        /// Turns blank input into null, so empty fields do not filter.
        /// </summary>
        static string Trimmed(string s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();

        /// <summary>The filter in words (for printed reports).</summary>
        public string GetFilterAsString() => GetFilter().ToString();

        /// <summary>Empties the filter; all also resets the options to their defaults.</summary>
        public virtual void ClearFilter(bool all = false)
        {
            // Emptying the combos fires SelectionChanged, which can raise UnidadGestionChanged.
            _codigo.Text = _nombre.Text = _codigosBarras.Text = "";
            _unidad.SelectedItem = _tipo.SelectedItem = _temporada.SelectedItem = null;
            if (all) _imagen.IsChecked = PrincipalBase.SKUFilterShowImagesByDefaultParam;
        }

        /// <summary>Searches with the filter; with a DelegatedSearch handler the host searches and this returns null.</summary>
        public List<EntitySelectionData> ExcecuteSearch(WaitCursorHelper wait)
        {
            ProductoFilterParam filter = GetFilter();
            // When both events have handlers, only DelegatedSearch runs and SearchExcecuted is not
            // raised.
            if (DelegatedSearch != null)
            {
                DelegatedSearch(this, new SKUSearchDelegatedEventArgs(filter, wait));
                return null;
            }
            List<EntitySelectionData> items = Search(filter, wait);
            // Listeners get the same list that is returned to a direct caller.
            SearchExcecuted?.Invoke(this, new SearchSKUsEventArgs(items, wait));
            return items;
        }

        /// <summary>
        /// Each item the facade returns must be an EntitySelectionData, or Cast throws
        /// InvalidCastException.
        /// </summary>
        protected virtual List<EntitySelectionData> Search(ProductoFilterParam filter, WaitCursorHelper wait)
            => Facade.GetProductosByFilter(filter, null).Cast<EntitySelectionData>().ToList();
    }
}
