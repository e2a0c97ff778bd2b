using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using DevExpress.XtraEditors.DXErrorProvider;

namespace IPoint.Commons.UI.Controls
{
    public partial class MessageInputPopup
    {
        TextBlock _error;

        /// <summary>A text field whose value changes are handed to the caller.</summary>
        public void AddTextField(string label, string toolTip, bool isMandatory, MaskType? maskType, string mask, object value, bool readOnly, string nullText,
            EditValueChangedEventHandler editValueChanged)
        {
            AddTextField(label, toolTip, isMandatory, maskType, mask, value, readOnly, nullText);
            if (editValueChanged != null) ((TextEdit)_fields.Children[_fields.Children.Count - 1]).EditValueChanged += editValueChanged;
        }

        /// <summary>Shows a message under the fields; an empty text hides it.</summary>
        public void SetError(string text, ErrorType tipo)
        {
            if (_error == null)
            {
                _error = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 5, 0, 0) };
                _fields.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Grid.SetRow(_error, _fields.RowDefinitions.Count - 1);
                Grid.SetColumnSpan(_error, 2);
                _fields.Children.Add(_error);
            }
            _error.Text = text;
            _error.Foreground = tipo == ErrorType.Critical ? Brushes.Red : Brushes.DarkOrange;
            _error.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
