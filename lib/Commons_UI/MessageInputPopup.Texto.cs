namespace IPoint.Commons.UI.Controls
{
    public partial class MessageInputPopup
    {
        /// <summary>A text field that starts with the given text.</summary>
        public void AddTextField(string label, string toolTip, bool isMandatory, string initValue) => AddTextField(label, toolTip, isMandatory, null, null, initValue);
    }
}
