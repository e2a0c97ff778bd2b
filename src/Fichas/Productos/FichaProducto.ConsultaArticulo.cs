using IPoint.Commons.UI.Interfaces;

namespace BeldeVik.Fichas.Productos
{
    public partial class FichaProducto
    {
        // The article enquiry opens the card from its SKU's (nullable) company product key.
        public FichaProducto(IIPointApp app, long? id, FichaProductoType type) : this(app, id.Value, type) { }
    }
}
