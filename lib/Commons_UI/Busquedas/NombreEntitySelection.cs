/*
 * Generic code and name search for any NombreEntity type, titled with the display name of the
 * type. Every entity is loaded and then filtered in memory, so each search fetches all rows
 * whatever the filter texts are.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Busquedas
{
    /// <summary>Search by name of entities that have no selection window of their own (areas, seasons).</summary>
    public class NombreEntitySelection<T> : SingletonEntitySelectionWindow<T, NombreEntitySelection<T>> where T : NombreEntity, new()
    {
        readonly TextEdit _codigo, _nombre;

        protected NombreEntitySelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            Content = SelectionLayout.Create(out _codigo, out _nombre);
            Titulo = ResourceHelper.GetEntytyDisplayName(typeof(T).Name);
        }

        /// <summary>
        /// Types that are not CodigoNombreEntity have a null code, which matches an empty code
        /// filter but no typed one. Results are sorted by name.
        /// </summary>
        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
            => Facade.GetAllEmptyObject<T>(_QueryHelper, false)
                .Where(x => SelectionLayout.Matches((x as CodigoNombreEntity)?.Codigo, _codigo.Text) && SelectionLayout.Matches(x.Nombre, _nombre.Text))
                .OrderBy(x => x.Nombre).Select(CreateDataFromEntity).ToList();
    }
}
