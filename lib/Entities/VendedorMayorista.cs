namespace IPoint.Entities
{
    /// <summary>An employee who sells to wholesale customers.</summary>
    public partial class VendedorMayorista : EntityBase
    {
        public Empleado Empleado { get => Ref<Empleado>(); set => Ref(value); }
    }
}
