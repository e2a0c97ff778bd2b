using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    /// <summary>A SKU's stock at a branch and, per period (0 = before the first month, else the month), what enters, leaves and stays available.</summary>
    public partial class SKUEmpresaDisponible
    {
        public SKUEmpresaSelectionData SKUEmpresa { get; set; }
        public double StockActual { get; set; }
        public string Precio { get; set; }
        public Dictionary<int, DisponiblePeriodo> Disponible { get; } = new Dictionary<int, DisponiblePeriodo>();

        public bool AreAllZero() => Disponible.Values.All(x => x.Entradas == 0 && x.Salidas == 0 && x.Disponible == 0);
    }

    public partial class DisponiblePeriodo
    {
        public double Entradas { get; set; }
        public double Salidas { get; set; }
        public double Disponible { get; set; }
    }
}
