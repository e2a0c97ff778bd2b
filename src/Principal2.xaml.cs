/*
 * Main application window logic: reading startup parameters, loading shared lookup lists, building
 * the gadget menu and closing the application. LoadInitParams and LoadStaticLists write their
 * results into static members of PrincipalBase, so other screens read these values after this
 * window has filled them. Loading happens in two steps: WindowLoading builds a gadget window and
 * menu button for each user gadget record and queues the buttons in _GadgetBarItemsToAdd, and
 * WindowLoaded then adds them to the bar manager and menu. Closing runs in this order: OnClosing
 * asks for confirmation, closes open panels, then calls OnAppClosing to save gadgets and layouts
 * before the application shuts down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.BaseWindows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using Microsoft.Win32;
using DevExpress.Xpf.LayoutControl;
using System.ComponentModel;
using System.Data.SqlClient;
using IPoint.Commons.UI.Interfaces;
using IPoint.Entities;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.PivotGrid;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using IPoint.Commons.Utils;
using IPoint.Commons.UI.Util;
using System.Data;
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;
using IPoint.Common.Utils;
using IPoint.Server.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Properties;
using BeldeVik;
using BeldeVik.Properties;
using System.Linq.Expressions;
using BeldeVik.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Map;


namespace BeldeVik
{
	/// <summary>
	/// Lógica de interacción para Principal2.xaml
	/// </summary>
	public partial class Principal2 : PrincipalBase, IPrincipal
	{
		/// <summary>
		/// Reads each startup setting and stores it in an instance property or a PrincipalBase
		/// static. CHECK_UPDATE_INTERVAL and both extension-DLL settings are looked up against
		/// grupoComercial only, and WS_USUARIO against the session Empresa only. All others use the
		/// session Empresa when it is non-null, otherwise grupoComercial. If the customer-type code
		/// matches none of the three known values, TipoClienteSeleccionDefaultParam keeps whatever
		/// value it already had.
		/// </summary>
		private void LoadInitParams(GrupoComercial grupoComercial, bool downloadExtensiones)
		{
			// Loads all needed parameter definitions in a single call; the list is passed as the
			// last argument to every GetValorParametro below, so each lookup works on this list.
			List<Parametro> parameters = Facade.GetParametros(null,
				ParametrosCodes.CHECK_UPDATE_INTERVAL, ParametrosCodes.WS_USUARIO, ParametrosCodes.DIR_DLLS_EXTENSION, ParametrosCodes.URL_DLLS_EXTENSION, ParametrosCodes.COMPANY_SUPPORT_MAIL, ParametrosCodes.SHOW_PRODUCT_IMAGES_DEFAULT, ParametrosCodes.BUSQUEDA_PROD_INCL_CATEGORIAS, ParametrosCodes.BUSQUEDA_PROD_INCL_PRECIOS, ParametrosCodes.BUSQUEDA_PROD_INCL_STOCK,
				ParametrosCodes.ENABLE_BETA_FUNCTIONS, ParametrosCodes.PROMOCIONES_ENABLED, ParametrosCodes.SELECCION_TIPO_CLIENTE_POR_DEFECTO);
			ParamCheckInterval = Facade.GetValorParametro(grupoComercial, ParametrosCodes.CHECK_UPDATE_INTERVAL, true, parameters);
			NombreEmpresaParam = Facade.GetValorParametro(SessionManager.GetInstance().Empresa, ParametrosCodes.WS_USUARIO, true, parameters);
			_DirectorioExtensionesDLL = Facade.GetValorParametro(grupoComercial, ParametrosCodes.DIR_DLLS_EXTENSION, true, parameters).GetString();
			_URLExtensionesDLL = Facade.GetValorParametro(grupoComercial, ParametrosCodes.URL_DLLS_EXTENSION, true, parameters).GetString();
			PrincipalBase.CompanySupportMail = Facade.GetValorParametro(SessionManager.GetInstance().Empresa ?? (ISTEntity)grupoComercial, ParametrosCodes.COMPANY_SUPPORT_MAIL, true, parameters).GetString();
			// CreateMailConfig runs its own parameter query and does not let exceptions escape, so
			// a mail setup error never stops this method.
			PrincipalBase.MailConfiguration = CreateMailConfig(grupoComercial);

			PrincipalBase.SKUFilterShowImagesByDefaultParam = Facade.GetValorParametro(SessionManager.GetInstance().Empresa ?? (ISTEntity)grupoComercial, ParametrosCodes.SHOW_PRODUCT_IMAGES_DEFAULT, true, parameters).GetBoolean();
			PrincipalBase.SKUFilterIncludeCategoriasByDefaultParam = Facade.GetValorParametro(SessionManager.GetInstance().Empresa ?? (ISTEntity)grupoComercial, ParametrosCodes.BUSQUEDA_PROD_INCL_CATEGORIAS, true, parameters).GetBoolean();
			PrincipalBase.SKUFilterIncludePreciosByDefaultParam = Facade.GetValorParametro(SessionManager.GetInstance().Empresa ?? (ISTEntity)grupoComercial, ParametrosCodes.BUSQUEDA_PROD_INCL_PRECIOS, true, parameters).GetBoolean();
			PrincipalBase.SKUFilterIncludeStockByDefaultParam = Facade.GetValorParametro(SessionManager.GetInstance().Empresa ?? (ISTEntity)grupoComercial, ParametrosCodes.BUSQUEDA_PROD_INCL_STOCK, true, parameters).GetBoolean();
			EnableBetaFunctionsParam = Facade.GetValorParametro(SessionManager.GetInstance().Empresa ?? (ISTEntity)grupoComercial, ParametrosCodes.ENABLE_BETA_FUNCTIONS, true, parameters);
			DownloadExtensiones = downloadExtensiones;
			PrincipalBase.ModuloPromocionesEnable = Facade.GetValorParametro(SessionManager.GetInstance().Empresa ?? (ISTEntity)grupoComercial, ParametrosCodes.PROMOCIONES_ENABLED, true, parameters).GetBoolean();
			var tipoClienteSeleccionPorDefecto = Facade.GetValorParametro(SessionManager.GetInstance().Empresa ?? (ISTEntity)grupoComercial, ParametrosCodes.SELECCION_TIPO_CLIENTE_POR_DEFECTO, true, parameters);
			// A missing customer-type parameter stops initialization with a warning-type
			// BusinessException.
			if (tipoClienteSeleccionPorDefecto == null)
				throw new BusinessException("No se definió el parámetro 'SELECCION_TIPO_CLIENTE_POR_DEFECTO'", ExceptionType.Warning);
			// Example: a LOV code equal to ParametrosValues.EMPLEADO selects TipoCliente.Empleado;
			// CLIENTE_MAYORISTA selects Mayorista and CLIENTE_RETAIL selects Retail.
			if (tipoClienteSeleccionPorDefecto.GetLOV().Codigo == ParametrosValues.EMPLEADO)
				PrincipalBase.TipoClienteSeleccionDefaultParam = TipoCliente.Empleado;
			else if (tipoClienteSeleccionPorDefecto.GetLOV().Codigo == ParametrosValues.CLIENTE_MAYORISTA)
				PrincipalBase.TipoClienteSeleccionDefaultParam = TipoCliente.Mayorista;
			else if (tipoClienteSeleccionPorDefecto.GetLOV().Codigo == ParametrosValues.CLIENTE_RETAIL)
				PrincipalBase.TipoClienteSeleccionDefaultParam = TipoCliente.Retail;
		}

		/// <summary>
		/// Builds the SMTP settings from six parameters, using Empresa or else grupoComercial as
		/// the owner. Any exception thrown while reading, converting or validating them shows an
		/// information message and returns the default notifications config instead.
		/// </summary>
		private IPoint.Common.Utils.MailConfig CreateMailConfig(GrupoComercial grupoComercial)
		{
			IPoint.Common.Utils.MailConfig config = new IPoint.Common.Utils.MailConfig();
			try
			{
				List<Parametro> parameters = Facade.GetParametros(null,
					ParametrosCodes.MAIL_CONFIG_ADDRESS, ParametrosCodes.MAIL_CONFIG_FROM_DISPLAY_NAME, ParametrosCodes.MAIL_CONFIG_SMTP_SERVER, ParametrosCodes.MAIL_CONFIG_SMTP_PORT, ParametrosCodes.MAIL_CONFIG_SSL, ParametrosCodes.MAIL_CONFIG_PASSWORD);
				string address = Facade.GetValorParametro(SessionManager.GetInstance().Empresa ?? (ISTEntity)grupoComercial, ParametrosCodes.MAIL_CONFIG_ADDRESS, true, parameters).GetString();
				string fromMail = Facade.GetValorParametro(SessionManager.GetInstance().Empresa ?? (ISTEntity)grupoComercial, ParametrosCodes.MAIL_CONFIG_FROM_DISPLAY_NAME, true, parameters).GetString();
				string serverSMTP = Facade.GetValorParametro(SessionManager.GetInstance().Empresa ?? (ISTEntity)grupoComercial, ParametrosCodes.MAIL_CONFIG_SMTP_SERVER, true, parameters).GetString();
				int serverPortSMTP = Facade.GetValorParametro(SessionManager.GetInstance().Empresa ?? (ISTEntity)grupoComercial, ParametrosCodes.MAIL_CONFIG_SMTP_PORT, true, parameters).GetInt();
				bool ssl = Facade.GetValorParametro(SessionManager.GetInstance().Empresa ?? (ISTEntity)grupoComercial, ParametrosCodes.MAIL_CONFIG_SSL, true, parameters).GetBoolean();
				string password = Facade.GetValorParametro(SessionManager.GetInstance().Empresa ?? (ISTEntity)grupoComercial, ParametrosCodes.MAIL_CONFIG_PASSWORD, true, parameters).GetString();
				config.Address = address;
				config.FromDisplayName = fromMail;
				config.Password = password;
				config.SMTPPort = serverPortSMTP;
				config.SMTPServer = serverSMTP;
				config.SSL = ssl;
				// ValidateConfig runs before the return, so a config it rejects goes to the catch
				// and is replaced rather than returned.
				config.ValidateConfig();
				return config;
			}
			catch (Exception ex)
			{
				// The wait helper is passed to the message call so the message box can be shown
				// while the wait cursor is active.
				using (WaitCursorHelper wait = new WaitCursorHelper(this))
				{
					MessageHandler.ShowInformationMessage(this, $"Error al obtener datos de la configuración del Mail. Comuníquese con Soporte. Se utilizará el servidor de correo de Brilania. \n{ex.Message}", wait);
					return IPoint.Common.Utils.MailConfig.CreateIPointNotificationsConfig();
				}
			}
		}

		/// <summary>
		/// The lock makes concurrent calls run one after another, so the static lists are never
		/// filled by two threads at once. A single QueryHelper is shared by all the queries inside.
		/// </summary>
		public void LoadStaticLists()
		{
			lock (_loadStaticListsLock)
			{
				using (QueryHelper filter = new QueryHelper())
				{
					// The tuple holds two lists: Item1 has every management unit, Item2 only the
					// enabled ones.
					var unidades = Facade.GetAllUnidadGestionYHabilitadas(filter);
					PrincipalBase.SKUFilterUnidadesGestionAll = unidades.Item1;
					PrincipalBase.SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias = Facade.GetAllEstructurasDeUnidadGestionConValores(filter);
					PrincipalBase.SKUFilterUnidadesGestionHabilitadas = unidades.Item2;
					PrincipalBase.SKUFilterCalidadesHabilitadas = Facade.GetAllCalidadesHabilitadas(filter);
					PrincipalBase.AllCategoriasProducto = Facade.GetAllEmptyObject<CategoriaProducto>(filter, true).OrderBy(x => x.Nombre).ToList();
					PrincipalBase.AllTalles = Facade.GetAllEmptyObject<Talle>(filter, true).OrderBy(X => X.Orden).ToList();
					// Activo sorts false before true, so inactive seasons come first, each group
					// ordered by name.
					PrincipalBase.AllTemporadas = Facade.GetAllEmptyObject<Temporada>(filter, true).OrderBy(X => X.Activo).ThenBy(x => x.Nombre).ToList();
					PrincipalBase.AllTipoProductos = Facade.GetAllEmptyObject<TipoProducto>(filter, true).OrderBy(X => X.Nombre).ToList();
					PrincipalBase.ConfiguracionCamposDato = Facade.GetConfiguracionCamposDato(filter);
					PrincipalBase.AllDireccionesCiudades = Facade.GetAllDireccionesCiudades(filter);
					PrincipalBase.AllDireccionesLocalidades = Facade.GetAllDireccionesLocalidades(filter);
					PrincipalBase.AllDireccionesPaises = Facade.GetAllDireccionesPaises(filter);
				}
			}
		}

		/// <summary>
		/// When _IsChangingUser is set, the confirmation prompt and App.Current.Shutdown are both
		/// skipped, so only this window closes. Each cancelling step returns early and leaves
		/// e.Cancel true. Any exception is logged and shutdown is still tried, and errors from that
		/// attempt are swallowed so closing never throws.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				using (WaitCursorHelper wait = new WaitCursorHelper(this))
				{					
					// With no prompt, e.Cancel keeps the value it arrived with.
					if (!_IsChangingUser)
						e.Cancel = !MessageHandler.ShowConfirmationMessage(this, Messages.ClossingApplication, wait);						

					if (e.Cancel)
						return;

					// If any open panel refuses to close, closing is cancelled before gadgets are
					// saved.
					if (!CloseOpenedPanels(wait))
					{
						e.Cancel = true;
						return;
					}

					OnAppClosing(e, wait);

					if (e.Cancel)
						return;

					// The notifications timer is stopped and the mail folder cleared only after
					// every cancel point has passed.
					NotificationsTimer.Stop();
					MailUtils.LimpiarMailsFolder();
					if (!_IsChangingUser)
						App.Current.Shutdown();
				}
			}
			catch (Exception exc)
			{
				// Breaks only when a debugger is attached; otherwise the exception is just logged.
				if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
				LogHelper.LogUnhandledException(exc);
				try
				{
					if (!_IsChangingUser)
						App.Current.Shutdown();
				}
				catch { }
			}
		}

		/// <summary>
		/// If an update is in progress, asks an extra confirmation first; a refusal cancels closing
		/// before anything is saved. For each gadget window, it saves every docked gadget and calls
		/// its OnClosed, then stores the window layout.
		/// </summary>
		protected override void OnAppClosing(System.ComponentModel.CancelEventArgs e, WaitCursorHelper wait)
		{
			if (AppUpdateingVersion != null)
				e.Cancel = !MessageHandler.ShowConfirmationMessage(this, Messages.ApplicationUpdate_ClosginApplication, wait);

			if (e.Cancel)
				return;

			foreach (GadgetWindow w in GadgetsContainerWindows)
			{
				// Only document panels with content are processed, and their content is handled as
				// a GadgetControl.
				foreach (var item in w.DockManager.GetItems().Where(x => x is DocumentPanel && (x as DocumentPanel).Content != null))
				{
					GadgetControl gadgetControl = (GadgetControl)(item as DocumentPanel).Content;					
					gadgetControl.SaveUserGadget(wait);
					gadgetControl.OnClosed();
				}

				string layout = w.GetLayout();
				// The layout is written only when it is non-blank and differs from the stored one,
				// which avoids a save when nothing changed.
				if (!StringUtils.IsNullOrWhiteSpace(layout) && !layout.Equals(w.GadgetWindowUsr.Layout))
				{
					// A copy is reloaded by ID, and tracking is started before Layout is assigned,
					// so only that change is made on the tracked object before saving.
					GadgetWindowUsuario temp = Facade.GetEmptyObjectByID<GadgetWindowUsuario>(w.GadgetWindowUsr.ID);
					temp.StartTracking();
					temp.Layout = layout;
					Facade.SaveUserGadegtWindow(temp);
				}
			}
		}

		/// <summary>
		/// Runs the base handling, ends the session, then stops and clears the update timer and
		/// disposes the update checker if they exist.
		/// </summary>
		protected override void OnAppClosed()
		{
			base.OnAppClosed();
			SessionManager.GetInstance().Logout();
			if (this.UpdateTimer != null)
			{
				this.UpdateTimer.Stop();
				this.UpdateTimer.IsEnabled = false;
				this.UpdateTimer = null;
			}

			if (this.AppUpdateCheck != null)
				this.AppUpdateCheck.Dispose();
		}

		/// <summary>
		/// Filled by LoadInitParams and exposed to the base class through the read-only overrides
		/// below.
		/// </summary>
		protected string _DirectorioExtensionesDLL { get; set; }
		protected string _URLExtensionesDLL { get; set; }
		
		protected override string DirectorioExtensionesDLL
		{
			get
			{
				return _DirectorioExtensionesDLL;
			}
		}

		protected override string URLExtensionesDLL
		{
			get
			{
				return _URLExtensionesDLL;
			}
		}
		
		/// <summary>
		/// Builds the custom report menu and one GadgetWindow per user gadget record. A record with
		/// Numero -1111 is the home gadget and reuses SubMenu_Home. Other records get a new button
		/// queued for WindowLoaded. An error in one record is logged and skipped, so the remaining
		/// gadgets still load.
		/// </summary>
		protected override void WindowLoading(WaitCursorHelper wait)
		{
			CreateMenuReportesCustom();

			List<GadgetWindowUsuario> gadgetWindows = this.Facade.GetUserGadegtWindows();
			foreach (GadgetWindowUsuario gWindow in gadgetWindows)
			{
				try
				{
					bool isHomeGadget = gWindow.Numero == -1111;
					BarButtonItem barItem = null;
					if (isHomeGadget)
						barItem = this.SubMenu_Home;
					else
					{
						barItem = CreateGadgetBarBurronItem(gWindow);
						_GadgetBarItemsToAdd.Add(barItem);
					}

					var w = new GadgetWindow(new BeldeVikApp(), this, gWindow);
					this.GadgetsContainerWindows.Add(w);
				}
				catch (Exception exc)
				{
					LogHelper.LogUnhandledException(exc);
				}
			}

			DefaultBarItem = SubMenu_Home;

			// The status bar shows the Data Source and Initial Catalog values from the connection
			// string, joined by a slash.
			var connString = PropertiesManager.GetConnectionString();
			var DBSource = StringUtils.GetItemFromConnectionString(connString, "Data Source");
			var DBCatalog = StringUtils.GetItemFromConnectionString(connString, "Initial Catalog");
			sbDBConnection.Content = $"{DBSource}/{DBCatalog}";

			try
			{
				// Checks for updates asynchronously; any exception is ignored so window loading
				// still finishes.
				CheckForUpdates(wait, async: true);
			}
			catch { }
		}

		/// <summary>
		/// The button name is DynamicGadgetWnd_BarButtonName followed by the gadget number; for
		/// example, number 5 gives the prefix plus "5". Clicks go to the base SubMenu_ItemClick.
		/// The menu image is converted once, then scaled to 32x32 for the large glyph and 16x16 for
		/// the small one.
		/// </summary>
		private BarButtonItem CreateGadgetBarBurronItem(GadgetWindowUsuario gWindow)
		{
			BarButtonItem barItem = new BarButtonItem();
			barItem.Name = DynamicGadgetWnd_BarButtonName + gWindow.Numero.ToString();
			barItem.Content = gWindow.Nombre;
			barItem.CategoryName = MenuNames.MenuGadgets;
			barItem.ItemClick += base.SubMenu_ItemClick;

			ImageOrEmptyImageConverter converter = new ImageOrEmptyImageConverter();
			BitmapImage icon = converter.Convert(gWindow.ImagenMenu, typeof(BitmapImage), ImageConverterType.ImageMenu, null) as BitmapImage;
			barItem.LargeGlyph = icon.ScaleImage(32, 32);
			barItem.Glyph = icon.ScaleImage(16, 16);
			return barItem;
		}

		private void CreateMenuReportesCustom()
		{
			var items = base.GetItemsReportesCustom();
			foreach (var item in items)
				this.SubMenu_ReportesCustomMenu.ItemLinks.Add(item);

			// The custom reports submenu is shown only when at least one item was added.
			this.SubMenu_ReportesCustomMenu.IsVisible = items.Any();
		}

		/// <summary>
		/// The main dashboard entry is visible only on development or testing PCs. Queued gadget
		/// buttons are registered with the bar manager before their links are created and added to
		/// the gadgets menu. The home item is then selected, extensions are downloaded when
		/// LoadInitParams asked for it, and a garbage collection is forced.
		/// </summary>
		protected override void WindowLoaded(WaitCursorHelper wait)
		{
			this.SubMenu_MainDashboard.IsVisible = ApplicationHelper.EsPCDesarrolloOTesting();

			foreach (var item in _GadgetBarItemsToAdd)
			{
				this.BManager.Items.Add(item);
				var itemLink = item.CreateLink();
				itemLink.BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph;
				itemLink.UserGlyphAlignment = Dock.Left;
				itemLink.UserGlyphSize = GlyphSize.Small;
				this.Menu_Gadgets.ItemLinks.Add(itemLink);
			}

			MenuItem_Selected(SubMenu_Home, wait);
			if (DownloadExtensiones)
			{
				DownloadExtensions(sbUpdatingApp);
			}
			GC.Collect();
		}

		protected override DockLayoutManager DockManagerControl
		{
			get
			{
				return DockManagerPrincipal;
			}
		}

		protected override DocumentGroup DockManagerDocumentContainer
		{
			get
			{
				return DocumentGroup;
			}
		}

		/// <summary>
		/// Returns a new panel with fixed docking options. Restore is disabled and double-click
		/// does not float it. The item, use case and wait helper arguments are not read here.
		/// </summary>
		protected override DocumentPanel CreateNewDocumentPanel(BarButtonItem item, CasoUso casoToOpen, WaitCursorHelper wait)
		{
			DocumentPanel documentPanelCollectionItem = new DocumentPanel();
			documentPanelCollectionItem.ShowCaption = true;
			documentPanelCollectionItem.FloatOnDoubleClick = false;
			documentPanelCollectionItem.AllowActivate = true;
			documentPanelCollectionItem.AllowClose = true;
			documentPanelCollectionItem.AllowDock = true;
			documentPanelCollectionItem.AllowFloat = true;
			documentPanelCollectionItem.AllowHide = true;
			documentPanelCollectionItem.AllowMove = true;
			documentPanelCollectionItem.AllowRestore = false;
			documentPanelCollectionItem.ShowPinButton = true;

			return documentPanelCollectionItem;
		}
	}
}
