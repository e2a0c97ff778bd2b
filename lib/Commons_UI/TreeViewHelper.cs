using System.Windows.Controls;

namespace IPoint.Commons.UI
{
    public static partial class TreeViewHelper
    {
        /// <summary>Selects the tree's item that shows this data (searching the expanded containers); false when not found.</summary>
        public static bool SelectItem(TreeView tree, object item) => item != null && Select(tree, item);

        static bool Select(ItemsControl parent, object item)
        {
            if (parent.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem found)
            {
                found.IsSelected = true;
                found.BringIntoView();
                return true;
            }
            foreach (object child in parent.Items)
                if (parent.ItemContainerGenerator.ContainerFromItem(child) is TreeViewItem c && Select(c, item)) return true;
            return false;
        }
    }
}
