/*
 * Maintenance screen for Calidad records built on MtoBasico<Calidad>. It fetches the whole list of
 * records from the server facade and saves one record at a time through it. It also builds the
 * XAML component and hands MtoControl to the base as its main control.
 */
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System.Collections.Generic;
using System.Windows;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Lógica de interacción para MtoCalidades.xaml
    /// </summary>
    public partial class MtoCalidades : MtoBasico<Calidad>
    {

        public ServerFacade ServerFacade
        {
            // The inherited Facade is cast on every access, so any Facade that is not a
            // ServerFacade throws InvalidCastException here.
            get { return ((ServerFacade)Facade); }
        }

        public MtoCalidades(IIPointApp app) : base(app)
        {
        }


        /*******************************************************/

        override protected List<Calidad> NewItemList()
        {
            return ServerFacade.GetAllObject<Calidad>();
        }

        override protected void SaveEntity(Calidad e, WaitCursorHelper wait)
        {
            ServerFacade.SaveCalidad(e);
        }

        override protected InitParams Initialize()
        {
            InitializeComponent();


            // InitializeComponent must run before this line because MtoControl only exists after
            // it.
            return new InitParams { ControlBasico = MtoControl };
        }
    }
}
