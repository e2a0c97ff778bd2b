/*
 * Maintains the Talle list itself: items come from ServerFacade.GetAllTalles(false), and saves and
 * deletes go straight to the matching ServerFacade calls.
 */
using IPoint.Common.BL;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System.Collections.Generic;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Interaction logic for MtoTalles.xaml
    /// </summary>
    public partial class MtoTalles : MtoBasico<Talle>
    {
  
        public ServerFacade ServerFacade { get { return (ServerFacade)Facade; } }


        public MtoTalles(IIPointApp app)
            : base(app)
        {
        }

        protected override List<Talle> NewItemList()
        {
            return ServerFacade.GetAllTalles(false);
        }
        protected override void SaveEntity(Talle e, WaitCursorHelper wait)
        {
            ServerFacade.SaveTalle(e);
        }

        protected override void DeleteEntity(Talle e, WaitCursorHelper wait)
        {
            ServerFacade.DeleteTalle(e);
        }

        protected override InitParams Initialize()
        {
            InitializeComponent();
            // CanRemove pairs with the DeleteEntity override above.
            return new InitParams { ControlBasico = MtoControl, CanRemove = true };
        }

    }
}
