/*
 * Label for a value field, read from resources by its name.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        public static string Property_Valor => ResourceManager.GetString(nameof(Property_Valor));
    }
}
