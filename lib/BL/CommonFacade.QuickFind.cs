using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>Up to max company products (the session company's, else all) whose code or name contains the text, in the given management units (null = all), by code.</summary>
        public Task<List<ProductoEmpresa>> QuickFindProductos(string searchText, List<UnidadGestion> unidadesGestion, int max, QueryHelper qh)
        {
            long? idEmpresa = EmpresaSesion;
            long[] ugs = unidadesGestion?.Select(x => x.ID).ToArray();
            return Task.Run(() => Filter<ProductoEmpresa>(qh, true,
                "(@p1::bigint IS NULL OR \"IDEmpresa\" = @p1) AND \"IDProducto\" IN (SELECT \"IDProducto\" FROM \"Producto\" WHERE " +
                "(\"Codigo\" ILIKE @p0 OR \"Nombre\" ILIKE @p0) AND (@p2::bigint[] IS NULL OR \"IDUnidadGestion\" = ANY(@p2)))",
                "%" + (searchText ?? "").Trim() + "%", idEmpresa, ugs)
                .OrderBy(x => x.Producto?.CodigoInterno).Take(max).ToList());
        }
    }
}
