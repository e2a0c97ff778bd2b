using System.Windows;
using System.Windows.Media;

namespace IPoint.Commons.UI.Util
{
    public static partial class CommonsUIHelper
    {
        // The nearest element of type T at or above d (visual tree, else logical tree); null if none.
        public static T FindAncestor<T>(DependencyObject d) where T : DependencyObject
        {
            while (d != null && !(d is T))
                d = (d is Visual ? VisualTreeHelper.GetParent(d) : null) ?? LogicalTreeHelper.GetParent(d);
            return d as T;
        }
    }
}
