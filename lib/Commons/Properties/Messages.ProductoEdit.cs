/*
 * Each property reads, through Get, the Messages text keyed by its own name. Because nameof
 * supplies the key, a renamed property looks up a different entry, which gives null until the
 * resource entry is renamed too.
 */
namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        public static string Producto_CodigoRepetido => Get(nameof(Producto_CodigoRepetido));
        public static string CannotCreateAProductOfAnAbstractUG => Get(nameof(CannotCreateAProductOfAnAbstractUG));
        public static string CannotCreateAProductOfAnEmptyEstUG => Get(nameof(CannotCreateAProductOfAnEmptyEstUG));
        public static string ProductoEdit_EmptyCategoria => Get(nameof(ProductoEdit_EmptyCategoria));
        /// <summary>
        /// The key is this exact spelling.
        /// </summary>
        public static string Validation_HasHerrors2 => Get(nameof(Validation_HasHerrors2));
        public static string CannotSetInactiveProductWithStock => Get(nameof(CannotSetInactiveProductWithStock));
        public static string Producto_SinTalles => Get(nameof(Producto_SinTalles));
    }
}
