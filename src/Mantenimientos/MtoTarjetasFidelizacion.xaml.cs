/*
 * Maintains loyalty cards through the MtoBasico base, overriding its list loader, save call,
 * initial setup and new-item defaults. Initialize fills EmpresaLookup before InitializeComponent
 * builds the view, and NewItem takes the first company from that list. When the session holds a
 * company, both the lookup and the company combo are limited to that company. Changing the
 * selected company copies its currency into MonedaLocal and notifies bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Common.BL;
using IPoint.Commons.UI.Interfaces;
using IPoint.Entities;
using IPoint.Server.BL;
using IPoint.Commons.Utils;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Interaction logic for MtoTarjetasFidelizacion.xaml
    /// </summary>
    public partial class MtoTarjetasFidelizacion : MtoBasico<TarjetaFidelizacion>, INotifyPropertyChanged
    {
        #region Properties
        public ServerFacade ServerFacade
        {
            get
            {
                // This is a direct cast, so it throws InvalidCastException if the base Facade is
                // not a ServerFacade.
                return (ServerFacade)Facade;
            }
        }

        public List<Empresa> EmpresaLookup { get; set; }

        /// <summary>
        /// Moneda local de la empresa Actual
        /// </summary>
        public Moneda MonedaLocal { get; set; }
        #endregion

        #region Constructor
        public MtoTarjetasFidelizacion(IIPointApp app)
            : base(app)
		{
		}
		#endregion

		#region NewItemList
		protected override List<TarjetaFidelizacion> NewItemList()
		{
            return ((CommonFacade)ServerFacade).GetAllObject<TarjetaFidelizacion>(_QueryHelper, true);
		}
		#endregion

		#region SaveEntity
		protected override void SaveEntity(TarjetaFidelizacion e, WaitCursorHelper wait)
		{
			ServerFacade.SaveTarjetaFidelizacion(e);
		}
		#endregion

		#region Initialize
		protected override InitParams Initialize()
		{
            Empresa ActualEmpresa = this.App.SessionManager.Empresa;

            // With no session company, every company is offered. Otherwise the list holds only
            // that company, re-read by its ID.
            if (ActualEmpresa == null)
                EmpresaLookup = this.ServerFacade.GetAllObject<Empresa>(_QueryHelper, true);
            else
                EmpresaLookup = new List<Empresa>() { Facade.GetObjectByID<Empresa>(ActualEmpresa.ID, _QueryHelper, true) };

			InitializeComponent();

			return new InitParams()
			{
				ControlBasico = MtoControl,
			};
		}

        public override void EnableControl(Control c, bool b)
        {
            // The control tagged CmbEmpresa stays disabled whenever a session company is set,
            // whatever b asks for.
            if (c.Tag != null && c.Tag.Equals("CmbEmpresa"))
                b = b && SessionManager.GetInstance().Empresa == null;

            base.EnableControl(c, b);
        }

        /// <summary>
        /// Needs EmpresaLookup to hold at least one company; an empty list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override object NewItem() { return new TarjetaFidelizacion() { Empresa = EmpresaLookup[0] }; }
        #endregion

        #region Event Handlers

        private void Empresa_SelectedIndexChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // A null Actual clears the currency. An exception here, such as a card without a
                // company, goes to the handler.
                MonedaLocal = Actual != null ? Actual.Empresa.Moneda : null;
                RaisePropertyChanged(this, (MtoTarjetasFidelizacion x) => x.MonedaLocal);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion
    }
}
