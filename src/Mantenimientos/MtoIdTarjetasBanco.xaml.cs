/*
 * Maintenance screen for IdentificacionTarjetaBanco records, with country, card and bank lookups
 * loaded in Initialize before the components are built. When the session has an Empresa, the
 * country comes from that company. New items get its Pais, the grid's country column is hidden,
 * and the country label and editor are collapsed as they load. With no company in session, the
 * country stays visible so it can be chosen by hand.
 */
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Mantenimientos
{
	public partial class MtoIdTarjetasBanco : MtoBasico<IdentificacionTarjetaBanco>
	{
		/// <summary>
		/// The 'as' cast yields null instead of throwing when the base facade is another type; this
		/// property hides base.Facade everywhere in this class.
		/// </summary>
		private ServerFacade Facade => base.Facade as ServerFacade;
		public List<Pais> Paises { get; set; }
		public List<TarjetaCredito> Tarjetas { get; set; }
		public List<Banco> Bancos { get; set; }

		public MtoIdTarjetasBanco(IIPointApp app)
			: base(app)
		{ }

		protected override List<IdentificacionTarjetaBanco> NewItemList() => Facade.GetAllObject<IdentificacionTarjetaBanco>(_QueryHelper, true);

		protected override void SaveEntity(IdentificacionTarjetaBanco e, WaitCursorHelper wait) => Facade.SaveIdentificacionTarjetaBanco(e);

		public override object NewItem()
		{
			// Single throws if no entry in Paises, or more than one, matches the company's IDPais;
			// Paises must already be filled by Initialize.
			var pais = App.SessionManager.Empresa != null ? Paises.Single(x => x.IDPais == App.SessionManager.Empresa.IDPais) : null;
			return new IdentificacionTarjetaBanco { Pais = pais };
		}

		protected override InitParams Initialize()
		{
			Paises = Facade.GetAllEmptyObject<Pais>(_QueryHelper, true);
			// Cards are sorted by Nombre so the lookup lists them alphabetically.
			Tarjetas = Facade.GetAllEmptyObject<TarjetaCredito>(_QueryHelper, true).OrderBy(x => x.Nombre).ToList();
			Bancos = Facade.GetBancos(false, _QueryHelper);

			InitializeComponent();

			// The column is looked up by its field path "Pais.Nombre" once the grid has loaded; a
			// different binding path would make this lookup fail.
			MtoControl.GridLoaded += (a, b) =>
			{
				MtoControl.Grid.Columns["Pais.Nombre"].Visible = App.SessionManager.Empresa == null;
			};

			return new InitParams { ControlBasico = MtoControl };
		}

		private void Controls_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Dispatches on the element's Tag text; a sender without a Tag throws, and the
				// exception goes to ExceptionHandler.
				switch ((sender as FrameworkElement).Tag.ToString())
				{
					case "LblPais":
						var txtBlock = sender as TextBlock;
						if (App.SessionManager.Empresa != null)
							txtBlock.Visibility = Visibility.Collapsed;
						break;

					case "TxtDescripcion":
						var txtBox = sender as IPoint.Commons.UI.Controls.LookUpEditExtended;
						if (App.SessionManager.Empresa != null)
							txtBox.Visibility = Visibility.Collapsed;
						break;
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}
	}
}
