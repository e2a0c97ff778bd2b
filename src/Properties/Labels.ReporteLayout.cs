/*
 * Adds one more Labels accessor that reads its same-named resource string.
 */
namespace BeldeVik.Properties
{
    public partial class Labels
    {
        public static string ReporteLayoutSelection_Predefinido => ResourceManager.GetString("ReporteLayoutSelection_Predefinido", resourceCulture);
    }
}
