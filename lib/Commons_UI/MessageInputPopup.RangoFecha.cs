using System;
using DevExpress.Xpf.Editors;

namespace IPoint.Commons.UI.Controls
{
    public partial class MessageInputPopup
    {
        /// <summary>A date field whose value is kept between minValue and maxValue (null: no bound).</summary>
        public void AddDateField(string label, string toolTip, bool isMandatory, string format, DateTime? valor, bool isReadOnly, DateTime? minValue, DateTime? maxValue)
        {
            AddDateField(label, toolTip, isMandatory, format, valor, isReadOnly);
            var edit = (DateEdit)_fields.Children[_fields.Children.Count - 1];
            edit.MinValue = minValue;
            edit.MaxValue = maxValue;
        }
    }
}
