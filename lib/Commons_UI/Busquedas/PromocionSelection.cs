/*
 * Lists promotion or commission rules in a code and name selection window, loading every rule and
 * filtering in memory. Callers set Tipo and EmpresaFilter before searching; they default to
 * promotions and to no company.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Busquedas
{
    /// <summary>Search of promotion or commission rules (Tipo) of a company (EmpresaFilter) or of none.</summary>
    public class PromocionSelection : SingletonEntitySelectionWindow<Promocion, PromocionSelection>
    {
        readonly TextEdit _codigo, _nombre;

        /// <summary>
        /// Null lets the rules of every company through.
        /// </summary>
        public Empresa EmpresaFilter { get; set; }
        public TipoPromocionComision Tipo { get; set; } = TipoPromocionComision.PROMOCIONES;

        protected PromocionSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            Content = SelectionLayout.Create(out _codigo, out _nombre);
            Titulo = ResourceHelper.GetEntytyDisplayName(nameof(Promocion));
        }

        /// <summary>
        /// A rule passes when its kind equals Tipo and it has either no company or the filter's
        /// company. For example, with an EmpresaFilter of ID 5, rules with IDEmpresa 5 or null show
        /// and a rule with IDEmpresa 7 does not.
        /// </summary>
        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
            => Facade.GetAllEmptyObject<Promocion>(_QueryHelper)
                .Where(p => p.TipoPromocionComision == Tipo && (EmpresaFilter == null || p.IDEmpresa == null || p.IDEmpresa == EmpresaFilter.ID))
                .Where(p => SelectionLayout.Matches(p.Codigo, _codigo.Text) && SelectionLayout.Matches(p.Nombre, _nombre.Text))
                .OrderBy(p => p.Nombre)
                .Select(p => (EntitySelectionData)new EntitySelectionData<Promocion> { ID = p.ID, Codigo = p.Codigo, Nombre = p.Nombre })
                .ToList();
    }
}
