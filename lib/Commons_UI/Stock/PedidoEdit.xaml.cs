/*
 * Edit form for a goods order between two branches, built on EntityEditForm. It loads the branch
 * list once and, on Loaded, starts a new order when no order was selected before. A new order gets
 * the current date, state Nuevo and the signed-in branch on the side chosen by EsOrigen, so
 * EsOrigen must be set before the window loads. Saving checks both branches, that they differ and
 * that at least one line has a positive quantity, then hands the order to the facade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Stock
{
    /// <summary>Edits an order of goods between two branches and its lines.</summary>
    public partial class PedidoEdit : EntityEditForm<Pedido>
    {
        /// <summary>Whether the signed-in branch is the one that sends (origin) a new order, else the one that receives it.</summary>
        public bool EsOrigen { get; set; }
        /// <summary>
        /// Sorted by name for the branch pickers. NewItem takes the signed-in branch from this same
        /// list.
        /// </summary>
        public List<Sucursal> Sucursales { get; }
        /// <summary>
        /// All EstadoPedido values, for binding the state picker.
        /// </summary>
        public Array Estados => Enum.GetValues(typeof(EstadoPedido));

        public PedidoEdit(IIPointApp app) : base(app)
        {
            Sucursales = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
            InitializeComponent();
            // Opened from the menu, nothing was selected: it starts a new order.
            Loaded += (s, e) =>
            {
                // A caller that already set an order keeps it.
                if (Actual != null) return;
                // Selection runs under a wait cursor; any exception goes to the shared handler
                // instead of escaping the Loaded event.
                try { using (WaitCursorHelper wait = WaitCursor()) Select<Pedido>(null, wait); }
                catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
            };
        }

        public override FrameworkElement ContentTitleElement => ContentTitle;
        protected override Button DeleteButton => BtnDelete;
        protected override List<FrameworkElement> ControlsToFocus => new List<FrameworkElement> { CmbSucursalOrigen };

        protected override Pedido RetrieveSelectedEntity(long id) => Facade.GetObjectByID<Pedido>(id, _QueryHelper);

        protected override Pedido NewItem(WaitCursorHelper wait)
        {
            var p = new Pedido { Fecha = Facade.GetFechaActual(), EstadoPedido = EstadoPedido.Nuevo };
            // Matched with Equals. The result is null when there is no session, no branch, or a
            // branch missing from the list, and then that side of the order stays empty.
            var propia = Sucursales.FirstOrDefault(x => x.Equals(App.SessionManager?.Sucursal));
            if (EsOrigen) p.SucursalOrigen = propia;
            else p.SucursalDestino = propia;
            return p;
        }

        protected override void SaveEntity(WaitCursorHelper wait)
        {
            // The checks run in this order, and the first failure stops the save with a
            // BusinessException.
            if (Actual.SucursalOrigen == null || Actual.SucursalDestino == null)
                throw new BusinessException(Messages.Validation_Empty);
            if (Actual.SucursalOrigen.Equals(Actual.SucursalDestino))
                throw new BusinessException(Messages.Stock_PedidoMismaSucursal);
            // Zero-quantity lines are allowed as long as at least one line is above zero.
            if (!Actual.Lineas.Any(x => x.Cantidad > 0))
                throw new BusinessException(Messages.Stock_PedidoSinLineas);
            Facade.SaveObject(Actual, _QueryHelper);
        }
    }
}
