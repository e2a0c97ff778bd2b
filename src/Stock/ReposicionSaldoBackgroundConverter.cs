/*
 * Picks a background brush for a pivot cell by comparing its value with the SKU-branch limits,
 * each scaled by the size-curve quantity. Limits are tested from highest to lowest, so the first
 * one exceeded chooses the colour, and non-negative values at or below the minimum get a fourth
 * colour. A cell with no matching limits, no value or a negative value gets a grey tint in the
 * origin column and null elsewhere.
 */
using DevExpress.Xpf.LayoutControl;
using DevExpress.Xpf.PivotGrid.Internal;
using IPoint.Entities;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace BeldeVik.Stock
{
    public class ReposicionSaldoBackgroundConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is CellsAreaItem item))
                return null;

            SKUSucursal skuSucursal = ReposicionHelper.GetSKUSucursal(item);
            double cantTalles = ReposicionHelper.GetCurvaTallesSKUCantidad(item) ?? 1; // el stock ya es x talle, lo multiplico a los valores límite tmb

            if (skuSucursal != null && item.Value != null)
            {
                // The value is unboxed as decimal before conversion, so the cell must hold a
                // decimal.
                double cantidad = (double)(decimal)item.Value;

                // Example: with StockMaximo 10 and a curve quantity of 3 the limit is 30, so a
                // value of 31 takes this colour.
                if (cantidad > skuSucursal.StockMaximo * cantTalles)
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFBED7FF"));

                if (cantidad > skuSucursal.PuntoPedido * cantTalles)
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCAFFA7"));

                if (cantidad > skuSucursal.StockMinimo * cantTalles)
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF9FFA7"));

                // Negative values skip every colour here and fall through to the origin check.
                if (cantidad >= 0)
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFD0A7"));
            }

            // Reuses the origin-column check through a new converter instance, whose result is
            // always a boxed bool.
            bool isSucOrigen = (bool)new ReposicionIsSucOrigenConverter().Convert(value, targetType, parameter, culture);
            if (isSucOrigen)
            {
                Color transparentGray = (Color)ColorConverter.ConvertFromString("#4ACFCFCF");
                return new SolidColorBrush(transparentGray);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
