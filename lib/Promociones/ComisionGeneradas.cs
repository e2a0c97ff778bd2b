using System;

namespace IPoint.Promociones.Commons.DTOS
{
    /// <summary>A row of the generated commissions list: the invoice, its seller and the commission its rule gave.</summary>
    public class ComisionGeneradas
    {
        public long IDComisionGenerada { get; set; }
        public long IDDocumento { get; set; }
        public long? IDRecalculo { get; set; }
        public DateTime Fecha { get; set; }
        public string Documento { get; set; }
        public string Sucursal { get; set; }
        public string Vendedor { get; set; }
        public string TipoEmpleado { get; set; }
        public string Regla { get; set; }
        public decimal TotalFactura { get; set; }
        public decimal Comision { get; set; }
    }
}
