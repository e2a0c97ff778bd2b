/*
 * Adds one FuncionesSeguridadCodes constant whose string value spells its own name.
 */
namespace IPoint.Entities
{
    public static partial class FuncionesSeguridadCodes
    {
        public const string CAMBIAR_LISTA_PRECIO_BASE = "CAMBIAR_LISTA_PRECIO_BASE";
    }
}
