using System;
using System.Windows.Controls;

namespace IPoint.Commons.UI.Controls
{
    // A combo that picks one item; raises SelectedItemChanged with the old and new item.
    public partial class ComboBoxTree : ComboBox
    {
        public event EventHandler<SelectedItemChangeEventArgs> SelectedItemChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            object old = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            SelectedItemChanged?.Invoke(this, new SelectedItemChangeEventArgs(old, SelectedItem));
        }
    }

    public partial class SelectedItemChangeEventArgs : EventArgs
    {
        public object OldItem { get; }
        public object NewItem { get; }
        public SelectedItemChangeEventArgs(object oldItem, object newItem) { OldItem = oldItem; NewItem = newItem; }
    }
}
