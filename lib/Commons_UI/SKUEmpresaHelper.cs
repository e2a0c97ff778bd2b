/*
 * Builds read-only unbound grid columns for SKU data and fills them on demand. The constructor
 * creates the fixed columns and one hidden column per product category, adds them all to the grid
 * and subscribes to CustomUnboundColumnData. For each cell the grid asks for, the handler strips
 * the prefix from the column's field name, gets the row's SKU through the selector and copies the
 * matching property into the cell. The season and unit dictionaries are copies of the shared
 * PrincipalBase lists as they were at construction. Subclasses extend the handler to fill more
 * columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Properties;
using IPoint.Entities;

namespace IPoint.Commons.UI
{
    /// <summary>
    /// Adds to a grid read-only columns (named SKUHelper_...) with the SKU data of each row: product
    /// code and name, size, quality, clearance, season, supplier, internal code. The selector gives
    /// the SKU of a row of the grid's source.
    /// </summary>
    public class SKUEmpresaHelper
    {
        /// <summary>
        /// Marks the columns this helper owns. The handler ignores any column whose FieldName does
        /// not start with it, and both FieldName and Name begin with it.
        /// </summary>
        protected const string Prefijo = "SKUHelper_";
        /// <summary>
        /// Receives e.ListSourceRowIndex, the row's index in the data source rather than its
        /// visible position. It may return null, and then the cell is left unset.
        /// </summary>
        protected readonly Func<int, SKUEmpresaSelectionData> _selector;
        protected readonly GridControl Grid;
        protected readonly Dictionary<long, Temporada> _Temporadas;
        readonly Dictionary<long, UnidadGestion> _unidades;

        public SKUEmpresaHelper(GridControl grid, Func<int, SKUEmpresaSelectionData> selector)
        {
            Grid = grid;
            _selector = selector;
            // Grouping by ID before ToDictionary keeps the first item of each duplicate ID;
            // calling ToDictionary straight on the list would throw on a repeated key.
            _Temporadas = BaseWindows.PrincipalBase.AllTemporadas.GroupBy(x => x.ID).ToDictionary(g => g.Key, g => g.First());
            _unidades = BaseWindows.PrincipalBase.SKUFilterUnidadesGestionAll.GroupBy(x => x.ID).ToDictionary(g => g.Key, g => g.First());
            // Built apart from the list so it can be exposed as a property, which
            // SetColumnTalleVisibile then uses to show the column.
            TalleColumn = Column(EntitiesFields.Entity_Talle, EntitiesFields.Entity_Talle, UnboundColumnType.String);
            Columns = new List<GridColumn>
            {
                Column("ProductoCodigo", EntitiesFields.Property_CodigoProducto, UnboundColumnType.String),
                Column("Producto", EntitiesFields.Entity_Producto, UnboundColumnType.String),
                TalleColumn,
                Column(EntitiesFields.Entity_Calidad, EntitiesFields.Entity_Calidad, UnboundColumnType.String),
                Column("EsSaldo", EntitiesFields.Property_EsSaldo, UnboundColumnType.Boolean),
                Column(EntitiesFields.Entity_Temporada, EntitiesFields.Entity_Temporada, UnboundColumnType.String),
                Column(EntitiesFields.Entity_Proveedor, EntitiesFields.Entity_Proveedor, UnboundColumnType.String),
                Column("CodigoInterno", EntitiesFields.Property_CodigoInterno, UnboundColumnType.String)
            };
            // One hidden column per category (SKUHelper_<name without spaces>, Tag = its ID) for the screens that show them.
            foreach (var c in BaseWindows.PrincipalBase.AllCategoriasProducto)
                if (!Columns.Any(x => x.FieldName == Prefijo + c.NombreWithoutSpaces))
                {
                    // Column adds the prefix to the field, so the FieldName matches the one tested
                    // above. The Tag keeps the category's ID.
                    var col = Column(c.NombreWithoutSpaces, c.Nombre, UnboundColumnType.String);
                    col.Tag = c.ID;
                    col.Visible = false;
                    Columns.Add(col);
                }
            // Added only after the list is complete; the handler below is attached for the grid's
            // lifetime, so the grid keeps this helper alive.
            Columns.ForEach(grid.Columns.Add);
            grid.CustomUnboundColumnData += (s, e) => CustomUnboundColumnData(e);
        }

        /// <summary>
        /// FieldName keeps the field text as given, while Name drops its spaces. AllowEditing False
        /// makes every column built here read-only.
        /// </summary>
        GridColumn Column(string field, string header, UnboundColumnType type) =>
            new GridColumn { FieldName = Prefijo + field, Name = Prefijo + field.Replace(" ", ""), Header = header, UnboundType = type, AllowEditing = DevExpress.Utils.DefaultBoolean.False };

        /// <summary>The columns the helper added.</summary>
        public List<GridColumn> Columns { get; }
        public GridColumn TalleColumn { get; }

        /// <summary>
        /// Returns null when the ID is null or is not in the dictionary built at construction.
        /// </summary>
        protected string GetUnidadGestionNombre(long? id) => id.HasValue && _unidades.TryGetValue(id.Value, out var u) ? u.Nombre : null;

        protected virtual void CustomUnboundColumnData(GridColumnDataEventArgs e)
        {
            // Only get requests are served. Set requests are ignored, which matches the read-only
            // columns.
            if (!e.IsGetData || !e.Column.FieldName.StartsWith(Prefijo)) return;
            SKUEmpresaSelectionData sku = _selector(e.ListSourceRowIndex);
            if (sku == null) return;
            // For example, FieldName "SKUHelper_EsSaldo" gives f = "EsSaldo", and the cell gets
            // sku.EsSaldo. A suffix that matches no branch leaves e.Value unchanged.
            string f = e.Column.FieldName.Substring(Prefijo.Length);
            if (f == "ProductoCodigo") e.Value = sku.ProductoCodigo;
            else if (f == "Producto") e.Value = sku.Producto;
            else if (f == EntitiesFields.Entity_Talle) e.Value = sku.Talle?.Nombre;
            else if (f == EntitiesFields.Entity_Calidad) e.Value = sku.Calidad;
            else if (f == "EsSaldo") e.Value = sku.EsSaldo;
            else if (f == EntitiesFields.Entity_Temporada) e.Value = sku.TemporadaNombre;
            else if (f == EntitiesFields.Entity_Proveedor) e.Value = sku.Proveedor;
            else if (f == "CodigoInterno") e.Value = sku.CodigoInterno;
        }
    }
}
