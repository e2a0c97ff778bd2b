/*
 * Lists cash counts in a window whose body is a date-range layout with no number filter, with
 * Fecha, EsApertura and Total columns. The branch filter comes from the session when the window is
 * built. GetSelectionWithFilter can replace it with the branch of a given count's cash register,
 * and it sets the dates and the branch before calling Search so that the first query already uses
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Busquedas
{
    /// <summary>Search of cash counts by day range, in the session's branch when there is one.</summary>
    public partial class ArqueoSelection : EntitySelectionWindow<ArqueoCaja>
    {
        readonly DocumentoSelectionLayout _layout = new DocumentoSelectionLayout(false, "Fecha", "EsApertura", "Total");
        /// <summary>
        /// Stays null when the session has no branch, and null is then passed to the query as it
        /// is.
        /// </summary>
        EntityID<Sucursal> _sucursal;
        EntityID<Caja> _caja;

        public ArqueoSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            Content = _layout.Control;
            Titulo = ResourceHelper.GetEntytyDisplayName(nameof(ArqueoCaja));
            var s = App?.SessionManager?.Sucursal;
            if (s != null) _sucursal = new EntityID<Sucursal>(s.ID);
        }

        /// <summary>The cash counts of the day and branch of the given one, already searched.</summary>
        public static ArqueoSelection GetSelectionWithFilter(IIPointApp app, ArqueoCaja arqueo, WaitCursorHelper wait)
        {
            var sel = new ArqueoSelection(app, SelectionType.ViewSelection);
            // Both ends get the count's date with its time dropped. For example, a count at 14:30
            // on a day gives Desde = Hasta = that day at 00:00.
            sel._layout.FechaDesde = sel._layout.FechaHasta = arqueo.Fecha.Date;
            var idSucursal = arqueo.Caja?.GetFK("IDSucursal");
            // The session branch is replaced only when the cash register carries an IDSucursal
            // key; otherwise the branch set by the constructor stays.
            if (idSucursal != null) sel._sucursal = new EntityID<Sucursal>(idSucursal.Value);
            sel.Search(wait);
            return sel;
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
            => Facade.GetArqueosCajaByFilter(_layout.FechaDesde, _layout.FechaHasta, _sucursal, _caja, _QueryHelper).Cast<EntitySelectionData>().ToList();
    }
}
