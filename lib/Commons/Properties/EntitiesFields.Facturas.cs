/*
 * Invoice-related labels for the billing period, report layout, type, email and date-time. Each is
 * read from resources on every access, using a key equal to the property's name.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        public static string Factura_PeriodoFacturacion => ResourceManager.GetString(nameof(Factura_PeriodoFacturacion));
        public static string Entity_ReporteLayout => ResourceManager.GetString(nameof(Entity_ReporteLayout));
        public static string Property_Tipo => ResourceManager.GetString(nameof(Property_Tipo));
        public static string Property_Email => ResourceManager.GetString(nameof(Property_Email));
        public static string Property_FechaHora => ResourceManager.GetString(nameof(Property_FechaHora));
    }
}
