/*
 * Lists hold stock movements that are not yet audited, filtered by date range, deposit and
 * product, and lets the user confirm or reject the focused one. Confirming or rejecting opens a
 * popup, sends the user's choice to the ServerFacade and then reruns the search so the grid
 * reloads. Every server call casts Facade to ServerFacade, which the constructor checks first.
 */
using IPoint.Commons;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace BeldeVik.Stock
{
	/// <summary>
	/// Interaction logic for AuditoriaMovHold.xaml
	/// </summary>
	public partial class AuditoriaMovHold : CasoUso
	{
		public AuditoriaMovHold(IIPointApp app) : base(app)
		{
			// The screen needs a company in session, both to list deposits and because every query
			// works on company data.
			if (SessionManager.GetInstance().Empresa == null)
				throw new ErrorDeProgramacionException("No se puede entrar sin empresa.");

			if (!(Facade is ServerFacade))
				throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

			// Created before InitializeComponent so the grid binding finds a live collection to
			// observe.
			ListMovimientos = new ObservableCollection<MovimientoStockSelectionData>();

			InitializeComponent();
			// With no branch in session, the deposit list joins the deposits of every branch of
			// the company; otherwise it shows only that branch's deposits.
			if (SessionManager.GetInstance().Sucursal == null)
			{
				var depositos = new List<Deposito>();
				// The lambda is an include path telling the load to bring each branch's deposits,
				// not an index into the first branch.
				foreach (var sucursal in (this.Facade.GetEmptyObjectByID<Empresa>(SessionManager.GetInstance().Empresa.ID,
					_QueryHelper, true, x => x.Sucursales[0].Depositos)).Sucursales)
					depositos.AddRange(sucursal.Depositos);
				CmbTreeDeposito.ItemsSource = depositos;
			}
			else
				CmbTreeDeposito.ItemsSource = this.Facade.GetEmptyObjectByID<Sucursal>(SessionManager.GetInstance().Sucursal.ID,
					_QueryHelper, true, x => x.Depositos).Depositos;
		}

		public DateTime? FechaDesde { get; set; }
		public DateTime? FechaHasta { get; set; }
		public Deposito Deposito { get; set; }
		public ProductoEmpresa Producto { get; set; }
		public ObservableCollection<MovimientoStockSelectionData> ListMovimientos { get; set; }

		protected override System.Windows.Media.Visual ModificationControlContainer => null;
		public override FrameworkElement ContentTitleElement => ContentTitle;



		private object BtnEditProducto_SerachEntityByCode(string code, WaitCursorHelper wait)
		{
			return ((Facade as ServerFacade) as IPoint.Common.BL.CommonFacade).GetProductoEmpresaByCodigo(code, false, null);
		}

		private object BtnEditProducto_SearchButtonClick(WaitCursorHelper wait)
		{
			var ent = this.SelectEntity<ProductoEmpresa>(wait);

			// The selection dialog's entity is reloaded by ID so the editor holds the fully loaded
			// product.
			if (ent != null)
				return this.Facade.GetObjectByID<ProductoEmpresa>(ent.ID, null, true);
			else
				return null;
		}

		private void BtnSearch_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Cleared before the query, so a failed query leaves the grid empty rather than
				// showing stale rows.
				ListMovimientos.Clear();
				using (WaitCursor())
				{
					(Facade as ServerFacade).GetAllMovimientosHoldSinAuditar(FechaDesde, FechaHasta, IDsHelper.GetEntityID(Deposito), IDsHelper.GetEntityID(Producto))
						.ForEach(x => ListMovimientos.Add(x));
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void BtnConfirmar_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (var wait = WaitCursor())
				{
					var selected = GridControlHelper.GetFocusedItem<MovimientoStock>(GrdData);
					if (selected == null) return;

					var d = new ConfirmarMovHoldPopup(Facade as ServerFacade, selected.SKUEmpresa.CodigoInterno.CodigoBarras);
					// A cancelled popup ends the action with nothing sent to the server.
					if (d.ShowWindowDialog(wait) == false) return;

					(Facade as ServerFacade).ConfirmarFaltanteHold(IDsHelper.GetEntityID(selected), IDsHelper.GetEntityID(d.TipoMovimiento), d.Observaciones);
					// Rerunning the search removes the handled movement from the list; errors
					// there are handled by that method's own catch.
					BtnSearch_Click(null, null);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void BtnRechazar_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (var wait = WaitCursor())
				{
					var selected = GridControlHelper.GetFocusedItem<MovimientoStock>(GrdData);
					if (selected == null) return;

					// The popup shows the name of the movement type used to resolve holds, fetched
					// from the server.
					var d = new RechazarMovHoldPopup(selected.SKUEmpresa.CodigoInterno.CodigoBarras, (Facade as ServerFacade).GetTipoMovimientoResolucionDeHold().Nombre);
					if (d.ShowWindowDialog(wait) == false) return;

					(Facade as ServerFacade).RechazarFaltanteHold(IDsHelper.GetEntityID(selected), d.Observaciones);
					BtnSearch_Click(null, null);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}
	}
}
