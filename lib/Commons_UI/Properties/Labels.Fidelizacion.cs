/*
 * Customer-loyalty texts for editing points and the card number. Each edit text is paired with the
 * text shown when the authorization for that edit is denied.
 */
namespace IPoint.Commons.UI.Properties
{
    public static partial class Labels
    {
        public static string FidelizacionClientes_EditPuntos => Get(nameof(FidelizacionClientes_EditPuntos));
        public static string FidelizacionCliente_AutorizacionDenied => Get(nameof(FidelizacionCliente_AutorizacionDenied));
        public static string FidelizacionClientes_EditTarjetaNumero => Get(nameof(FidelizacionClientes_EditTarjetaNumero));
        public static string FidelizacionCliente_EditTarjetaNumero_AutorizacionDenied => Get(nameof(FidelizacionCliente_EditTarjetaNumero_AutorizacionDenied));
    }
}
