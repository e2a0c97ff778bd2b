namespace IPoint.Entities
{
    /// <summary>A product category (color, material, ...); its values are ValorCategoria.</summary>
    public partial class CategoriaProducto : CodigoNombreEntity
    {
        public long IDCategoriaProducto { get => ID; set => ID = value; }
        /// <summary>The name as a grid column name.</summary>
        public string NombreWithoutSpaces => Nombre?.Replace(" ", "");
    }
}
