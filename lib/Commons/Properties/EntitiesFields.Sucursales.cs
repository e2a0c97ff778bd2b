/*
 * Labels for branches and document types come from the EntitiesFields resources. Two validation
 * texts come from Messages through its Get helper. In both classes the lookup key is the member's
 * own name, and each access reads the text afresh for the current culture.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        public static string Property_Prefijo => ResourceManager.GetString(nameof(Property_Prefijo));
        public static string Property_TipoDocGeneracionVale => ResourceManager.GetString(nameof(Property_TipoDocGeneracionVale));
        public static string Property_TipoMovimientoCaja => ResourceManager.GetString(nameof(Property_TipoMovimientoCaja));
        /// <summary>
        /// The TipoDocumento_ entries use keys specific to document types, so they resolve
        /// separately from the shared Property_ labels.
        /// </summary>
        public static string TipoDocumento_Nombre => ResourceManager.GetString(nameof(TipoDocumento_Nombre));
        public static string TipoDocumento_TipoMovimientoStockEntrada => ResourceManager.GetString(nameof(TipoDocumento_TipoMovimientoStockEntrada));
        public static string TipoDocumento_TipoMovimientoStockSalida => ResourceManager.GetString(nameof(TipoDocumento_TipoMovimientoStockSalida));
        public static string Property_TipoRemitoAServir => ResourceManager.GetString(nameof(Property_TipoRemitoAServir));
        /// <summary>
        /// Discount caps have separate labels for a single invoice line and for the whole invoice
        /// total.
        /// </summary>
        public static string Property_TopeDescuentoLineaFactura => ResourceManager.GetString(nameof(Property_TopeDescuentoLineaFactura));
        public static string Property_TopeDescuentoTotalFactura => ResourceManager.GetString(nameof(Property_TopeDescuentoTotalFactura));
    }

    public static partial class Messages
    {
        /// <summary>
        /// The range and minimum validation texts pass their own member names to Get, following the
        /// same name-as-key rule as the labels above.
        /// </summary>
        public static string Validation_Rango => Get(nameof(Validation_Rango));
        public static string Validation_Minimo => Get(nameof(Validation_Minimo));
    }
}
