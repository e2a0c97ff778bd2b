using System;

namespace IPoint.Entities
{
    /// <summary>A user's clock-in and clock-out at a branch, with the role worked.</summary>
    public partial class EntradaSalida : EntityBase
    {
        public DateTime Entrada { get; set; }
        public DateTime? Salida { get; set; }
        public string ComentariosRegistro { get; set; }
        public Usuario Usuario { get => Ref<Usuario>(); set => Ref(value); }
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
        public TipoEmpleado TipoEmpleado { get => Ref<TipoEmpleado>(); set => Ref(value); }
        public long? IDUsuario { get => Fk(); set => Fk(value); }
        public long? IDSucursal { get => Fk(); set => Fk(value); }
        /// <summary>Time between entry and exit; null while the record is open.</summary>
        public TimeSpan? TiempoTrabajado => Salida - Entrada;
    }
}
