namespace IPoint.Entities
{
    // The photo of a user and the usual role of an employee, read by the entries/exits.
    public partial class Usuario
    {
        public Imagen Foto { get => Ref<Imagen>(); set => Ref(value); }
    }

    public partial class Empleado
    {
        /// <summary>The employee's usual role.</summary>
        public TipoEmpleado TipoEmpleado { get => Ref<TipoEmpleado>(); set => Ref(value); }
    }
}
