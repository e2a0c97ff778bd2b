using IPoint.Entities;

namespace IPoint.Commons.Utils
{
    public class MostrarSKURotStockLabelConverter : EnumLabelConverter<MostrarSKURotStock> { }
}
