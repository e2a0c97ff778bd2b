/*
 * Adds a Descripcion, stored through Set, to the accounting account.
 */
namespace IPoint.Entities
{
    public partial class CuentaContable
    {
        string _descripcion;
        public string Descripcion { get => _descripcion; set => Set(ref _descripcion, value); }
    }
}
