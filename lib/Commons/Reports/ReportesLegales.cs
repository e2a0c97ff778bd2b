/*
 * Defines two legal-book table reports built on ReporteTabla, along with their row data types.
 * Each report reads its DataSource as the expected collection and treats any other value as empty.
 * From that collection it yields header lines through Encabezado and one object array per row
 * through Filas, each array in the same order as Columnas. Nothing is cached: every call
 * recomputes its results from DataSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Entities;

namespace IPoint.Reports.ReportesLegales
{
    /// <summary>The cash movements of a period (and branch) for the income/expenses subdiary.</summary>
    public class MovimientosCajaSubdiarioData
    {
        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
        public SucursalSelectionData Sucursal { get; set; }
        public List<MovimientoCajaSelectionData> Movimientos { get; set; } = new List<MovimientoCajaSelectionData>();
    }

    /// <summary>Subdiary of cash income and expenses: one row per movement, DataSource a list of MovimientosCajaSubdiarioData.</summary>
    public class SubdiarioIngresosEgresosCaja : ReporteTabla
    {
        /// <summary>
        /// The title is fixed; only the starting page number varies.
        /// </summary>
        public SubdiarioIngresosEgresosCaja(int startPage) : base("Subdiario de Ingresos/Egresos", startPage) { }

        /// <summary>
        /// A null DataSource, or one that is not this element type, behaves as an empty report.
        /// </summary>
        IEnumerable<MovimientosCajaSubdiarioData> Datos => DataSource as IEnumerable<MovimientosCajaSubdiarioData> ?? new MovimientosCajaSubdiarioData[0];

        public override string[] Columnas => new[] { "Fecha", "Sucursal", "Tipo de movimiento", "Medio de pago", "Moneda", "Ingreso", "Egreso" };

        /// <summary>
        /// Yields one header line per data item. A null Sucursal prints "Todas".
        /// </summary>
        public override IEnumerable<string> Encabezado()
            => Datos.Select(d => $"Período {d.FechaDesde:d} - {d.FechaHasta:d}   Sucursal: {d.Sucursal?.Nombre ?? "Todas"}");

        /// <summary>
        /// Movements are sorted by date within each data item, not across items. The signed amount
        /// Monto*Signo chooses the column: Monto 100 with Signo -1 gives -100, so Ingreso is 0 and
        /// Egreso is 100; an amount of 0 goes to Ingreso as 0.
        /// </summary>
        public override IEnumerable<object[]> Filas()
            => Datos.SelectMany(d => d.Movimientos.OrderBy(m => m.Fecha)).Select(m => new object[]
                { m.Fecha.ToShortDateString(), m.Sucursal, m.TipoMovimiento, m.Medio_Pago, m.Moneda, m.Monto * m.Signo >= 0 ? m.Monto * m.Signo : 0m, m.Monto * m.Signo < 0 ? -m.Monto * m.Signo : 0m });
    }

    /// <summary>A sales invoice of the VAT subdiary.</summary>
    public class SubdiarioIVALinea
    {
        public DateTime Fecha { get; set; }
        public string Comprobante { get; set; }
        public string Cliente { get; set; }
        public string Sucursal { get; set; }
        public decimal Neto { get; set; }
        public decimal IVA { get; set; }
        public decimal Total { get; set; }
    }

    /// <summary>VAT subdiary of sales: DataSource a list of SubdiarioIVALinea.</summary>
    public class SubdiarioIVA : ReporteTabla
    {
        /// <summary>
        /// The period and branch come from the constructor; the lines come from DataSource.
        /// </summary>
        public SubdiarioIVA(DateTime desde, DateTime hasta, string sucursal, int startPage) : base("Subdiario de IVA Ventas", startPage)
        {
            FechaDesde = desde;
            FechaHasta = hasta;
            Sucursal = sucursal;
        }

        public DateTime FechaDesde { get; }
        public DateTime FechaHasta { get; }
        public string Sucursal { get; }
        /// <summary>
        /// Only a List (or subclass) of SubdiarioIVALinea is used; any other DataSource gives a new
        /// empty list on each access.
        /// </summary>
        public List<SubdiarioIVALinea> Lineas => DataSource as List<SubdiarioIVALinea> ?? new List<SubdiarioIVALinea>();

        public override string[] Columnas => new[] { "Fecha", "Comprobante", "Cliente", "Sucursal", "Neto", "IVA", "Total" };

        public override IEnumerable<string> Encabezado()
        {
            yield return $"Período {FechaDesde:d} - {FechaHasta:d}   Sucursal: {Sucursal ?? "Todas"}";
            // The totals are summed over every line on each enumeration. With no lines each prints
            // 0.00, formatted in the current culture.
            yield return $"Totales: neto {Lineas.Sum(x => x.Neto):N2}   IVA {Lineas.Sum(x => x.IVA):N2}   total {Lineas.Sum(x => x.Total):N2}";
        }

        public override IEnumerable<object[]> Filas()
            => Lineas.Select(l => new object[] { l.Fecha.ToShortDateString(), l.Comprobante, l.Cliente, l.Sucursal, l.Neto, l.IVA, l.Total });
    }
}
