/*
 * Checks that a bound value parses as an int in the binding's culture and lies within an inclusive
 * range.
 */
using System.Globalization;
using System.Windows.Controls;

namespace IPoint.Commons.UI.ValidationRules
{
    /// <summary>A whole number between Minimum and Maximum.</summary>
    public class IntegerValidationRule : ValidationRule
    {
        public int Minimum { get; set; } = int.MinValue;
        public int Maximum { get; set; } = int.MaxValue;

        /// <summary>
        /// A null value gives a null string, which fails the parse and gets the first message.
        /// NumberStyles.Integer allows surrounding whitespace and a leading sign, but no group
        /// separators. With Minimum 1 and Maximum 10, "12" gets the range message and "10" passes.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (!int.TryParse(value?.ToString(), NumberStyles.Integer, cultureInfo, out int n))
                return new ValidationResult(false, "Ingrese un número entero.");
            if (n < Minimum || n > Maximum)
                return new ValidationResult(false, "El valor debe estar entre " + Minimum + " y " + Maximum + ".");
            return ValidationResult.ValidResult;
        }
    }
}
