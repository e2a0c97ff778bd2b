/*
 * Lists company SKUs through an SKUEmpresaFilter control whose lookups need the facade. Those
 * lookups are filled lazily, on load or on the first search, whichever comes first. Each search
 * passes the filter's values, together with the enabled qualities and management units held by
 * PrincipalBase, to the facade's SKU query. The grid shows the internal code, product, size and
 * quality.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Properties;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Busquedas
{
    /// <summary>Search of the SKUs of the company by the SKU filter, within the enabled qualities and management units.</summary>
    public class SKUEmpresaSelection : SingletonEntitySelectionWindow<SKUEmpresa, SKUEmpresaSelection>
    {
        readonly SKUEmpresaFilter _filter = new SKUEmpresaFilter();
        /// <summary>
        /// Stays false while Facade is null, so a later call tries the initialization again.
        /// </summary>
        bool _init;

        protected SKUEmpresaSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            var control = new EntitySelection { Filters = _filter };
            control.Columns.Add(new GridColumn { FieldName = "CodigoInterno", Header = Labels.Selection_Codigo });
            control.Columns.Add(new GridColumn { FieldName = "Producto", Header = Labels.Selection_Nombre });
            control.Columns.Add(new GridColumn { FieldName = "Talle.Nombre", Header = ResourceHelper.GetEntytyDisplayName(nameof(Talle)) });
            control.Columns.Add(new GridColumn { FieldName = "Calidad", Header = ResourceHelper.GetEntytyDisplayName(nameof(Calidad)) });
            Content = control;
            Titulo = ResourceHelper.GetEntytyDisplayName(nameof(SKUEmpresa));
            AllowEdit = false;
            // The load event covers the normal opening; GetFilteredItems covers a search run
            // before the window has loaded.
            Loaded += (s, e) => InitFilter();
        }

        // The filter's lookups are filled once, on the first opening (the app is known then).
        void InitFilter()
        {
            if (_init || Facade == null) return;
            _filter.Init(Facade, _QueryHelper, App);
            _init = true;
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Needed when Search is called before the Loaded event has fired.
            InitFilter();
            // Lists not loaded (empty) limit nothing.
            List<X> Or<X>(List<X> l) => l == null || l.Count == 0 ? null : l;
            // Prices, categories and stock are included only when the filter asks for them, and
            // the price list key is null when no list is chosen.
            return Facade.GetSKUsEmpresaByFilter(_filter.GetFilter(), Or(PrincipalBase.SKUFilterCalidadesHabilitadas), Or(PrincipalBase.SKUFilterUnidadesGestionHabilitadas),
                    false, _filter.IncluirPrecios, _filter.ListaPrecios?.GetEntityID(), false, null, _QueryHelper, _filter.IncluirCategorias, _filter.IncluirStock)
                .Cast<EntitySelectionData>().ToList();
        }
    }
}
