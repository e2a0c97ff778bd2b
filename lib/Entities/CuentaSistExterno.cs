/*
 * Records a customer's account code in an external system and gives Cliente a collection of such
 * codes.
 */
namespace IPoint.Entities
{
    /// <summary>A customer's account (its code) in an external system.</summary>
    public partial class CuentaSistExterno : EntityBase
    {
        string _cuenta;
        public SistemaExterno SistemaExterno { get => Ref<SistemaExterno>(); set => Ref(value); }
        public string Cuenta { get => _cuenta; set => Set(ref _cuenta, value); }
    }

    public partial class Cliente
    {
        /// <summary>
        /// Nothing here limits a customer to one entry per external system.
        /// </summary>
        public TrackableCollection<CuentaSistExterno> CuentasSistExterno { get; } = new TrackableCollection<CuentaSistExterno>();
    }
}
