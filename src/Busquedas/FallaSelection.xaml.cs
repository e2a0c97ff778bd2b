using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace BeldeVik.Busquedas
{
    /// <summary>
    /// Interaction logic for FallaSelection.xaml
    /// </summary>
    public partial class FallaSelection
    {
        /// <summary>
        /// Filtro por Falla.
        /// </summary>
        public string Falla { get; set; }

        /// <summary>
        /// mode is passed to the base selection window, which decides whether one or several items
        /// can be chosen.
        /// </summary>
        protected FallaSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            InitializeComponent();
        }

        /// <summary>
        /// The parameterless constructor builds a single-selection window with no app.
        /// </summary>
        public FallaSelection() : this(null, SelectionType.Unique)
        {

        }

        /// <summary>
        /// Get the filtered entities for main grid using WaitCursor.
        /// </summary>
        /// <returns></returns>
        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Each result is cast to EntitySelectionData, so the facade must return selection data
            // objects; a null Falla is passed through as is.
            return
                Facade.GetFallasByFilters(Falla).Cast
                    <EntitySelectionData>().ToList();
        }

        /// <summary>
        /// Create EntitySelectionData from entity.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            // entity must be a FallaMercaderia with a TipoFalla set; otherwise the next line
            // throws NullReferenceException.
            var data = entity as FallaMercaderia;
            return new FallaMercaderiaSelectionData() { Falla = data.Falla, Tipo = data.TipoFalla.Nombre };
        }
    }
}
