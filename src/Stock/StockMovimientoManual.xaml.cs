/*
 * Records manual stock movements, or transfers between two locations, for a branch, depot and
 * location picked in cascading combos. Choosing a branch fills the depots, choosing a depot fills
 * the locations, and choosing a location narrows the transfer destinations. A filter search or a
 * file import loads stock rows into the grid. Quantity edits are copied into a dictionary keyed by
 * SKU ID, and Apply runs DoSave, which sends that dictionary to the facade. Each reload of rows
 * replaces the dictionary, so pending quantities do not survive a new search or import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Data;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Commons.UI;
using System.Windows.Controls;
using System.ComponentModel;
using IPoint.Server.BL;
using BeldeVik.Properties;
using IPoint.Common.BL.ParamObjects;
using IPoint.Common.BL.Utils;
using IPoint.Common.BL.Model;
using IPoint.Reports;
using DevExpress.Xpf.Map;
using System.Windows.Media;
using IPoint.Common.BL;

namespace BeldeVik.Stock
{
	/// <summary>
	/// Interaction logic for StockMovimientoManual.xaml
	/// </summary>
	public partial class StockMovimientoManual : CasoUso, INotifyPropertyChanged
	{
		/// <summary>
		/// Yields null when the base facade is not a ServerFacade; the constructor checks for this
		/// so later handlers can use it without testing.
		/// </summary>
		private ServerFacade Facade { get { return base.Facade as ServerFacade; } }

		/// <summary>
		/// SKU ID to quantity to move, built from grid edits or imported counts; it stays null
		/// until the first load, and a load, a cancel or a save with no active filter replaces it.
		/// </summary>
		private Dictionary<long, double> MovimientosARealizar;

		/// <summary>
		/// Field names the grid was grouped by, kept across LoadGridColumns so grouping can be put
		/// back after column visibility changes.
		/// </summary>
		private List<string> GroupedColumns;

		public List<ConsultaStock> Movimientos { get; set; }
		public TipoMovimientoStock TipoMovimientoStock { get; set; }
		public string Observaciones { get; set; }
		public List<IPoint.Entities.CategoriaProducto> CategoriasLookup { get; set; }
		public List<DepositoUbicacion> DepositosUbicacionesLookup { get; set; }
		public List<DepositoUbicacion> DepositosUbicacionesTransLookup { get; set; }
		public List<Deposito> DepositosLookup { get; set; }
		public List<Sucursal> SucursalesLookup { get; set; }
		public List<TipoMovimientoStock> TiposMovimientoStockLookup { get; set; }
		/// <summary>
		/// When true, DoSave transfers stock between locations instead of creating movements, and
		/// only positive-sign movement types are offered.
		/// </summary>
		public bool IsTransferencia { get; set; }
		/// <summary>
		/// Destination of a transfer; ButtonApply_Click rejects it when it equals the origin
		/// location.
		/// </summary>
		public DepositoUbicacion DepositoUbicTransferirA { get; set; }

        /// <summary>
        /// Numeric mask built from the company's billing-decimals parameter; it is applied to the
        /// sixth grid column and published as a resource under its own name.
        /// </summary>
        public string SucursalMaskPrecisionCantidadLinea { get; set; }

        private IPoint.Commons.UI.SKUEmpresaSelectionDataHelper _SKUHelper;

		public StockMovimientoManual(IIPointApp app)
            : base(app)
		{
			// Fail at construction because every handler below relies on the facade.
			if (Facade == null) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

			Movimientos = new List<ConsultaStock>();

			GroupedColumns = new List<string>();

			SucursalesLookup = new List<Sucursal>();
			// With a branch assigned to the session, only that branch is offered; otherwise all
			// branches are offered, ordered by name. Depots and locations are read later from
			// these branch objects without further facade calls.
			Sucursal sucursalAsignada = base.App.SessionManager.Sucursal;
			if (sucursalAsignada == null)
			{
				SucursalesLookup.AddRange(Facade.GetAllObject<Sucursal>(_QueryHelper, true, x => x.Depositos[0].Ubicaciones[0].Pasillo, x => x.Depositos[0].Ubicaciones[0].Estanteria, x => x.Depositos[0].Ubicaciones[0].Estante).OrderBy(x => x.Nombre));
			}
			else
			{
				SucursalesLookup.Add(Facade.GetObjectByID<Sucursal>(sucursalAsignada.ID, _QueryHelper, true, x => x.Depositos[0].Ubicaciones[0].Pasillo, x => x.Depositos[0].Ubicaciones[0].Estanteria, x => x.Depositos[0].Ubicaciones[0].Estante));
			}
			this.CategoriasLookup = Facade.GetAllObject<IPoint.Entities.CategoriaProducto>(_QueryHelper, true);
			this.TiposMovimientoStockLookup = Facade
				.GetAllTipoMovimientoStockParaMovimientoManual(_QueryHelper)
				.OrderBy(x => x.Nombre)
				.ToList();

			// Lookups are filled before InitializeComponent so the controls find them populated
			// when first built; later changes need an explicit property-change notification.
			InitializeComponent();

			int cantidad_Decimales = Facade.GetValorParametro(base.App.SessionManager.Empresa, IPoint.Commons.Properties.ParametrosCodes.CANTIDAD_DECIMALES_AL_FACTURAR).GetInt();
			SucursalMaskPrecisionCantidadLinea = StringUtils.GetShortDecimalMask(cantidad_Decimales);
			base.Resources[nameof(SucursalMaskPrecisionCantidadLinea)] = SucursalMaskPrecisionCantidadLinea;

			(GridData.Columns[5] as GridColumn).EditSettings = new TextEditSettings
			{
				MaskType = DevExpress.Xpf.Editors.MaskType.Numeric,
				Mask = SucursalMaskPrecisionCantidadLinea,
				MaskUseAsDisplayFormat = true
			};

			// The accessor indexes Movimientos when called, so it always reads the list currently
			// assigned, even after a reload replaces it.
			_SKUHelper = new IPoint.Commons.UI.SKUEmpresaSelectionDataHelper(GridData, (int idx) => Movimientos[idx].SKUEmpresaData);

			//Si solo hay una sucursal inicializo con ella asignada
			if (SucursalesLookup.Count == 1)
			{
				// Going through -1 forces a selection change even if index 0 was already set, so
				// the depot and location cascade runs.
				CmbSucursal.SelectedIndex = -1;
				CmbSucursal.SelectedIndex = 0;
			}

			SKUFilterControl.Init(Facade, _QueryHelper);

			DateFechaMovimiento.EditValue = Facade.GetFechaActual();

			//Como el "checked" se dispara con el codigo anterior, lo llamo aca para que se ejecute despues de todo
			// y que deje lo tipos de movimientos en el estado correcto.
			ChkTransferencia_Checked(null, null);

			RaisePropertyChanged(nameof(SucursalMaskPrecisionCantidadLinea));
		}

		/// <summary>
		/// Both branches use the selected location as the origin and cast the date editor's value
		/// to DateTime, so a date must be set.
		/// </summary>
		protected override bool DoSave(bool closing, WaitCursorHelper wait)
		{
			if (IsTransferencia)
			{
				Facade.TransferirStockEntreUbicaciones(MovimientosARealizar, TipoMovimientoStock.GetEntityID(), (CmbUbicacion.SelectedItem as DepositoUbicacion).GetEntityID(), DepositoUbicTransferirA.GetEntityID(), null, (DateTime)DateFechaMovimiento.EditValue, Observaciones);
				// Total moved for the message, e.g. entries {3: 2.5, 7: 1} give 3.5.
				decimal cantmov = (decimal)MovimientosARealizar.Values.Sum();
				MessageHandler.ShowInformationMessage(base.ContainerWindow, string.Format(Labels.StockMovimientoManual_Transferencia_SeRealizoCorrectamente, cantmov), wait);
			}
			else
			{
				Facade.CreateMovimientosStock(MovimientosARealizar, TipoMovimientoStock.GetEntityID(), (CmbUbicacion.SelectedItem as DepositoUbicacion).GetEntityID(), null, (DateTime)DateFechaMovimiento.EditValue, Observaciones);
				MessageHandler.ShowInformationMessage(base.ContainerWindow, string.Format(Labels.StockMovimientoManual_SeRealizoCorrectamente, TipoMovimientoStock), wait);
			}

			// With search criteria in the filter, the search is run again; otherwise the grid and
			// pending quantities are cleared.
			if (!SKUFilterControl.GetFilter().IsEmpty())
				SKUFilterControl.ExcecuteSearch(wait);
			else
			{
				this.Movimientos = new List<ConsultaStock>();
				this.MovimientosARealizar = new Dictionary<long, double>();
				RaisePropertyChanged<StockMovimientoManual>(this, x => x.Movimientos);
				GridData.RefreshData();
			}

			// The form counts as unmodified after a save, and the notes are cleared for the next
			// movement.
			IsModified = false;
			this.Observaciones = "";
			RaisePropertyChanged<StockMovimientoManual>(this, x => x.Observaciones);

			return true;
		}

		protected override System.Windows.Media.Visual ModificationControlContainer
		{
			get { return GridData; }
		}

		public override FrameworkElement ContentTitleElement
		{
			get
			{
				return ContentTitle;
			}
		}

		/// <summary>
		/// All three lookups are raised together so every combo rebinds after any step of the
		/// cascade.
		/// </summary>
		private void RaiseDepositoAndUbicacionesLookupsChanged()
		{
			RaisePropertyChanged<StockMovimientoManual>(this, x => x.DepositosLookup);
			RaisePropertyChanged<StockMovimientoManual>(this, x => x.DepositosUbicacionesTransLookup);
			RaisePropertyChanged<StockMovimientoManual>(this, x => x.DepositosUbicacionesLookup);
		}

		/// <summary>
		/// Loading needs a selected location because LoadConsultaStock reads its ID. After loading,
		/// column visibility is rebuilt and the filter panel is collapsed.
		/// </summary>
		private void SKUFilterControl_DelegatedSearch(object sender, SKUSearchDelegatedEventArgs e)
		{
			try
			{
				GridControlHelper.HandleSearch(GridData, e.WaitCursor, delegate(WaitCursorHelper waitCursor)
				{
					if (CmbUbicacion.SelectedIndex < 0)
					{
						MessageHandler.ShowInformationMessage(base.ContainerWindow, Labels.StockMovimientoManual_SelUbicacion, waitCursor);
					}
					else
					{
						LoadConsultaStock(e.Filter);
						LoadGridColumns();
						FilterExpander.IsExpanded = false;
					}
				});
			}
			catch (Exception exc)
			{
				ExceptionHandler.HandleException(exc, this);
			}
		}

		private void SKUFilterControl_ClearFilterClick(object sender, RoutedEventArgs e)
		{
			try
			{
                // Only the grid's own filter string is cleared here.
                GridData.FilterString = null;
            }
			catch (Exception exc)
			{
				ExceptionHandler.HandleException(exc, this);
			}
		}

		/// <summary>
		/// Branch change: no branch clears the depots, one depot is selected automatically, and
		/// with several the user must choose.
		/// </summary>
		private void CmbSucursal_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			try
			{
				if (CmbSucursal.SelectedItem == null) DepositosLookup = null;
				else DepositosLookup = (CmbSucursal.SelectedItem as Sucursal).DepositosOrdenadosPorNombre;
				RaiseDepositoAndUbicacionesLookupsChanged();

				if (DepositosLookup == null)
				{
					// The handler is called directly because setting an index that may already be
					// -1 need not raise the event.
					CmbDeposito.SelectedIndex = -1;
					CmbDeposito_SelectedIndexChanged(sender, e);
				}
				else if (DepositosLookup.Count == 1)
				{
					CmbDeposito.SelectedIndex = -1;
					CmbDeposito.SelectedIndex = 0;
				}
				else CmbDeposito.SelectedIndex = -1;
			}
			catch (Exception exc)
			{
				ExceptionHandler.HandleException(exc, this);
			}
		}

		/// <summary>
		/// A depot offers all its locations as both origin and destination. The origin is reset and
		/// then set to the depot's default, which lets the location handler narrow the destination
		/// list.
		/// </summary>
		private void CmbDeposito_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			try
			{
				Deposito depo = CmbDeposito.SelectedItem as Deposito;

				if (depo != null)
				{
					DepositosUbicacionesLookup = depo.Ubicaciones.ToList();
					DepositosUbicacionesTransLookup = depo.Ubicaciones.ToList();
					this.CmbUbicacion.SelectedIndex = -1;
					this.CmbUbicacion.SelectedItem = depo.UbicacionDefault;
				}
				else
				{
					DepositosUbicacionesLookup = null;
					DepositosUbicacionesTransLookup = null;
					this.CmbUbicacion.SelectedItem = null;
					this.CmbUbicacion.RefreshData();
				}
				RaiseDepositoAndUbicacionesLookupsChanged();
			}
			catch (Exception exc)
			{
				ExceptionHandler.HandleException(exc, this);
			}
		}

		/// <summary>
		/// Destinations exclude the origin: with locations A, B and C and origin B, the transfer
		/// list becomes A and C.
		/// </summary>
		private void CmbUbicacion_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			try
			{
				Deposito deposito = CmbDeposito.SelectedItem as Deposito;
				if (deposito == null) return;

				var selected = CmbUbicacion.SelectedItem as DepositoUbicacion;
				if (selected != null) DepositosUbicacionesTransLookup = deposito.Ubicaciones.Where(x => x.ID != selected.ID).ToList();
				else DepositosUbicacionesTransLookup = deposito.Ubicaciones.ToList();
				RaiseDepositoAndUbicacionesLookupsChanged();
			}
			catch (Exception exc)
			{
				ExceptionHandler.HandleException(exc, this);
			}
		}

		/// <summary>
		/// The movement type is cleared because the allowed list changes: transfers offer only
		/// positive-sign types. Validation of the destination combo is active only in transfer
		/// mode. The constructor calls this with nulls to set the initial state.
		/// </summary>
		private void ChkTransferencia_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				TipoMovimientoStock = null;
				RaisePropertyChanged<StockMovimientoManual>(this, x => x.TipoMovimientoStock);
				if (IsTransferencia)
				{
					LblTransferirA.Visibility = Visibility.Visible;
					CmbTransferirA.Visibility = Visibility.Visible;
					UIHelper.SetValidationRulesActive(CmbTransferirA, true);
					CmbTipoMovimientoStock.ItemsSource = TiposMovimientoStockLookup.Where(x => x.Signo == Signo.POSITIVO).ToList();
				}
				else
				{
					LblTransferirA.Visibility = Visibility.Collapsed;
					CmbTransferirA.Visibility = Visibility.Collapsed;
					UIHelper.SetValidationRulesActive(CmbTransferirA, false);
					CmbTipoMovimientoStock.ItemsSource = TiposMovimientoStockLookup;
				}
				UIHelper.ForceValidation(CmbTransferirA);
			}
			catch (Exception exc)
			{
				ExceptionHandler.HandleException(exc, this);
			}
		}

		/// <summary>
		/// At least one pending quantity is required, and a transfer may not use the same location
		/// as origin and destination.
		/// </summary>
		private void ButtonApply_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using(WaitCursorHelper wait = this.WaitCursor())
				{
					if (MovimientosARealizar == null || MovimientosARealizar.Count == 0)
					{
						MessageHandler.ShowErrorMessage(base.ContainerWindow, Labels.StockMovimientoManual_DebeIngresarMovimientos, wait);
						return;
					}

					if (IsTransferencia)
					{
						if(CmbUbicacion.SelectedItem.Equals(DepositoUbicTransferirA))
						{
							MessageHandler.ShowErrorMessage(base.ContainerWindow, Labels.StockMovimientoManual_Transferencia_UbicOrigenIgualDestino, wait);
							return;
						}
					}

					DoSave(false, wait);
				}
			}
			catch (Exception exc)
			{
				ExceptionHandler.HandleException(exc, this);
			}
		}

		/// <summary>
		/// A null sender skips the confirmation; the import uses this to discard counts after the
		/// user declines. Every row's quantity goes back to zero and the pending dictionary is
		/// emptied.
		/// </summary>
		private void ButtonCancel_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursorHelper wait = this.WaitCursor())
				{
					if (sender == null || MessageHandler.ShowConfirmationMessage(base.ContainerWindow, Labels.StockMovimientoManual_VolverACeroConfirm, wait))
					{
						MovimientosARealizar = new Dictionary<long, double>();
						foreach (var mov in Movimientos) mov.CantidadAMover = 0;

						GridData.RefreshData();
						IsModified = false;
					}
				}
			}
			catch (Exception exc)
			{
				ExceptionHandler.HandleException(exc, this);
			}
		}

		/// <summary>
		/// Asks before discarding pending quantities, then parses one or more files with an
		/// inventory import format. It loads stock for the distinct barcodes found and adds each
		/// file row's count to the matching stock row.
		/// </summary>
		private void ButtonImport_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this.MovimientosARealizar != null && this.MovimientosARealizar.Count != 0
				&& !MessageHandler.ShowConfirmationMessage(base.ContainerWindow, Labels.StockMovimientoManual_Confirmar_ImportarBorrandoMovAnteriores, null, Labels.BtnConfirm, Labels.BtnCancelar))
				{
					return;
				}

				this.Movimientos = new List<ConsultaStock>();

				Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
				dialog.DefaultExt = ".txt";
				dialog.Multiselect = true;
				dialog.Filter = Labels.ArchivosDeDatos + " (*.txt,*.csv)|*.txt;*.csv";
				bool? response = dialog.ShowDialog();
				if (response != true) return;

				using (WaitCursorHelper wait = this.WaitCursor())
				{
					List<InventarioSKUSelectionData> filasImportadas = new List<InventarioSKUSelectionData>();

					try
					{
						List<DataImportFormat> formats = Facade.GetAllDataImportFormats(DataImportType.INVENTARIO, _QueryHelper);
						// Throws when no inventory formats exist; the catch below rethrows it to
						// the outer handler.
						if (!formats.Any()) throw new BusinessException(string.Format(IPoint.Commons.UI.Properties.Labels.ImportFile_NoFormatsDefinedOfType, DataImportType.INVENTARIO), ExceptionType.INVALID_USER_HANDLED);

						DataImportFormat selectedFormat = null;
						// A single format is used directly; with several, the user picks one in a
						// popup, and cancelling ends the import.
						if (formats.Count == 1) selectedFormat = formats.First();
						else
						{
							MessageInputPopup popup = new MessageInputPopup(IPoint.Commons.UI.Properties.Labels.ImportData_ImportFormat_Title);
							string lbl = IPoint.Commons.UI.Properties.Labels.ImportData_ImportFormat_Label;
							popup.AddComboField(lbl, null, true, formats, null, null, false, null, null);
							response = popup.ShowWindowDialog(wait);
							if (response != true) return;
							selectedFormat = popup.GetFieldValue(lbl) as DataImportFormat;
						}

						foreach (string fileName in dialog.FileNames)
						{
							filasImportadas.AddRange(Facade.ParseDataFile(fileName, selectedFormat, false).Cast<IPoint.Entities.InventarioSKUSelectionData>());
						}
					}
					catch (BusinessException)
					{
						// Business errors keep their own message in the outer handler, while any
						// other parse failure is reported as an invalid file.
						throw;
					}
					catch (Exception)
					{
						MessageHandler.ShowErrorMessage(base.ContainerWindow, Labels.DataImport_InvalidFile);
						return;
					}

					Movimientos.Clear();
					SKUFilterControl.ClearFilter(true);

					List<string> codigosBarras = filasImportadas.Select(x => x.CodigoBarras).Distinct().ToList();

					ProductoFilterParam filter = new ProductoFilterParam { CodigosBarras = codigosBarras };
					LoadConsultaStock(filter);

					List<string> noEncontrados = new List<string>();
					foreach (InventarioSKUSelectionData item in filasImportadas)
					{
						// Barcode matching ignores case and surrounding spaces. SingleOrDefault
						// throws when more than one loaded row matches, and the outer handler
						// catches that.
						ConsultaStock toAdd = Movimientos
							.SingleOrDefault(x => x.SKUEmpresaData.CodigosBarra.Any(y => y.Item1.EqualsIgnoreCaseTrimmed(item.CodigoBarras)));

						if (toAdd == null)
						{
							noEncontrados.Add(item.CodigoBarras);
						}
						else
						{
							item.IDSKUEmpresa = toAdd.IDSkuEmpresa;

							toAdd.CantidadAMover += item.CantidadContada;
							// Repeated barcodes accumulate: two rows of code X with counts 3 and 2
							// add 5 to that row's quantity, and the dictionary holds the row's new
							// total.
							if (MovimientosARealizar.ContainsKey(item.IDSKUEmpresa))
							{
								MovimientosARealizar[toAdd.IDSkuEmpresa] = toAdd.CantidadAMover;
							}
							else MovimientosARealizar.Add(toAdd.IDSkuEmpresa, toAdd.CantidadAMover);
						}
					}

					if (noEncontrados.Any())
					{
						string cods = string.Empty;
						noEncontrados = noEncontrados.Distinct().ToList();
						// At most ten missing codes are listed. With 13 distinct codes, ten are
						// shown followed by an ellipsis, and the message reports 13.
						int count = noEncontrados.Count >= 10 ? 10 : noEncontrados.Count;
						noEncontrados.Take(count).ToList().ForEach(x => cods += Environment.NewLine + "\t" + x);
						if (noEncontrados.Count > 10) cods += "\t...";
						MessageHandler.ShowInformationMessage(base.ContainerWindow, string.Format(Labels.StockMovimientoManual_DataImport_CodigosNotFound, noEncontrados.Count, cods), wait);

						if (!MessageHandler.ShowConfirmationMessage(base.ContainerWindow,
							Labels.StockMovimientoManual_Confirmar_ConSkusSinEncontrar, wait, Labels.BtnConfirm, Labels.BtnCancelar))
						{
							// Declining keeps the loaded rows but zeroes all quantities without a
							// second prompt.
							ButtonCancel_Click(null, null);
						}
					}

					GridData.RefreshData();

				}// wait

			}

			catch (Exception exc)
			{
				ExceptionHandler.HandleException(exc, this);
			}
		}

		/// <summary>
		/// Every load replaces the pending dictionary, so quantities entered before it are dropped.
		/// The selected location must not be null.
		/// </summary>
		private void LoadConsultaStock(ProductoFilterParam filter)
		{
			MovimientosARealizar = new Dictionary<long, double>();

			Movimientos = Facade.GetConsultaStockSKUsEmpresaEnUbicacion(
				filter,
				(CmbUbicacion.SelectedItem as DepositoUbicacion).ID,
				PrincipalBase.SKUFilterCalidadesHabilitadas,
				PrincipalBase.SKUFilterUnidadesGestionHabilitadas,
				null
				);

			RaisePropertyChanged<StockMovimientoManual>(this, x => x.Movimientos);
		}

		/// <summary>
		/// Grouping is saved and removed, column visibility is set, and the saved grouping is then
		/// reapplied.
		/// </summary>
		private void LoadGridColumns()
		{
			GroupedColumns.Clear();
			GridControlHelper.GetTableView(GridData).GroupedColumns.ToList().ForEach(x => GroupedColumns.Add(x.FieldName));
			GridControlHelper.GetTableView(GridData).GroupedColumns.ToList().ForEach(x => GridData.UngroupBy(x));

			// Without a management unit in the filter, the structure is null, which hides the size
			// column and every category column.
			UnidadGestion unidadGestion = SKUFilterControl.GetFilter().UnidadGestion;
			List<EstructuraUnidadGestion> estructura = unidadGestion == null ?
				null : CommonFacade.GetAllEstructurasUnidadGestionForSKU(unidadGestion.GetEntityID(), PrincipalBase.SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias);

			this._SKUHelper.TalleColumn.Visible = unidadGestion != null && unidadGestion.UsaTalles;

			foreach (IPoint.Entities.CategoriaProducto cp in CategoriasLookup)
			{
				// Category columns are named "SKUHelper_" plus the category name without spaces; a
				// column is shown only when the unit's structure contains that category.
				GridColumn col = this.GridData.Columns["SKUHelper_" + cp.NombreWithoutSpaces];
				col.Visible = estructura != null && estructura.Where(x => x.Categoria.Equals(cp)).Any();
			}

			foreach (string col in GroupedColumns)
			{
				try
				{
					// Fields that can no longer be grouped are skipped silently.
					this.GridData.GroupBy(col, false);
				}
				catch (Exception)
				{
				}
			}

		}

		/// <summary>
		/// Fills string unbound columns by matching the column header to a category name and
		/// reading that category's value from the row's SKU data.
		/// </summary>
		private void GridData_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
		{
			try
			{
				if (e.Column.UnboundType == UnboundColumnType.String)
				{
					if (e.IsGetData)
					{
						// ListSourceRowIndex indexes the underlying list, not the sorted or
						// grouped view.
						ConsultaStock ent = (ConsultaStock)((System.Collections.IList)GridData.ItemsSource)[e.ListSourceRowIndex];

						var cat = CategoriasLookup.Where(x => x.Nombre.Equals((e.Column.Header).ToString())).FirstOrDefault();
						if (cat != null)
						{
							var valor = ent.SKUEmpresaData.GetValorCategoria(cat.ID, false);
							if (valor != null) e.Value = valor.Valor;
						}
					}
				}
			}
			catch (Exception exc)
			{
				ExceptionHandler.HandleException(exc, this);
			}
		}

		/// <summary>
		/// Mirrors edits of the quantity column into the pending dictionary: a zero removes an
		/// existing entry, and any failure also drops the entry.
		/// </summary>
		private void TableView_CellValueChanged(object sender, CellValueEventArgs e)
		{
			try
			{
				if (e.Column.FieldName.Equals("CantidadAMover"))
				{
					if (e.Row == null || e.Column == null) return;

					ConsultaStock row = e.Row as ConsultaStock;

					try
					{
						if (MovimientosARealizar.ContainsKey(row.SKUEmpresaData.ID))
						{
							if (row.CantidadAMover == 0) MovimientosARealizar.Remove(row.SKUEmpresaData.ID);
							else MovimientosARealizar[row.IDSkuEmpresa] = row.CantidadAMover;
						}
						else MovimientosARealizar.Add(row.SKUEmpresaData.ID, row.CantidadAMover);
					}
					catch
					{
						MovimientosARealizar.Remove(row.SKUEmpresaData.ID);
					}
					// Marks the form dirty even when the edit removed the entry.
					IsModified = true;
				}
			}
			catch (Exception exc)
			{
				ExceptionHandler.HandleException(exc, this);
			}
		}
	}
}
