/*
 * Turns TipoDoc values into display labels by closing the generic EnumLabelConverter over that
 * enum; this type adds no code of its own.
 */
using IPoint.Entities;

namespace IPoint.Commons.Utils
{
    public class TipoDocLabelConverter : EnumLabelConverter<TipoDoc> { }
}
