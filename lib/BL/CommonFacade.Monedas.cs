using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>Currencies whose code and name contain the given texts.</summary>
        public List<MonedaSelectionData> GetMonedasByFilters(string codigo, string nombre, QueryHelper qh = null)
            => Filter<Moneda>(qh, false, "coalesce(\"Codigo\", '') ILIKE @p0 AND coalesce(\"Nombre\", '') ILIKE @p1",
                    "%" + (codigo ?? "").Trim() + "%", "%" + (nombre ?? "").Trim() + "%")
                .OrderBy(m => m.Codigo)
                .Select(m => new MonedaSelectionData { ID = m.ID, Codigo = m.Codigo, Nombre = m.Nombre, Simbolo = m.Simbolo })
                .ToList();
    }
}
