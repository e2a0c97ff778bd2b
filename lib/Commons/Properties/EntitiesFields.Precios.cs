namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        public static string PrecioSKU_Porcentaje => ResourceManager.GetString(nameof(PrecioSKU_Porcentaje));
        public static string Property_Precio => ResourceManager.GetString(nameof(Property_Precio));
    }
}
