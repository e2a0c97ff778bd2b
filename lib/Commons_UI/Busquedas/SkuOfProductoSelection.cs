namespace IPoint.Commons.UI.Busquedas
{
    // Row types of the SKU-of-product search, shown by the SKU screens.
    public partial class SkuOfProductoSelection
    {
        /// <summary>A category name and the value a product has in it.</summary>
        public class Categoria
        {
            public string NombreCategoria { get; set; }
            public string ValorCategoria { get; set; }
        }
    }
}
