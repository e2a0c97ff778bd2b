/*
 * Maintenance screen for FallaMercaderia records built on MtoBasico: it loads the records and
 * saves one at a time through ServerFacade. It also holds a TipoFalla lookup list for the form.
 * That list is filled in Initialize before InitializeComponent, so it already exists when the
 * components are built. It is reloaded after a new type is created in the MtoTiposFalla popup.
 */
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Windows;

namespace BeldeVik.Mantenimientos
{
	public partial class MtoFallas : MtoBasico<FallaMercaderia>
	{
		/// <summary>
		/// The direct cast throws InvalidCastException if the base Facade is not a ServerFacade.
		/// </summary>
		public ServerFacade ServerFacade => (ServerFacade)Facade;

		public MtoFallas(IIPointApp app)
			: base(app)
		{ }

		public List<TipoFalla> TipoFallaLookup { get; set; }

		protected override List<FallaMercaderia> NewItemList() => ServerFacade.GetAllObject<FallaMercaderia>(_QueryHelper);

		protected override void SaveEntity(FallaMercaderia e, WaitCursorHelper wait) => ServerFacade.SaveFallaMercaderia(e);

		protected override InitParams Initialize()
		{
			TipoFallaLookup = ServerFacade.GetAllObject<TipoFalla>(_QueryHelper);

			InitializeComponent();
			return new InitParams { ControlBasico = MtoControl };
		}

		private void BtnNuevoTipoFalla_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (var wait = WaitCursor())
				{
					var popup = new MtoTiposFalla(App);

					// The lookup is reloaded and the change notified only when the popup returns
					// true, so bound controls see the newly created type.
					if (popup.ShowPopup(ContainerWindow, wait))
					{
						TipoFallaLookup = ServerFacade.GetAllObject<TipoFalla>(_QueryHelper);
						RaisePropertyChanged(x => x.TipoFallaLookup);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}
	}
}
