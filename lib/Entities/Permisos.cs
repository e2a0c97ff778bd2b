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
