using IPoint.Entities;

namespace IPoint.Commons.Utils
{
    public class MesLabelConverter : EnumLabelConverter<Mes> { }
}
