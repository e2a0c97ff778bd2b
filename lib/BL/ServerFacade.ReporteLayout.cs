using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>
        /// The report layouts whose name contains the text, of the type given, by name. The program
        /// ships no built-in layouts, so with or without soloDB these are the stored ones.
        /// </summary>
        public List<IReporteLayout> GetAllReprteLayout(string nombre, TipoReporte? tipo, bool soloDB, QueryHelper qh = null)
            => Filter<ReporteLayout>(qh, false, "(@p0::text IS NULL OR \"Nombre\" ILIKE '%' || @p0 || '%') AND (@p1::integer IS NULL OR \"TipoReporte\" = @p1)",
                    string.IsNullOrWhiteSpace(nombre) ? null : nombre.Trim(), tipo.HasValue ? (object)(int)tipo.Value : null)
                .OrderBy(x => x.Nombre).Cast<IReporteLayout>().ToList();

        public void SaveReporteLayout(ReporteLayout e) => SaveObject(e);
        public void DeleteReporteLayout(ReporteLayout e) => DeleteObject(e);
    }
}
