/*
 * Labels used for coupons: currency, quantity, coupon text, amount and expiry date. Each is looked
 * up under its own member name in the current culture.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        public static string Entity_Moneda => ResourceManager.GetString(nameof(Entity_Moneda));
        public static string Property_Cantidad => ResourceManager.GetString(nameof(Property_Cantidad));
        public static string Cupon_Texto => ResourceManager.GetString(nameof(Cupon_Texto));
        public static string Property_Monto => ResourceManager.GetString(nameof(Property_Monto));
        public static string Property_FechaVencimiento => ResourceManager.GetString(nameof(Property_FechaVencimiento));
    }
}
