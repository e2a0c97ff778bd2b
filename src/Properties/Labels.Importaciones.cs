/*
 * Adds typed read-only accessors to the partial Labels resource class. Each property reads the
 * resource string whose key is the same as the property name, through ResourceManager with
 * resourceCulture, on every access. Nothing is cached here, and ResourceManager.GetString gives
 * null for a key that is not in the resources.
 */
namespace BeldeVik.Properties
{
    public partial class Labels
    {
        public static string Action_Close => ResourceManager.GetString("Action_Close", resourceCulture);
        public static string Action_Save => ResourceManager.GetString("Action_Save", resourceCulture);
        /// <summary>
        /// The key strings repeat the property names exactly. If a key is renamed in the resources
        /// but not here, or the other way round, the getter quietly returns null.
        /// </summary>
        public static string ConfigCodBarras_Codigo_Barra_Label => ResourceManager.GetString("ConfigCodBarras_Codigo_Barra_Label", resourceCulture);
        public static string ConfigCodBarras_ConfiguracionActual => ResourceManager.GetString("ConfigCodBarras_ConfiguracionActual", resourceCulture);
        public static string ConfigCodBarras_Desde => ResourceManager.GetString("ConfigCodBarras_Desde", resourceCulture);
        public static string ConfigCodBarras_Digitos => ResourceManager.GetString("ConfigCodBarras_Digitos", resourceCulture);
        public static string ConfigCodBarras_Empresa => ResourceManager.GetString("ConfigCodBarras_Empresa", resourceCulture);
        public static string ConfigCodBarras_Posicion => ResourceManager.GetString("ConfigCodBarras_Posicion", resourceCulture);
        public static string ConfigCodBarras_Separador => ResourceManager.GetString("ConfigCodBarras_Separador", resourceCulture);
        public static string ConfigCodBarras_Title => ResourceManager.GetString("ConfigCodBarras_Title", resourceCulture);
        public static string Required => ResourceManager.GetString("Required", resourceCulture);
        public static string Seleccione => ResourceManager.GetString("Seleccione", resourceCulture);
        public static string Unidad_Gestion_Label => ResourceManager.GetString("Unidad_Gestion_Label", resourceCulture);
    }
}
