/*
 * A numeric-masked DevExpress TextEdit whose decimal Value dependency property mirrors EditValue
 * in both directions. A change of Value writes EditValue, and a change of EditValue is converted
 * to decimal and written back to Value.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Editors;

namespace IPoint.Commons.UI.Controls
{
    /// <summary>A numeric editor whose Value can be bound.</summary>
    public class IxNumericEdit : TextEdit
    {
        /// <summary>
        /// The round trip through OnEditValueChanged ends because writing Value with the value it
        /// already holds raises no change callback.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal), typeof(IxNumericEdit),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((IxNumericEdit)d).EditValue = e.NewValue));

        public decimal Value { get => (decimal)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public IxNumericEdit()
        {
            MaskType = MaskType.Numeric;
            MaskUseAsDisplayFormat = true;
            EditValue = 0m;
        }

        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            base.OnEditValueChanged(oldValue, newValue);
            // A null edit value becomes 0; Convert.ToDecimal also accepts numeric strings and
            // other numeric types, and throws on text that is not a number.
            Value = newValue == null ? 0m : Convert.ToDecimal(newValue);
        }
    }
}
