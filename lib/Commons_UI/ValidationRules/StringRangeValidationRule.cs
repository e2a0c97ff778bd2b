/*
 * Checks that a bound value, after trimming, is present when required and has a length within an
 * inclusive range, with FieldName in its messages.
 */
using System.Globalization;
using System.Windows.Controls;

namespace IPoint.Commons.UI.ValidationRules
{
    /// <summary>A required text whose length lies between MinLength and MaxLength.</summary>
    public partial class StringRangeValidationRule : ValidationRule
    {
        public string FieldName { get; set; }
        public int MinLength { get; set; } = 1;
        public int MaxLength { get; set; } = 50;

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Non-strings go through ToString and null becomes empty. Length is counted after
            // Trim, so "  ab  " has length 2. Empty input gets the shorter message only while
            // MinLength is above zero. With MinLength 0, empty input passes the range check, since
            // 0 lies between 0 and MaxLength.
            var s = (value as string ?? value?.ToString() ?? "").Trim();
            if (s.Length == 0 && MinLength > 0) return new ValidationResult(false, "Ingrese " + FieldName + ".");
            if (s.Length < MinLength || s.Length > MaxLength)
                return new ValidationResult(false, FieldName + " debe tener entre " + MinLength + " y " + MaxLength + " caracteres.");
            return ValidationResult.ValidResult;
        }
    }
}
