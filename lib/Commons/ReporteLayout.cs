using IPoint.Commons.Interfaces;
using IPoint.Commons.Utils;

namespace IPoint.Commons.Utils
{
    /// <summary>What a report layout prints.</summary>
    public enum TipoReporte { Generico = 0, Factura = 1, FacturaCFE = 2, LAYOUT_VALE_NORVENIX = 3, Etiquetas = 4 }
}

namespace IPoint.Commons.Interfaces
{
    /// <summary>A printable report layout: stored ones are ReporteLayout.</summary>
    public interface IReporteLayout
    {
        string Nombre { get; }
        TipoReporte TipoReporte { get; }
        string Layout { get; }
    }
}

namespace IPoint.Entities
{
    /// <summary>A report layout stored in the database; Layout holds its definition.</summary>
    public partial class ReporteLayout : EntityBase, IReporteLayout
    {
        public string Nombre { get; set; }
        public TipoReporte TipoReporte { get; set; }
        public string Layout { get; set; }
    }
}
