/*
 * Each property returns the Messages text whose resource key is the property's own name, read on
 * every access.
 */
namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        public static string CodigoBarras_Repetido => Get(nameof(CodigoBarras_Repetido));
        public static string CodigoBarras_InternoRequerido => Get(nameof(CodigoBarras_InternoRequerido));
        public static string SaveSucceded => Get(nameof(SaveSucceded));
    }
}
