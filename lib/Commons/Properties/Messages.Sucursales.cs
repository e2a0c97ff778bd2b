namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        /// <summary>
        /// Reads the Messages text keyed by this property's name.
        /// </summary>
        public static string MtoMedioPagoSucursal_SelectMedioPago => Get(nameof(MtoMedioPagoSucursal_SelectMedioPago));
    }
}
