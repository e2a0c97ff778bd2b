/*
 * Each property reads, through Get, the Messages text whose key is the property's own name.
 * Because nameof ties the key to the name, renaming a property without renaming its resource entry
 * makes it return null.
 */
namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        public static string DeleteCategoriaWithChildren => Get(nameof(DeleteCategoriaWithChildren));
        public static string DeleteValorWithChildren => Get(nameof(DeleteValorWithChildren));
        public static string Estructuras_UnidadNotSelected => Get(nameof(Estructuras_UnidadNotSelected));
        public static string Estructuras_CategoriaWithoutValores => Get(nameof(Estructuras_CategoriaWithoutValores));
        public static string Estructuras_AddAlreadyAdded => Get(nameof(Estructuras_AddAlreadyAdded));
    }
}
