/*
 * Plain display row with no logic. The user, branch, seller and employee type arrive as text
 * rather than IDs, next to the recalculated period, the run date and the number of commissions
 * produced.
 */
using System;

namespace IPoint.Common.BL.ParamObjects
{
    /// <summary>A row of the list of commission recalculations.</summary>
    public class RecalculoComisionSelectionData
    {
        public long IDRecalculo { get; set; }
        public DateTime Fecha { get; set; }
        public string Usuario { get; set; }
        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
        public string Sucursal { get; set; }
        public string Vendedor { get; set; }
        public string TipoEmpleado { get; set; }
        public int CantidadComisiones { get; set; }
    }
}
