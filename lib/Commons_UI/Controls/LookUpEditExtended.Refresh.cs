namespace IPoint.Commons.UI.Controls
{
    public partial class LookUpEditExtended
    {
        /// <summary>Reads the items again from the same source.</summary>
        public void RefreshData()
        {
            var source = ItemsSource;
            ItemsSource = null;
            ItemsSource = source;
        }
    }
}
