/*
 * Maintenance window for Unidad records on MtoBasico, loading all units from the server facade and
 * saving each edited unit through SaveUnidad.
 */
using IPoint.Common.BL.Utils;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System.Collections.Generic;
using System.ComponentModel;
namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Lógica de interacción para MtoUnidades.xaml
    /// </summary>
    public partial class MtoUnidades : MtoBasico<Unidad>, INotifyPropertyChanged
    {
        public ServerFacade ServerFacade => Facade as ServerFacade;
        public MtoUnidades(IIPointApp app)
            : base(app)
        {
        }
        protected override List<Unidad> NewItemList()
        {
            return ServerFacade.GetAllObject<Unidad>(null, true);
        }
        protected override void SaveEntity(Unidad e, WaitCursorHelper wait)
        {
            ServerFacade.SaveUnidad(e);
        }
        protected override MtoBasico<Unidad>.InitParams Initialize()
        {
            // Called by the base to set itself up; the returned InitParams hands over MtoControl,
            // which exists only after InitializeComponent has loaded the XAML.
            InitializeComponent();

            return new InitParams { ControlBasico = MtoControl };
        }
    }
}
