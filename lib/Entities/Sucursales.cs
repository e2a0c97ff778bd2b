using System;

namespace IPoint.Entities
{
    /// <summary>The figures of a branch for a period (the row without VigenciaHasta is in force).</summary>
    public partial class SucursalDatos : EntityBase
    {
        DateTime? _hasta; decimal _vend, _enc, _sup;
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
        public DateTime? VigenciaHasta { get => _hasta; set => Set(ref _hasta, value); }
        public decimal PromedioCantVendedores { get => _vend; set => Set(ref _vend, value); }
        public decimal PromedioCantEncargados { get => _enc; set => Set(ref _enc, value); }
        public decimal Superficie { get => _sup; set => Set(ref _sup, value); }
        public Usuario UsuarioEncargado { get => Ref<Usuario>(); set => Ref(value); }
        public TrackableCollection<SucursalCostoFijo> CostosFijos { get; } = new TrackableCollection<SucursalCostoFijo>();
    }

    public partial class SucursalCostoFijo : NombreEntity
    {
        public SucursalDatos SucursalDatos { get => Ref<SucursalDatos>(); set => Ref(value); }
    }

    /// <summary>An employee who works at the branch, with the role held there.</summary>
    public partial class SucursalEmpleadosFijos : EntityBase
    {
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
        public Empleado Empleado { get => Ref<Empleado>(); set => Ref(value); }
        public TipoEmpleado TipoEmpleado { get => Ref<TipoEmpleado>(); set => Ref(value); }
        /// <summary>A new (unsaved) copy, so that editing it leaves this one untouched.</summary>
        public object Clone() => new SucursalEmpleadosFijos { Empleado = Empleado, TipoEmpleado = TipoEmpleado };
    }

    /// <summary>An employee who works at the branch for a while only.</summary>
    public partial class SucursalEmpleadosVar : EntityBase
    {
        DateTime _desde; DateTime? _hasta;
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
        public Empleado Empleado { get => Ref<Empleado>(); set => Ref(value); }
        public TipoEmpleado TipoEmpleado { get => Ref<TipoEmpleado>(); set => Ref(value); }
        public DateTime FechaDesde { get => _desde; set => Set(ref _desde, value); }
        public DateTime? FechaHasta { get => _hasta; set => Set(ref _hasta, value); }
    }

    /// <summary>A price list the branch uses, in its search order.</summary>
    public partial class ListaPrecioSucursal : EntityBase
    {
        int _orden; DateTime? _desde, _hasta;
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
        public ListaPrecio ListaPrecio { get => Ref<ListaPrecio>(); set => Ref(value); }
        public long? IDListaPrecio { get => Fk(); set => Fk(value); }
        public int Ordenbusqueda { get => _orden; set => Set(ref _orden, value); }
        public DateTime? VigenciaDesde { get => _desde; set => Set(ref _desde, value); }
        public DateTime? VigenciaHasta { get => _hasta; set => Set(ref _hasta, value); }
        public override string ToString() => ListaPrecio?.Nombre ?? base.ToString();
    }

    public partial class Caja
    {
        public string Nombre { get => NombreCaja; set => NombreCaja = value; }
        public TrackableCollection<CajaFondoFijo> FondosFijos { get; } = new TrackableCollection<CajaFondoFijo>();
    }

    /// <summary>The fixed fund of a cash register in one currency.</summary>
    public partial class CajaFondoFijo : EntityBase
    {
        decimal _monto;
        public Caja Caja { get => Ref<Caja>(); set => Ref(value); }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
        public long? IDMoneda => GetFK("IDMoneda");
        public decimal Monto { get => _monto; set => Set(ref _monto, value); }
    }

    public partial class POS
    {
        bool _cierra, _fijo;
        public Moneda MonedaFacturacionDefault { get => Ref<Moneda>(); set => Ref(value); }
        public TipoDocumento TipoDocumentoFacturacionDefault { get => Ref<TipoDocumento>(); set => Ref(value); }
        public bool PuedeCerrarVta { get => _cierra; set => Set(ref _cierra, value); }
        /// <summary>The POS that invoices the web sales automatically (one per branch).</summary>
        public bool EsFijo { get => _fijo; set => Set(ref _fijo, value); }
    }

    public partial class ListaPrecio
    {
        /// <summary>Whether the list is sent to the branches.</summary>
        public bool ActiveForReplication { get; set; }
    }

    /// <summary>How much of its stock a branch lends to another one.</summary>
    public partial class StockSucursalLimite : EntityBase
    {
        int? _cant, _pct;
        public Sucursal SucursalOrigen { get => Ref<Sucursal>(); set => Ref(value); }
        public Sucursal SucursalDestino { get => Ref<Sucursal>(); set => Ref(value); }
        public long? IDSucursalOrigen { get => Fk(); set => Fk(value); }
        public long? IDSucursalDestino { get => Fk(); set => Fk(value); }
        public int? LimiteCantidad { get => _cant; set => Set(ref _cant, value); }
        public int? LimitePorcentaje { get => _pct; set => Set(ref _pct, value); }
    }

    public partial class Direccion
    {
        public string Pais { get; set; }
    }
}
