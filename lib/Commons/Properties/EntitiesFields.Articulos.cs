/*
 * Localized display names for product-related entities and properties. Each is looked up in the
 * EntitiesFields resources by its own member name through nameof, so a property and its resource
 * key must stay identical.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        /// <summary>
        /// The resource is read on every access, so the text follows the current UI culture. If the
        /// key is missing, GetString returns null rather than throwing.
        /// </summary>
        public static string Entity_Producto => ResourceManager.GetString(nameof(Entity_Producto));
        public static string Entity_Talle => ResourceManager.GetString(nameof(Entity_Talle));
        public static string Entity_Calidad => ResourceManager.GetString(nameof(Entity_Calidad));
        public static string Entity_Temporada => ResourceManager.GetString(nameof(Entity_Temporada));
        public static string Entity_Proveedor => ResourceManager.GetString(nameof(Entity_Proveedor));
        public static string Property_Codigo => ResourceManager.GetString(nameof(Property_Codigo));
        public static string Property_CodigoInterno => ResourceManager.GetString(nameof(Property_CodigoInterno));
        public static string Property_CodigoProducto => ResourceManager.GetString(nameof(Property_CodigoProducto));
        public static string Property_EsSaldo => ResourceManager.GetString(nameof(Property_EsSaldo));
        public static string Property_UnidadGestion => ResourceManager.GetString(nameof(Property_UnidadGestion));
    }
}
