using System;
using System.Globalization;
using System.Windows.Data;
using IPoint.Entities;

namespace IPoint.Commons.Utils
{
    /// <summary>The label of a tax ID kind (RUT, CUIT, RUC).</summary>
    public partial class TipoRegistroImpositivoLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as TipoRegistroImpositivo?)
            {
                case TipoRegistroImpositivo.RUT: return "RUT";
                case TipoRegistroImpositivo.CUIT: return "CUIT";
                case TipoRegistroImpositivo.RU: return "RUC";
                default: return "Nº registro impositivo";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
