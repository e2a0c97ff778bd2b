/*
 * Shows a read-only grid preview of import rows. Each mapping entry becomes a column, with the key
 * as header and the value as field name. Field names starting with "UNBOUND" are filled by the
 * unbound-data handler, which parses a category id or position from the field name's suffix and
 * reads it from the row object. All other columns bind directly to row properties.
 */
namespace BeldeVik.Misc {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using DevExpress.Data;
    using DevExpress.Utils;
    using DevExpress.Xpf.Grid;
    using IPoint.Commons.Utils;
    using IPoint.Entities;

    public partial class MtoDataImportFormatPreview : Window {
        public MtoDataImportFormatPreview(List<EntitySelectionData> data, Dictionary<string, string> fieldsDataMapping) {
            this.InitializeComponent();

            foreach (var keyValuePair in fieldsDataMapping) {
                this.GrdData.Columns.Add(
                    new GridColumn {
                        FieldName = keyValuePair.Value,
                        Header = keyValuePair.Key,
                        AllowEditing = DefaultBoolean.False,
                        UnboundType = keyValuePair.Value.StartsWith("UNBOUND") ? UnboundColumnType.String : UnboundColumnType.Bound,
                    }
                );
            }

            // The rows are copied into an ArrayList; later changes to the caller's list do not
            // reach the grid.
            this.GrdData.ItemsSource = new ArrayList(data);
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e) {
            try {
                this.Close();
            } catch (Exception ex) {
                // Any failure while closing is passed to the shared handler instead of
                // propagating.
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void GrdData_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e) {
            String columnName = e.Column.FieldName;

            if (columnName.StartsWith("UNBOUND_CAT_VAL")) {
                // For example, "UNBOUND_CAT_VAL_42" gives category id 42. A non-numeric suffix
                // makes long.Parse throw.
                var categoriaId = long.Parse(columnName.Replace("UNBOUND_CAT_VAL_", ""));
                // The cast assumes product import rows; any other row type throws here.
                ImportProductoSelectionData rowData = (ImportProductoSelectionData)e.Source.GetRowByListIndex(e.ListSourceRowIndex);
                TuplaCategoriaValor valorCategoria = rowData.SkuEmpresa.GetValorCategoria(categoriaId, false);
                // When the SKU has no value for that category, the cell is left empty.
                if (valorCategoria != null) e.Value = valorCategoria.Valor;
            } else if (columnName.StartsWith("UNBOUND_CAT_COD")) {
                var categoriaId = long.Parse(columnName.Replace("UNBOUND_CAT_COD_", ""));
                ImportProductoSelectionData rowData = (ImportProductoSelectionData)e.Source.GetRowByListIndex(e.ListSourceRowIndex);
                TuplaCategoriaValor valorCategoria = rowData.SkuEmpresa.GetValorCategoria(categoriaId, false);
                if (valorCategoria != null) e.Value = valorCategoria.Codigo;
            } else if (columnName.StartsWith("UNBOUND_CAT_WEB_")) {
                // Web category rows keep categories 1-10 in their Categorias array.
                var row = e.Source.GetRowByListIndex(e.ListSourceRowIndex);
                // Rows of either web DTO type supply their array; any other row gives null and an
                // empty cell.
                var categorias = (row as CategoriaWebProductoDTO)?.Categorias ?? (row as CategoriaWebSKUDTO)?.Categorias;
                // For example, "UNBOUND_CAT_WEB_3" reads index 2, converting the 1-based suffix to
                // a 0-based index.
                if (categorias != null) e.Value = categorias[int.Parse(columnName.Replace("UNBOUND_CAT_WEB_", "")) - 1];
            }
        }
    }
}
