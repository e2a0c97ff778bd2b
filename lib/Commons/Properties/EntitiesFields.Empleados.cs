/*
 * Labels for the user field and the security permission entity, looked up by member name.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        public static string Property_Usuario => ResourceManager.GetString(nameof(Property_Usuario));
        public static string Entity_PermisoSeguridad => ResourceManager.GetString(nameof(Entity_PermisoSeguridad));
    }
}
