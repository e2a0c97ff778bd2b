using System;

namespace IPoint.Entities
{
    public partial class EntradaSalida
    {
        public DateTime FechaHora => Entrada;
        /// <summary>The record has its exit.</summary>
        public bool Cerrada => Salida.HasValue;
        /// <summary>An absence or day off: stored without a role.</summary>
        public bool EsRegistroFalta => GetFK("IDTipoEmpleado") == null;
    }

    public partial class SucursalEmpleadosVar
    {
        public DateTime VigenciaDesde { get => FechaDesde; set => FechaDesde = value; }
        public DateTime? VigenciaHasta { get => FechaHasta; set => FechaHasta = value; }
    }

    public partial class TipoEmpleado
    {
        bool _controlHorario = true;
        /// <summary>Whether entries and exits may be recorded in this role.</summary>
        public bool HabilitadoControlHorario { get => _controlHorario; set => Set(ref _controlHorario, value); }
    }
}
