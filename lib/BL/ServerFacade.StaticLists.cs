/*
 * Returns the reference lists the main window loads once at start: units, qualities, field
 * settings and address places, sorted by name where a sort applies. It also marks a notification
 * as read for the calling user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    // The lists the main window loads once at start (PrincipalBase statics).
    public partial class ServerFacade
    {
        /// <summary>Every management unit (Item1) and the enabled ones (Item2), by name.</summary>
        public Tuple<List<UnidadGestion>, List<UnidadGestion>> GetAllUnidadGestionYHabilitadas(QueryHelper qh = null)
        {
            // One read serves both lists; Item2 holds a subset of the same objects.
            var all = GetAllEmptyObject<UnidadGestion>(qh).OrderBy(x => x.Nombre).ToList();
            return Tuple.Create(all, all.Where(x => x.Habilitado).ToList());
        }

        public List<Calidad> GetAllCalidadesHabilitadas(QueryHelper qh = null)
            => Filter<Calidad>(qh, false, "\"Habilitado\"").OrderBy(x => x.Nombre).ToList();

        public List<ConfiguracionCampoDato> GetConfiguracionCamposDato(QueryHelper qh = null) => GetAllEmptyObject<ConfiguracionCampoDato>(qh);

        public List<Ciudad> GetAllDireccionesCiudades(QueryHelper qh = null) => GetAllEmptyObject<Ciudad>(qh).OrderBy(x => x.Nombre).ToList();

        public List<Localidad> GetAllDireccionesLocalidades(QueryHelper qh = null) => GetAllEmptyObject<Localidad>(qh).OrderBy(x => x.Nombre).ToList();

        public List<Pais> GetAllDireccionesPaises(QueryHelper qh = null) => GetAllEmptyObject<Pais>(qh).OrderBy(x => x.Nombre).ToList();

        /// <summary>
        /// The IDUsuario condition means another user's notification stays unchanged. An unknown ID
        /// updates no row and raises no error.
        /// </summary>
        public void MarcarNotificacionLeida(long idNotificacion)
            => Run(null, q => Store.Execute(q, "UPDATE \"Notificacion\" SET \"Leida\" = true WHERE \"IDNotificacion\" = @p0 AND \"IDUsuario\" = @p1", idNotificacion, CallerUser.ID));
    }
}
