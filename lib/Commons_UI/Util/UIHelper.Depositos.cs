using System.Linq;
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using IPoint.Commons.Utils;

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

        /// <summary>Sets an error when the value is not a number between min and max (no max when max &lt; min), or is missing and required.</summary>
        public static bool ValidateFloat(ValidationEventArgs e, object value, string fieldName, decimal min, decimal max, bool required = true)
        {
            string name = ResourceHelper.GetEntytyDisplayName(fieldName);
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                if (required) e.SetError(string.Format(IPoint.Commons.Properties.Messages.Validation_Empty, name));
                return !required;
            }
            if (!decimal.TryParse(value.ToString(), out decimal d) || d < min || (max >= min && d > max))
            {
                e.SetError(max >= min ? string.Format(IPoint.Commons.Properties.Messages.Validation_Rango, name, min, max)
                                      : string.Format(IPoint.Commons.Properties.Messages.Validation_Minimo, name, min));
                return false;
            }
            return true;
        }

        /// <summary>Validates the editor again (after its value was set by code).</summary>
        public static bool ForceValidation(BaseEdit edit) => edit == null || edit.DoValidate();
    }
}
