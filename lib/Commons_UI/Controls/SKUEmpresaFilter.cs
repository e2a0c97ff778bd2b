/*
 * Adds a quality choice to the product filter, plus three check boxes that decide whether search
 * results carry categories, stock, and prices from a chosen price list. Init must run before the
 * control is used. It calls the base Init, fills both combos, then applies the default check
 * states from PrincipalBase. GetFilter only adds the quality to the base filter. Search reads the
 * check boxes and the price list itself and passes them to the facade. ClearFilter always empties
 * the quality, but resets the check boxes only when all is true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Properties;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Controls
{
    /// <summary>Filter of SKUs of the company: the product filter plus quality, and whether the results bring categories, prices (of a list) and stock.</summary>
    public partial class SKUEmpresaFilter : ProductoFilter
    {
        readonly ComboBox _calidad = new ComboBox { Width = 140, DisplayMemberPath = "Nombre" };
        /// <summary>
        /// Starts disabled; the prices check box's handlers enable and disable it.
        /// </summary>
        readonly ComboBox _listaPrecios = new ComboBox { Width = 160, DisplayMemberPath = "Nombre", IsEnabled = false };
        readonly CheckBox _categorias = Check(Labels.SKUEmpresaFilter_IncluirCategorias), _precios = Check(Labels.SKUEmpresaFilter_IncluirPrecios),
                          _stock = Check(Labels.SKUEmpresaFilter_IncluirStock);

        public SKUEmpresaFilter()
        {
            Add(Labels.SKUEmpresaFilter_Calidad, _calidad);
            var opciones = new StackPanel { Margin = new Thickness(4) };
            opciones.Children.Add(_categorias);
            opciones.Children.Add(_precios);
            opciones.Children.Add(_stock);
            // The options panel is put straight into Campos rather than through Add, so it gets no
            // label text.
            Campos.Children.Add(opciones);
            Add(Labels.SKUEmpresaFilter_ListaPrecios, _listaPrecios);
            _precios.Checked += (s, e) => _listaPrecios.IsEnabled = true;
            // Unchecking also drops the selection, so ListaPrecios turns null and Search sends no
            // list id.
            _precios.Unchecked += (s, e) => { _listaPrecios.IsEnabled = false; _listaPrecios.SelectedItem = null; };
        }

        static CheckBox Check(string text) => new CheckBox { Content = text, Margin = new Thickness(0, 2, 0, 2) };

        /// <summary>
        /// IsChecked is a nullable bool; comparing with true counts an indeterminate (null) state
        /// as not included.
        /// </summary>
        public bool IncluirCategorias => _categorias.IsChecked == true;
        public bool IncluirPrecios => _precios.IsChecked == true;
        public bool IncluirStock => _stock.IsChecked == true;
        /// <summary>The price list whose prices the results bring.</summary>
        public ListaPrecio ListaPrecios => _listaPrecios.SelectedItem as ListaPrecio;

        public override void Init(CommonFacade facade, QueryHelper qh, IIPointApp app = null)
        {
            base.Init(facade, qh, app);
            _calidad.ItemsSource = PrincipalBase.SKUFilterCalidadesHabilitadas;
            // The price lists are read once per Init and kept sorted by Nombre.
            _listaPrecios.ItemsSource = facade.GetAllEmptyObject<ListaPrecio>(qh).OrderBy(x => x.Nombre).ToList();
            // If a default turns _precios on, its Checked handler runs and enables the price-list
            // combo.
            SetDefaults();
        }

        void SetDefaults()
        {
            _categorias.IsChecked = PrincipalBase.SKUFilterIncludeCategoriasByDefaultParam;
            _precios.IsChecked = PrincipalBase.SKUFilterIncludePreciosByDefaultParam;
            _stock.IsChecked = PrincipalBase.SKUFilterIncludeStockByDefaultParam;
        }

        public override ProductoFilterParam GetFilter()
        {
            ProductoFilterParam f = base.GetFilter();
            // The as cast leaves Calidad null when nothing is selected, so the quality does not
            // narrow the search.
            f.Calidad = _calidad.SelectedItem as Calidad;
            return f;
        }

        public override void ClearFilter(bool all = false)
        {
            base.ClearFilter(all);
            _calidad.SelectedItem = null;
            // Without all, the check boxes keep whatever the user chose.
            if (all) SetDefaults();
        }

        /// <summary>
        /// The list id is null when prices are off or no list is picked.
        /// </summary>
        protected override List<EntitySelectionData> Search(ProductoFilterParam filter, WaitCursorHelper wait)
            => Facade.GetSKUsEmpresaByFilter(filter, null, null, false, IncluirPrecios, ListaPrecios?.GetEntityID(), false, null, _QueryHelper, IncluirCategorias, IncluirStock)
                .Cast<EntitySelectionData>().ToList();
    }
}
