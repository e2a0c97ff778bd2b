using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    /// <summary>A category value of an imported product line: the category and the value's code and text.</summary>
    public partial class TuplaCategoriaValor
    {
        public long IDCategoria { get; set; }
        public string Codigo { get; set; }
        public string Valor { get; set; }
    }

    /// <summary>What a product import line says of the product and its company SKU.</summary>
    public partial class SKUEmpresaImportData
    {
        public List<TuplaCategoriaValor> ValoresCategoria { get; } = new List<TuplaCategoriaValor>();

        /// <summary>The line's value of the category; with crear, an empty one is added when missing.</summary>
        public TuplaCategoriaValor GetValorCategoria(long idCategoria, bool crear)
        {
            var v = ValoresCategoria.FirstOrDefault(x => x.IDCategoria == idCategoria);
            if (v == null && crear) ValoresCategoria.Add(v = new TuplaCategoriaValor { IDCategoria = idCategoria });
            return v;
        }
    }

    /// <summary>A line of a product import file.</summary>
    public partial class ImportProductoSelectionData : EntitySelectionData
    {
        public SKUEmpresaImportData SkuEmpresa { get; } = new SKUEmpresaImportData();
    }
}

namespace IPoint.Entities
{
    public partial class SKUEmpresaImportData
    {
        public string ProductoCodigo { get; set; }
        public string CalidadCod { get; set; }
        public string TalleCod { get; set; }
    }

    public partial class ImportProductoSelectionData
    {
        public string Descripcion { get; set; }
        public string CodigoUnidadGestion { get; set; }
        public string CodigoProveedor { get; set; }
        public string CodigoTemporada { get; set; }
        /// <summary>A TemporalidadProducto as its number.</summary>
        public string Temporalidad { get; set; }
        public bool? EsSaldo { get; set; }
        public decimal? Costo { get; set; }
        public decimal? PrecioLista1 { get; set; }
        public decimal? PrecioLista2 { get; set; }
        public decimal? PrecioLista3 { get; set; }
        public decimal? PrecioLista4 { get; set; }
        public decimal? PrecioLista5 { get; set; }
        public decimal? PrecioLista6 { get; set; }
        public decimal?[] Precios => new[] { PrecioLista1, PrecioLista2, PrecioLista3, PrecioLista4, PrecioLista5, PrecioLista6 };
    }

    public partial class Talle
    {
        string _valor1, _valor2;
        public string Valor1 { get => _valor1; set => Set(ref _valor1, value); }
        public string Valor2 { get => _valor2; set => Set(ref _valor2, value); }
    }
}
