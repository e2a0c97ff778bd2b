namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        /// <summary>
        /// Each property reads ResourceManager directly, with its own name as the key.
        /// </summary>
        public static string ConfigTarjetas_SelloExiste_Codigo => ResourceManager.GetString(nameof(ConfigTarjetas_SelloExiste_Codigo));
        public static string ConfigTarjetas_SelloExiste_Nombre => ResourceManager.GetString(nameof(ConfigTarjetas_SelloExiste_Nombre));
    }
}
