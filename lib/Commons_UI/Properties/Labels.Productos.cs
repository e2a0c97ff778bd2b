/*
 * Texts of the product and company-SKU filter screens: the selection toolbar actions, the product
 * filter fields (image, code, name, barcodes, management unit, type, season) and the SKU options
 * for categories, prices, stock, quality and price list. All parts of the partial class merge into
 * one type, so a property name may be declared in only one part.
 */
namespace IPoint.Commons.UI.Properties
{
    public static partial class Labels
    {
        /// <summary>
        /// The Selection_ keys are spread over several parts (this one, Labels.cs,
        /// Labels.Documentos.cs, Labels.Facturas.cs). Search them all before adding one, or the
        /// duplicate name will not compile.
        /// </summary>
        public static string Selection_New => Get(nameof(Selection_New));
        public static string Selection_Edit => Get(nameof(Selection_Edit));
        public static string Selection_Ficha => Get(nameof(Selection_Ficha));
        public static string Selection_Clear => Get(nameof(Selection_Clear));
        public static string Selection_Remove => Get(nameof(Selection_Remove));
        public static string ProductoFilter_IncluirImagen => Get(nameof(ProductoFilter_IncluirImagen));
        public static string ProductoFilter_Codigo => Get(nameof(ProductoFilter_Codigo));
        public static string ProductoFilter_Nombre => Get(nameof(ProductoFilter_Nombre));
        public static string ProductoFilter_CodigosBarras => Get(nameof(ProductoFilter_CodigosBarras));
        public static string ProductoFilter_UnidadGestion => Get(nameof(ProductoFilter_UnidadGestion));
        public static string ProductoFilter_TipoProducto => Get(nameof(ProductoFilter_TipoProducto));
        public static string ProductoFilter_Temporada => Get(nameof(ProductoFilter_Temporada));
        /// <summary>
        /// Captions of the include-categories, include-prices and include-stock options of the SKU
        /// filter.
        /// </summary>
        public static string SKUEmpresaFilter_IncluirCategorias => Get(nameof(SKUEmpresaFilter_IncluirCategorias));
        public static string SKUEmpresaFilter_IncluirPrecios => Get(nameof(SKUEmpresaFilter_IncluirPrecios));
        public static string SKUEmpresaFilter_IncluirStock => Get(nameof(SKUEmpresaFilter_IncluirStock));
        public static string SKUEmpresaFilter_Calidad => Get(nameof(SKUEmpresaFilter_Calidad));
        public static string SKUEmpresaFilter_ListaPrecios => Get(nameof(SKUEmpresaFilter_ListaPrecios));
    }
}
