namespace IPoint.Entities
{
    public partial class GrupoComercial
    {
        public TrackableCollection<Empresa> Empresas { get; } = new TrackableCollection<Empresa>();
    }
}
