/*
 * Adds a Falla alias for the defect's Nombre on both the entity and its selection row, and a
 * size-set row that lists its sizes.
 */
using System.Collections.Generic;

namespace IPoint.Entities
{
    public partial class FallaMercaderia
    {
        /// <summary>The defect's description (its name).</summary>
        public string Falla { get => Nombre; set => Nombre = value; }
    }

    public partial class FallaMercaderiaSelectionData : EntitySelectionData<FallaMercaderia>
    {
        /// <summary>
        /// The row uses the same alias, so both sides read Nombre.
        /// </summary>
        public string Falla { get => Nombre; set => Nombre = value; }
        public string Tipo { get; set; }
    }

    public partial class TalleriaSelectionData : EntitySelectionData<TalleriaProducto>
    {
        public IList<Talle> Talles { get; set; }
    }
}
