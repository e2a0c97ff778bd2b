/*
 * Maintains interbank exchange quotes through the generic maintenance base. The full list is
 * loaded from the server facade, new rows default to today's date, and saves go through the
 * facade's dedicated save call. Initialize fills a currency lookup that leaves out the company's
 * local currency, then loads the XAML and returns the named maintenance control to the base.
 */
using DevExpress.Xpf.Editors;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for MtoCotizacionInterbancaria.xaml
    /// </summary>
    public partial class MtoCotizacionInterbancaria : MtoBasico<CotizacionInterbancaria> , INotifyPropertyChanged
    {
        #region Prop
        /// <summary>
        /// The direct cast throws InvalidCastException if the facade is not a ServerFacade.
        /// </summary>
        public ServerFacade ServerFacade => (ServerFacade)Facade;

        public ObservableCollection<Moneda> MonedasLookup { get; set; }
        public Moneda SelectedMoneda { get; set; }

        #endregion
        #region Ctor

        public MtoCotizacionInterbancaria(IIPointApp app) : base(app)
        {
        }

        #endregion

        #region Metodos Privados

        protected override List<CotizacionInterbancaria> NewItemList()
        {
            return ServerFacade.GetAllObject<CotizacionInterbancaria>();
        }

        /// <summary>
        /// The wait helper is ignored; saving depends only on the entity.
        /// </summary>
        protected override void SaveEntity(CotizacionInterbancaria e, WaitCursorHelper wait)
        {          
            ServerFacade.SaveCotizacionIntercancaria(e);
        }
        public override object NewItem()
        {
            var cotizacionInterbancaria = new CotizacionInterbancaria();
            // DateTime.Today gives the current date with the time at midnight.
            cotizacionInterbancaria.Fecha = DateTime.Today;            
            return cotizacionInterbancaria;
        }
        protected override InitParams Initialize()
        {
            // The currencies are sorted by name, and the local-currency filter keeps that order;
            // the lookup exists before InitializeComponent so the XAML bindings find it, and
            // MtoControl exists only after InitializeComponent, which is why the return follows
            // it.
            MonedasLookup = new ObservableCollection<Moneda>(Facade.GetAllEmptyObject<Moneda>(_QueryHelper).OrderBy(x => x.Nombre).Where(x => x.IDMoneda != App.SessionManager.Empresa.IDMonedaLocal).ToList());
            InitializeComponent();
            return new InitParams { ControlBasico = MtoControl };
        }
        #endregion
    }    
}
