/*
 * Labels for editing a product's company SKU fields, read through the F shorthand with each
 * member's name as the key.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        public static string SKUEmpresa_CodigoInterno => F(nameof(SKUEmpresa_CodigoInterno));
        public static string SKUEmpresa_PrecioCompetenciaPrecio => F(nameof(SKUEmpresa_PrecioCompetenciaPrecio));
        public static string SKUEmpresa_PrecioProveedorCosto => F(nameof(SKUEmpresa_PrecioProveedorCosto));
    }
}
