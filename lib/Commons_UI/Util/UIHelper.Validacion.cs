using System.Windows;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.Properties;

namespace IPoint.Commons.UI
{
    public static partial class UIHelper
    {
        /// <summary>Whether the editor's rule (a value is required) is checked.</summary>
        public static readonly DependencyProperty ValidationRulesActiveProperty =
            DependencyProperty.RegisterAttached("ValidationRulesActive", typeof(bool), typeof(UIHelper), new PropertyMetadata(false));

        public static bool GetValidationRulesActive(DependencyObject d) => (bool)d.GetValue(ValidationRulesActiveProperty);

        public static void SetValidationRulesActive(BaseEdit edit, bool active)
        {
            if (active && edit.ReadLocalValue(ValidationRulesActiveProperty) == DependencyProperty.UnsetValue)
                edit.Validate += (s, e) =>
                {
                    if (GetValidationRulesActive(edit) && (e.Value == null || e.Value as string == ""))
                    {
                        e.IsValid = false;
                        e.ErrorContent = Labels.Validation_Requerido;
                    }
                };
            edit.SetValue(ValidationRulesActiveProperty, active);
            if (!active) edit.DoValidate();
        }
    }
}
