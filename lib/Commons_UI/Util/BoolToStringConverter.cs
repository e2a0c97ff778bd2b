using System;
using System.Globalization;
using System.Windows.Data;

namespace IPoint.Commons.UI.Util
{
    /// <summary>A flag as "Sí" / "No".</summary>
    public class BoolToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? "Sí" : "No";
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => "Sí".Equals(value);
    }
}
