namespace IPoint.Entities
{
    /// <summary>A place in a deposit where stock is kept (issue 5 writes the full class).</summary>
    public partial class DepositoUbicacion : EntityBase
    {
        public string CodigoBarras { get; set; }
        public Deposito Deposito { get => Ref<Deposito>(); set => Ref(value); }
    }
}
