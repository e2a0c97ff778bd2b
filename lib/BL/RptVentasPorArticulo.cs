namespace IPoint.Server.BL.Model.ReportsDTO
{
    /// <summary>Sales of one SKU at one branch in a period.</summary>
    public class RptVentasPorArticulo
    {
        public long IDSkuEmpresa { get; set; }
        public long IDSucursal { get; set; }
        public double Unidades { get; set; }
        public double Importe { get; set; }
    }
}
