using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>Accounts whose code contains the given text.</summary>
        public List<CuentaContableSelectionData> GetCuentasContablesByFilter(string codigo, QueryHelper qh = null)
            => Filter<CuentaContable>(qh, false, "coalesce(\"Codigo\", '') ILIKE @p0", "%" + (codigo ?? "").Trim() + "%")
                .OrderBy(c => c.Codigo)
                .Select(c => new CuentaContableSelectionData
                {
                    ID = c.ID, Codigo = c.Codigo, Nombre = c.Nombre, Descripcion = c.Descripcion, IDEmpresa = c.IDEmpresa
                }).ToList();
    }
}
