using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Busquedas
{
    /// <summary>Search of users by user name (code) and employee name.</summary>
    public class UsuarioSelection : SingletonEntitySelectionWindow<Usuario, UsuarioSelection>
    {
        readonly TextEdit _codigo, _nombre;

        protected UsuarioSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            Content = SelectionLayout.Create(out _codigo, out _nombre);
            Titulo = ResourceHelper.GetEntytyDisplayName(nameof(Usuario));
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait) =>
            Facade.GetUsuariosByFilters(_codigo.Text, null, _nombre.Text, null, false, _QueryHelper).Cast<EntitySelectionData>().ToList();
    }
}
