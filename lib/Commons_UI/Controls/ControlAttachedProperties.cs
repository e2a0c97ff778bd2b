/*
 * Declares an attached boolean flag that defaults to true, and a walk from an element through its
 * ancestors that returns false as soon as the element or any ancestor has the flag set to false.
 */
using System.Windows;
using System.Windows.Media;

namespace IPoint.Commons.UI.Controls
{
    public static class ControlAttachedProperties
    {
        public static readonly DependencyProperty NotifyParentModificationProperty = DependencyProperty.RegisterAttached("NotifyParentModification", typeof(bool), typeof(ControlAttachedProperties), new PropertyMetadata(true));
        public static bool GetNotifyParentModification(DependencyObject d) => (bool)d.GetValue(NotifyParentModificationProperty);
        public static void SetNotifyParentModification(DependencyObject d, bool value) => d.SetValue(NotifyParentModificationProperty, value);

        /// <summary>False when the element lies inside a part marked NotifyParentModification = false.</summary>
        public static bool NotifiesParent(DependencyObject d)
        {
            // Visual elements climb the visual tree and other objects climb the logical tree; the
            // loop ends at a root whose parent is null.
            for (; d != null; d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d))
                if (!GetNotifyParentModification(d)) return false;
            return true;
        }
    }
}
