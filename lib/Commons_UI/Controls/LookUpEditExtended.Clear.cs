namespace IPoint.Commons.UI.Controls
{
    public partial class LookUpEditExtended
    {
        /// <summary>Leaves the combo with no value.</summary>
        public void Clear()
        {
            SelectedItem = null;
            EditValue = null;
        }
    }
}
