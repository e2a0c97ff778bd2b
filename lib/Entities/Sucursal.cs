namespace IPoint.Entities
{
    public partial class Sucursal
    {
        public TrackableCollection<Deposito> Depositos { get; } = new TrackableCollection<Deposito>();
    }
}
