/*
 * Returns a SKU row's first value tuple for a category. With crear, a missing one is added holding
 * only IDCategoria; otherwise null comes back.
 */
using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    public partial class SKUEmpresaSelectionData
    {
        public TuplaCategoriaValor GetValorCategoria(long idCategoria, bool crear)
        {
            var v = ValoresCategoria.FirstOrDefault(x => x.IDCategoria == idCategoria);
            if (v == null && crear) ValoresCategoria.Add(v = new TuplaCategoriaValor { IDCategoria = idCategoria });
            return v;
        }
    }
}
