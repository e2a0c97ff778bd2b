using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>One value per extra field of the class: the stored one of the entity, else a new empty one.</summary>
        public List<DatoXValor> GetDatosX(string entidad, long idEntidad, QueryHelper qh = null)
        {
            var campos = Filter<DatoX>(qh, false, "\"Entidad\" = @p0", entidad).OrderBy(d => d.Orden).ThenBy(d => d.Nombre).ToList();
            var valores = idEntidad == 0 ? new List<DatoXValor>()
                : Filter<DatoXValor>(qh, false, "\"IDEntidad\" = @p0 AND \"IDDatoX\" = ANY(@p1)", idEntidad, campos.Select(c => c.ID).ToArray());
            return campos.Select(c => valores.FirstOrDefault(v => v.GetFK("IDDatoX") == c.ID) ?? new DatoXValor { DatoX = c, IDEntidad = idEntidad == 0 ? (long?)null : idEntidad })
                .Select(v => { v.DatoX = campos.First(c => c.ID == v.GetFK("IDDatoX")); return v; }).ToList();
        }

        /// <summary>Stores the extra values of the entity.</summary>
        public void SaveDatosX(List<DatoXValor> valores, long idEntidad)
            => Run(null, q => Store.InTransaction(q, () => valores.ForEach(v => { v.IDEntidad = idEntidad; SaveObject(v, q); })));
    }
}
