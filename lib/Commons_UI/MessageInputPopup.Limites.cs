using DevExpress.Xpf.Editors;

namespace IPoint.Commons.UI.Controls
{
    public partial class MessageInputPopup
    {
        /// <summary>A text field that may be read-only, with a text shown while it is empty.</summary>
        public void AddTextField(string label, string toolTip, bool isMandatory, MaskType? maskType, string mask, object value, bool readOnly, string nullText)
        {
            AddTextField(label, toolTip, isMandatory, maskType, mask, value);
            var edit = (TextEdit)_fields.Children[_fields.Children.Count - 1];
            edit.IsReadOnly = readOnly;
            if (nullText != null) edit.NullText = nullText;
        }
    }
}

namespace IPoint.Commons.UI.Controls
{
    public partial class MessageInputPopup
    {
        /// <summary>Changes the caption of the cancel button.</summary>
        public void SetCancelButtonText(string text)
        {
            var pending = new System.Collections.Generic.Stack<object>(new object[] { Content });
            while (pending.Count > 0)
            {
                var o = pending.Pop();
                if (o is System.Windows.Controls.Button b && b.IsCancel) { b.Content = text; return; }
                if (o is System.Windows.Controls.Panel p) foreach (var c in p.Children) pending.Push(c);
            }
        }
    }
}
