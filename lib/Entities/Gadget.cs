namespace IPoint.Entities
{
    /// <summary>A gadget page of a user: its number, name, menu image, saved layout and gadgets.</summary>
    public partial class GadgetWindowUsuario : NombreEntity
    {
        public int Numero { get; set; }
        public string Layout { get; set; }
        public Imagen ImagenMenu { get => Ref<Imagen>(); set => Ref(value); }
        public Usuario Usuario { get => Ref<Usuario>(); set => Ref(value); }
        public TrackableCollection<GadgetUsuario> GadgetsUsuario { get; } = new TrackableCollection<GadgetUsuario>();
    }

    /// <summary>A gadget placed on a user's page: its implementing class and its settings.</summary>
    public partial class GadgetUsuario : EntityBase
    {
        public string ImplGadget { get; set; }
        public int Pagina { get; set; }
        public string Settings { get; set; }
        public GadgetWindowUsuario GadgetWindow { get => Ref<GadgetWindowUsuario>(); set => Ref(value); }
    }

    public partial class GrupoComercial
    {
        /// <summary>Marks the database of a branch (iPoint Sales), where the manager may not run.</summary>
        public bool EsBaseSucursal { get; set; }
    }
}
