using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    /// <summary>Stock of one SKU of a company at one branch: on hand and, when projected, its parts.</summary>
    public partial class ConsultaStock
    {
        public SKUEmpresaSelectionData SKUEmpresaData { get; set; }
        public Sucursal Sucursal { get; set; }
        public double CantidadDeposito { get; set; }
        public double CantidadPedida { get; set; }
        public double CantidadReservada { get; set; }
        public double CantidadARemitir { get; set; }
        public double CantidadTransitoEnviar { get; set; }
        public double CantidadTransitoRecibir { get; set; }
        public long IDSkuEmpresa => SKUEmpresaData.ID;
        public double Stock { get; set; }
        /// <summary>Stock less what pending orders take out of the branch.</summary>
        public double StockDisponible { get; set; }
        public double CantidadAMover { get; set; }
        /// <summary>On hand plus ordered and incoming, less reserved, to ship and outgoing.</summary>
        public double CantidadTeorica => CantidadDeposito + CantidadPedida + CantidadTransitoRecibir - CantidadReservada - CantidadARemitir - CantidadTransitoEnviar;
    }

    public partial class SKUEmpresaSelectionData
    {
        public string FullNombre => string.Join(" ", new[] { Nombre, Talle?.Nombre, Calidad }.Where(x => !string.IsNullOrEmpty(x)));
    }
}
