using System.Windows;
using System.Windows.Media;

namespace IPoint.Commons.UI
{
    public static partial class UIHelper
    {
        /// <summary>The nearest ancestor of the type in the visual (or logical) tree; null if none.</summary>
        public static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            for (var p = Parent(child); p != null; p = Parent(p))
                if (p is T t) return t;
            return null;
        }

        static DependencyObject Parent(DependencyObject d) =>
            d is Visual || d is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(d) ?? LogicalTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
    }
}
