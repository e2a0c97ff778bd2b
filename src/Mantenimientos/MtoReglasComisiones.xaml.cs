/*
 * Maintenance screen for commission rules, stored as Promocion entities with TipoPromocionComision
 * REGLA. When the session has an Empresa, the list and new items are limited to that company and
 * its column and editor are hidden. The condition text is edited in a MtoReglasComisionesPopup and
 * checked by CompilarComision. DoCompilar toggles two status images captured in
 * Controls_Initialized and returns any error, which blocks saving. Selecting a record resets the
 * compile message, loads its color and asks whether the rule is already used; a used rule has its
 * form controls disabled.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Properties;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace BeldeVik.Mantenimientos
{
	public partial class MtoReglasComisiones : MtoBasico<Promocion>
	{
		public ServerFacade ServerFacade => (ServerFacade)Facade;
		/// <summary>
		/// Filled in Initialize; it backs the EmpresasLookup resource and is read by NewItem.
		/// </summary>
		private List<Empresa> Empresas;
		/// <summary>
		/// Captured from their Tag in Controls_Initialized and null until then, hence the null
		/// check in ActualChanged.
		/// </summary>
		private Image ImgCompOK;
		private Image ImgCompError;
		public string MensajeCompilacion { get; set; }
		/// <summary>
		/// Edited on the form and written to RealColor in SaveEntity.
		/// </summary>
		public System.Windows.Media.Color Color { get; set; }
		/// <summary>
		/// Set in ActualChanged from the server; when true, UpdateControls disables the form
		/// controls.
		/// </summary>
		public bool ReglaUtilizada { get; set; }

		public MtoReglasComisiones(IIPointApp app)
			: base(app)
		{
		}

		protected override List<Promocion> NewItemList()
		{
			// Every Promocion is fetched and then filtered in memory to REGLA, plus the session
			// company when there is one.
			if (App.SessionManager.Empresa != null)
				return ServerFacade.GetAllObject<Promocion>().Where(x => x.IDEmpresa == App.SessionManager.Empresa.ID && x.TipoPromocionComision == TipoPromocionComision.REGLA).ToList();
			else
				return ServerFacade.GetAllObject<Promocion>().Where(x => x.TipoPromocionComision == TipoPromocionComision.REGLA).ToList();
		}

		protected override bool DoSave(bool closing, WaitCursorHelper wait)
		{
			// The current rule is compiled before the base save; any non-blank error message shows
			// an error and returns false without saving.
			if (!StringUtils.IsNullOrWhiteSpace(DoCompilar()))
			{
				MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.MtoReglasComisionesPopup_SaveNoCompila, wait);
				return false;
			}

			return base.DoSave(closing, wait);
		}

		protected override void SaveEntity(Promocion e, WaitCursorHelper wait)
		{
			// The color bound on the form replaces the entity's stored color.
			e.RealColor = Color;
			Facade.SaveReglaComsion(e);
		}

		public override object NewItem()
		{
			if (App.SessionManager.Empresa != null)
				return new Promocion
				{
					Empresa = Empresas.Where(x => x.ID == App.SessionManager.Empresa.ID).FirstOrDefault(),
					TipoPromocionComision = TipoPromocionComision.REGLA,
					TextoAccion = "",
					TipoComision = TipoReglaComision.SUMA
				};
			else
				return new Promocion
				{
					TipoPromocionComision = TipoPromocionComision.REGLA,
					TextoAccion = "",
					TipoComision = TipoReglaComision.SUMA
				};
		}

		public override object NewItemCopy()
		{
			// Copies Actual's rule fields and forces Habilitada to true. The name gets the
			// localized copy label as a prefix, so "Regla A" becomes that label, a space, then
			// "Regla A".
			var nuevoItem = new Promocion
			{
				Empresa = Actual.Empresa,
				TipoPromocionComision = Actual.TipoPromocionComision,

				Nombre = IPoint.Commons.UI.Properties.Labels.CreateCopy_ItemName + " " + Actual.Nombre,
				Habilitada = true,
				Descripcion = Actual.Descripcion,
				MensajePantalla = Actual.MensajePantalla,
				TextoAccion = Actual.TextoAccion,
				TextoCADA = Actual.TextoCADA,
				TextoCondicion = Actual.TextoCondicion,
				TipoPromocion = Actual.TipoPromocion,
				Color = Actual.Color,

			};

			return nuevoItem;
		}

		protected override InitParams Initialize()
		{
			InitializeComponent();

			// This runs after InitializeComponent because the EmpresasLookup resource only exists
			// once MtoControl is built.
			Empresas = ServerFacade.GetAllEmptyObject<Empresa>(_QueryHelper, true);
			(MtoControl.Resources["EmpresasLookup"] as CollectionViewSource).Source = Empresas;

			return new InitParams { ControlBasico = MtoControl, CanRemove = true, CanCreateCopy = true };
		}

		public override void ActualChanged()
		{
			// Both images are checked because ActualChanged can run before Controls_Initialized
			// has captured them.
			if (ImgCompOK != null && ImgCompError != null)
			{
				ImgCompOK.Visibility = ImgCompError.Visibility = Visibility.Collapsed;
			}

			MensajeCompilacion = "";
			RaisePropertyChanged(x => x.MensajeCompilacion);

			// Black is the color shown when nothing is selected.
			Color = System.Windows.Media.Colors.Black;

			if (Actual != null)
				Color = Actual.RealColor;

			RaisePropertyChanged(x => x.Color);
			// Each selection change makes a server call; with no selection the flag is false
			// without a call.
			ReglaUtilizada = Actual != null && Facade.IsReglaPromocionUtilizada(IDsHelper.GetEntityID(Actual), _QueryHelper);

			RaisePropertyChanged(x => x.ReglaUtilizada);
			base.ActualChanged();
		}

		protected override void DeleteEntity(Promocion e, WaitCursorHelper wait) => ServerFacade.DeletePromocion(IDsHelper.GetEntityID(e));

		public override void UpdateControls()
		{
			base.UpdateControls();

			// After the base has set control states, the callback disables each Control it
			// receives and returns false for every element.
			if (ReglaUtilizada)
			{
				UIHelper.EnableControls(MtoControl.FormControls, (c) =>
				{
					if (!(c is System.Windows.Controls.Control)) return false;
					EnableControl(c as System.Windows.Controls.Control, false);
					return false;
				});
			}
		}

		private void Controls_Initialized(object sender, EventArgs e)
		{
			try
			{
				// ToStringOrEmpty turns a null Tag into a non-matching value instead of throwing.
				switch (StringUtils.ToStringOrEmpty((sender as FrameworkElement).Tag))
				{
					case "ImgCompOK":
						ImgCompOK = sender as Image;
						break;

					case "ImgCompError":
						ImgCompError = sender as Image;
						break;
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void EmpresaItem_Initialized(object sender, EventArgs e)
		{
			try
			{
				if (App.SessionManager.Empresa != null)
					(sender as FrameworkElement).Visibility = Visibility.Collapsed;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void MtoControl_GridLoaded(object sender, EventArgs e)
		{
			try
			{
				if (App.SessionManager.Empresa != null)
				{
					var empresasColumn = MtoControl.Grid.Columns["Empresa.Nombre"];
					// Hiding the column and removing it from the chooser and from grouping keeps
					// the single company from being shown or grouped on.
					empresasColumn.Visible = empresasColumn.ShowInColumnChooser = false;
					empresasColumn.GroupIndex = -1;
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void BtnCompilar_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursor())
				{
					var msgError = DoCompilar();

					// A null or blank result from DoCompilar means the rule compiled.
					if (StringUtils.IsNullOrWhiteSpace(msgError))
						MensajeCompilacion = "Compilación Satisfactoria.";
					else
						MensajeCompilacion = msgError;

					RaisePropertyChanged(x => x.MensajeCompilacion);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}
		private void BtnEditCondicion_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (var wait = WaitCursor())
				{
					var popup = new MtoReglasComisionesPopup(App, MtoReglasComisionesPopup.PopupType.CONDICION, Actual.TextoCondicion);
					// Only a confirmed popup writes the edited text back, marks the form modified
					// and raises the change of Actual.
					if (popup.ShowPopup(ContainerWindow, wait) == true)
					{
						Actual.TextoCondicion = popup.ReglaText;
						SetModified(sender as FrameworkElement);
						RaiseActualChanged();
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private string DoCompilar()
		{
			try
			{
				// The OK image is shown first and swapped only on BusinessException. Other
				// exception types propagate to the caller. Both images must already be captured.
				ImgCompOK.Visibility = Visibility.Visible;
				ImgCompError.Visibility = Visibility.Collapsed;

				// No selection counts as success, so DoSave goes on to the base save.
				if (Actual == null) return null;

				Facade.CompilarComision(Actual, true);

				return null;
			}
			catch (BusinessException ex)
			{
				ImgCompError.Visibility = Visibility.Visible;
				ImgCompOK.Visibility = Visibility.Collapsed;

				// The business error text is returned for display in MensajeCompilacion or, from
				// DoSave, to refuse the save.
				return ex.Message;
			}
		}
	}
}
