using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>Every branch, by code.</summary>
        public List<SucursalSelectionData> GetSucursalesByFilters() => GetSucursalesByFilters(null, null, null, false);

        /// <summary>Every management unit with its structures, their categories with values and their chosen values.</summary>
        public List<UnidadGestion> GetAllEstructurasDeUnidadGestionConValores(QueryHelper qh = null)
            => GetAllEmptyObject<UnidadGestion>(qh, false, x => x.EstructurasUnidadesGestion[0].Categoria.Valores,
                x => x.EstructurasUnidadesGestion[0].Valores, x => x.EstructurasUnidadesGestion[0].ValorDefecto).OrderBy(x => x.Nombre).ToList();
    }
}
