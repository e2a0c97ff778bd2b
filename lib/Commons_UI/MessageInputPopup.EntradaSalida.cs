namespace IPoint.Commons.UI.Controls
{
    public partial class MessageInputPopup
    {
        // The field's label text is the key; _Label is its tooltip.
        public void AddDateField(string label, string _Label, bool _Mandatory, string format)
            => AddDateField(label, toolTip: _Label, isMandatory: _Mandatory, format: format);

        public void AddTextField(string label, string _Label, bool _Mandatory)
            => AddTextField(label, toolTip: _Label, isMandatory: _Mandatory);
    }
}
