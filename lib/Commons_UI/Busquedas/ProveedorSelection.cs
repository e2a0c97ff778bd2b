/*
 * Lists suppliers in a code and name selection window. Suppliers are loaded with their
 * DatosEmpresa and filtered in memory by company, code and name. Rows are ProveedorSelectionData,
 * which also carry NumRegImpositivo and NroContabilidad.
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
    /// <summary>Search of suppliers by code and name (those of the session's company or of none).</summary>
    public class ProveedorSelection : SingletonEntitySelectionWindow<Proveedor, ProveedorSelection>
    {
        readonly TextEdit _codigo, _nombre;

        protected ProveedorSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            Content = SelectionLayout.Create(out _codigo, out _nombre);
            Titulo = ResourceHelper.GetEntytyDisplayName(nameof(Proveedor));
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Without a session company every supplier passes. With one, suppliers of that company
            // and suppliers with no company pass.
            Empresa empresa = App.SessionManager?.Empresa;
            // Results are sorted by name after both filters.
            return Facade.GetAllEmptyObject<Proveedor>(_QueryHelper, false, x => x.DatosEmpresa)
                .Where(p => empresa == null || p.IDEmpresa == null || p.IDEmpresa == empresa.ID)
                .Where(p => SelectionLayout.Matches(p.Codigo, _codigo.Text) && SelectionLayout.Matches(p.Nombre, _nombre.Text))
                .OrderBy(p => p.Nombre)
                .Select(p => (EntitySelectionData)new ProveedorSelectionData { ID = p.ID, Codigo = p.Codigo, Nombre = p.Nombre, NumRegImpositivo = p.NumRegImpositivo, NroContabilidad = p.NroContabilidad })
                .ToList();
        }
    }
}
