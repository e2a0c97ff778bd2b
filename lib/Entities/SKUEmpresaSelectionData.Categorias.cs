using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    public partial class SKUEmpresaSelectionData
    {
        /// <summary>The product's category values, as far as the search loaded them.</summary>
        public List<TuplaCategoriaValor> ValoresCategoria { get; } = new List<TuplaCategoriaValor>();

        public TuplaCategoriaValor GetValorCategoria(long idCategoria, bool crear)
        {
            var v = ValoresCategoria.FirstOrDefault(x => x.IDCategoria == idCategoria);
            if (v == null && crear) ValoresCategoria.Add(v = new TuplaCategoriaValor { IDCategoria = idCategoria });
            return v;
        }
    }
}
