using System.Linq;
using IPoint.Common.BL.Utils;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Controls
{
    public partial class ClienteSelctionEdit
    {
        Cliente _entidad;

        /// <summary>The chosen customer entity, when the filter offers customer entities.</summary>
        public Cliente Cliente
        {
            get => _entidad;
            set
            {
                _entidad = value;
                _text.Text = value?.Nombre ?? "";
                ClienteChanged?.Invoke();
            }
        }

        /// <summary>The kind of a customer entity; this data has no branch or person customers, so every one is an Entidad.</summary>
        public TipoCliente GetTipoCliente(Cliente cliente) => TipoCliente.Entidad;

        /// <summary>Ties the control to the screen and shows the customer with that key.</summary>
        public void Init(CasoUso owner, long idCliente, TipoCliente tipo, QueryHelper qh)
        {
            _owner = owner;
            Cliente = Facade?.GetEmptyObjectByID<Cliente>(idCliente, qh);
        }

        public void Clear()
        {
            _cliente = null;
            Cliente = null;
        }

        void BuscarCliente()
        {
            if (string.IsNullOrWhiteSpace(_text.Text)) { Cliente = null; return; }
            var found = Facade.GetClientesByNombre(_text.Text);
            if (found.Count <= 1) { Cliente = found.FirstOrDefault(); return; }
            const string campo = "Cliente";
            var popup = new MessageInputPopup(campo, null, true, true);
            popup.AddComboField(campo, null, true, found, nameof(Entities.Cliente.Nombre));
            if (popup.ShowWindowDialog() == true) Cliente = (Cliente)popup.GetFieldValue(campo);
        }
    }
}
