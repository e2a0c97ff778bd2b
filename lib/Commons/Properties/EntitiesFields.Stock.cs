namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        public static string Entity_Calidad => ResourceManager.GetString(nameof(Entity_Calidad));
        public static string Entity_Talle => ResourceManager.GetString(nameof(Entity_Talle));
        public static string Entity_Temporada => ResourceManager.GetString(nameof(Entity_Temporada));
        public static string Entity_UnidadGestion => ResourceManager.GetString(nameof(Entity_UnidadGestion));
        public static string Property_EsSaldo => ResourceManager.GetString(nameof(Property_EsSaldo));
    }
}
