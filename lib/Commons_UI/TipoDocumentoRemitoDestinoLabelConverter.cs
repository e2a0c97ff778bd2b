/*
 * Turns TipoDocumentoRemitoDestino values into display labels through EnumLabelConverter, adding
 * no code of its own.
 */
using IPoint.Entities;

namespace IPoint.Commons.Utils
{
    public class TipoDocumentoRemitoDestinoLabelConverter : EnumLabelConverter<TipoDocumentoRemitoDestino> { }
}
