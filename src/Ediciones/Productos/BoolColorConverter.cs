/*
 * Turns a boolean into a brush, blue for true and light gray for false; converting back returns
 * null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace BeldeVik.Ediciones.Productos
{
    class BoolColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast needs a boxed bool; a null or non-bool value throws.
            if ((bool)value)
            {
                return new SolidColorBrush(Colors.Blue);
            }
            else
                return new SolidColorBrush(Colors.LightGray);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
