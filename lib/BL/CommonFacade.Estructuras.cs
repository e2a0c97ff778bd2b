using System.Collections.Generic;
using System.Linq;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The structures a SKU of the unit carries: the unit's own and those of its parents, taken from the loaded units.</summary>
        public static List<EstructuraUnidadGestion> GetAllEstructurasUnidadGestionForSKU(EntityID<UnidadGestion> idUnidad, List<UnidadGestion> unidades)
        {
            var res = new List<EstructuraUnidadGestion>();
            var u = unidades.FirstOrDefault(x => x.ID == idUnidad.ID);
            while (u != null && !res.Any(e => e.UnidadGestion == u))
            {
                res.AddRange(u.EstructurasUnidadesGestion);
                var padre = u.UnidadGestionPadre;
                u = padre == null ? null : unidades.FirstOrDefault(x => x.ID == padre.ID) ?? padre;
            }
            return res;
        }
    }
}
