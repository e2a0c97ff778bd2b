using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Busquedas
{
    /// <summary>Search of customers by name, limited to a kind of customer.</summary>
    public class ClienteSelection : SingletonEntitySelectionWindow<Cliente, ClienteSelection>
    {
        public enum TipoClienteFiltro { Todos, CONTADO }

        readonly TextEdit _codigo, _nombre;
        TipoClienteFiltro _tipo;

        protected ClienteSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            Content = SelectionLayout.Create(out _codigo, out _nombre);
            _codigo.IsEnabled = false;
            Titulo = ResourceHelper.GetEntytyDisplayName(nameof(Cliente));
        }

        public void SetTipoCliente(TipoClienteFiltro tipo) => _tipo = tipo;

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait) =>
            Facade.GetClientesByFilters(_nombre.Text, _tipo == TipoClienteFiltro.CONTADO, _QueryHelper)
                .Select(x => (EntitySelectionData)new EntitySelectionData<Cliente> { ID = x.ID, Codigo = x.ID.ToString(), Nombre = x.Nombre }).ToList();
    }
}
