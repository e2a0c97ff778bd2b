namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        /// <summary>
        /// Each property reads, through Get, the Messages text stored under its own name. A
        /// property whose key is missing from the resources yields null rather than throwing.
        /// </summary>
        public static string PasajeCalidad_CantidadInvalida => Get(nameof(PasajeCalidad_CantidadInvalida));
        public static string PasajeCalidad_MismaCalidad => Get(nameof(PasajeCalidad_MismaCalidad));
        public static string PasajeCalidad_SinCodigo => Get(nameof(PasajeCalidad_SinCodigo));
        public static string PasajeCalidad_CodigoEnUso => Get(nameof(PasajeCalidad_CodigoEnUso));
        public static string PasajeCalidad_CalidadSinCodigo => Get(nameof(PasajeCalidad_CalidadSinCodigo));
        public static string PasajeCalidad_SinTipoMovimiento => Get(nameof(PasajeCalidad_SinTipoMovimiento));
    }
}
