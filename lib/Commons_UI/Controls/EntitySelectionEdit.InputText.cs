namespace IPoint.Commons.UI.Controls
{
    public partial class EntitySelectionEdit
    {
        /// <summary>Shows a text in the box without searching it.</summary>
        public void SetInputText(string text) => Text = text;
    }
}
