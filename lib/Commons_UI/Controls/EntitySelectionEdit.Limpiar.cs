namespace IPoint.Commons.UI.Controls
{
    public partial class EntitySelectionEdit
    {
        /// <summary>Leaves the editor with no entity and no typed text.</summary>
        public void Clean()
        {
            EditValue = null;
            Text = "";
        }

        /// <summary>Runs the validation now, refreshing the required mark.</summary>
        public void ForceValidate() => DoValidate();
    }
}
