namespace IPoint.Entities
{
    /// <summary>An extra field defined for the entities of one class (Entidad = class name).</summary>
    public partial class DatoX : NombreEntity
    {
        public string Entidad { get; set; }
        public int Orden { get; set; }
    }

    /// <summary>The value of an extra field for one entity.</summary>
    public partial class DatoXValor : EntityBase
    {
        string _valor;
        public DatoX DatoX { get => Ref<DatoX>(); set => Ref(value); }
        public long? IDEntidad { get => Fk(); set => Fk(value); }
        public string Valor { get => _valor; set => Set(ref _valor, value); }
    }
}
