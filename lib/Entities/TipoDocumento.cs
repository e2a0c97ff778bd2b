/*
 * The document kinds, and the code-and-name document type that holds one of them.
 */
namespace IPoint.Entities
{
    /// <summary>
    /// Some names are aliases sharing a value: COMPROBANTE_CLIENTE_NORMAL, FACTURA and
    /// FACTURA_VENTA are 2, and VALE is 1. Because of this, ToString on those values may return
    /// either name.
    /// </summary>
    public enum TipoDoc { None = 0, Vale = 1, Factura = 2, NotaCrédito = 3, NotaDébito = 4, Recibo = 5, Remito = 6, Pedido = 7, Interno = 8, Venta = 9, Devolucion = 10, CobroVenta = 11, Reversion = 12, COMPROBANTE_CLIENTE_NORMAL = Factura, FacturaCompra = 13, ReciboVentaSimple = 14, ReciboCompraSimple = 15, FacturaCompraVenta = 16, VALE = Vale, FACTURA = Factura, FACTURA_VENTA = Factura }

    /// <summary>A kind of document the company issues (invoices, vouchers, ...).</summary>
    public partial class TipoDocumento : CodigoNombreEntity
    {
        public TipoDoc Tipo { get; set; }
    }
}
