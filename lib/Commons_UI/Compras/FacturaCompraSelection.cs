using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Compras
{
    /// <summary>Search of purchase invoices by day range and number.</summary>
    public class FacturaCompraSelection : EntitySelectionWindow<FacturaCompra>
    {
        readonly DocumentoSelectionLayout _layout = new DocumentoSelectionLayout(true, "Fecha", "Moneda", "Total");
        EntityID<FacturaCompra> _factura;

        protected FacturaCompraSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            Content = _layout.Control;
            Titulo = ResourceHelper.GetEntytyDisplayName(nameof(FacturaCompra));
            _layout.FiltroCambiado += () => _factura = null;
        }

        /// <summary>A view of one purchase invoice, already searched.</summary>
        public static FacturaCompraSelection CreateFacturaCompraSelection(IIPointApp app, EntityID<FacturaCompra> factura)
        {
            var sel = new FacturaCompraSelection(app, SelectionType.ViewSelection) { _factura = factura };
            sel.Search(null);
            return sel;
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
            => Facade.GetFacturasCompraByFilter(_layout.FechaDesde, _layout.FechaHasta, _layout.NumeroValue, _factura, _QueryHelper).Cast<EntitySelectionData>().ToList();
    }
}
