/*
 * Product-import errors for a company that was not chosen and for a price list that does not fit,
 * read from resources by property name.
 */
namespace IPoint.Commons.UI.Properties
{
    public static partial class Labels
    {
        public static string ImportProductos_EmpresaNotSelected => Get(nameof(ImportProductos_EmpresaNotSelected));
        public static string ImportProductos_ListaPreciosNotAdequate => Get(nameof(ImportProductos_ListaPreciosNotAdequate));
    }
}
