namespace IPoint.Entities
{
    public enum TipoDoc { None = 0, Vale = 1, Factura = 2, NotaCrédito = 3, NotaDébito = 4, Recibo = 5, Remito = 6, Pedido = 7, Interno = 8, FacturaCompra = 9, ReciboVentaSimple = 10, ReciboCompraSimple = 11, FacturaCompraVenta = 12 }

    /// <summary>A kind of document the company issues (invoices, vouchers, ...).</summary>
    public partial class TipoDocumento : CodigoNombreEntity
    {
        public TipoDoc Tipo { get; set; }
    }
}
