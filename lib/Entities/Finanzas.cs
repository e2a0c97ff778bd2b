/*
 * Finance master data: ledger accounts per company, taxes that post to an account, payment terms
 * enabled per company, and payment methods enabled per company and currency. It also covers cash
 * movement kinds with their sign, cash movements, card identification by bank, loyalty card types,
 * price lists, and retail customer categories with price lists per branch. Owned lists are
 * TrackableCollections, and an Fk key is exposed next to some references.
 */
using System;

namespace IPoint.Entities
{
    public partial class CuentaContable : CodigoNombreEntity
    {
        string _nombreAuxiliar, _numeroAuxiliar, _numeroCentroCostos;
        public Empresa Empresa { get => Ref<Empresa>(); set => Ref(value); }
        public long? IDEmpresa { get => Fk(); set => Fk(value); }
        public string NombreAuxiliar { get => _nombreAuxiliar; set => Set(ref _nombreAuxiliar, value); }
        public string NumeroAuxiliar { get => _numeroAuxiliar; set => Set(ref _numeroAuxiliar, value); }
        public string NumeroCentroCostos { get => _numeroCentroCostos; set => Set(ref _numeroCentroCostos, value); }
        /// <summary>
        /// The two Mueve flags are plain auto-properties, unlike the text fields above, which go
        /// through Set.
        /// </summary>
        public bool MuevePorAuxSucursal { get; set; }
        public bool MuevePorCCSucursal { get; set; }
    }

    public partial class Impuesto : CodigoNombreEntity
    {
        public decimal Tasa { get; set; }
        public CuentaContable CuentaContable { get => Ref<CuentaContable>(); set => Ref(value); }
    }

    public partial class TerminoPago : CodigoNombreEntity
    {
        int _diasVencimientoFactura;
        /// <summary>One of "MORA", "FACTURACION", "COMPRA".</summary>
        public string Tipo { get; set; }
        public bool EsMensualidades { get; set; }
        public int DiasVencimientoFactura { get => _diasVencimientoFactura; set => Set(ref _diasVencimientoFactura, value); }
        public TrackableCollection<TerminoPagoEmpresa> Empresas { get; } = new TrackableCollection<TerminoPagoEmpresa>();
    }

    public partial class TerminoPagoEmpresa : EntityBase
    {
        public Empresa Empresa { get => Ref<Empresa>(); set => Ref(value); }
        /// <summary>
        /// Unlike the nullable keys elsewhere, a missing key reads as 0 here, so 0 stands for no
        /// company rather than null.
        /// </summary>
        public long IDEmpresa { get => Fk() ?? 0; set => Fk(value); }
    }

    public partial class TipoMedioPago : CodigoNombreEntity
    {
        public TipoMPago TipoMPago { get; set; }
        public bool HabilitadoCobranza { get; set; }
        /// <summary>
        /// Points back to the same type, so one payment method can name another as its remittance
        /// method.
        /// </summary>
        public TipoMedioPago TipoMedioPagoRemesa { get => Ref<TipoMedioPago>(); set => Ref(value); }
        /// <summary>
        /// Each entry names a company and a currency but not the method; being in this list is what
        /// ties it to this TipoMedioPago.
        /// </summary>
        public TrackableCollection<TipoMedioPagoEmpresa> TiposMediosPagoEmpresa { get; } = new TrackableCollection<TipoMedioPagoEmpresa>();
    }

    /// <summary>A payment method enabled for a company in a currency.</summary>
    public partial class TipoMedioPagoEmpresa : EntityBase
    {
        bool _remesaAutomatica;
        public Empresa Empresa { get => Ref<Empresa>(); set => Ref(value); }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
        public bool RemesaAutomatica { get => _remesaAutomatica; set => Set(ref _remesaAutomatica, value); }
    }

    public partial class TipoMovimientoCaja : EntityBase
    {
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        /// <summary>
        /// Casting Signo to int gives -1 or 1, a factor that can be applied to a movement's amount.
        /// </summary>
        public Signo Signo { get; set; }
        public bool InternoSistema { get; set; }
        public Rol Rol { get => Ref<Rol>(); set => Ref(value); }
    }

    /// <summary>A cash movement of a branch (only what the payment-method rules read).</summary>
    public partial class MovimientoCaja : EntityBase
    {
        public DateTime Fecha { get; set; }
        public decimal Monto { get; set; }
        public TipoMovimientoCaja TipoMovimientoCaja { get => Ref<TipoMovimientoCaja>(); set => Ref(value); }
        /// <summary>
        /// Method, currency and branch are single references, so each movement has exactly one of
        /// each.
        /// </summary>
        public TipoMedioPago TipoMedioPago { get => Ref<TipoMedioPago>(); set => Ref(value); }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
    }

    public partial class Banco : NombreEntity { }
    public partial class TarjetaCredito : NombreEntity { }

    /// <summary>Tells a bank's card apart by its number prefix.</summary>
    public partial class IdentificacionTarjetaBanco : CodigoNombreEntity
    {
        public string Descripcion { get; set; }
        public Pais Pais { get => Ref<Pais>(); set => Ref(value); }
        public TarjetaCredito TarjetaCredito { get => Ref<TarjetaCredito>(); set => Ref(value); }
        public Banco Banco { get => Ref<Banco>(); set => Ref(value); }
    }

    public partial class TarjetaFidelizacion : CodigoNombreEntity
    {
        public Empresa Empresa { get => Ref<Empresa>(); set => Ref(value); }
    }

    public partial class ListaPrecio : CodigoNombreEntity { }

    public partial class CategoriaClienteRetail : CodigoNombreEntity
    {
        public ListaPrecio ListaPrecio { get => Ref<ListaPrecio>(); set => Ref(value); }
        /// <summary>
        /// Each entry pairs a branch with a price list, next to the category's own ListaPrecio.
        /// </summary>
        public TrackableCollection<CategoriaClienteRetailSucursal> Sucursales { get; } = new TrackableCollection<CategoriaClienteRetailSucursal>();
    }

    /// <summary>The price list a retail customer category uses in one branch.</summary>
    public partial class CategoriaClienteRetailSucursal : EntityBase
    {
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
        public ListaPrecio ListaPrecio { get => Ref<ListaPrecio>(); set => Ref(value); }
    }

    public partial class CanalVenta : CodigoNombreEntity { }
    public partial class MotivoReimpresionDocumento : CodigoNombreEntity { }
    public partial class TipoAsuntoCliente : NombreEntity { }
}
