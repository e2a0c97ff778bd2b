namespace IPoint.Entities
{
    /// <summary>How the stock pivots show the product; the screens of two versions use different names.</summary>
    public enum MostrarProductoRotStock { Codigo, PorCodigoProducto, CodigoProducto, NombreProducto, CodigoYNombreProducto }
}
