using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The customers that are wholesale customers, whose name contains the text.</summary>
        public List<Cliente> GetClientesMayoristasByFilters(string nombre, QueryHelper qh = null)
            => Filter<Cliente>(qh, false, "(@p0::text IS NULL OR \"Nombre\" ILIKE '%' || @p0 || '%') AND \"IDCliente\" IN (SELECT \"IDClienteMayorista\" FROM \"ClienteMayorista\")",
                string.IsNullOrWhiteSpace(nombre) ? null : nombre.Trim()).OrderBy(x => x.Nombre).ToList();
    }
}
