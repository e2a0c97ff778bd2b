/*
 * Holds SelectionLayout, the helper that builds the code and name filter row and the grid used by
 * the simple searches, together with two searches built on it. SucursalSelection and
 * EmpleadoSelection each load all rows and filter them in memory by session company and by the two
 * texts with Matches. They then sort the rows by name and map them to selection rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Properties;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Busquedas
{
    /// <summary>Builds the body of the framework's selection windows: a code and a name filter, code and name columns.</summary>
    static class SelectionLayout
    {
        /// <summary>
        /// Creates fresh editors on each call and returns them through the out parameters, so each
        /// window reads its own filter texts at search time.
        /// </summary>
        public static EntitySelection Create(out TextEdit codigo, out TextEdit nombre, params string[] extraColumns)
        {
            codigo = new TextEdit { Width = 100, Margin = new Thickness(4, 0, 12, 0) };
            nombre = new TextEdit { Width = 220, Margin = new Thickness(4, 0, 0, 0) };
            var filters = new StackPanel { Orientation = Orientation.Horizontal };
            filters.Children.Add(new TextBlock { Text = Labels.Selection_Codigo, VerticalAlignment = VerticalAlignment.Center });
            filters.Children.Add(codigo);
            filters.Children.Add(new TextBlock { Text = Labels.Selection_Nombre, VerticalAlignment = VerticalAlignment.Center });
            filters.Children.Add(nombre);
            var control = new EntitySelection { Filters = filters };
            control.Columns.Add(new GridColumn { FieldName = "Codigo", Header = Labels.Selection_Codigo });
            control.Columns.Add(new GridColumn { FieldName = "Nombre", Header = Labels.Selection_Nombre });
            return control;
        }

        /// <summary>Whether the text contains the filter, ignoring case; an empty filter matches all.</summary>
        public static bool Matches(string text, string filter) =>
            string.IsNullOrWhiteSpace(filter) || (text ?? "").IndexOf(filter.Trim(), System.StringComparison.OrdinalIgnoreCase) >= 0;
    }

    /// <summary>Search of branches, limited to the session's company when there is one.</summary>
    public class SucursalSelection : SingletonEntitySelectionWindow<Sucursal, SucursalSelection>
    {
        readonly TextEdit _codigo, _nombre;

        protected SucursalSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            Content = SelectionLayout.Create(out _codigo, out _nombre);
            Titulo = EntitiesTitle();
        }

        static string EntitiesTitle() => ResourceHelper.GetEntytyDisplayName(nameof(Sucursal));

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Without a session company every branch shows; with one, only that company's branches
            // show, and branches with no company are left out.
            Empresa empresa = App.SessionManager?.Empresa;
            return Facade.GetAllEmptyObject<Sucursal>(_QueryHelper)
                .Where(s => empresa == null || s.IDEmpresa == empresa.ID)
                .Where(s => SelectionLayout.Matches(s.Codigo, _codigo.Text) && SelectionLayout.Matches(s.Nombre, _nombre.Text))
                .OrderBy(s => s.Nombre)
                .Select(s => (EntitySelectionData)new EntitySelectionData<Sucursal> { ID = s.ID, Codigo = s.Codigo, Nombre = s.Nombre })
                .ToList();
        }
    }

    /// <summary>Search of employees not deleted (of the session's company when there is one); rows carry the employee's key.</summary>
    public class EmpleadoSelection : SingletonEntitySelectionWindow<Cliente, EmpleadoSelection>
    {
        readonly TextEdit _codigo, _nombre;

        protected EmpleadoSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            Content = SelectionLayout.Create(out _codigo, out _nombre);
            Titulo = ResourceHelper.GetEntytyDisplayName(nameof(Empleado));
        }

        /// <summary>
        /// Employees are loaded with their Empresa so that the company check can read e.Empresa.ID.
        /// Deleted employees are skipped, and employees with no company pass the company check.
        /// </summary>
        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            Empresa empresa = App.SessionManager?.Empresa;
            // The code filter matches the employee number as text. For example, the filter "12"
            // matches employees 12, 112 and 1203. Rows are typed as Cliente selection data but
            // hold the employee's ID.
            return Facade.GetAllObject<Empleado>(_QueryHelper, false, x => x.Empresa)
                .Where(e => !e.Borrado && (empresa == null || e.Empresa == null || e.Empresa.ID == empresa.ID))
                .Where(e => SelectionLayout.Matches(e.NumeroEmpleado.ToString(), _codigo.Text) && SelectionLayout.Matches(e.Nombre, _nombre.Text))
                .OrderBy(e => e.Nombre)
                .Select(e => (EntitySelectionData)new EntitySelectionData<Cliente> { ID = e.ID, Codigo = e.NumeroEmpleado.ToString(), Nombre = e.Nombre })
                .ToList();
        }
    }
}
