using System.Windows.Controls;

namespace IPoint.Commons.UI
{
    public static partial class TreeViewHelper
    {
        /// <summary>Selects (and brings into view) the item's container, searching the expanded levels.</summary>
        public static bool SelectItem(ItemsControl parent, object item)
        {
            if (parent == null || item == null) return false;
            if (parent.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem tvi)
            {
                tvi.IsSelected = true;
                tvi.BringIntoView();
                return true;
            }
            foreach (var child in parent.Items)
                if (parent.ItemContainerGenerator.ContainerFromItem(child) is TreeViewItem c && SelectItem(c, item))
                {
                    c.IsExpanded = true;
                    return true;
                }
            return false;
        }
    }
}
