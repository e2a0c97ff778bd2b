/*
 * Lists price lists in a code and name selection window, passing both filter texts to the server
 * facade's price list query, which returns the rows already typed for the grid.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;

namespace IPoint.Commons.UI.Busquedas
{
    /// <summary>Search of price lists by code and name; rows are ListaPrecioSelectionData.</summary>
    public class ListaPrecioSelection : SingletonEntitySelectionWindow<ListaPrecio, ListaPrecioSelection>
    {
        readonly TextEdit _codigo, _nombre;

        protected ListaPrecioSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            Content = SelectionLayout.Create(out _codigo, out _nombre);
            Titulo = ResourceHelper.GetEntytyDisplayName(nameof(ListaPrecio));
        }

        /// <summary>
        /// The cast throws InvalidCastException when Facade is not a ServerFacade, so this window
        /// needs that facade.
        /// </summary>
        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait) =>
            ((ServerFacade)Facade).GetListasPreciosByFilters(_codigo.Text, _nombre.Text, false, _QueryHelper).Cast<EntitySelectionData>().ToList();
    }
}
