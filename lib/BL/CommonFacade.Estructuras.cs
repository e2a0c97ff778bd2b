using System.Collections.Generic;
using System.Linq;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>
        /// The structures a product of the unit carries, read from the loaded unit trees: the unit's own,
        /// then those of its ancestors for the categories it does not define itself.
        /// </summary>
        public static List<EstructuraUnidadGestion> GetAllEstructurasDeUnidadGestion(EntityID<UnidadGestion> unidad, List<UnidadGestion> unidades)
        {
            var ret = new List<EstructuraUnidadGestion>();
            var camino = Camino(unidades, unidad.ID) ?? new List<UnidadGestion>();
            // A flat list holds no sub-units: climb by the parent's key.
            for (List<UnidadGestion> padre; camino.Count > 0 && camino[0].GetFK("IDUnidadGestionPadre") is long p && (padre = Camino(unidades, p)) != null;)
                camino.InsertRange(0, padre);
            for (int i = camino.Count - 1; i >= 0; i--)
                foreach (var e in camino[i].EstructurasUnidadesGestion)
                    if (!ret.Any(x => Equals(x.Categoria, e.Categoria))) ret.Add(e);
            return ret;
        }

        /// <summary>The structures whose category makes the unit's SKUs, in display order.</summary>
        public static List<EstructuraUnidadGestion> GetAllEstructurasUnidadGestionForSKU(EntityID<UnidadGestion> unidad, List<UnidadGestion> unidades)
            => GetAllEstructurasDeUnidadGestion(unidad, unidades).Where(x => x.DefineSKU).OrderBy(x => x.OrdenDespliegue).ToList();

        // The units from a root down to the one with this key, or null.
        static List<UnidadGestion> Camino(IEnumerable<UnidadGestion> unidades, long id)
        {
            foreach (var u in unidades ?? new List<UnidadGestion>())
            {
                if (u.ID == id) return new List<UnidadGestion> { u };
                var sub = Camino(u.SubUnidadesGestion, id);
                if (sub != null) { sub.Insert(0, u); return sub; }
            }
            return null;
        }
    }
}
