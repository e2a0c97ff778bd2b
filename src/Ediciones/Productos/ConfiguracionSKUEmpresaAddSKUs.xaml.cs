using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;

namespace BeldeVik.Ediciones.Productos
{
    /// <summary>Adds SKUs to a product: one per checked size and SKU-category value not already among its SKUs.</summary>
    public partial class ConfiguracionSKUEmpresaAddSKUs : Window
    {
        readonly Producto _producto;

        public ConfiguracionSKUEmpresaAddSKUs(Producto producto, ServerFacade facade, QueryHelper qh)
        {
            InitializeComponent();
            Title = Labels.ConfiguracionSKUEmpresaAddSKUs_Title;
            _producto = producto;
            if (producto.RequiereTalle && producto.IDTalleria != null)
                AddGrupo("Talles", facade.GetObjectByID<TalleriaProducto>(producto.IDTalleria.Value, qh).Talles.OrderBy(x => x.Orden).Cast<object>());
            if (producto.IDUnidadGestion != 0)
                foreach (var e in CommonFacade.GetAllEstructurasUnidadGestionForSKU(new EntityID<UnidadGestion>(producto.IDUnidadGestion), facade.GetAllEstructurasDeUnidadGestionConValores(qh)))
                    AddGrupo(e.Categoria?.Nombre, e.ValoresRealesHeredados.Cast<object>());
        }

        void AddGrupo(string titulo, IEnumerable<object> items)
        {
            var panel = new StackPanel { Margin = new Thickness(6) };
            panel.Children.Add(new TextBlock { Text = titulo });
            foreach (var i in items) panel.Children.Add(new CheckBox { Content = i.ToString(), Tag = i });
            SkusCategorias.Children.Add(panel);
        }

        List<object> Marcados(bool talles) => SkusCategorias.Children.OfType<StackPanel>().SelectMany(p => p.Children.OfType<CheckBox>())
            .Where(c => c.IsChecked == true && (c.Tag is Talle) == talles).Select(c => c.Tag).ToList();

        private void Aceptar_Click(object sender, RoutedEventArgs e)
        {
            var talles = Marcados(true).Cast<Talle>().DefaultIfEmpty().ToList();
            var valores = Marcados(false).Cast<ValorCategoria>().DefaultIfEmpty().ToList();
            foreach (var t in talles)
                foreach (var v in valores)
                    if ((t != null || v != null) && !_producto.SKUs.Any(s => s.IDTalle == t?.ID && s.Variante?.ID == v?.ID))
                    {
                        var sku = new SKU { Talle = t, Temporada = _producto.Temporada };
                        if (v != null) sku.Valores.Add(v);
                        _producto.SKUs.Add(sku);
                    }
            DialogResult = true;
        }
    }
}
