/*
 * Maintenance window for TipoProducto records: the generic MtoBasico base gets the full list from
 * the server facade, saves each record through SaveTipoProducto, and uses the MtoControl created
 * by the XAML as its basic control.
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
    /// Lógica de interacción para MtoTiposProducto.xaml
    /// </summary>
    public partial class MtoTiposProducto : MtoBasico<TipoProducto>, INotifyPropertyChanged
    {
        public ServerFacade ServerFacade => Facade as ServerFacade;
        public MtoTiposProducto(IIPointApp app)
            : base(app)
        {
        }
        protected override List<TipoProducto> NewItemList()
        {
            return ServerFacade.GetAllObject<TipoProducto>(null, true);
        }
        protected override void SaveEntity(TipoProducto e, WaitCursorHelper wait)
        {
            ServerFacade.SaveTipoProducto(e);
        }
        protected override MtoBasico<TipoProducto>.InitParams Initialize()
        {
            // Must run before MtoControl is read, since the named XAML element is assigned while
            // the component loads.
            InitializeComponent();

            return new InitParams { ControlBasico = MtoControl };
        }
    }
}
