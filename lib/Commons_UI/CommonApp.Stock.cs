using System.Windows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Stock;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI
{
    // The stock documents the framework opens; the program may show them its own way.
    public abstract partial class CommonApp
    {
        /// <summary>A new order, with the signed-in branch as its origin or its destination.</summary>
        public virtual PedidoEdit NewPedido(Window caller, bool esOrigen, Sucursal SucursalOrigen, WaitCursorHelper wait)
        {
            var edit = new PedidoEdit(this) { EsOrigen = esOrigen };
            edit.Select<Pedido>(null, wait);
            if (esOrigen && SucursalOrigen != null) edit.Actual.SucursalOrigen = SucursalOrigen;
            edit.ShowPopup(caller, wait);
            return edit;
        }

        public virtual void OpenPedido(Pedido pedido, Window caller, bool editable, WaitCursorHelper wait)
        {
            var edit = (PedidoEdit)NewEditForm<Pedido>();
            edit.IsReadOnly = !editable;
            edit.Select<Pedido>(pedido.ID, wait);
            edit.ShowPopup(caller, wait);
        }

        /// <summary>A new remito of the document type, sent from a deposit of the signed-in branch.</summary>
        public virtual RemitoEdit NewRemito(Window caller, long idTipoDocumentu, WaitCursorHelper wait)
        {
            var edit = new RemitoEdit(this, idTipoDocumentu, true);
            edit.Select<Remito>(null, wait);
            edit.ShowPopup(caller, wait);
            return edit;
        }

        /// <summary>Shows a stored remito for the action; with useMainServerConnection it is read and saved through the main server.</summary>
        public virtual RemitoEdit OpenRemito(Remito remito, AccionRemito accion, Window caller, bool editable, WaitCursorHelper wait, bool useMainServerConnection = false)
        {
            var app = useMainServerConnection ? CreateNew(SessionManager.FacadeMainServerConnection, CasoUsoID) : this;
            var edit = new RemitoEdit(app, remito.IDTipoDocumento, false) { IsReadOnly = !editable, Accion = accion };
            edit.Select<Remito>(remito.ID, wait);
            edit.ShowPopup(caller, wait);
            return edit;
        }

        /// <summary>The cash counts, filtered on the given one.</summary>
        public virtual void OpenArqueoCaja(ArqueoCaja arqueo, Window caller, bool editable, WaitCursorHelper wait)
            => Attach(ArqueoSelection.GetSelectionWithFilter(this, arqueo, wait), caller, wait);
    }
}
