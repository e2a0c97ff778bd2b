namespace IPoint.Commons.Utils
{
    /// <summary>The kind of a segment of the barcode layout (or a plain caption in the palette).</summary>
    public enum TipoItemCodigo { Texto = 0, Categoria = 1, Talle = 2, Calidad = 3, CodigoProducto = 4, Temporada = 5 }
}
