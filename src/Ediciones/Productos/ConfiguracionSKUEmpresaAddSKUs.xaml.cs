/*
 * Lets the user choose sizes and category values for a product, then adds the SKUs of every
 * combination it lacks. The constructor builds one multi-select list for the size chart, when the
 * product needs one, and one list per SKU-defining category of its management unit.
 * BtnAccept_Click multiplies the selections together, skips combinations an existing SKU already
 * covers, and reads an optional cost for the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BeldeVik.Properties;
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;

namespace BeldeVik.Ediciones.Productos
{
    /// <summary>Adds to the product one SKU per combination of the chosen sizes and values of its SKU-defining categories that it lacks.</summary>
    public partial class ConfiguracionSKUEmpresaAddSKUs : Window
    {
        readonly Producto _producto;
        readonly ServerFacade _facade;
        readonly QueryHelper _qh;
        /// <summary>
        /// Null when the product needs no size; every new SKU then gets a null size.
        /// </summary>
        ListBox _talles;
        /// <summary>
        /// One list per category, in the order their values are appended to each combination and to
        /// the SKU code.
        /// </summary>
        readonly List<ListBox> _categorias = new List<ListBox>();

        /// <summary>Cost given for the new SKUs, or null.</summary>
        public Costo Costo { get; private set; }

        public ConfiguracionSKUEmpresaAddSKUs(Producto producto, ServerFacade facade, QueryHelper qh)
        {
            _producto = producto; _facade = facade; _qh = qh;
            InitializeComponent();
            Title = Labels.ConfiguracionSKUEmpresaAddSKUs_Title;
            LblTutorial.Text = Labels.AddSKUs_PopupTutorial;
            LblCosto.Text = Labels.ConfiguracionSKUEmpresaAddSKUs_CostoArticulos;
            // The size list is offered only for a product that requires a size and has a size
            // chart; sizes are sorted by Orden.
            if (producto.RequiereTalle && producto.IDTalleria != null)
                _talles = AddLista("Talle", facade.GetObjectByID<TalleriaProducto>(producto.IDTalleria.Value, qh).Talles.OrderBy(t => t.Orden).ToList());
            // An IDUnidadGestion of 0 gives no category lists.
            if (producto.IDUnidadGestion != 0)
                foreach (var e in CommonFacade.GetAllEstructurasUnidadGestionForSKU(new EntityID<UnidadGestion>(producto.IDUnidadGestion), facade.GetAllEstructurasDeUnidadGestionConValores(qh)))
                    _categorias.Add(AddLista(e.Categoria.Nombre, e.ValoresRealesHeredados));
        }

        ListBox AddLista(string titulo, IList items)
        {
            var lista = new ListBox { ItemsSource = items, SelectionMode = SelectionMode.Multiple, Height = 200, MinWidth = 120 };
            var panel = new StackPanel { Margin = new Thickness(0, 0, 10, 0) };
            panel.Children.Add(new TextBlock { Text = titulo });
            panel.Children.Add(lista);
            SkusCategorias.Children.Add(panel);
            return lista;
        }

        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With a size list but nothing selected there are no sizes, so nothing is added.
                var talles = _talles == null ? new List<Talle> { null } : _talles.SelectedItems.Cast<Talle>().ToList();
                // Starts from one empty combination and extends it per category. Color {Rojo,
                // Azul} then Tela {Lino} gives [Rojo, Lino] and [Azul, Lino]. A category with
                // nothing selected empties the result.
                IEnumerable<List<ValorCategoria>> combos = new[] { new List<ValorCategoria>() };
                foreach (var lista in _categorias)
                {
                    var valores = lista.SelectedItems.Cast<ValorCategoria>().ToList();
                    // ToList fixes each step's result instead of building a lazy chain.
                    combos = combos.SelectMany(c => valores.Select(v => c.Concat(new[] { v }).ToList())).ToList();
                }
                foreach (var t in talles)
                    foreach (var c in combos)
                    {
                        // Skipped when an SKU has the same size and includes every chosen value;
                        // an SKU with extra values also counts as covering it.
                        if (_producto.SKUs.Any(s => s.IDTalle == t?.ID && c.All(v => s.Valores.Any(x => x.ID == v.ID)))) continue;
                        // For example, CodigoInterno P01, size code M and value codes R and L give
                        // the code P01-M-R-L.
                        var sku = new SKU { Producto = _producto, Talle = t, Temporada = _producto.Temporada,
                            Codigo = _producto.CodigoInterno + (t == null ? "" : "-" + t.Codigo) + string.Concat(c.Select(v => "-" + v.Codigo)) };
                        c.ForEach(sku.Valores.Add);
                        _producto.SKUs.Add(sku);
                    }
                // The cost is read in the current culture. Empty, invalid, zero or negative text
                // leaves Costo null.
                if (decimal.TryParse(TxtCosto.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal costo) && costo > 0)
                    Costo = new Costo { CostoValor = costo, Moneda = _facade.GetMonedaLocal(_qh) };
                // Nothing is saved here; the new SKUs are only added to _producto.SKUs.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
