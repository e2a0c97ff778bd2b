/*
 * Lists customers in a code and name selection window where only the name filters, since the code
 * box is disabled. The TipoClienteFiltro chosen through SetTipoCliente decides which facade query
 * runs, so callers set it before a search.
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
    /// <summary>Search of customers by name, limited to a kind of customer.</summary>
    public class ClienteSelection : SingletonEntitySelectionWindow<Cliente, ClienteSelection>
    {
        public enum TipoClienteFiltro { Todos, CONTADO, MAYORISTA, Consumidor_Final = CONTADO }

        readonly TextEdit _codigo, _nombre;
        TipoClienteFiltro _tipo;

        protected ClienteSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            Content = SelectionLayout.Create(out _codigo, out _nombre);
            _codigo.IsEnabled = false;
            Titulo = ResourceHelper.GetEntytyDisplayName(nameof(Cliente));
        }

        /// <summary>
        /// Only changes the kind; the name box keeps its enabled state and its text.
        /// </summary>
        public void SetTipoCliente(TipoClienteFiltro tipo) => _tipo = tipo;

        /// <summary>Limits the search to the kind; with nombreEditable false only the kind filters (the name box is locked and cleared).</summary>
        public void SetTipoCliente(TipoClienteFiltro tipo, bool nombreEditable)
        {
            _tipo = tipo;
            _nombre.IsEnabled = nombreEditable;
            if (!nombreEditable) _nombre.Text = "";
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait) =>
            (_tipo == TipoClienteFiltro.MAYORISTA ? Facade.GetClientesMayoristasByFilters(_nombre.Text, _QueryHelper)
                : Facade.GetClientesByFilters(_nombre.Text, _tipo == TipoClienteFiltro.CONTADO, _QueryHelper))
                .Select(x => (EntitySelectionData)new EntitySelectionData<Cliente> { ID = x.ID, Codigo = x.ID.ToString(), Nombre = x.Nombre }).ToList();
    }
}
