/*
 * Maintenance window for Temporada records built on the generic MtoBasico base. It supplies the
 * base with the full list from the server facade and saves each edited record through
 * SaveTemporada. On closing, it asks the main window to reload its static lists before the base
 * closing logic runs.
 */
using IPoint.Common.BL.Utils;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Lógica de interacción para MtoTemporadas.xaml
    /// </summary>
    public partial class MtoTemporadas : MtoBasico<Temporada>, INotifyPropertyChanged
    {
        /// <summary>
        /// Yields null when Facade is not a ServerFacade, so every facade call in this class would
        /// then throw a NullReferenceException.
        /// </summary>
        public ServerFacade ServerFacade => Facade as ServerFacade;
        public MtoTemporadas(IIPointApp app)
            : base(app)
        {
        }
        protected override List<Temporada> NewItemList()
        {
            return ServerFacade.GetAllObject<Temporada>(null, true);
        }
        protected override void SaveEntity(Temporada e, WaitCursorHelper wait)
        {
            ServerFacade.SaveTemporada(e);
        }
        protected override MtoBasico<Temporada>.InitParams Initialize()
        {
            InitializeComponent();

            return new InitParams { ControlBasico = MtoControl };
        }
        protected override void OnClosing(System.Object sender, System.ComponentModel.CancelEventArgs e, WaitCursorHelper wait)
        {
            ((Application.Current.MainWindow as Principal2)).LoadStaticLists();
            base.OnClosing(sender, e, wait);
        }
    }
}
