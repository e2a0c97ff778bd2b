namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        /// <summary>
        /// Each property returns the Messages text whose key is its own name, read through Get.
        /// </summary>
        public static string Stock_DepositoSinUbicacion => Get(nameof(Stock_DepositoSinUbicacion));
        public static string Stock_TipoDocumentoSinMovimiento => Get(nameof(Stock_TipoDocumentoSinMovimiento));
        public static string Stock_EntregaYaRecibida => Get(nameof(Stock_EntregaYaRecibida));
    }
}
