/*
 * Maps a stored entity to the structure level it stands for, and finds the level right above it as
 * a kind and key read from its reference columns; both switch on the runtime type.
 */
using IPoint.Commons.Interfaces;
using IPoint.Entities;

namespace IPoint.Commons.Utils
{
    /// <summary>The level of the structure (group, company, branch...) an entity stands for.</summary>
    public static partial class EntidadExtensions
    {
        public static Entidad EstructuraToEntidad(this ISTEntity e)
        {
            switch (e)
            {
                case GrupoComercial _: return Entidad.GrupoComercial;
                case Empresa _: return Entidad.Empresa;
                case Sucursal _: return Entidad.Sucursal;
                case POS _: return Entidad.POS;
                case Deposito _: return Entidad.Deposito;
            }
            // Any class other than the five matched throws here.
            throw new System.ArgumentException("No hay un valor correspondiente a la IEntity en el enum Entidad.");
        }

        /// <summary>The level above (branch for POS/depot, company, group) as (kind, key), or null at the top.</summary>
        public static (Entidad, long)? ParentEstructura(this ISTEntity e)
        {
            long? id = null;
            // Empresa keeps this starting kind, since its case sets only the key.
            Entidad tipo = Entidad.GrupoComercial;
            switch (e)
            {
                // GetFK returns a loaded reference's ID before the stored key column.
                case Empresa x: id = x.GetFK("IDGrupoComercial"); break;
                case Sucursal x: id = x.GetFK("IDEmpresa"); tipo = Entidad.Empresa; break;
                case POS x: id = x.GetFK("IDSucursal"); tipo = Entidad.Sucursal; break;
                case Deposito x: id = x.GetFK("IDSucursal"); tipo = Entidad.Sucursal; break;
            }
            // Null for a GrupoComercial or any unmatched class, and also when the parent key
            // column is unset, e.g. a POS without IDSucursal.
            return id == null ? null : ((Entidad, long)?)(tipo, id.Value);
        }
    }
}
