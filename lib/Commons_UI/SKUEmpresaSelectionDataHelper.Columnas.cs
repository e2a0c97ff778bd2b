/*
 * Adds category columns on demand whose field name carries the category ID,
 * SKUHelper_Categoria_<ID>. The overridden handler first lets the base fill the standard columns,
 * then parses that ID back out and looks up the SKU's value for it.
 */
using System.Linq;
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Properties;
using IPoint.Entities;

namespace IPoint.Commons.UI
{
    // Shows the size, quality and category columns of the SKU grid (ConsultaArticulo).
    public partial class SKUEmpresaSelectionDataHelper
    {
        const string Categoria = "Categoria_";

        public void SetColumnTalleVisibile() => TalleColumn.Visible = true;

        /// <summary>
        /// First throws if no column matches, but the base constructor always adds the Calidad
        /// column.
        /// </summary>
        public void SetColumnCalidadVisibile() => Columns.First(c => c.FieldName == Prefijo + EntitiesFields.Entity_Calidad).Visible = true;

        /// <summary>Adds (once) and shows a column with the SKU's value of the category.</summary>
        public void SetColumnVisibile(CategoriaProducto categoria)
        {
            var field = Prefijo + Categoria + categoria.ID;
            var col = Columns.FirstOrDefault(c => c.FieldName == field);
            // An existing column is reused, so calling this twice for the same category shows it
            // again instead of adding a duplicate.
            if (col == null)
            {
                col = new GridColumn { FieldName = field, Name = Prefijo + Categoria + categoria.ID, Header = categoria.Nombre, UnboundType = UnboundColumnType.String,
                    AllowEditing = DevExpress.Utils.DefaultBoolean.False };
                Columns.Add(col);
                Grid.Columns.Add(col);
            }
            col.Visible = true;
        }

        protected override void CustomUnboundColumnData(GridColumnDataEventArgs e)
        {
            base.CustomUnboundColumnData(e);
            if (!e.IsGetData || !e.Column.FieldName.StartsWith(Prefijo + Categoria)) return;
            // For example, "SKUHelper_Categoria_12" gives id 12. Columns built here always end in
            // the numeric ID, so the parse succeeds for them.
            var id = long.Parse(e.Column.FieldName.Substring((Prefijo + Categoria).Length));
            // A null SKU, or a SKU with no value for that category, gives a null cell.
            e.Value = _selector(e.ListSourceRowIndex)?.ValoresCategoria.FirstOrDefault(v => v.IDCategoria == id)?.Valor;
        }
    }
}
