using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The grid layouts of a screen that the user may use: the public ones and the user's own.</summary>
        public List<CasoUsoGridView> GetCasoUsoGridViews(string caso, long? idUsuario, QueryHelper qh = null)
            => Filter<CasoUsoGridView>(qh, false, "\"Caso\" = @p0 AND (\"Publica\" OR \"IDUsuario\" = @p1)", caso, idUsuario ?? 0).OrderBy(x => x.Nombre).ToList();

        public void SaveCasoUsoGridView(CasoUsoGridView e) => SaveObject(e);
        public void DeleteCasoUsoGridView(CasoUsoGridView e) => DeleteObject(e);
    }
}
