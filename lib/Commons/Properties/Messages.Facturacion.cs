/*
 * Each property reads, through Get, the Messages text keyed by its own name. Nothing is cached, so
 * a change of the current UI culture shows on the next read.
 */
namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        public static string Facturacion_CeroArticulo => Get(nameof(Facturacion_CeroArticulo));
        public static string Validation_CantidadCero => Get(nameof(Validation_CantidadCero));
        public static string Validation_CantidadMayorCero => Get(nameof(Validation_CantidadMayorCero));
        public static string Validation_DescuentoBounds => Get(nameof(Validation_DescuentoBounds));
        public static string Validation_PrecioBounds => Get(nameof(Validation_PrecioBounds));
    }
}
