using System;
using IPoint.Entities;

namespace IPoint.Commons.UI.Misc
{
    public partial class EmpleadoVarPopup
    {
        public void SetHoraVigenciaDesde(DateTime desde) => EmpleadoVar.VigenciaDesde = desde;
        public void SetEmpleado(Empleado empleado) => EmpleadoVar.Empleado = empleado;
        public void SetTipoEmpleado(TipoEmpleado tipo) => EmpleadoVar.TipoEmpleado = tipo;
    }
}
