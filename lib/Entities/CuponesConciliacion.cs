using System;
using System.Collections.Generic;
using IPoint.Commons.Utils;

namespace IPoint.Commons.Utils
{
    /// <summary>How a card coupon and a card payment were matched (or not).</summary>
    public enum TipoConciliacion
    {
        Sin_Conciliar = 0, Conciliado = 1, Conciliado_Monto_Distinto = 2, Conciliado_Fecha_Distinta = 3, Conciliado_Sin_Autorizacion = 4,
        Conciliado_Fecha = 5, Conciliado_Manual_Total = 6, ConciliadoSinContrapartida = 7
    }
}

namespace IPoint.Commons.Interfaces
{
    /// <summary>A card company's coupon file format: reads the coupons of one file.</summary>
    public interface IConcileableTC
    {
        string Nombre { get; }
        /// <summary>The coupons of the file; each may name its card (TarjetaCodigo), currency (MonedaCodigo) and shop (CodigoComercio).</summary>
        List<IPoint.Entities.CuponesConciliacion> LeerArchivo(string path);
    }
}

namespace IPoint.Entities
{
    /// <summary>
    /// A card coupon read from a card company's file, or (EsPago) a card payment of an invoice
    /// or receipt; a coupon is reconciled by linking it to the payment.
    /// </summary>
    public partial class CuponesConciliacion : EntityBase
    {
        public DateTime? Fecha { get; set; }
        public long? IDTarjetaCredito { get => Fk(); set => Fk(value); }
        public string TarjetaCodigo { get; set; }
        public string NroTarjeta { get; set; }
        public int Cuotas { get; set; } = 1;
        public string Autorizacion { get; set; }
        public long? IDMoneda { get => Fk(); set => Fk(value); }
        public string MonedaCodigo { get; set; }
        public decimal? Monto { get; set; }
        /// <summary>The shop code the card company gives the branch or point of sale (their CodigoValidacionTC).</summary>
        public string CodigoComercio { get; set; }
        public long? IDSucursal { get => Fk(); set => Fk(value); }
        public long? IDPOS { get => Fk(); set => Fk(value); }
        public string ArchivoImportacion { get; set; }
        public bool EsPago { get; set; }
        public TipoConciliacion TipoConciliacion { get; set; }
        public long? IDFacturaMedioPago { get => Fk(); set => Fk(value); }
        public long? IDReciboMedioPago { get => Fk(); set => Fk(value); }
        public Usuario UsuarioConciliacion { get => Ref<Usuario>(); set => Ref(value); }
        public long? IDUsuarioConciliacion { get => Fk(); set => Fk(value); }
        public string Comentarios { get; set; }
        /// <summary>Changed on the screen, to be saved.</summary>
        public bool Modified { get; set; }
        /// <summary>Shown highlighted as the counterpart of the selected row.</summary>
        public bool Highlight { get; set; }
        public long? IDFacturaOReciboMP => IDFacturaMedioPago ?? IDReciboMedioPago;
        public long NumTarjetaAsLong => long.TryParse(NroTarjeta, out var n) ? n : 0;

        public override string ToString() => string.Format("{0:dd/MM/yyyy} {1} {2} {3} {4:0.00}", Fecha, TarjetaCodigo, NroTarjeta, MonedaCodigo, Monto);
    }

    public partial class Sucursal
    {
        string _codigoValidacionTC;
        /// <summary>The shop code card companies give the branch.</summary>
        public string CodigoValidacionTC { get => _codigoValidacionTC; set => Set(ref _codigoValidacionTC, value); }
    }

    public partial class POS
    {
        public string CodigoValidacionTC { get; set; }
    }
}
