/*
 * Selection row for Moneda that also carries the currency's symbol as text.
 */
namespace IPoint.Entities
{
    public partial class MonedaSelectionData : EntitySelectionData<Moneda>
    {
        public string Simbolo { get; set; }
    }
}
