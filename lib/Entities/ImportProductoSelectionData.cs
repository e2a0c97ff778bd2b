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
