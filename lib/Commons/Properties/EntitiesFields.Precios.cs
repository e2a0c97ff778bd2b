/*
 * Price-related labels for percentage, price, price list, blocked SKU and the TagOn and imported
 * flags, each resolved from resources by its member name.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        /// <summary>
        /// Keys here mix entity prefixes such as PrecioSKU_ and SKU_ with the shared Property_
        /// prefix. In every case the key is the exact member name.
        /// </summary>
        public static string PrecioSKU_Porcentaje => ResourceManager.GetString(nameof(PrecioSKU_Porcentaje));
        public static string Property_Precio => ResourceManager.GetString(nameof(Property_Precio));
        public static string Property_ListaPrecio => ResourceManager.GetString(nameof(Property_ListaPrecio));
        public static string SKU_Bloqueado => ResourceManager.GetString(nameof(SKU_Bloqueado));
        public static string Property_TagOn => ResourceManager.GetString(nameof(Property_TagOn));
        public static string Property_Importado => ResourceManager.GetString(nameof(Property_Importado));
    }
}
