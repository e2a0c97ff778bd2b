using System.Collections.Generic;

namespace IPoint.Entities
{
    public partial class Vale
    {
        public Cliente Cliente { get => Ref<Cliente>(); set => Ref(value); }
        /// <summary>The invoice that issued the voucher: one that sold it (IsValeVendido) or one that generated it.</summary>
        public Factura DocumentoEmision { get => Ref<Factura>(); set => Ref(value); }
        public bool? IsValeVendido { get; set; }
        public List<Factura> FacturasVendido => IsValeVendido == true && DocumentoEmision != null ? new List<Factura> { DocumentoEmision } : new List<Factura>();
        public List<Factura> FacturasAutoGenerado => IsValeVendido != true && DocumentoEmision != null ? new List<Factura> { DocumentoEmision } : new List<Factura>();
        /// <summary>Logo of the issuing branch, set before printing.</summary>
        public byte[] LogoSucursal { get; set; }
    }

    public partial class Cliente
    {
        public long IDCliente { get => ID; set => ID = value; }
        public string FullNombre => Nombre;
        public bool Contado { get; set; } = true;
    }
}
