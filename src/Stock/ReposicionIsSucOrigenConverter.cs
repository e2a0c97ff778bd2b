/*
 * WPF converter, also usable as its own XAML markup extension. It returns whether a pivot cell
 * sits in the origin branch column, and false for any other value.
 */
using DevExpress.Xpf.PivotGrid.Internal;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace BeldeVik.Stock
{
    /// <summary>
    ///Bool: true/false
    /// </summary>
    public class ReposicionIsSucOrigenConverter : MarkupExtension, IValueConverter
    {
        public ReposicionIsSucOrigenConverter()
        {

        }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Delegates to the helper, which reads the IsSucursalOrigen field for the cell's
            // column.
            if (value is CellsAreaItem item)
                return item.IsReposicionSucursalOrigen();

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; converting back is not supported.
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
