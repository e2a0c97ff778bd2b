using System.Windows.Controls;

namespace IPoint.Commons.UI
{
    public static class TreeViewHelper
    {
        /// <summary>Selects the item's node, expanding the nodes above it; false when the tree does not hold it.</summary>
        public static bool SelectItem(ItemsControl parent, object item)
        {
            foreach (var child in parent.Items)
            {
                if (!(parent.ItemContainerGenerator.ContainerFromItem(child) is TreeViewItem node))
                    node = child as TreeViewItem;
                if (node == null) continue;
                if (Equals(child, item) || Equals(node.Header, item))
                {
                    node.IsSelected = true;
                    node.BringIntoView();
                    return true;
                }
                bool expanded = node.IsExpanded;
                node.IsExpanded = true;
                node.UpdateLayout();
                if (SelectItem(node, item)) return true;
                node.IsExpanded = expanded;
            }
            return false;
        }
    }
}
