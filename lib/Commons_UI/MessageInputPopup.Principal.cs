using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;

namespace IPoint.Commons.UI.Controls
{
    public partial class MessageInputPopup
    {
        bool _isEditable = true, _forPassword;

        /// <summary>A popup whose fields are editable or not, and hide what is typed unless a field says otherwise.</summary>
        public MessageInputPopup(string title, bool isEditable, bool forPassword) : this(title)
        {
            _isEditable = isEditable;
            _forPassword = forPassword;
        }

        public void AddTextField(string label, string toolTip, bool isRequired, string mask, char? unmaskedchar, object value, bool? forPassword)
        {
            if (forPassword ?? _forPassword)
            {
                var box = new PasswordBox { Password = value as string ?? "", IsEnabled = _isEditable };
                AddRow(label, toolTip, box, isRequired, () => box.Password.Length == 0 ? null : box.Password);
                return;
            }
            AddTextField(label, toolTip, isRequired, mask == null ? (MaskType?)null : MaskType.RegEx, mask, value);
            ((FrameworkElement)_fields.Children[_fields.Children.Count - 1]).IsEnabled = _isEditable;
        }
    }
}
