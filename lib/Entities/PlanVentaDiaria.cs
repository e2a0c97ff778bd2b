namespace IPoint.Entities
{
    /// <summary>Which product category the Nth category value of the daily sales plan holds.</summary>
    public partial class PlanVentaDiariaConfig : EntityBase
    {
        public int Orden { get; set; }
        public CategoriaProducto Categoria_Producto { get => Ref<CategoriaProducto>(); set => Ref(value); }
    }
}
