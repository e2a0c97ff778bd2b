namespace IPoint.Entities
{
    public partial class FacturaLinea : EntityBase
    {
        /// <summary>The line's key within its invoice, as promotion actions name it.</summary>
        public string InvoiceArticleID { get; set; }
        public Producto Producto { get => Ref<Producto>(); set => Ref(value); }
        public decimal Cantidad { get; set; }
        public decimal PrecioUnitario { get; set; }
        public decimal Importe => Cantidad * PrecioUnitario;
        /// <summary>The line discount given by promotion rules.</summary>
        public double DescuentoPromoReglas { get; set; }
        public double FactorPuntosGeneradosPromociones { get; set; } = 1;
        public SKUEmpresa SKUEmpresa { get => Ref<SKUEmpresa>(); set => Ref(value); }
        public long? IDSKUEmpresa { get => Fk(); set => Fk(value); }
        public string TextoLote { get; set; }
    }
}
