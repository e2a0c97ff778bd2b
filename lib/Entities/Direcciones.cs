namespace IPoint.Entities
{
    /// <summary>A city of a country, for addresses.</summary>
    public partial class Ciudad : NombreEntity
    {
        public Pais Pais { get => Ref<Pais>(); set => Ref(value); }
    }

    /// <summary>A locality of a city, for addresses.</summary>
    public partial class Localidad : NombreEntity
    {
        public string CodigoPostal { get; set; }
        public Ciudad Ciudad { get => Ref<Ciudad>(); set => Ref(value); }
    }

    /// <summary>How a data field of an entity is asked for on the screens: shown and/or mandatory.</summary>
    public partial class ConfiguracionCampoDato : EntityBase
    {
        public string Entidad { get; set; }
        public string Campo { get; set; }
        public bool Visible { get; set; } = true;
        public bool Obligatorio { get; set; }
    }

    public partial class Calidad { public bool Habilitado { get; set; } = true; }
    public partial class UnidadGestion { public bool Habilitado { get; set; } = true; }
}
