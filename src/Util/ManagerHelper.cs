/*
 * Maps structure entities to their Entidad kind and their parent, and gathers the functions that
 * security permissions grant at an entity. GetFunciones climbs from the given entity through
 * ParentEstructura until GrupoComercial yields null, collecting the role functions of each
 * matching permission at every level.
 */
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;


namespace BeldeVik.Util
{
    public class ManagerHelper
    {
        public static Entidad EstructuraToEntidad(ISTEntity e)
        {
            if (e is GrupoComercial)
                return Entidad.GrupoComercial;
            if (e is Empresa)
                return Entidad.Empresa;
            if (e is Sucursal)
                return Entidad.Sucursal;
            if (e is POS)
                return Entidad.POS;
            if (e is Deposito)
                return Entidad.Deposito;
            // Any other type, or null, fails every is-check and ends here.
            throw new ErrorDeProgramacionException("No hay un valor correspondiente a la IEntity en el enum Entidad.");
        }

        public static ISTEntity ParentEstructura(ISTEntity e)
        {
            if (e is GrupoComercial)
                return null;
            if (e is Empresa)
                return (e as Empresa).GrupoComercial;
            if (e is Sucursal)
                return (e as Sucursal).Empresa;
            if (e is POS)
                return (e as POS).Sucursal;
            if (e is Deposito)
                return (e as Deposito).Sucursal;
            throw new ErrorDeProgramacionException("No hay un valor correspondiente a la IEntity en el enum Entidad.");
        }

        public static List<Funcion> GetFunciones(List<PermisoSeguridad> permisos, ISTEntity e)
        {
            // The HashSet drops functions granted at several levels or by several roles, so the
            // result has no duplicates and no set order.
            HashSet<Funcion> funciones = new HashSet<Funcion>();
            //repetir hasta llegar al grupo comercial
            for (; e != null; e = ParentEstructura(e))
            {
                Entidad entidad = EstructuraToEntidad(e);
                // Matching on both kind and ID keeps a permission for Sucursal 5 from applying to
                // Empresa 5.
                List<PermisoSeguridad> listaPermsEntidad = permisos.Where(v => v.Entidad == entidad && v.IDEntidad == e.ID).ToList();
                listaPermsEntidad.ForEach(p => p.Rol.Funciones.ToList().ForEach(f => funciones.Add(f)));
            }
            return funciones.ToList();
        }
    }
}
