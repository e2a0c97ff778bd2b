using System;

namespace IPoint.Entities
{
    /// <summary>A document with discounts: totals by kind and who audited the manual ones.</summary>
    public partial class ControlDescuentosPorDocumento : EntitySelectionData
    {
        public long IDDocumento { get; set; }
        public DateTime Fecha { get; set; }
        public string Documento { get; set; }
        public string Sucursal { get; set; }
        public decimal Total { get; set; }
        public decimal DtoUsuario { get; set; }
        public decimal DtoPromocion { get; set; }
        public decimal DtoTarjeta { get; set; }
        public string UsuarioAudiatado { get; set; }
        public long? IDUsuarioAuditado { get; set; }
    }

    /// <summary>A document line with discounts.</summary>
    public partial class ControlDescuentosPorArticulos : EntitySelectionData
    {
        public long IDDocumento { get; set; }
        public DateTime Fecha { get; set; }
        public string Documento { get; set; }
        public string Sucursal { get; set; }
        public double Cantidad { get; set; }
        public double PrecioUnitario { get; set; }
        public decimal DtoUsuario { get; set; }
        public decimal DtoPromocion { get; set; }
        public long? IDSKUEmpresa { get; set; }
        public SKUEmpresaSelectionData SKUEmpresa { get; set; }
    }
}

namespace IPoint.Entities
{
    public partial class FacturaLinea
    {
        /// <summary>Discounts on the line: given by hand, by a promotion, by the card paid with.</summary>
        public decimal DtoUsuario { get; set; }
        public decimal DtoPromocion { get; set; }
        public decimal DtoTarjeta { get; set; }
    }
}
