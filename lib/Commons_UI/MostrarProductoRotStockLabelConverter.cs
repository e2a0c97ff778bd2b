using IPoint.Entities;

namespace IPoint.Commons.Utils
{
    public class MostrarProductoRotStockLabelConverter : EnumLabelConverter<MostrarProductoRotStock> { }
}
