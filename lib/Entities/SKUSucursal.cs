/*
 * Stock limits of one company SKU at one branch. The two keys read 0 when unset, and the three
 * limits are nullable doubles with no default.
 */
namespace IPoint.Entities
{
    /// <summary>Stock levels of one SKU at one branch.</summary>
    public partial class SKUSucursal : EntityBase
    {
        public long IDSKUSucursal { get => ID; set => ID = value; }
        public long IDSKUEmpresa { get => Fk() ?? 0; set => Fk(value); }
        public long IDSucursal { get => Fk() ?? 0; set => Fk(value); }
        public double? StockMinimo { get; set; }
        public double? StockMaximo { get; set; }
        public double? PuntoPedido { get; set; }
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
    }
}
