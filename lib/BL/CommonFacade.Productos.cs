using System.Collections.Generic;
using System.Linq;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>Defects whose description contains the text (all for an empty one), with their type.</summary>
        public List<FallaMercaderiaSelectionData> GetFallasByFilters(string falla)
            => GetAllObject<FallaMercaderia>()
                .Where(x => string.IsNullOrWhiteSpace(falla) || (x.Falla ?? "").ToUpper().Contains(falla.Trim().ToUpper()))
                .OrderBy(x => x.Falla)
                .Select(x => new FallaMercaderiaSelectionData { ID = x.ID, Codigo = x.Codigo, Falla = x.Falla, Tipo = x.TipoFalla?.Nombre }).ToList();

        /// <summary>Size sets whose name and code contain the texts (an empty text matches all), with their sizes.</summary>
        public List<TalleriaSelectionData> GetTalleriasByFilters(string nombre, string codigo)
            => GetAllObject<TalleriaProducto>()
                .Where(x => Contiene(x.Nombre, nombre) && Contiene(x.Codigo, codigo))
                .OrderBy(x => x.Nombre)
                .Select(x => new TalleriaSelectionData { ID = x.ID, Codigo = x.Codigo, Nombre = x.Nombre, Talles = x.Talles.OrderBy(t => t.Orden).ToList() }).ToList();

        static bool Contiene(string texto, string filtro)
            => string.IsNullOrWhiteSpace(filtro) || (texto ?? "").ToUpper().Contains(filtro.Trim().ToUpper());
    }
}
