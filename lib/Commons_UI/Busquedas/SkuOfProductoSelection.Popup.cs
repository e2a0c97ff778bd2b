/*
 * A dialog that lists the SKUs of one company product in a read-only, single-select grid built in
 * code. The constructor reloads the product with its SKUs, sizes, qualities and barcodes, and
 * filters them. It then asks the server facade for branch stock and wraps each SKU in a SKUClass
 * row. A double click or the default button calls Aceptar, which stores the picked row in
 * LstSelectedSKUEmpresa and closes the dialog with DialogResult true; ShowPopup reports that
 * result to the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;

namespace IPoint.Commons.UI.Busquedas
{
    /// <summary>SoloMostrar shows each SKU's stock at the branch; No shows the SKUs alone.</summary>
    public enum AgregarProductosPorGrilla { No, SoloMostrar }

    /// <summary>Lets the user pick one SKU of a company product (only active ones, only ones with branch stock, as asked).</summary>
    public partial class SkuOfProductoSelection : Window
    {
        /// <summary>
        /// One grid row: the SKU's selection data with its stock at the branch. IsSelected marks
        /// the picked row; Precio is not set by this window's constructor.
        /// </summary>
        public class SKUClass
        {
            public SKUClass(bool isSelected) { IsSelected = isSelected; }
            public bool IsSelected { get; set; }
            public SKUEmpresaSelectionData SKU { get; set; }
            public double Stock { get; set; }
            public decimal Precio { get; set; }
        }

        readonly DataGrid _grid = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, SelectionMode = DataGridSelectionMode.Single, Height = 300 };

        /// <summary>
        /// Holds at most one row after Aceptar, and stays empty when the dialog is closed without a
        /// pick.
        /// </summary>
        public List<SKUClass> LstSelectedSKUEmpresa { get; } = new List<SKUClass>();

        public SkuOfProductoSelection(IIPointApp app, ProductoEmpresa producto, AgregarProductosPorGrilla modo, EntityID<Sucursal> sucursal, bool conStock, bool soloActivos = false)
        {
            Title = producto.ToString();
            Width = 500; SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var pe = app.Facade.GetObjectByID<ProductoEmpresa>(producto.ID, null, false, x => x.Producto, x => x.SKUsEmpresa[0].SKU.Talle,
                x => x.SKUsEmpresa[0].Calidad, x => x.SKUsEmpresa[0].CodigosBarras);
            // With soloActivos, a SKU must be active and not Bloqueado to be kept; otherwise every
            // SKU is kept.
            var skus = pe.SKUsEmpresa.Where(x => !soloActivos || x.Activo && x.EstadoSKU != EstadoSKU.Bloqueado).ToList();
            // Stock is requested only when there is a branch, a ServerFacade and at least one SKU.
            // Otherwise the dictionary is empty and every row shows 0.
            var stock = sucursal != null && app.Facade is ServerFacade sf && skus.Any()
                ? sf.GetStockSKUsEmpresa(skus.Select(x => x.ID).ToList(), null, new List<long> { sucursal.ID })
                : new Dictionary<long, double>();
            // SKUs missing from the stock map get 0, so with conStock they are dropped along with
            // any zero or negative stock. For example, a stock map of {7: 3} keeps SKU 7 and drops
            // SKU 8.
            _grid.ItemsSource = skus.Select(x =>
            {
                // Attaches the reloaded product to each SKU before its selection data is built
                // from it; this changes the loaded entities themselves.
                x.SKU.Producto = pe.Producto;
                return new SKUClass(false)
                {
                    SKU = (SKUEmpresaSelectionData)new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(x),
                    Stock = stock.TryGetValue(x.ID, out var s) ? s : 0
                };
            }).Where(x => !conStock || x.Stock > 0).ToList();
            _grid.Columns.Add(new DataGridTextColumn { Header = "Código", Binding = new Binding("SKU.CodigoInterno") });
            _grid.Columns.Add(new DataGridTextColumn { Header = "Talle", Binding = new Binding("SKU.Talle.Nombre") });
            _grid.Columns.Add(new DataGridTextColumn { Header = "Calidad", Binding = new Binding("SKU.Calidad") });
            // The stock column shows only in SoloMostrar mode. Stock is still loaded, and still
            // filtered by conStock, in the No mode.
            if (modo == AgregarProductosPorGrilla.SoloMostrar)
                _grid.Columns.Add(new DataGridTextColumn { Header = "Stock", Binding = new Binding("Stock") });
            _grid.MouseDoubleClick += (s, e) => Aceptar();
            var ok = new Button { Content = "Aceptar", Width = 80, Margin = new Thickness(5), IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += (s, e) => Aceptar();
            var panel = new DockPanel { Margin = new Thickness(5) };
            DockPanel.SetDock(ok, Dock.Bottom);
            panel.Children.Add(ok);
            panel.Children.Add(_grid);
            Content = panel;
        }

        void Aceptar()
        {
            // Does nothing when no row is selected, so the dialog stays open.
            if (!(_grid.SelectedItem is SKUClass sel)) return;
            sel.IsSelected = true;
            LstSelectedSKUEmpresa.Clear();
            LstSelectedSKUEmpresa.Add(sel);
            // Setting DialogResult on a window shown as a dialog closes it.
            DialogResult = true;
        }

        /// <summary>True when a SKU was picked.</summary>
        public bool ShowPopup(Window owner, WaitCursorHelper wait)
        {
            // An owner that is not loaded is ignored, since WPF does not accept as owner a window
            // that has not been shown.
            if (owner != null && owner.IsLoaded) Owner = owner;
            // A null result and false both give false, so only an actual pick returns true.
            return this.ShowWindowDialog(wait) == true;
        }
    }
}
