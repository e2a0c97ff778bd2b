namespace IPoint.Entities
{
    // The employee side of a user that the entries/exits read (issue 5 adds Usuario.Empleado too: keep one).
    public partial class Usuario
    {
        public Empleado Empleado { get => Ref<Empleado>(); set => Ref(value); }
        public Imagen Foto { get => Ref<Imagen>(); set => Ref(value); }
    }

    public partial class Empleado
    {
        /// <summary>The employee's usual role.</summary>
        public TipoEmpleado TipoEmpleado { get => Ref<TipoEmpleado>(); set => Ref(value); }
    }
}
