/*
 * Lists receipts in a date-range and number search whose grid also shows Fecha, Moneda and Total.
 * SetRecibo can add a receipt key that narrows the query to a single receipt. That key lasts until
 * the user changes any filter.
 */
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Busquedas
{
    /// <summary>Search of sales receipts by day range and number; SetRecibo shows one receipt.</summary>
    public class ReciboSelection : SingletonEntitySelectionWindow<Recibo, ReciboSelection>
    {
        readonly DocumentoSelectionLayout _layout = new DocumentoSelectionLayout(true, "Fecha", "Moneda", "Total");
        EntityID<Recibo> _recibo;

        protected ReciboSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            Content = _layout.Control;
            Titulo = ResourceHelper.GetEntytyDisplayName(nameof(Recibo));
            // Any filter change drops the single-receipt key, so later searches follow only the
            // visible filters.
            _layout.FiltroCambiado += () => _recibo = null;
        }

        /// <summary>Clears the other filters and searches only this receipt.</summary>
        public void SetRecibo(EntityID<Recibo> recibo)
        {
            // The filters are cleared before _recibo is set, because each clear can raise
            // FiltroCambiado and reset the key.
            _layout.FechaDesde = _layout.FechaHasta = null;
            _layout.Numero.Text = null;
            _recibo = recibo;
            // Runs the search at once, with no wait cursor.
            Search(null);
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
            => Facade.GetRecibosByFilter(_layout.FechaDesde, _layout.FechaHasta, _layout.NumeroValue, _recibo, _QueryHelper).Cast<EntitySelectionData>().ToList();
    }
}
