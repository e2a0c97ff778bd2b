/*
 * Texts of the invoice selection screen: rejecting an electronic invoice, reassigning the branch
 * of a suspended invoice, changing the sales channel, the authorization to change the seller,
 * editing observations, and the popup that sends an invoice by mail. Each property calls Get with
 * nameof, so renaming a property also renames the key it looks up and needs a matching resource
 * entry.
 */
namespace IPoint.Commons.UI.Properties
{
    public static partial class Labels
    {
        public static string Selection_NoResults => Get(nameof(Selection_NoResults));
        public static string FacturaSelection_RechazarEFactura => Get(nameof(FacturaSelection_RechazarEFactura));
        public static string FacturaSelection_ReAsignarSucursalFacturaSusp => Get(nameof(FacturaSelection_ReAsignarSucursalFacturaSusp));
        public static string FacturaSelection_ModificarCanalVenta => Get(nameof(FacturaSelection_ModificarCanalVenta));
        /// <summary>
        /// Prompt and denial texts for the authorization that changing an invoice's seller
        /// requires.
        /// </summary>
        public static string FacturaSeleccion_Autorizacion_Modificar_Vendedor => Get(nameof(FacturaSeleccion_Autorizacion_Modificar_Vendedor));
        public static string Facturacion_AutorizacionModificarVendedor_Denegada => Get(nameof(Facturacion_AutorizacionModificarVendedor_Denegada));
        public static string FacturaSelection_ModificarObservaciones_Title => Get(nameof(FacturaSelection_ModificarObservaciones_Title));
        public static string FacturaSelection_Observaciones => Get(nameof(FacturaSelection_Observaciones));
        /// <summary>
        /// Title and field labels of the mail popup: recipient tooltip, copy address, subject and
        /// body.
        /// </summary>
        public static string FacturaSelection_EnviarFacturaPorMailPopup_Title => Get(nameof(FacturaSelection_EnviarFacturaPorMailPopup_Title));
        public static string FacturaSelection_CorreoDestinatario_ToolTip => Get(nameof(FacturaSelection_CorreoDestinatario_ToolTip));
        public static string FacturaSelection_EmailCopia => Get(nameof(FacturaSelection_EmailCopia));
        public static string FacturaSelection_AsuntoCorreo => Get(nameof(FacturaSelection_AsuntoCorreo));
        public static string FacturaSelection_TextoCorreo => Get(nameof(FacturaSelection_TextoCorreo));
    }
}
