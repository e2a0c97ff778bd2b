using System.Collections.Generic;

namespace IPoint.Entities
{
    public partial class SKUEmpresaSelectionData
    {
        // Category values of the SKU and of its product, loaded when a search includes categories.
        public List<TuplaCategoriaValor> ValoresSKUTupla { get; set; } = new List<TuplaCategoriaValor>();
        public List<TuplaCategoriaValor> ValoresProdcutoTupla { get; set; } = new List<TuplaCategoriaValor>();
    }
}
