/*
 * Turns minimum stock import rows into selection data, keyed either by product internal code or by
 * SKU bar code, each with a branch code and a minimum. Each key has its own pair of format type
 * and row class. GetFields marks all three columns required, and CreateRow reads them back by the
 * first field names. StockMinimoItem and StockMinimoDictionaries hold minimums indexed by keys
 * that combine the same codes a row carries.
 */
using System.Collections.Generic;
using IPoint.Commons.Utils;

namespace IPoint.Entities.Utils.DataImportFormatTypes
{
    /// <summary>Minimum stock by product: internal (product) code, branch code, minimum.</summary>
    public partial class StockMinimoProductoImportType : DataImportFormatType
    {
        public override List<DataImportFormatField> GetFields() => new List<DataImportFormatField>
        {
            new DataImportFormatField("CodigoInterno", "CodigoInterno", true),
            new DataImportFormatField("CodigoSucursal", "CodigoSucursal", true),
            new DataImportFormatField("StockMinimo", "StockMinimo", true),
        };

        /// <summary>
        /// The minimum is read as a decimal and converted to double. When Decimal returns no value,
        /// reading .Value throws, so an empty minimum stops the row instead of becoming zero.
        /// </summary>
        public override EntitySelectionData CreateRow(IDictionary<string, string> v) => new ImportProductoStockMinimoSelectionData
        { CodigoInterno = Texto(v, "CodigoInterno"), CodigoSucursal = Texto(v, "CodigoSucursal"), StockMinimo = (double)Decimal(v, "StockMinimo").Value };
    }

    /// <summary>Minimum stock by SKU: bar code, branch code, minimum.</summary>
    public partial class StockMinimoSKUImportType : DataImportFormatType
    {
        public override List<DataImportFormatField> GetFields() => new List<DataImportFormatField>
        {
            new DataImportFormatField("CodigoBarras", "CodigoBarras", true),
            new DataImportFormatField("CodigoSucursal", "CodigoSucursal", true),
            new DataImportFormatField("StockMinimo", "StockMinimo", true),
        };

        /// <summary>
        /// Same conversion as the product format; only the key column differs, bar code instead of
        /// internal code.
        /// </summary>
        public override EntitySelectionData CreateRow(IDictionary<string, string> v) => new ImportSKUStockMinimoEntitySelectionData
        { CodigoBarras = Texto(v, "CodigoBarras"), CodigoSucursal = Texto(v, "CodigoSucursal"), StockMinimo = (double)Decimal(v, "StockMinimo").Value };
    }

    /// <summary>The (unsaved) format of a minimum stock import by product, as the preview lays it out.</summary>
    public partial class StockMinimoProductoDataImportFormat : DataImportFormat
    {
        public StockMinimoProductoDataImportFormat(List<CategoriaProducto> categorias) { Type = DataImportType.StockMinimoProducto; }
    }

    public partial class StockMinimoSKUDataImportFormat : DataImportFormat
    {
        public StockMinimoSKUDataImportFormat(List<CategoriaProducto> categorias) { Type = DataImportType.StockMinimoSKU; }
    }
}

namespace IPoint.Entities
{
    public partial class ImportProductoStockMinimoSelectionData : EntitySelectionData
    {
        public string CodigoInterno { get; set; }
        public string CodigoSucursal { get; set; }
        public double StockMinimo { get; set; }
    }

    public partial class ImportSKUStockMinimoEntitySelectionData : EntitySelectionData
    {
        public string CodigoBarras { get; set; }
        public string CodigoSucursal { get; set; }
        public double StockMinimo { get; set; }
    }

    /// <summary>The minimum stock of one SKU at one branch, with its product's code and its bar codes.</summary>
    public partial class StockMinimoItem
    {
        public long IDSKUSucursal { get; set; }
        public string CodigoInterno { get; set; }
        public string SucursalCodigo { get; set; }
        /// <summary>
        /// One SKU can carry several bar codes, so one item may sit under several "bar code_branch
        /// code" keys.
        /// </summary>
        public List<string> CodigoBarras { get; set; }
        /// <summary>
        /// Nullable, so an item with no minimum stays distinct from one whose minimum is 0.
        /// </summary>
        public double? StockMinimo { get; set; }
    }

    /// <summary>Minimum stock items keyed "product code_branch code" and "bar code_branch code".</summary>
    public partial class StockMinimoDictionaries
    {
        /// <summary>
        /// Values are lists because each item is one SKU at one branch: a product with three SKUs
        /// at branch 01 gives three items under one product key. Both dictionaries start empty
        /// rather than null.
        /// </summary>
        public Dictionary<string, List<StockMinimoItem>> DiccionarioPorProducto { get; set; } = new Dictionary<string, List<StockMinimoItem>>();
        public Dictionary<string, List<StockMinimoItem>> DiccionarioPorSKU { get; set; } = new Dictionary<string, List<StockMinimoItem>>();
    }
}
