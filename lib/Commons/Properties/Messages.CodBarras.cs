/*
 * Reads the text straight from ResourceManager, the same lookup Get performs.
 */
namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        public static string ConfigCodBarras_DigitosFueraDeRango => ResourceManager.GetString(nameof(ConfigCodBarras_DigitosFueraDeRango));
    }
}
