/*
 * Builds a pivot DataTable from the consolidated stock query and binds it to a read-only DataGrid.
 * The table has one row per company SKU and one double column per branch, named S<ID> with the
 * branch name as its caption. It also has a Total column, the sum of deposit quantities, and a
 * Teórico column, the sum of theoretical quantities. The grid generates its columns from the table
 * view, hides ID and uses the captions as headers. SelectLinea finds a row by that hidden ID.
 */
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Entities;

namespace IPoint.Commons.UI.Stock
{
    /// <summary>Stock of a company product at every branch: one row per SKU, one column per branch, and the totals.</summary>
    public partial class ConsolidadoStock : CasoUso
    {
        readonly DataGrid _grid = new DataGrid { IsReadOnly = true, SelectionMode = DataGridSelectionMode.Single, Margin = new Thickness(10) };
        readonly DataTable _tabla = new DataTable();

        public ConsolidadoStock(IIPointApp app, long? idProductoEmpresa) : base(app)
        {
            Titulo = "Consolidado de Stock";
            Width = 700; Height = 400;
            // A null product ID is sent as 0.
            var stock = Facade.GetConsolidadoStock(new EntityID<ProductoEmpresa>(idProductoEmpresa ?? 0), _QueryHelper);
            // Keeps one branch per ID, in the order each first appears, so every branch gets
            // exactly one column.
            var sucursales = stock.Select(x => x.Sucursal).GroupBy(x => x.ID).Select(g => g.First()).ToList();
            _tabla.Columns.Add("ID", typeof(long));
            _tabla.Columns.Add("Artículo");
            // The column name uses the ID so it is unique even if two branches share a name; the
            // caption carries the name shown.
            foreach (var s in sucursales) _tabla.Columns.Add("S" + s.ID, typeof(double)).Caption = s.Nombre;
            _tabla.Columns.Add("Total", typeof(double));
            _tabla.Columns.Add("Teórico", typeof(double));
            foreach (var g in stock.GroupBy(x => x.IDSkuEmpresa))
            {
                var r = _tabla.NewRow();
                r["ID"] = g.Key;
                r["Artículo"] = g.First().SKUEmpresaData.CodigoInterno + " " + g.First().SKUEmpresaData.FullNombre;
                // A branch with no record for this SKU keeps DBNull and shows an empty cell.
                // Example: records S1 = 3 and S2 = 5 give Total 8.
                foreach (var c in g) r["S" + c.Sucursal.ID] = c.CantidadDeposito;
                r["Total"] = g.Sum(x => x.CantidadDeposito);
                r["Teórico"] = g.Sum(x => x.CantidadTeorica);
                _tabla.Rows.Add(r);
            }
            _grid.AutoGeneratingColumn += (s, e) =>
            {
                // Cancelling drops the ID column from the grid while it stays in the table for
                // SelectLinea.
                if (e.PropertyName == "ID") e.Cancel = true;
                else e.Column.Header = _tabla.Columns[e.PropertyName].Caption;
            };
            _grid.ItemsSource = _tabla.DefaultView;
            Content = _grid;
        }

        /// <summary>Selects the row of the SKU.</summary>
        public void SelectLinea(SKUEmpresa sku)
        {
            // A null sku makes the comparison false for every row, so fila is null and the
            // selection is cleared.
            var fila = _tabla.DefaultView.Cast<DataRowView>().FirstOrDefault(x => (long)x["ID"] == sku?.ID);
            _grid.SelectedItem = fila;
            if (fila != null) _grid.ScrollIntoView(fila);
        }
    }
}
