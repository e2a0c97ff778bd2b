using IPoint.Entities;

namespace IPoint.Commons.Utils
{
    public class LadoLabelConverter : EnumLabelConverter<Lado> { }
}
