/*
 * Label for the management-unit entity, looked up under its own name.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        public static string Entity_UnidadGestion => ResourceManager.GetString(nameof(Entity_UnidadGestion));
    }
}
