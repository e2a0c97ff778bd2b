/*
 * Adds two FuncionesSeguridadCodes constants, each with a string value that spells its own
 * constant's name.
 */
namespace IPoint.Entities
{
    public static partial class FuncionesSeguridadCodes
    {
        public const string GENERACION_MASIVA_VALES = "GENERACION_MASIVA_VALES";
        public const string PAGAR_VALE_POR_CI = "PAGAR_VALE_POR_CI";
    }
}
