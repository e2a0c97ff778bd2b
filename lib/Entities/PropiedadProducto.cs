/*
 * A free name/value property attached to one company product through IDProductoEmpresa, with its
 * own key mapped onto ID.
 */
namespace IPoint.Entities
{
    /// <summary>A free name/value property a company gives a product.</summary>
    public partial class PropiedadProducto : EntityBase
    {
        string _nombre, _valor;
        public long IDPropiedadProducto { get => ID; set => ID = value; }
        public string Nombre { get => _nombre; set => Set(ref _nombre, value); }
        public string Valor { get => _valor; set => Set(ref _valor, value); }
        public long? IDProductoEmpresa { get => Fk(); set => Fk(value); }
    }
}
