/*
 * Maintenance screen for TipoAsuntoCliente records on MtoBasico. NewItemList fetches every record
 * through the server facade, SaveEntity stores one record through SaveTipoAsuntoCliente, and
 * Initialize builds the XAML before handing its MtoControl to the base as the editing control.
 */
#region Using

using IPoint.Entities;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.Utils;
using IPoint.Commons.UI.Interfaces;
using IPoint.Server.BL;
using System.Collections.Generic;

#endregion

namespace BeldeVik.Mantenimientos
{
    public partial class MtoTiposAsuntoClientes : MtoBasico<TipoAsuntoCliente>
    {
        #region Properties
        /// <summary>
        /// Casts the base Facade, so any other facade type throws InvalidCastException.
        /// </summary>
        public ServerFacade ServerFacade
        {
            get { return (ServerFacade)this.Facade; }
        }
        #endregion

        #region Constructors
        public MtoTiposAsuntoClientes(IIPointApp app)
            : base(app)
        {         
        }
        #endregion

        #region Implementations

        protected override List<TipoAsuntoCliente> NewItemList()
        {
            // Passes null where MtoEmpresas passes _QueryHelper.
            return ServerFacade.GetAllObject<TipoAsuntoCliente>(null, true);
        }

        protected override void SaveEntity(TipoAsuntoCliente e, WaitCursorHelper wait)
        {
            this.ServerFacade.SaveTipoAsuntoCliente(e);
        }

        protected override MtoBasico<TipoAsuntoCliente>.InitParams Initialize()
        {
            this.InitializeComponent();
            return new MtoBasico<TipoAsuntoCliente>.InitParams() { ControlBasico = this.MtoControl };
        }
        #endregion
    }
}
