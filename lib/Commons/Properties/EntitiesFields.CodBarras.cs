/*
 * Labels for the quality, credit card and size fields, each read from resources under a key equal
 * to its property name.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        public static string Property_Calidad => ResourceManager.GetString(nameof(Property_Calidad));
        public static string Property_TarjetaCredito => ResourceManager.GetString(nameof(Property_TarjetaCredito));
        public static string Property_Talle => ResourceManager.GetString(nameof(Property_Talle));
    }
}
