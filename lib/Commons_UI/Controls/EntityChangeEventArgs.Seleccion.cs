namespace IPoint.Commons.UI.Controls
{
    public partial class EntityChangeEventArgs
    {
        public EntityChangeEventArgs(object oldValue, object newValue, object selectionData) : this(oldValue, newValue) { SelectionData = selectionData; }
        /// <summary>The selection row the new value was taken from, if any.</summary>
        public object SelectionData { get; }
    }
}
