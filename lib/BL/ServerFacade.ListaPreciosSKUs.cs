/*
 * Adds an overload that loads a price list through the three-argument overload, then attaches a
 * full company SKU row to each price. The SKU rows for all products behind the priced SKUs are
 * fetched in a single filter call.
 */
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>The list with all its SKU prices (as the 3-argument overload), each with its SKU row, for the price list editor.</summary>
        public ListaPrecioSelectionData GetListaPreciosWithAllSKUsLoaded(long id, bool cargarListaBase, QueryHelper qh, bool incluirCategorias)
        {
            var data = GetListaPreciosWithAllSKUsLoaded(id, cargarListaBase, qh);
            // A missing list, or one without prices, is returned as it is, which avoids an empty
            // product query.
            if (data == null || data.Precios.Count == 0) return data;
            var productos = Run(qh, q => Store.Rows(q, "SELECT DISTINCT s.\"IDProducto\" FROM \"SKUEmpresa\" se JOIN \"SKU\" s ON s.\"IDSKU\" = se.\"IDSKU\" " +
                "WHERE se.\"IDSKUEmpresa\" = ANY(@p0)", data.Precios.Keys.ToArray())).Select(r => (long)r["IDProducto"]).ToList();
            // The filter returns every SKU of those products, but only the SKUs priced in this
            // list get attached.
            foreach (var s in GetSKUsEmpresaByFilter(new ProductoFilterParam { IDsProducto = productos }, null, null, true, false, null, false, null, qh, incluirCategorias))
                if (data.Precios.TryGetValue(s.ID, out var p)) p.SKUEmpresa = s;
            return data;
        }
    }
}
