using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IPoint.Commons.UI
{
    public static partial class UIHelper
    {
        /// <summary>Focuses the first enabled, focusable control under the element once it is loaded.</summary>
        public static void FocusFirstEnabledControl(FrameworkElement root)
        {
            if (root == null) return;
            void Focus() => Descendants(root).OfType<Control>().FirstOrDefault(c => c.IsEnabled && c.Focusable && c.IsVisible)?.Focus();
            if (root.IsLoaded) Focus();
            else root.Loaded += (s, e) => Focus();
        }
    }
}
