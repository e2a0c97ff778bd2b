namespace IPoint.Entities
{
    /// <summary>Whether a product is sold all year (NORMAL) or by season; stored in Producto.Temporalidad as its number.</summary>
    public enum TemporalidadProducto { NORMAL = 0, NoTemporal = NORMAL, Temporal = 1 }
}
