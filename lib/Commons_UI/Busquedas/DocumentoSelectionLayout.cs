/*
 * Builds the shared body of the document searches: a horizontal row of labelled date editors, a
 * number editor when asked for, and a grid with Codigo, Nombre and the given extra columns. Owners
 * read the typed filter values through FechaDesde, FechaHasta and NumeroValue, and can subscribe
 * to FiltroCambiado to react to edits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Properties;

namespace IPoint.Commons.UI.Busquedas
{
    /// <summary>Body of the document searches: day range (and number) filters, the document's columns.</summary>
    class DocumentoSelectionLayout
    {
        public readonly DateEdit Desde = new DateEdit { Width = 110, Margin = new Thickness(4, 0, 12, 0) };
        public readonly DateEdit Hasta = new DateEdit { Width = 110, Margin = new Thickness(4, 0, 12, 0) };
        /// <summary>
        /// Created even when conNumero is false. It is then not shown, but it still raises
        /// FiltroCambiado if its value changes.
        /// </summary>
        public readonly TextEdit Numero = new TextEdit { Width = 100, Margin = new Thickness(4, 0, 0, 0) };
        public readonly EntitySelection Control;

        public DocumentoSelectionLayout(bool conNumero, params string[] columnas)
        {
            var filters = new StackPanel { Orientation = Orientation.Horizontal };
            Add(filters, Labels.Selection_FechaDesde, Desde);
            Add(filters, Labels.Selection_FechaHasta, Hasta);
            if (conNumero) Add(filters, Labels.Selection_Numero, Numero);
            Control = new EntitySelection { Filters = filters };
            // All three editors share one handler, which runs on any edit value change, including
            // changes made in code.
            foreach (var e in new BaseEdit[] { Desde, Hasta, Numero }) e.EditValueChanged += (s, a) => FiltroCambiado?.Invoke();
            Control.Columns.Add(new GridColumn { FieldName = "Codigo", Header = Labels.Selection_Codigo });
            Control.Columns.Add(new GridColumn { FieldName = "Nombre", Header = Labels.Selection_Nombre });
            // Headers come from the Selection_<name> resource and fall back to the field name
            // itself. For example, "Total" uses Selection_Total if that resource exists, otherwise
            // the text "Total".
            foreach (var c in columnas)
                Control.Columns.Add(new GridColumn { FieldName = c, Header = Labels.ResourceManager.GetString("Selection_" + c) ?? c });
        }

        static void Add(Panel panel, string label, FrameworkElement editor)
        {
            panel.Children.Add(new TextBlock { Text = label, VerticalAlignment = VerticalAlignment.Center });
            panel.Children.Add(editor);
        }

        /// <summary>Raised when the user changes a filter.</summary>
        public event Action FiltroCambiado;

        /// <summary>
        /// Null when the editor is empty or holds something other than a DateTime; setting null
        /// clears the editor.
        /// </summary>
        public DateTime? FechaDesde { get => Desde.EditValue as DateTime?; set => Desde.EditValue = value; }
        public DateTime? FechaHasta { get => Hasta.EditValue as DateTime?; set => Hasta.EditValue = value; }
        /// <summary>
        /// Null when the text is empty or not a whole number. For example, "12a" and "1.5" give
        /// null, while "0042" gives 42.
        /// </summary>
        public long? NumeroValue => long.TryParse(Numero.Text, out var n) ? n : (long?)null;
    }
}
