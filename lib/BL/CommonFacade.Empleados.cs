using IPoint.Commons.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Commons.Exceptions;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The highest employee number in use (0 when none).</summary>
        public long GetLastNumberEmp()
            => Convert.ToInt64(Run(null, q => Store.Scalar(q, "SELECT coalesce(max(\"NumeroEmpleado\"), 0) FROM \"Empleado\"")));

        /// <summary>The employee's loyalty cards, with their card types.</summary>
        public List<FidelizacionCliente> GetFidelizacionesCliente(EntityID<Empleado> empleado)
            => GetFidelizacionesCliente(empleado.ID, TipoCliente.Empleado);

        /// <summary>The loyalty cards of an employee (TipoCliente.Empleado) or of a retail client, by number.</summary>
        public List<FidelizacionCliente> GetFidelizacionesCliente(long idCliente, TipoCliente tipo)
            => Filter<FidelizacionCliente>(null, true, (tipo == TipoCliente.Empleado ? "\"IDEmpleado\"" : "\"IDClienteRetail\"") + " = @p0", idCliente)
                .OrderBy(x => x.Numero).ToList();

        /// <summary>Saves a loyalty card: card type required, number positive and not used by another card.</summary>
        public void SaveFidelizacionCliente(FidelizacionCliente f)
        {
            if (f.TarjetaFidelizacion == null || f.Numero <= 0)
                throw new BusinessException("Indique el tipo de tarjeta y un número mayor que cero.", ExceptionType.BusinessRulesViolatedException);
            if (Filter<FidelizacionCliente>(null, false, "\"Numero\" = @p0 AND \"IDFidelizacionCliente\" <> @p1", f.Numero, f.ID).Any())
                throw new BusinessException("Ya existe una tarjeta con el número " + f.Numero + ".", ExceptionType.BusinessRulesViolatedException);
            SaveObject(f);
        }
    }
}
