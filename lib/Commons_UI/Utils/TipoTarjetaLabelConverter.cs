/*
 * Supplies the label converter for TipoTarjeta by closing the generic EnumLabelConverter over that
 * enum.
 */
using IPoint.Entities;

namespace IPoint.Commons.Utils
{
    public class TipoTarjetaLabelConverter : EnumLabelConverter<TipoTarjeta> { }
}
