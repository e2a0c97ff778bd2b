/*
 * Texts for the date-range and number fields of selection screens, each read from the shared
 * resource manager under its own property name.
 */
namespace IPoint.Commons.UI.Properties
{
    public static partial class Labels
    {
        public static string Selection_FechaDesde => Get(nameof(Selection_FechaDesde));
        public static string Selection_FechaHasta => Get(nameof(Selection_FechaHasta));
        public static string Selection_Numero => Get(nameof(Selection_Numero));
    }
}
