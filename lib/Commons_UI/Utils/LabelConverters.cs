using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using IPoint.Commons.Properties;
using IPoint.Entities;

namespace IPoint.Commons.Utils
{
    /// <summary>Shows a value of an enum by its label: EntitiesFields "&lt;Enum&gt;_&lt;Value&gt;", else the value's name.</summary>
    public abstract class EnumLabelConverter<TEnum> : IValueConverter where TEnum : struct
    {
        /// <summary>Every value of the enum, for a combo's items.</summary>
        public static System.Collections.Generic.List<TEnum> Values => Enum.GetValues(typeof(TEnum)).Cast<TEnum>().ToList();

        public static string Label(TEnum value) =>
            EntitiesFields.ResourceManager.GetString(typeof(TEnum).Name + "_" + value) ?? value.ToString();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is TEnum e ? Label(e) : value?.ToString() ?? "";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            Enum.GetValues(typeof(TEnum)).Cast<TEnum>().FirstOrDefault(x => Label(x) == value as string);
    }

    public class TipoMPagoLabelConverter : EnumLabelConverter<TipoMPago> { }
}
