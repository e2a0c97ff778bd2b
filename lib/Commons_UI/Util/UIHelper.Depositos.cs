using System.Linq;
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Editors;

namespace IPoint.Commons.UI
{
    public static partial class UIHelper
    {
        /// <summary>Gives the focus to the first enabled, visible editor under the element.</summary>
        public static void FocusFirstEnabledControl(Visual root)
        {
            if (root == null) return;
            if (root is FrameworkElement fe && !fe.IsLoaded)
            {
                fe.Loaded += (s, e) => FocusFirstEnabledControl(root);
                return;
            }
            Descendants(root).OfType<UIElement>().FirstOrDefault(x => x != root && x.Focusable && x.IsEnabled && x.IsVisible)?.Focus();
        }

        /// <summary>Validates the editor again (after its value was set by code).</summary>
        public static bool ForceValidation(BaseEdit edit) => edit == null || edit.DoValidate();
    }
}
