/*
 * Bindable is an attached property. When it is set true on a TextBox, Apply runs at each Loaded.
 * Apply reads the Text binding's path and data item and follows the dotted path by reflection to
 * the final property. It then copies that property's StringLength maximum, or else its MaxLength
 * length, into the box. StringLength wins when both are present.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace IPoint.Commons.UI
{
    /// <summary>
    /// Bindable="True" on a text box takes the limits of the bound entity property: its
    /// [StringLength]/[MaxLength] becomes the box's MaxLength, unless the view sets one.
    /// </summary>
    public static class IPointMetadataProvider
    {
        public static readonly DependencyProperty BindableProperty = DependencyProperty.RegisterAttached("Bindable", typeof(bool), typeof(IPointMetadataProvider),
            new PropertyMetadata(false, (d, e) =>
            {
                // Reacts only to a TextBox turning true, and waits for Loaded so the binding's
                // data item can be read.
                if (d is TextBox box && (bool)e.NewValue) box.Loaded += (s, a) => Apply(box);
            }));

        public static bool GetBindable(DependencyObject d) => (bool)d.GetValue(BindableProperty);
        public static void SetBindable(DependencyObject d, bool value) => d.SetValue(BindableProperty, value);

        static void Apply(TextBox box)
        {
            BindingExpression b = box.GetBindingExpression(TextBox.TextProperty);
            string path = b?.ParentBinding.Path?.Path;
            object source = b?.DataItem;
            // A MaxLength of 0 means unlimited, so any positive value already set, by the view or
            // an earlier Apply, is left alone.
            if (path == null || source == null || box.MaxLength > 0) return;
            PropertyInfo p = null;
            string[] parts = path.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                // For "Cliente.Nombre", this finds Cliente on the item and reads its value, then
                // finds Nombre on that value's runtime type. A missing property or a null
                // intermediate value stops without setting anything.
                p = source?.GetType().GetProperty(parts[i]);
                if (p == null) return;
                if (i < parts.Length - 1) source = p.GetValue(source);
            }
            var length = p.GetCustomAttribute<System.ComponentModel.DataAnnotations.StringLengthAttribute>();
            var max = p.GetCustomAttribute<System.ComponentModel.DataAnnotations.MaxLengthAttribute>();
            if (length != null) box.MaxLength = length.MaximumLength;
            else if (max != null) box.MaxLength = max.Length;
        }
    }
}
