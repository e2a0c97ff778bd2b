/*
 * Describes the product import file and builds an ImportProductoSelectionData for each line.
 * GetFields puts the product code first, then the data fields from the overridable Datos, then
 * quality, cost and six list prices. It ends with a code column and a value column for each
 * category, and CreateRow reads the same names back. The two price subclasses shorten Datos and
 * pass no categories, so their lines carry codes and prices plus, for SKUs, the size.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities.Utils.DataImportFormatTypes
{
    /// <summary>Product import lines: product, SKU (size, quality), its data, cost, six list prices and category values.</summary>
    public partial class ProductoDataImportFormatType : DataImportFormatType
    {
        /// <summary>
        /// GroupBy keeps groups in order of first appearance, so the first category in the list
        /// wins, and a null list becomes empty. For example, "Color Base" and "ColorBase" both give
        /// ColorBase, and only the earlier one gets columns.
        /// </summary>
        protected readonly List<CategoriaProducto> Categorias;
        // Categories are read by column name: of several with the same name only the first has columns.
        public ProductoDataImportFormatType(List<CategoriaProducto> categorias)
            { Categorias = (categorias ?? new List<CategoriaProducto>()).GroupBy(x => x.NombreWithoutSpaces).Select(g => g.First()).ToList(); }

        /// <summary>
        /// The fields placed between the product code and the quality code; subclasses override
        /// this to offer fewer. IndicadorSaldo is the column name and EsSaldo its target, and
        /// CodigoTalle targets the SKU's size code.
        /// </summary>
        protected virtual IEnumerable<DataImportFormatField> Datos() => new[]
        {
            new DataImportFormatField("Descripcion", "Descripcion", false),
            new DataImportFormatField("CodigoUnidadGestion", "CodigoUnidadGestion", false),
            new DataImportFormatField("CodigoProveedor", "CodigoProveedor", false),
            new DataImportFormatField("CodigoTemporada", "CodigoTemporada", false),
            new DataImportFormatField("Temporalidad", "Temporalidad", false),
            new DataImportFormatField("IndicadorSaldo", "EsSaldo", false),
            new DataImportFormatField("CodigoTalle", "SkuEmpresa.TalleCod", false),
        };

        /// <summary>
        /// For a category whose NombreWithoutSpaces is ColorBase and whose ID is 7, adds
        /// ColorBase_Codigo bound to UNBOUND_CAT_COD_7 and ColorBase_Valor bound to
        /// UNBOUND_CAT_VAL_7. Only CodigoProducto is built with true.
        /// </summary>
        public override List<DataImportFormatField> GetFields()
        {
            var campos = new List<DataImportFormatField> { new DataImportFormatField("CodigoProducto", "SkuEmpresa.ProductoCodigo", true) };
            campos.AddRange(Datos());
            campos.Add(new DataImportFormatField("CodigoCalidad", "SkuEmpresa.CalidadCod", false));
            campos.Add(new DataImportFormatField("Costo", "Costo", false));
            campos.AddRange(Enumerable.Range(1, 6).Select(i => new DataImportFormatField("PrecioLista" + i, "PrecioLista" + i, false)));
            foreach (var c in Categorias)
            {
                campos.Add(new DataImportFormatField(c.NombreWithoutSpaces + "_Codigo", "UNBOUND_CAT_COD_" + c.ID, false));
                campos.Add(new DataImportFormatField(c.NombreWithoutSpaces + "_Valor", "UNBOUND_CAT_VAL_" + c.ID, false));
            }
            return campos;
        }

        public override EntitySelectionData CreateRow(IDictionary<string, string> v)
        {
            var r = new ImportProductoSelectionData
            {
                Descripcion = Texto(v, "Descripcion"),
                CodigoUnidadGestion = Texto(v, "CodigoUnidadGestion"),
                CodigoProveedor = Texto(v, "CodigoProveedor"),
                CodigoTemporada = Texto(v, "CodigoTemporada"),
                Temporalidad = Texto(v, "Temporalidad"),
                Costo = Decimal(v, "Costo"),
                PrecioLista1 = Decimal(v, "PrecioLista1"), PrecioLista2 = Decimal(v, "PrecioLista2"), PrecioLista3 = Decimal(v, "PrecioLista3"),
                PrecioLista4 = Decimal(v, "PrecioLista4"), PrecioLista5 = Decimal(v, "PrecioLista5"), PrecioLista6 = Decimal(v, "PrecioLista6"),
            };
            // EsSaldo is set only when the column has text. S, SI, 1, TRUE or X, in any case, give
            // true; any other text gives false; no text leaves the default.
            var saldo = Texto(v, "IndicadorSaldo");
            if (saldo != null) r.EsSaldo = new[] { "S", "SI", "1", "TRUE", "X" }.Contains(saldo.ToUpperInvariant());
            // Product, quality and size codes go to the row's SkuEmpresa, not the row itself,
            // matching the SkuEmpresa targets in GetFields.
            r.SkuEmpresa.ProductoCodigo = Texto(v, "CodigoProducto");
            r.SkuEmpresa.CalidadCod = Texto(v, "CodigoCalidad");
            r.SkuEmpresa.TalleCod = Texto(v, "CodigoTalle");
            foreach (var c in Categorias)
            {
                string cod = Texto(v, c.NombreWithoutSpaces + "_Codigo"), val = Texto(v, c.NombreWithoutSpaces + "_Valor");
                // A category is skipped when both of its columns are empty. When only one is given
                // it fills both, so a lone code R sets both Codigo and Valor to R.
                if (cod == null && val == null) continue;
                var t = r.SkuEmpresa.GetValorCategoria(c.ID, true);
                t.Codigo = cod ?? val;
                t.Valor = val ?? cod;
            }
            return r;
        }
    }

    /// <summary>Price lines of a product (all its SKUs, or those of one quality).</summary>
    public partial class PreciosProductosDataImportFormatType : ProductoDataImportFormatType
    {
        /// <summary>
        /// Passes null to the base, so Categorias is empty and no category columns are offered.
        /// With Datos empty, the fields are product code, quality, cost and the six prices.
        /// </summary>
        public PreciosProductosDataImportFormatType(List<CategoriaProducto> categorias) : base(null) { }
        protected override IEnumerable<DataImportFormatField> Datos() => new DataImportFormatField[0];
    }

    /// <summary>Price lines of one SKU: product, size and quality.</summary>
    public partial class PreciosSKUsDataImportFormatType : ProductoDataImportFormatType
    {
        /// <summary>
        /// Has no category columns either. Its only data field is the size code, so a line names
        /// product, size and quality.
        /// </summary>
        public PreciosSKUsDataImportFormatType(List<CategoriaProducto> categorias) : base(null) { }
        protected override IEnumerable<DataImportFormatField> Datos() => new[] { new DataImportFormatField("CodigoTalle", "SkuEmpresa.TalleCod", false) };
    }
}
