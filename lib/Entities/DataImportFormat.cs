/*
 * Defines what a delimited data file can be imported into and the saved format that lists, in
 * order, which field each column holds. GetImportData turns the saved type into a
 * DataImportFormatType, which supplies the available fields and turns a line into a row. Product,
 * price and daily plan types receive the category list; the others take none. ToString returns
 * Name, so a format shows by its name in lists.
 */
using System.Collections.Generic;
using IPoint.Commons.Utils;
using IPoint.Entities.Utils.DataImportFormatTypes;

namespace IPoint.Commons.Utils
{
    /// <summary>What a data file imports into.</summary>
    public enum DataImportType
    {
        Productos = 1, PreciosProductos = 2, PreciosSKUs = 3, INVENTARIO = 4, PlanDiario = 5, PlanEmpleados = 6,
        ProductoPropiedad = 7, PropiedadesProductos = 8, StockMinimoProducto = 9, StockMinimoSKU = 10,
        CategoriasXWeb = 11, CategoriasWebSKU = 12, IMPORTACION_CVS_VALES = 13
    }
}

namespace IPoint.Entities
{
    /// <summary>A user-defined layout of a delimited data file: which field each column holds.</summary>
    public partial class DataImportFormat : EntityBase
    {
        string _name, _fields, _fieldSeparator;
        DataImportType _type;
        public string Name { get => _name; set => Set(ref _name, value); }
        public DataImportType Type { get => _type; set => Set(ref _type, value); }
        /// <summary>The field names of the columns, in order, separated by commas.</summary>
        public string Fields { get => _fields; set => Set(ref _fields, value); }
        public string FieldSeparator { get => _fieldSeparator; set => Set(ref _fieldSeparator, value); }

        /// <summary>The fields that the format's type offers and how a line becomes a row.</summary>
        public DataImportFormatType GetImportData(List<CategoriaProducto> categorias)
        {
            // Builds a new instance on each call, and ProductoPropiedad and PropiedadesProductos
            // share one format type. Any other value reaches the NotSupportedException. This
            // includes the default 0 and an int cast to DataImportType that matches no member.
            switch (Type)
            {
                case DataImportType.Productos: return new ProductoDataImportFormatType(categorias);
                case DataImportType.PreciosProductos: return new PreciosProductosDataImportFormatType(categorias);
                case DataImportType.PreciosSKUs: return new PreciosSKUsDataImportFormatType(categorias);
                case DataImportType.PlanDiario: return new PlanDiarioDataImportFormat(categorias);
                case DataImportType.PlanEmpleados: return new LimitesEmpleadosDataImportFormat();
                case DataImportType.INVENTARIO: return new InventarioDataImportFormat();
                case DataImportType.ProductoPropiedad:
                case DataImportType.PropiedadesProductos: return new PropiedadesDataImportFormat();
                case DataImportType.IMPORTACION_CVS_VALES: return new ValesDataImportFormat();
                case DataImportType.StockMinimoProducto: return new StockMinimoProductoImportType();
                case DataImportType.StockMinimoSKU: return new StockMinimoSKUImportType();
                case DataImportType.CategoriasXWeb: return new CategoriasWebProductoImportType();
                case DataImportType.CategoriasWebSKU: return new CategoriasWebSKUImportType();
            }
            throw new System.NotSupportedException("No hay definición de importación para el tipo " + Type);
        }

        public override string ToString() => Name;
    }
}
