/*
 * Texts for moving goods to another quality. They cover the confirmations asked when the report or
 * the fault list is empty, the success message, and the messages that say whether the new SKU or
 * the product's SKUs were created or already existed.
 */
namespace IPoint.Commons.UI.Properties
{
    public static partial class Labels
    {
        public static string PasajeCalidad_EmptyReporteImpConfirmation => Get(nameof(PasajeCalidad_EmptyReporteImpConfirmation));
        public static string PasajeCalidad_EmptyFallasConfirmation => Get(nameof(PasajeCalidad_EmptyFallasConfirmation));
        public static string PasajeCalidad_PasajeOK => Get(nameof(PasajeCalidad_PasajeOK));
        /// <summary>
        /// The Creado and Existia pairs let the message tell a newly made target apart from one
        /// that was reused.
        /// </summary>
        public static string PasajeCalidad_Nueva_SKU_Creado => Get(nameof(PasajeCalidad_Nueva_SKU_Creado));
        public static string PasajeCalidad_Nueva_SKU_Existia => Get(nameof(PasajeCalidad_Nueva_SKU_Existia));
        public static string PasajeCalidad_Nueva_SKUsProducto_Creado => Get(nameof(PasajeCalidad_Nueva_SKUsProducto_Creado));
        public static string PasajeCalidad_Nueva_SKUsProducto_Existia => Get(nameof(PasajeCalidad_Nueva_SKUsProducto_Existia));
    }
}
