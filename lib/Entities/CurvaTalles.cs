/*
 * Defines a size curve as a list of items, each linking a size to a quantity, and attaches one
 * curve to a product.
 */
namespace IPoint.Entities
{
    /// <summary>A product's size curve: how many units of each size make one curve.</summary>
    public partial class CurvaTalles : EntityBase
    {
        public long IDCurvaTalles { get => ID; set => ID = value; }
        public TrackableCollection<CurvaTallesItem> Items { get; } = new TrackableCollection<CurvaTallesItem>();
    }

    public partial class CurvaTallesItem : EntityBase
    {
        double _cantidad;
        public long IDCurvaTallesItem { get => ID; set => ID = value; }
        public CurvaTalles CurvaTalles { get => Ref<CurvaTalles>(); set => Ref(value); }
        public Talle Talle { get => Ref<Talle>(); set => Ref(value); }
        /// <summary>
        /// The size's key, kept next to the Talle reference.
        /// </summary>
        public long? IDTalle { get => Fk(); set => Fk(value); }
        /// <summary>
        /// With items S 1, M 2 and L 1, one curve makes 4 units. Cantidad is a double, so
        /// fractional quantities can be held.
        /// </summary>
        public double Cantidad { get => _cantidad; set => Set(ref _cantidad, value); }
    }

    public partial class Producto
    {
        public CurvaTalles CurvaTalles { get => Ref<CurvaTalles>(); set => Ref(value); }
    }
}
