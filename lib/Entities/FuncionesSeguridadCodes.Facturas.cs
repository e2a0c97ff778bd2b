/*
 * Adds one constant to FuncionesSeguridadCodes whose string value is its own name.
 */
namespace IPoint.Entities
{
    public static partial class FuncionesSeguridadCodes
    {
        public const string MODIFICAR_VENDEDOR_FACT_FINALIZADAS = "MODIFICAR_VENDEDOR_FACT_FINALIZADAS";
    }
}
