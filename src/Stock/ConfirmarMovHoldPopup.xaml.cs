/*
 * A dialog that collects the movement type and notes used to confirm a hold movement. Its
 * DataContext is itself, and its type list is loaded before InitializeComponent so the bindings
 * find it filled. The caller reads TipoMovimiento and Observaciones once the dialog returns true.
 */
using DevExpress.Xpf.Core.ConditionalFormatting;
using IPoint.Commons;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Stock
{
	public partial class ConfirmarMovHoldPopup : Window
	{
		public List<TipoMovimientoStock> TipoMovimientoLookup { get; set; }
		public TipoMovimientoStock TipoMovimiento { get; set; }
		public String CodigoInterno { get; set; }
		public String Observaciones { get; set; }

		public ConfirmarMovHoldPopup(ServerFacade facade, String codigoSKU)
		{
			DataContext = this;
			this.CodigoInterno = codigoSKU;

			TipoMovimientoLookup = facade.GetAllTipoMovimientoStockParaAuditoriaHold(true);

			InitializeComponent();
		}

		private void BtnAccept_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Setting DialogResult closes the dialog and makes the caller's ShowWindowDialog
				// return true.
				this.DialogResult = true;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}
	}
}
