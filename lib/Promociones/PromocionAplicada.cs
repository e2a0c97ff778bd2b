using IPoint.Entities;

namespace IPoint.CommisionsEngine
{
    /// <summary>The rule of a group that gave an invoice its seller's commission, and the amount.</summary>
    public class PromocionAplicada
    {
        public double DescuentoAplicado { get; set; }
        public PromocionEnGrupo PromocionEnGrupoAux { get; set; }
    }
}
