/*
 * Edit window for CanalVenta records on the generic MtoBasico base, which loads the list through
 * the server facade, saves each entity through it and gives the base its XAML control.
 */
using System.Collections.Generic;
using System.Windows;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Lógica de interacción para MtoCanalesVenta.xaml
    /// </summary>
    public partial class MtoCanalesVenta : MtoBasico<CanalVenta>
    {
        public MtoCanalesVenta(IIPointApp app) : base(app)
        {
        }

        protected override List<CanalVenta> NewItemList()
        {
            return ServerFacade.GetCanalVenta(null);
        }

        protected override void SaveEntity(CanalVenta e, WaitCursorHelper wait)
        {
            ServerFacade.SaveCanalVenta(e);
        }

        protected override InitParams Initialize()
        {
            InitializeComponent();
            // InitializeComponent must run first, because it sets the XAML-generated MtoControl
            // field, which would otherwise be null here.
            return new InitParams {ControlBasico = MtoControl};
        }

        /// <summary>
        /// The cast throws InvalidCastException when Facade is not a ServerFacade.
        /// </summary>
        public ServerFacade ServerFacade => (ServerFacade) Facade;
    }
}
