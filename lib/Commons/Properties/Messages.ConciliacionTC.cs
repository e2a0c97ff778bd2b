/*
 * Each property reads ResourceManager directly, with the key equal to its own name. GetString uses
 * the current UI culture and returns null when no entry for that key exists.
 */
namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        /// <summary>
        /// The key is spelled exactly like the property, so both must change together.
        /// </summary>
        public static string ConciliacionTC_DatosLectura => ResourceManager.GetString(nameof(ConciliacionTC_DatosLectura));
        public static string ConciliacionTC_LineasInvalidas => ResourceManager.GetString(nameof(ConciliacionTC_LineasInvalidas));
        public static string ConciliacionTC_MonedaNoExiste => ResourceManager.GetString(nameof(ConciliacionTC_MonedaNoExiste));
        public static string ConciliacionTC_PagoYaConciliado => ResourceManager.GetString(nameof(ConciliacionTC_PagoYaConciliado));
        public static string ConciliacionTC_TarjetaNoExiste => ResourceManager.GetString(nameof(ConciliacionTC_TarjetaNoExiste));
    }
}
