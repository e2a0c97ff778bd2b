using System;
using System.Globalization;
using System.Windows.Data;

namespace IPoint.Commons.UI.Util
{
    /// <summary>true ⇄ false, for bindings that need the negation of a flag.</summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }
}
