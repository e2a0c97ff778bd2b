/*
 * Adds one constant to FuncionesSeguridadCodes whose string value repeats its own name.
 */
namespace IPoint.Entities
{
    public static partial class FuncionesSeguridadCodes
    {
        public const string GENERACION_MASIVA_CUPONES_PROMO = "GENERACION_MASIVA_CUPONES_PROMO";
    }
}
