using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;

namespace IPoint.Commons.UI
{
    public static partial class UIHelper
    {
        public static readonly DependencyProperty ValidationRulesActiveProperty =
            DependencyProperty.RegisterAttached("ValidationRulesActive", typeof(bool), typeof(UIHelper), new PropertyMetadata(true));

        public static bool GetValidationRulesActive(DependencyObject d) => (bool)d.GetValue(ValidationRulesActiveProperty);

        /// <summary>Turns the control's validation on or off; while off, the form's validation skips it and its errors are cleared.</summary>
        public static void SetValidationRulesActive(this FrameworkElement c, bool active)
        {
            c.SetValue(ValidationRulesActiveProperty, active);
            if (active || !(c is BaseEdit edit)) return;
            var b = edit.GetBindingExpression(BaseEdit.EditValueProperty);
            if (b != null) Validation.ClearInvalid(b);
        }
    }
}
