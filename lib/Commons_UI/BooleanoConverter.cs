/*
 * Converts a boolean, or a string that parses as one (such as "true" or "False"), to the text Sí
 * or No and back; any other value passes through unchanged in both directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace IPoint.Commons.UI.Util
{
    /// <summary>Shows a boolean as Sí/No.</summary>
    public partial class BooleanoConverter : IValueConverter
    {
        /// <summary>
        /// The two possible values, true first, for lists that offer both choices.
        /// </summary>
        public static bool[] Values { get; } = { true, false };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b || bool.TryParse(value as string, out b) ? (b ? "Sí" : "No") : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value as string == "Sí" ? true : value as string == "No" ? false : value;
    }
}
