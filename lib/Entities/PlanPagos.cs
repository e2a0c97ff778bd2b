namespace IPoint.Entities
{
    /// <summary>A card payment plan (its members are written with the cards area).</summary>
    public partial class PlanPagos : EntityBase { }
}
