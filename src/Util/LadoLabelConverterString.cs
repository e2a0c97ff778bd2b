/*
 * XAML value converter that turns the name of a Lado member into a label by parsing it to the enum
 * and passing that to LadoLabelConverter; it works one way only.
 */
using System;
using System.Text;
using System.Windows.Data;
using IPoint.Commons.Utils;
using System.Windows.Markup;
using IPoint.Entities;

namespace BeldeVik.Util
{
    public class LadoLabelConverterString : MarkupExtension, IValueConverter
    {
        public LadoLabelConverterString()
        {
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string v = value as string;
            // Non-string values, including null, give null rather than an exception.
            if (v == null)
                return null;
            // Enum.Parse throws ArgumentException when the text is not a Lado member name; the
            // binding's parameter is dropped and null is passed on.
            return new LadoLabelConverter().Convert(Enum.Parse(typeof(Lado), v), targetType, null, culture);

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new IPoint.Commons.Exceptions.ErrorDeProgramacionException(" No se deberia llamar");
        }

        #endregion

        /// <summary>
        /// Returning this lets the converter be written inline in XAML as a markup extension.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
