/*
 * Maintenance screen for TipoFalla records on MtoBasico. All records come from the server facade,
 * each is saved through SaveTipoFalla, and Initialize hands the XAML's MtoControl to the base.
 * When closed while shown as a popup, it also records a successful result.
 */
#region Using

using IPoint.Entities;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.Utils;
using IPoint.Commons.UI.Interfaces;
using System.ComponentModel;
using System.Windows;
using IPoint.Server.BL;
using System.Collections.Generic;

#endregion

namespace BeldeVik.Mantenimientos
{
    public partial class MtoTiposFalla : MtoBasico<TipoFalla>
    {
        #region Properties
        public ServerFacade ServerFacade
        {
            get { return (ServerFacade)this.Facade; }
        }
        #endregion

        #region Constructors
        public MtoTiposFalla(IIPointApp app)
            : base(app)
        {         
        }
        #endregion

        #region Implementations

        protected override List<TipoFalla> NewItemList()
        {
            return ServerFacade.GetAllObject<TipoFalla>(null, true);
        }

        protected override void SaveEntity(TipoFalla e, WaitCursorHelper wait)
        {
            this.ServerFacade.SaveTipoFalla(e);
        }

        protected override MtoBasico<TipoFalla>.InitParams Initialize()
        {
            this.InitializeComponent();
            return new MtoBasico<TipoFalla>.InitParams() { ControlBasico = this.MtoControl };
        }

        protected override void OnClosing(object sender, CancelEventArgs e, WaitCursorHelper wait)
        {
            // When the screen is opened as a popup, closing sets CasoResult to true before the
            // base closing logic runs.
            if (this.IsPopup)
                this.CasoResult = true;

            base.OnClosing(sender, e, wait);
        }
        #endregion
    }
}
