using System.Windows;
using DevExpress.Xpf.Editors;

namespace IPoint.Commons.UI.Controls
{
    public partial class MessageInputPopup
    {
        /// <summary>A text field that may be read-only (e.g. showing what the dialog is about).</summary>
        public void AddTextField(string label, string toolTip, bool isMandatory, MaskType? maskType, string mask, object value, bool readOnly)
            => AddTextField(label, toolTip, isMandatory, maskType, mask, value, readOnly, null);

        public void AddBoolField(string label, string toolTip, bool value, bool isReadOnly)
        {
            AddBoolField(label, toolTip, value);
            ((UIElement)_fields.Children[_fields.Children.Count - 1]).IsEnabled = !isReadOnly;
        }
    }
}
