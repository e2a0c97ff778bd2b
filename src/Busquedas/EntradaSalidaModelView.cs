/*
 * Builds a display row for attendance records, each with an entry time, an optional exit time and
 * a worked time. One constructor wraps a single record; the other merges a list, reading user,
 * employee and branch data from its first element and deriving totals from all of them. In the
 * merged row, Entrada is the earliest entry and Salida is the exit of the latest entry. Worked
 * time is the sum over all records, and rest time is the gaps between consecutive records,
 * computed by CalcularDescanso after the totals loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace BeldeVik.Busquedas
{
    public class EntradaSalidaModelView
    {
        public List<long> IDs { get; set; }

        public string NombreSucursal { get; set; }

        public Imagen Foto { get; set; }

        public string NombreUsuario { get; set; }

        public long NumeroEmpleado { get; set; }

        public string NombreEmpleado { get; set; }

        public string PuestoEmpleado { get; set; }
        public string PuestoMarcado { get; set; }

        public DateTime Entrada { get; set; }

        public DateTime? Salida { get; set; }
        public DateTime? PrimerDescanso { get; set; }

        public string Comentarios { get; set; }

        public TimeSpan? TiempoTrabajado { get; set; }
        public TimeSpan? TiempoDescanso { get; set; }
        /// <summary>
        /// Recomputed on each read and rounded to two decimals, e.g. 8 h 20 min gives 8.333… and
        /// then 8.33; null when TiempoTrabajado is null.
        /// </summary>
        public double? HorasTrabajadas
        {
            get
            {
                return TiempoTrabajado == null ? 
                    (double?)null :
                    Math.Round(TiempoTrabajado.Value.TotalHours, 2);
            }
        }
        public int CantidadDescansos { get; set; }

        /// <summary>
        /// With one record, PrimerDescanso and TiempoDescanso stay null and CantidadDescansos stays
        /// 0.
        /// </summary>
        public EntradaSalidaModelView(EntradaSalida pEntradaSalida)
        {
            IDs = new List<long>();
            IDs.Add(pEntradaSalida.ID);

            NombreSucursal = pEntradaSalida.Sucursal != null ? pEntradaSalida.Sucursal.Nombre : null;

            NombreUsuario = pEntradaSalida.Usuario.NombreUsuario;
            NumeroEmpleado = pEntradaSalida.Usuario.Empleado.NumeroEmpleado;
            // The employee must be a ClienteRetail, or the cast throws InvalidCastException.
            NombreEmpleado = ((ClienteRetail)pEntradaSalida.Usuario.Empleado).NombreApellido;

            PuestoEmpleado = pEntradaSalida.Usuario.Empleado.TipoEmpleado != null ? pEntradaSalida.Usuario.Empleado.TipoEmpleado.Nombre : null;
            PuestoMarcado = pEntradaSalida.TipoEmpleado != null ? pEntradaSalida.TipoEmpleado.Nombre : null;
            Foto = pEntradaSalida.Usuario.Foto;
            Entrada = pEntradaSalida.Entrada;
            Salida = pEntradaSalida.Salida;
            Comentarios = pEntradaSalida.ComentariosRegistro;
            TiempoTrabajado = pEntradaSalida.TiempoTrabajado;
        }
        public EntradaSalidaModelView(List<EntradaSalida> pListEntradaSalida)
        {
            // An empty list is rejected as well as null, since First() below needs an element.
            if (pListEntradaSalida == null || !pListEntradaSalida.Any())
                throw new ArgumentNullException("pListEntradaSalida");

            IDs = new List<long>();

            foreach (EntradaSalida eDtatos in pListEntradaSalida)
                IDs.Add(eDtatos.ID);

            // Taken in list order, not sorted, so the header fields come from whichever record is
            // first in the list.
            EntradaSalida EntradaSalida = pListEntradaSalida.First();

            NombreSucursal = EntradaSalida.Sucursal != null ? EntradaSalida.Sucursal.Nombre : null;

            NombreUsuario = EntradaSalida.Usuario.NombreUsuario;
            NumeroEmpleado = EntradaSalida.Usuario.Empleado.NumeroEmpleado;
            NombreEmpleado = ((ClienteRetail)EntradaSalida.Usuario.Empleado).NombreApellido;
            PuestoEmpleado = EntradaSalida.Usuario.Empleado.TipoEmpleado != null ? EntradaSalida.Usuario.Empleado.TipoEmpleado.Nombre : null;
            PuestoMarcado = EntradaSalida.TipoEmpleado != null ? EntradaSalida.TipoEmpleado.Nombre : null;
            Foto = EntradaSalida.Usuario.Foto;
            // Each extra record counts as one break, e.g. three records give 2.
            CantidadDescansos = pListEntradaSalida.Count() - 1;
            Entrada = pListEntradaSalida.OrderBy(x => x.Entrada).First().Entrada;
            // Null when the record with the latest entry has no exit yet.
            Salida = pListEntradaSalida.OrderByDescending(x => x.Entrada).First().Salida;
            // Starts at zero, so the merged value is never null; records without TiempoTrabajado
            // add nothing.
            TiempoTrabajado = new TimeSpan();
            // A first break exists only with two or more records and an exit on the earliest one.
            if (pListEntradaSalida.Count > 1 && pListEntradaSalida.OrderBy(x => x.Entrada).First().Salida.HasValue)
            {
                // Keeps only the time of day on the first day of year 1, dropping the date. Stays
                // null if the earliest record has no Salida.
                PrimerDescanso = new DateTime().Add(pListEntradaSalida.OrderBy(x => x.Entrada).First().Salida.Value.TimeOfDay);
            }

            StringBuilder sb = new StringBuilder();
            foreach (var EntradaSalidaItem in pListEntradaSalida)
            {
                if (EntradaSalidaItem.TiempoTrabajado.HasValue)
                {
                    TiempoTrabajado = TiempoTrabajado.Value.Add(EntradaSalidaItem.TiempoTrabajado.Value);
                }
                // Blank comments are skipped, and each kept comment is followed by a line break,
                // so non-empty text ends with one.
                if (!EntradaSalidaItem.ComentariosRegistro.IsNullOrWhiteSpace())
                {
                    sb.AppendLine(EntradaSalidaItem.ComentariosRegistro);
                }
            }
            CalcularDescanso(pListEntradaSalida);
            this.Comentarios = sb.ToString();
        }

        private void CalcularDescanso(List<EntradaSalida> pListEntradaSalida)
        {
            TiempoDescanso = new TimeSpan();
            List<EntradaSalida> lstAux = pListEntradaSalida.OrderBy(x => x.Entrada).ToList();
            // Sums the gap between each record's exit and the next record's entry, e.g.
            // 09:00–13:00 then 14:00–18:00 gives 1 h; a record with no exit adds nothing.
            for (int i = 0; i < lstAux.Count - 1; i++)
            {
                if (lstAux[i].Salida != null)
                {
                    TiempoDescanso = TiempoDescanso.Value.Add(lstAux[i + 1].Entrada.Subtract(lstAux[i].Salida.Value));
                }
            }
            // Keeps only the Hours and Minutes parts, so seconds and whole days are dropped, e.g.
            // 1:05:40 becomes 1:05.
            int Hours = TiempoDescanso.Value.Hours;
            TiempoDescanso = new TimeSpan(Hours, TiempoDescanso.Value.Minutes, 0);
        }
    }
}
