using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Editors;

namespace IPoint.Commons.UI.Controls
{
    /// <summary>A lookup combo whose value the user can clear with Delete or Backspace.</summary>
    public partial class LookUpEditExtended : ComboBoxEdit
    {
        /// <summary>Whether the popup builds its columns from the items (the list shows one column here).</summary>
        public bool AutoPopulateColumns { get; set; }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if ((e.Key == Key.Delete || e.Key == Key.Back) && AllowNullInput && !IsReadOnly && IsEnabled && !IsTextEditable)
            {
                SelectedItem = null;
                EditValue = null;
                e.Handled = true;
            }
        }
    }

    /// <summary>A combo listing the values of the enum it is bound to, when it is given no items.</summary>
    public class ComboBoxEditEnum : ComboBoxEdit
    {
        public ComboBoxEditEnum() { IsTextEditable = false; }

        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            FillFrom(newValue);
            base.OnEditValueChanged(oldValue, newValue);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == SelectedItemProperty) FillFrom(e.NewValue);
        }

        void FillFrom(object value)
        {
            if (ItemsSource == null && value is Enum)
                ItemsSource = Enum.GetValues(value.GetType()).Cast<object>().Distinct().ToList(); // an alias names a value once more
        }
    }
}
