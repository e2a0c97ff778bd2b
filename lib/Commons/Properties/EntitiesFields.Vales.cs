/*
 * Voucher-related labels for the document, customer, gift card code and comments. Each is read on
 * access from resources by a key equal to its member name.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        public static string Entity_Documento => ResourceManager.GetString(nameof(Entity_Documento));
        public static string Entity_Cliente => ResourceManager.GetString(nameof(Entity_Cliente));
        public static string Vale_CodigoGiftCard => ResourceManager.GetString(nameof(Vale_CodigoGiftCard));
        public static string Property_Comentarios => ResourceManager.GetString(nameof(Property_Comentarios));
    }
}
