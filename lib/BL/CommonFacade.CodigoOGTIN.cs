using System.Linq;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The session company's product (any company's without one) with this code, else the one whose SKU carries it as bar code (GTIN); only active ones when asked.</summary>
        public ProductoEmpresa GetProductoEmpresaByCoditoInternoOrGTIN(string codigo, bool check_activo, QueryHelper qh)
        {
            if (string.IsNullOrWhiteSpace(codigo)) return null;
            const string empresa = " AND (@p1::bigint IS NULL OR \"IDEmpresa\" = @p1) AND (NOT @p2 OR \"Activo\")";
            return Filter<ProductoEmpresa>(qh, true, "\"IDProducto\" IN (SELECT \"IDProducto\" FROM \"Producto\" WHERE upper(\"Codigo\") = upper(@p0))" + empresa,
                       codigo.Trim(), EmpresaSesion, check_activo).FirstOrDefault()
                ?? Filter<ProductoEmpresa>(qh, true, "\"IDProductoEmpresa\" IN (SELECT se.\"IDProductoEmpresa\" FROM \"SKUEmpresa\" se JOIN \"CodigoBarra\" cb " +
                       "ON cb.\"IDSKUEmpresa\" = se.\"IDSKUEmpresa\" WHERE cb.\"CodigoBarras\" = @p0)" + empresa, codigo.Trim(), EmpresaSesion, check_activo).FirstOrDefault();
        }
    }
}
