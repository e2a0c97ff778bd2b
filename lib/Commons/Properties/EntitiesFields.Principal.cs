/*
 * Label for the branch entity, looked up by its member name.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        public static string Entity_Sucursal => ResourceManager.GetString(nameof(Entity_Sucursal));
    }
}
