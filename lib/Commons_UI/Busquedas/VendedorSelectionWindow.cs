using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Busquedas
{
    /// <summary>Search of the users that sell (sellers), by user name and employee name.</summary>
    public class VendedorSelectionWindow : SingletonEntitySelectionWindow<Usuario, VendedorSelectionWindow>
    {
        readonly TextEdit _codigo, _nombre;

        protected VendedorSelectionWindow(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            Content = SelectionLayout.Create(out _codigo, out _nombre);
            Titulo = "Vendedor";
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait) =>
            Facade.GetUsuariosByFilters(_codigo.Text, null, _nombre.Text, null, false, _QueryHelper).Cast<EntitySelectionData>().ToList();
    }
}
