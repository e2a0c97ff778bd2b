using System.Windows;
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
    }
}
