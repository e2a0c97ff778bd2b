/*
 * Labels for a from-date, a to-date and a branch, read from resources on each access under their
 * own names.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        public static string Property_FechaDesde => ResourceManager.GetString(nameof(Property_FechaDesde));
        public static string Property_FechaHasta => ResourceManager.GetString(nameof(Property_FechaHasta));
        public static string Property_Sucursal => ResourceManager.GetString(nameof(Property_Sucursal));
    }
}
