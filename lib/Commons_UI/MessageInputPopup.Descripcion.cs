using DevExpress.Xpf.Editors;
using System.Windows;
using System.Windows.Controls;

namespace IPoint.Commons.UI.Controls
{
    public partial class MessageInputPopup
    {
        /// <summary>A multi-line text field with a starting text; a multi-line box takes no mask, so maskType and mask are not used.</summary>
        public void AddDescripcionField(string label, string toolTip, bool isMandatory, MaskType? maskType, string mask, object value)
        {
            var box = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Height = 70, Text = value as string ?? "" };
            AddRow(label, toolTip, box, isMandatory, () => box.Text.Length == 0 ? null : box.Text);
        }
    }
}
