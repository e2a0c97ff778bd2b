namespace IPoint.Entities
{
    public partial class GrupoComercial
    {
        public TrackableCollection<Empresa> Empresas { get; } = new TrackableCollection<Empresa>();
    }

    public partial class Usuario
    {
        /// <summary>The employee the user belongs to.</summary>
        public Empleado Empleado { get => Ref<Empleado>(); set => Ref(value); }
        public TrackableCollection<PermisoSeguridad> PermisosSeguridad { get; } = new TrackableCollection<PermisoSeguridad>();
    }

    public partial class Empleado
    {
        public long IDEmpleado { get => ID; set => ID = value; }
        public bool EmpleadoHabilitado => !Borrado;
    }

    public partial class Rol
    {
        public TrackableCollection<PermisoSeguridad> PermisosSeguridad { get; } = new TrackableCollection<PermisoSeguridad>();
    }

    public partial class PermisoSeguridad
    {
        public long IDPermisoSeguridad { get => ID; set => ID = value; }
        public Usuario Usuario { get => Ref<Usuario>(); set => Ref(value); }
        public long? IDRol { get => Fk(); set => Fk(value); }
    }

    public partial class UsuarioSelectionData : EntitySelectionData<Usuario>
    {
        public string NombreUsuario { get; set; }

        public EntitySelectionData CreateSelectionDataFromEntity(Usuario u) => u == null ? null
            : new UsuarioSelectionData { ID = u.ID, Codigo = u.NombreUsuario, NombreUsuario = u.NombreUsuario, Nombre = u.Empleado?.Nombre ?? u.NombreUsuario };
    }
}

namespace IPoint.Entities
{
    public partial class Sucursal
    {
        public TrackableCollection<GrupoSucursales> GruposSucursales { get; } = new TrackableCollection<GrupoSucursales>();
    }

    /// <summary>After DiasCambio days, employees of one type become of another (in a branch, or in all of them).</summary>
    public partial class CambioTipoEmpleado : EntityBase
    {
        public TipoEmpleado TipoEmpleadoDesde { get => Ref<TipoEmpleado>(); set => Ref(value); }
        public TipoEmpleado TipoEmpleadoHasta { get => Ref<TipoEmpleado>(); set => Ref(value); }
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
        public long? IDTipoEmpleadoDesde { get => Fk(); set => Fk(value); }
        public long? IDTipoEmpleadoHasta { get => Fk(); set => Fk(value); }
        public long? IDSucursal { get => Fk(); set => Fk(value); }
        public int DiasCambio { get; set; }
        /// <summary>True when the change applies to one branch, false for all of them.</summary>
        public bool TipoSucursal { get; set; }
    }

    public partial class CambioTipoEmpleadoSelectionData : EntitySelectionData<CambioTipoEmpleado>
    {
        public string TipoEmpleadoDesde { get; set; }
        public string TipoEmpleadoHasta { get; set; }
        public string Sucursal { get; set; }
        public int DiasCambio { get; set; }
    }
}

namespace IPoint.Entities
{
    public partial class Usuario
    {
        decimal? _topeLinea, _topeTotal;
        /// <summary>Highest discount (%) the user may give on an invoice line; null = no cap.</summary>
        public decimal? TopeDescuentoLineaFacturaDecimal { get => _topeLinea; set => Set(ref _topeLinea, value); }
        /// <summary>Highest discount (%) the user may give on a whole invoice; null = no cap.</summary>
        public decimal? TopeDescuentoTotalFacturaDecimal { get => _topeTotal; set => Set(ref _topeTotal, value); }
    }
}

namespace IPoint.Entities
{
    public partial class Sucursal
    {
        string _mensajeFacturacion;
        /// <summary>The message the branch prints on its invoices.</summary>
        public string MensajeFacturacion { get => _mensajeFacturacion; set => Set(ref _mensajeFacturacion, value); }
    }
}
