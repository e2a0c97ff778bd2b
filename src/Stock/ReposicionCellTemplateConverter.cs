/*
 * WPF value converter, also usable directly as a XAML markup extension. It yields false for a
 * pivot cell that is neither in the origin branch column nor a total cell, and true for everything
 * else.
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
    public class ReposicionCellTemplateConverter : MarkupExtension, IValueConverter
    {
        public ReposicionCellTemplateConverter()
        {

        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool setReadOnly = false;
            // A value that is not a CellsAreaItem leaves the flag false, so the result is true.
            if (value is CellsAreaItem item)
                setReadOnly = !item.IsReposicionSucursalOrigen() && !item.IsTotalAppearance;

            if (setReadOnly)
                return false;

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; the converter cannot turn a bool back into a cell.
            throw new NotSupportedException();
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
