/*
 * Builds a two-column grid once, in the constructor, with one row for each public readable and
 * writable string property of Direccion. Each row has the property name as its label and a TextBox
 * bound two-way to that property of the DataContext. Because the trigger is PropertyChanged, every
 * keystroke writes to the source.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IPoint.Entities;

namespace IPoint.Commons.UI.Controls
{
    /// <summary>Edits in place the text fields of the address set as DataContext.</summary>
    public class DireccionEdit : UserControl
    {
        public DireccionEdit()
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            // Properties of any other type, such as numbers or references, get no row.
            foreach (var p in typeof(Direccion).GetProperties().Where(p => p.CanRead && p.CanWrite && p.PropertyType == typeof(string)))
            {
                // The index is read before the row definition is added, so the first property goes
                // in row 0.
                int row = grid.RowDefinitions.Count;
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var label = new TextBlock { Text = p.Name, Margin = new Thickness(0, 3, 8, 3), VerticalAlignment = VerticalAlignment.Center };
                var box = new TextBox { Margin = new Thickness(0, 2, 0, 2) };
                box.SetBinding(TextBox.TextProperty, new Binding(p.Name) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                Grid.SetRow(label, row);
                Grid.SetRow(box, row);
                Grid.SetColumn(box, 1);
                grid.Children.Add(label);
                grid.Children.Add(box);
            }
            Content = grid;
        }
    }
}
