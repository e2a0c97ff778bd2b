/*
 * Category field labels, fetched through F, a shorthand for the resource lookup that other parts
 * of EntitiesFields also use.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        /// <summary>
        /// Works the same as a direct GetString: the key is the caller's nameof, and a missing key
        /// gives null.
        /// </summary>
        static string F(string key) => ResourceManager.GetString(key);
        public static string Property_CategoriaPadre => F(nameof(Property_CategoriaPadre));
        public static string Property_Nombre => F(nameof(Property_Nombre));
        public static string Property_CantidadDigitos => F(nameof(Property_CantidadDigitos));
        public static string Property_EsNumerica => F(nameof(Property_EsNumerica));
        public static string CategoriaProducto_PermiteRepetirCodigos => F(nameof(CategoriaProducto_PermiteRepetirCodigos));
    }
}
