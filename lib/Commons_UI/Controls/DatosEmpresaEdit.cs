/*
 * Builds a grid of labelled text boxes, one row per field of the DatosEmpresa in the DataContext,
 * the address fields taken from the first entry of Direcciones. Each box is bound two-way but
 * writes back only when UpdateSource is called, and UpdateTarget reloads every box from the
 * DataContext. Typing in a box tells ParentWindow that the screen was modified.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IPoint.Common.BL;
using IPoint.Commons.UI.BaseWindows;

namespace IPoint.Commons.UI.Controls
{
    /// <summary>Edits a DatosEmpresa (its DataContext): legal name, contact and first address. Edits reach it on UpdateSource.</summary>
    public partial class DatosEmpresaEdit : UserControl
    {
        /// <summary>
        /// Holds each box's binding so that UpdateTarget and UpdateSource can act on all of them at
        /// once.
        /// </summary>
        readonly List<BindingExpressionBase> _bindings = new List<BindingExpressionBase>();
        readonly Grid _grid = new Grid();

        /// <summary>The screen told of each edit.</summary>
        public CasoUso ParentWindow { get; set; }

        public DatosEmpresaEdit()
        {
            // The labels get an auto-sized column and the boxes take the rest of the width.
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _grid.ColumnDefinitions.Add(new ColumnDefinition());
            Campo("Razón social", "RazonSocial");
            Campo("Contacto", "Contacto.Nombre");
            Campo("Teléfono", "Contacto.Telefono");
            Campo("Email", "Contacto.Email");
            Campo("Calle", "Direcciones[0].Direccion.Calle");
            Campo("Número", "Direcciones[0].Direccion.Numero");
            Campo("Ciudad", "Direcciones[0].Direccion.Ciudad");
            Content = _grid;
        }

        void Campo(string label, string path)
        {
            // The row count before adding gives the new row's index, so the first field gets row 0
            // and the seventh gets row 6.
            int row = _grid.RowDefinitions.Count;
            _grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var lbl = new TextBlock { Text = label, Margin = new Thickness(3), VerticalAlignment = VerticalAlignment.Center };
            var txt = new TextBox { Margin = new Thickness(3) };
            Grid.SetRow(lbl, row);
            Grid.SetRow(txt, row);
            Grid.SetColumn(txt, 1);
            _grid.Children.Add(lbl);
            _grid.Children.Add(txt);
            // With the Explicit trigger, typed text stays in the box until UpdateSource copies it
            // into the DataContext.
            _bindings.Add(txt.SetBinding(TextBox.TextProperty, new Binding(path) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.Explicit }));
            // Only text typed while the box has keyboard focus marks the screen modified, so text
            // loaded through the binding does not.
            txt.TextChanged += (s, e) => { if (txt.IsKeyboardFocusWithin) ParentWindow?.SetModified(this); };
        }

        /// <summary>Shows the values of the DataContext again.</summary>
        public void UpdateTarget() => _bindings.ForEach(b => b.UpdateTarget());

        /// <summary>Writes the edits into the DataContext.</summary>
        public void UpdateSource(CommonFacade facade) => _bindings.ForEach(b => b.UpdateSource());
    }
}
