using System;

namespace IPoint.Entities
{
    /// <summary>A user's authorization of an action on an entity (Entidad: class name, IDEntidad: its key).</summary>
    public partial class Autorizacion : EntityBase
    {
        public DateTime Fecha { get; set; }
        public string Entidad { get; set; }
        public long IDEntidad { get => Fk() ?? 0; set => Fk(value); }
        public string Motivo { get; set; }
        public string Funcion { get; set; }
        public Usuario Usuario { get => Ref<Usuario>(); set => Ref(value); }
    }
}
