using System.Linq;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The session company's product with this code (any company's for a facade without one), or null.</summary>
        public ProductoEmpresa GetProductoEmpresaByCodigo(string codigo, bool startTracking, QueryHelper qh)
        {
            var idEmpresa = (this as IPoint.Server.BL.ServerFacade)?.Empresa?.ID;
            var pe = Filter<ProductoEmpresa>(qh, true, "\"IDProducto\" IN (SELECT \"IDProducto\" FROM \"Producto\" WHERE upper(\"Codigo\") = upper(@p0))" +
                                                        " AND (@p1::bigint IS NULL OR \"IDEmpresa\" = @p1)", codigo, idEmpresa).FirstOrDefault();
            if (startTracking) pe?.StartTracking();
            return pe;
        }
    }
}
