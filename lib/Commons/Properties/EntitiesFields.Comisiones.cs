/*
 * Labels for the seller and employee-type fields, keyed by their own property names.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        public static string Property_Vendedor => ResourceManager.GetString(nameof(Property_Vendedor));
        public static string Property_TipoEmpleado => ResourceManager.GetString(nameof(Property_TipoEmpleado));
    }
}
