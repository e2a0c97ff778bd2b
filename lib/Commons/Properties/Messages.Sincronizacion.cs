namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        /// <summary>
        /// Each property reads ResourceManager directly with its own name as the key; a missing key
        /// gives null.
        /// </summary>
        public static string ConsultaSQL_NoExiste => ResourceManager.GetString(nameof(ConsultaSQL_NoExiste));
        public static string Sincronizacion_NoExiste => ResourceManager.GetString(nameof(Sincronizacion_NoExiste));
        public static string Sincronizacion_SinSucursal => ResourceManager.GetString(nameof(Sincronizacion_SinSucursal));
    }
}
