/*
 * Builds and saves invoice simulations. The user picks the document type, currency, branch, client
 * and price list, adds articles by code or by search into a grid, and edits quantity, discount and
 * price on each line. Opened without an invoice it is editable and starts from a blank Factura;
 * opened with one it is read-only and shows that invoice. Changes of currency, price list or
 * client ask the facade to re-price every line, and then RecalculateTotals recomputes the totals
 * and redraws the grid. Saving sends the invoice through ServerFacade.CreateSimulacionFactura and
 * resets to a blank one, while a three-second timer drives a highlight on the row whose quantity
 * was just raised.
 */
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;
using IPoint.Commons.Exceptions;
using IPoint.Server.BL;
using IPoint.Commons.Utils;
using BeldeVik.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Linq.Expressions;
using IPoint.Commons.Interfaces;
using DevExpress.Xpf.Editors;
using Messages = IPoint.Commons.Properties.Messages;

namespace BeldeVik.Misc
{
    public partial class SimulacionFacturas : CasoUso
	{
		/// <summary>
		/// Fixed by the constructor used: true for a new simulation and false when an existing
		/// invoice is shown; Constructor reads it to set up column editing and the timer.
		/// </summary>
		public bool IsEditable { get; set; }
		public bool IsReadOnly => !IsEditable;

		/// <summary>
		/// The invoice being edited or shown; ClearFactura replaces it, so bindings are refreshed
		/// by raising a change on this property after each replacement.
		/// </summary>
		public Factura Actual { get; set; }
		public List<Moneda> Monedas { get; set; }

		public List<Sucursal> Sucursales { get; set; }
		public List<TipoDocumento> TiposDocumentos { get; set; }

		public Moneda Moneda { get; set; }
		public TipoDocumento TipoDocumento { get; set; }

		/// <summary>
		/// Article picked in the article selector; the add handlers consume it and set it back to
		/// null, raising a change so the editor empties for the next entry.
		/// </summary>
		public SKUEmpresa AddSKU_SKU { get; set; }

		/// <summary>
		/// Quantity added per article entry; it starts at 1 and is added to an existing line's
		/// quantity when the same article is entered again.
		/// </summary>
		public int AddSKU_Cantidad { get; set; }

		// SIMULACION
		public long NumeroPreImp { get; set; }

		// SIMULACION
		public string SeriePreImp { get; set; }

		/// <summary>
		/// Each flag is set or cleared by the latest validation of its column, so the result
		/// reflects the most recent edit in each of the three columns.
		/// </summary>
		public bool GridHasValidationErrors => _gridHasCantidadErrors || _gridHasDescuentoErrors || _gridHasPrecioErrors;

		// HIGHLIGHT CANT: Fila
		public int IsAddingCantRow
		{
			get { return _IsAddingCantRow; }
			// Holds the grid row handle returned by MoveToLinea; the change notification lets the
			// view know which row to highlight.
			set { _IsAddingCantRow = value; RaisePropertyChanged(this, (x) => x.IsAddingCantRow); }
		} // HIGHLIGHT CANT: Fila

		// HIGHLIGHT CANT: Fila
		public bool IsAddingCant
		{
			get { return _IsAddingCant; }
			set
			{
				// Clearing the flag and stopping the timer before applying the new value makes
				// each new add restart a full three-second highlight.
				_IsAddingCant = false;		// Primero cancelo la Luz

				if (CantHighlight.IsEnabled)
					CantHighlight.Stop();	// Aseguro que el timer este parado antes de volver a arrancarlo (en caso de que esten condiciones de carrera)

				_IsAddingCant = value;		// Avanzo con el valor indicado por el caso de uso
				RaisePropertyChanged(this, (x) => x.IsAddingCant);

				// When the timer ticks, CantHighlight_Tick stops it and sets the flag back to
				// false.
				if (value) CantHighlight.Start();	// Si se seteo a TRUE, empiezo el timer
			}
		}
		private bool _IsAddingCant = false; // HIGHLIGHT CANT: Fila

		#region Titulo

		public override System.Windows.FrameworkElement ContentTitleElement { get { return null; } }

		#endregion

		#region Constructors

		/// <summary>
		/// Editable mode: Constructor finds Actual null and builds a blank invoice.
		/// </summary>
		public SimulacionFacturas(IIPointApp app)
			: base(app)
		{
			IsEditable = true;
			Constructor();
		}

		/// <summary>
		/// Read-only mode: the given invoice is set before Constructor, so ClearFactura loads it
		/// instead of creating a new one.
		/// </summary>
		public SimulacionFacturas(IIPointApp app, Factura factura)
			: base(app)
		{
			IsEditable = false;
			Actual = factura;
			Constructor();
		}

		#endregion

		#region Metodos Privados
		/// <summary>
		/// Product categories loaded once; they create one hidden grid column each and supply the
		/// values of those columns.
		/// </summary>
		private List<CategoriaProducto> CategoriasLookup;
		private Moneda lastMonedaManual;
		/// <summary>
		/// Price list chosen by the user, passed to every price lookup; ClearFactura resets it to
		/// null or to the loaded invoice's list.
		/// </summary>
		ListaPrecio ListaPreciosOverride;

		// HIGHLIGHT CANT: Fila
		private System.Windows.Threading.DispatcherTimer CantHighlight = new System.Windows.Threading.DispatcherTimer();
		// HIGHLIGHT CANT: Fila

		// APERTURA
		private EntitySelectionEdit skuSelectionEdit;

		/// <summary>
		/// IsEditable must already be set, because the timer setup and the column editing depend on
		/// it.
		/// </summary>
		private void Constructor()
		{
			// Hack para cuando estoy en modo edicion
			if (!(this.Facade is ServerFacade)) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

			// _IsLoading stays true until the finally block, so selection-changed events raised
			// while the combos bind are ignored, even if loading throws.
			try
			{
				_IsLoading = true;

				// Cargas comunes
				TiposDocumentos = Facade.GetAllObject<TipoDocumento>(_QueryHelper).Where(x => x.Tipo == TipoDoc.Factura).ToList();
				// Only document types of kind Factura are offered, and the first one becomes the
				// default for new invoices.
				TipoDocumento = TiposDocumentos.FirstOrDefault();

				Monedas = Facade.GetAllObject<Moneda>(_QueryHelper);
				Moneda = Monedas.FirstOrDefault();

				Sucursales = SessionManager.GetInstance().Empresa.Sucursales.ToList();

				// Default of one unit per article entry.
				AddSKU_Cantidad = 1;

				// Carga especiales
				CategoriasLookup = Facade.GetAllObject<CategoriaProducto>(_QueryHelper);

				// HIGHLIGHT CANT: Fila
				//Con esto se hara el highlight cuando sume
				if (IsEditable)
				{
					// Only in editable mode does the timer get its interval and Tick handler; in
					// read-only mode it stays the bare instance created with the field.
					CantHighlight = new DispatcherTimer();
					CantHighlight.Interval = TimeSpan.FromSeconds(3); //Time span del highlight
					CantHighlight.Tick += CantHighlight_Tick; // El eventhandler que se llama al final del SetTime
				}
				
				Titulo = Labels.SimulacionFacturas_Title;
				// The column and control fields used below are assigned from XAML by
				// InitializeComponent, so they can only be used after this call.
				InitializeComponent();

				if (IsReadOnly)
				{
					// Read-only mode turns off editing in the discount, quantity and price
					// columns.
					ColDescuento.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
					ColCantidad.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
					ColPrecioUn.AllowEditing = DevExpress.Utils.DefaultBoolean.False;

					// The totals popup sits 5 below the bottom edge here and 35 above it in
					// editable mode.
					CanvasHelper.SetCanvasRight(TotalsPopup, 5);
					CanvasHelper.SetCanvasBottom(TotalsPopup, -5);
				}
				else
				{
					// Price editing is not set here, so in editable mode it keeps its XAML
					// setting.
					ColDescuento.AllowEditing = DevExpress.Utils.DefaultBoolean.True;
					ColCantidad.AllowEditing = DevExpress.Utils.DefaultBoolean.True;

					CanvasHelper.SetCanvasRight(TotalsPopup, 5);
					CanvasHelper.SetCanvasBottom(TotalsPopup, 35);
				}
				// Runs after AllowEditing changes so the column styles match the new editing
				// state.
				GridControlHelper.ReloadTableViewEditableColumnsStyle(GridData);		

				// Creates a blank invoice in editable mode, or loads the given one in read-only
				// mode.
				ClearFactura(Actual);
				LoadCategoriesColumns();

				// FIX: Evitar errores de decimals en sucursales fisicas
				if (SessionManager.GetInstance().Sucursal != null)
				{
					// In both modes the session's branch replaces the invoice's branch when the
					// session has one; otherwise the first branch in the combo is selected.
					Actual.Sucursal = SessionManager.GetInstance().Sucursal;
					RaisePropertyChanged(this, (x) => x.Actual);
				}
				else { CmbSucursal.SelectedIndex = 0; }
			}
			finally
			{
				_IsLoading = false;
			}
		}

		#endregion Metodos Privados

		#region Metodos Miembros

		/// <summary>
		/// Saving needs at least one line; with none it shows an error and returns false, leaving
		/// the invoice unchanged.
		/// </summary>
		protected override bool DoSave(bool closing, WaitCursorHelper wait)
		{
			if (Actual.Lineas.Any())
			{
				// SIMULACION
				Actual.SerieInterna = SeriePreImp;
				// The simulation series and number typed in the window are copied onto the invoice
				// just before it is sent.
				Actual.NumeroInterno = NumeroPreImp;

				(Facade as ServerFacade).CreateSimulacionFactura(Actual);

				MessageHandler.ShowInformationMessage(ContainerWindow, Properties.Labels.Facturacion_SimulacionFacturaCreated, wait);

				// IsModified is cleared before the reset, and ClearFactura(null) then starts a
				// fresh invoice that keeps the current salesperson.
				IsModified = false;
				ClearFactura(null);
			}
			else
			{
				MessageHandler.ShowErrorMessage(ContainerWindow, Messages.Facturacion_CeroArticulo, wait);
				return false;
			}

			return true;
		}

		protected override bool DoCancel(WaitCursorHelper wait)
		{
			// Cancelling closes the window.
			return Close(wait);
		}

		protected override void OnClosed(object sender, EventArgs e, WaitCursorHelper wait)
		{
			// HIGHLIGHT CANT: Fila
			// Antes de cerrar paro e lHighlighteo
			CantHighlight.Stop();

			// The highlight timer is stopped before the base close handling so no tick fires on
			// the closed window.
			base.OnClosed(sender, e, wait);
		}

		private void ComboTipoDoc_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			try
			{
				// Ignored while the constructor is loading.
				if (!_IsLoading)
				{
					// SIMULACION
					TipoDocumento = CmbTipoDoc.SelectedItem as TipoDocumento;					

					// Resetear moneda
					Actual.Moneda = Monedas.FirstOrDefault();

					// The invoice currency goes back to the first currency, and bindings are
					// refreshed; line prices are not recalculated here.
					RaisePropertyChanged(this, (x) => x.Actual);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void ComboMoneda_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!_IsLoading)
				{
					// The previous currency is kept in lastMonedaManual before the new selection
					// replaces it.
					lastMonedaManual = Moneda;
					Moneda = CmbMoneda.SelectedItem as Moneda;

					foreach (FacturaLinea item in Actual.Lineas)
					{
						// Each line is re-priced from the facade for its article, the retail
						// client if any, the new currency, the price list override and the branch.
						item.PrecioUnitario = Facade.GetPrecioSKUEmpresaRetail(item.SKUEmpresa.ID, Actual.ClienteRetail?.ID, Moneda, ListaPreciosOverride, Actual.Sucursal, _QueryHelper);
					}

					RecalculateTotals();
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void EntitySelectionEdit_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// The selector is cached here so other handlers and ClearFactura can move focus to
				// it; until this runs the field is null.
				skuSelectionEdit = sender as EntitySelectionEdit;
				skuSelectionEdit.Focus();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void AddSKU_GotFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				// Selecting all text on focus lets the next typing replace the old value.
				if (sender is TextEdit)
					(sender as TextEdit).SelectAll();
				else if (sender is EntitySelectionEdit)
					(sender as EntitySelectionEdit).SelectAll();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void AddSKU_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			try
			{
				// Same select-all as on focus, so a click inside the editor also selects its whole
				// text.
				if (sender is TextEdit)
					(sender as TextEdit).SelectAll();
				else if (sender is EntitySelectionEdit)
					(sender as EntitySelectionEdit).SelectAll();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void AddSKUCant_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			try
			{
				// BOTON ENTER: Mover el foco al selector de articulos
				if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Tab)
				{
					// Enter and Tab are marked handled so the default key handling does not run,
					// and focus goes straight to the article selector.
					e.Handled = true;
					skuSelectionEdit.Focus();
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void AddSKU_Cant_Validate(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				// No validation in read-only mode.
				if (IsReadOnly) return;

				ValidationEventArgs args = (ValidationEventArgs)e;
				// The value is unboxed as int; only null and zero are rejected here.
				if (args.Value == null || (int)args.Value == 0)
				{
					args.IsValid = false;
					args.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
					args.ErrorContent = Messages.Validation_CantidadCero;
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void ListaPrecios_EntityChanged(object sender, EntityChangeEventArgs e)
		{
			try
			{
				// A null new value clears the override; the list is also stored on the invoice so
				// it is saved with it.
				ListaPreciosOverride = e.NewValue as ListaPrecio;
				Actual.ListaPrecio = ListaPreciosOverride;
				foreach (FacturaLinea item in Actual.Lineas)
				{
					// Every line is re-priced with the new list, then the totals are recomputed.
					item.PrecioUnitario = Facade.GetPrecioSKUEmpresaRetail(item.SKUEmpresa.ID, Actual.ClienteRetail?.ID, Moneda, ListaPreciosOverride, Actual.Sucursal, _QueryHelper);
				}

				RecalculateTotals();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void Cliente_EntityChanged(object sender, EntityChangeEventArgs e)
		{
			try
			{
				// Bindings are refreshed first, then each line gets a new price for the selected
				// client.
				RaisePropertyChanged(this, (x) => x.Actual);

				foreach (FacturaLinea item in Actual.Lineas)
				{
					item.PrecioUnitario = Facade.GetPrecioSKUEmpresaRetail(item.SKUEmpresa.ID, Actual.ClienteRetail?.ID, Moneda, ListaPreciosOverride, Actual.Sucursal, _QueryHelper);

					// The discount from the client's category is applied only when there is a
					// client; with none, the lines keep their current discounts.
					if (Actual.Cliente != null) item.Descuento = (decimal)Facade.GetDescuentoCategoriaCliente(Actual.Cliente.CategoriaClienteReal);
				}

				RecalculateTotals();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void DescuentoTotal_Validate(object sender, RoutedEventArgs e)
		{
			try
			{
				ValidationEventArgs args = (ValidationEventArgs)e;
				// An empty value is accepted; otherwise the discount must lie between 0 and 100
				// inclusive.
				if (args.Value == null) return;

				double value = Convert.ToDouble(args.Value);
				if (value < 0 || value > 100)
				{
					args.IsValid = false;
					args.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
					args.ErrorContent = Messages.Validation_DescuentoBounds;
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}
		private void DescuentoTotal_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			try
			{
				// Totals are recomputed on every key release in the discount editor.
				RecalculateTotals();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		#region Factura

		private void SelectFactura_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursorHelper wait = WaitCursor())
				{
					// SIMULACION
					// The app's Factura selection lists issued invoices; simulations have their own window.
					var sel = BeldeVik.Busquedas.SimulacionFacturaSelection.GetSingle(App, wait);
					// A cancelled popup gives null, and nothing is opened.
					var result = sel.ShowPopup(ContainerWindow, wait) ? sel.SelectedItem : null;
					if (result != null)
						new SimulacionFacturas(App, (result as FacturaSimulacionSelectionData).Factura).Open(ContainerWindow, wait);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		#endregion

		#region Grid

		private void GridData_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
		{
			try
			{
				// The Total column is computed from its line; for example, price 100, quantity 2,
				// discount 10 and tax 22 give 200, then 180, then 180 + 39.6 = 219.6.
				if (e.Column.FieldName == "Total")
				{
					//OBTENGO EL NUMERO DE FILA 
					if (e.IsGetData)
					{
						var result = (IList)GridData.ItemsSource;
						var factura = (FacturaLinea)result[e.ListSourceRowIndex];
						var valor = factura.PrecioUnitario * factura.Cantidad;
						//descuento de la linea
						if (factura.Descuento > 0)
							valor -= valor * (factura.Descuento / 100);
						valor += valor * (factura.Impuesto / 100);
						e.Value = valor;
					}
				}
				else if (e.Column.UnboundType == DevExpress.Data.UnboundColumnType.String)
				{
					if (e.IsGetData)
					{
						var result = (IList)GridData.ItemsSource;
						var factura = (FacturaLinea)result[e.ListSourceRowIndex];
						if (factura == null) return;
						if (e.Column.FieldName == "Talle") e.Value = factura.SKUEmpresa.SKU.Talle.ToStringOrEmpty();
						else
						{
							// A category is matched by the column header, which holds its Nombre,
							// and not by the FieldName, which has the spaces removed.
							var categoria = CategoriasLookup.Where(x => x.Nombre.Equals(e.Column.Header.ToString())).FirstOrDefault();
							if (categoria != null)
							{
								var valor = factura.SKUEmpresa.GetValorCategoria(categoria);
								// If the article has no value for that category, the cell stays
								// empty.
								if (valor != null) e.Value = valor.Valor;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void SKUSelectionEdit_KeyPressed(EntitySelectionEdit sender, System.Windows.Input.Key key)
		{
			try
			{
				// Only Enter adds the selected article.
				if (key == System.Windows.Input.Key.Return)
				{
					using (WaitCursorHelper wait = WaitCursor())
					{
						if (AddSKU_SKU != null)
						{
							// The selected article is added, then cleared so the selector is ready
							// for the next code.
							AddArticulo(AddSKU_SKU, wait);
							AddSKU_SKU = null;
							RaisePropertyChanged(this, (x) => x.AddSKU_SKU);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void bAddArticuloBtn_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
		{
			try
			{
				using (WaitCursorHelper wait = WaitCursor())
				{
					// The editor first resolves the text it contains, and the article now in
					// AddSKU_SKU is then added the same way as with Enter.
					skuSelectionEdit.SearchCode(wait);
					if (AddSKU_SKU != null)
					{
						AddArticulo(AddSKU_SKU, wait);
						AddSKU_SKU = null;
						RaisePropertyChanged(this, (x) => x.AddSKU_SKU);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void Item_EditCantidad_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The column is made current before opening the editor, so the focused row's cell
				// in that column becomes editable.
				GridControlHelper.GetTableView(GridData).DataControl.CurrentColumn = ColCantidad;
				GridData.View.ShowEditor();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void Item_EditDescuento_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				GridControlHelper.GetTableView(GridData).DataControl.CurrentColumn = ColDescuento;
				GridData.View.ShowEditor();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void Item_EditPrecio_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				GridControlHelper.GetTableView(GridData).DataControl.CurrentColumn = ColPrecioUn;
				GridData.View.ShowEditor();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void Item_Remove_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				FacturaLinea factLinea = GridData.GetFocusedRow() as FacturaLinea;
				// The focused line is removed from the invoice, and the totals follow.
				Actual.Lineas.RemoveWithDelete(factLinea);
				RecalculateTotals();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void TableView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueEventArgs e)
		{
			try
			{
				// The recalculation is queued on the dispatcher, so it runs after the current
				// cell-change handling returns and not inside it.
				Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
							new Action(() =>
							{
								RecalculateTotals();
							}));
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void ColCantidad_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
		{
			try
			{
				// Quantity must be greater than zero; the flag feeds GridHasValidationErrors.
				if (e.Value == null || Convert.ToDouble(e.Value) <= 0)
				{
					e.IsValid = false;
					e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
					e.ErrorContent = Messages.Validation_CantidadMayorCero;

					_gridHasCantidadErrors = true;
				}
				else
				{
					_gridHasCantidadErrors = false;
				}

				RaisePropertyChanged(this, (x) => x.GridHasValidationErrors);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void ColDescuento_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
		{
			int max = 100;
			try
			{
				// Null is accepted; otherwise the discount must lie between 0 and 100 inclusive.
				if (e.Value != null && ((decimal)e.Value < decimal.Zero || (decimal)e.Value > max))
				{
					e.IsValid = false;
					e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
					e.ErrorContent = Messages.Validation_DescuentoBounds;

					_gridHasDescuentoErrors = true;
				}
				else
				{
					_gridHasDescuentoErrors = false;
				}

				RaisePropertyChanged(this, (x) => x.GridHasValidationErrors);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void ColPrecio_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
		{
			try
			{
				// Null is accepted; otherwise the price must be greater than zero.
				if (e.Value != null && ((decimal)e.Value <= decimal.Zero))
				{
					e.IsValid = false;
					e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
					e.ErrorContent = Messages.Validation_PrecioBounds;

					_gridHasPrecioErrors = true;
				}
				else
				{
					_gridHasPrecioErrors = false;
				}

				RaisePropertyChanged(this, (x) => x.GridHasValidationErrors);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void CantHighlight_Tick(object sender, EventArgs e)
		{
			try
			{
				// The highlight lasts for one interval: the timer stops and the flag goes back to
				// false with a change notification.
				CantHighlight.Stop();
				_IsAddingCant = false;
				RaisePropertyChanged(this, (x) => x.IsAddingCant);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}
		#endregion

		#endregion Eventos

		#region Stuff!
		object SearchUsuarioByCode(string code, WaitCursorHelper wait)
		{
			// The first user matching the code is taken, then loaded in full by its ID; with no
			// match it returns null.
			UsuarioSelectionData usuario = Facade.GetUsuariosByFilters(null, code, null, null, true, _QueryHelper).FirstOrDefault();
			if (usuario == null) return null;
			else return Facade.GetObjectByID<Usuario>(usuario.ID, _QueryHelper);
		}
		object SearchUsuarioClick(WaitCursorHelper wait)
		{
			EntitySelectionData usuario = SelectEntity<Usuario>(wait);
			if (usuario != null) return Facade.GetObjectByID<Usuario>(usuario.ID, _QueryHelper);
			else return null;
		}
		object SerachListaPreciosByCode(string code, WaitCursorHelper wait)
		{
			// The first price list matching the code is loaded in full by its ID; with no match it
			// returns null.
			ListaPrecioSelectionData listapreciosSelection = Facade.GetListasPreciosByFilters(code, null, false, _QueryHelper).FirstOrDefault();
			if (listapreciosSelection == null) return null;
			else return Facade.GetObjectByID<ListaPrecio>(listapreciosSelection.ID);
		}
		object SearchListaPreciosClick(WaitCursorHelper wait)
		{
			EntitySelectionData listapreciosSelection = SelectEntity<ListaPrecio>(wait);
			if (listapreciosSelection != null) return Facade.GetObjectByID<ListaPrecio>(listapreciosSelection.ID, _QueryHelper);
			else return null;
		}
		/// <summary>
		/// Adds the hidden Talle column first, then one hidden, read-only string column per
		/// category; all of them get their values from GridData_CustomUnboundColumnData.
		/// </summary>
		void LoadCategoriesColumns()
		{
			//para el primer espacio de la categoria Sabor = Talle para poder identificar si pertenece a la categoria talle
			var gridcolumn = new DevExpress.Xpf.Grid.GridColumn()
			{
				FieldName = "Talle",
				Header = IPoint.Commons.Properties.EntitiesFields.Entity_Talle,
				Visible = false,
				MinWidth = 10,
				Width = 100,
				AllowEditing = DevExpress.Utils.DefaultBoolean.False,
				UnboundType = DevExpress.Data.UnboundColumnType.String,
			};
			GridData.Columns.Add(gridcolumn);
			//ahora cargo las categorias
			foreach (var item in CategoriasLookup)
			{
				gridcolumn = new DevExpress.Xpf.Grid.GridColumn()
				{
					FieldName = item.NombreWithoutSpaces,
					Header = item.Nombre,
					Visible = false,
					MinWidth = 10,
					Width = 100,
					AllowEditing = DevExpress.Utils.DefaultBoolean.False,
					UnboundType = DevExpress.Data.UnboundColumnType.String,
				};
				GridData.Columns.Add(gridcolumn);
			}
			// Column styles are reloaded because columns were added after the constructor's first
			// reload.
			GridControlHelper.ReloadTableViewEditableColumnsStyle(GridData);
		}
		object SearchArticuloByCode(string code, WaitCursorHelper wait)
		{
			// Looks the article up by code using the enabled quality and management-unit filters,
			// then makes sure its product's tax is loaded.
			SKUEmpresa sku = Facade.GetSKUEmpersaForFacturacion(null, code, PrincipalBase.SKUFilterCalidadesHabilitadas, PrincipalBase.SKUFilterUnidadesGestionHabilitadas, false, _QueryHelper);
			Facade.LoadPropertiesIfNull<SKUEmpresa>(sku, _QueryHelper, (x) => x.ProductoEmpresa.Impuesto);

			return sku;
		}
		object SearchArticuloClick(WaitCursorHelper wait)
		{
			EntitySelectionData<SKUEmpresa> sku = SelectEntity<SKUEmpresa>(wait);
			if (sku != null)
			{
				SKUEmpresa skuFullData = Facade.GetSKUEmpersaForFacturacion(new EntityID<SKUEmpresa>(sku.ID), null, PrincipalBase.SKUFilterCalidadesHabilitadas, PrincipalBase.SKUFilterUnidadesGestionHabilitadas, false, _QueryHelper);
				// An article chosen from the search popup is added to the invoice here, and also
				// returned to the selector.
				AddArticulo(skuFullData, wait);
				return skuFullData;
			}
			else return null;
		}

		private void AddArticulo(SKUEmpresa sku, WaitCursorHelper wait)
		{
			// Lines are matched by IDSKUEmpresa, so entering the same article twice raises the
			// quantity instead of adding a second line.
			var result = Actual.Lineas.Where(x => x.SKUEmpresa.IDSKUEmpresa == sku.IDSKUEmpresa).FirstOrDefault();
			if (result == null)
			{
				try
				{
					// A new line is built by the facade with the current quantity, currency, price
					// list and branch; the client is passed only when it is a ClienteRetail,
					// otherwise null.
					Actual.Lineas.Add(Facade.CreateLineaFacturaRetail(sku, AddSKU_Cantidad, Actual.Cliente as ClienteRetail, Moneda, ListaPreciosOverride, Actual.Sucursal, null, PrincipalBase.AllCategoriasProducto, true, null, _QueryHelper));
					GridData.View.MoveLastRow();
				}
				catch (BusinessException ex)
				{
					// A business rule failure is shown as a message, and no line is added.
					MessageHandler.ShowErrorMessage(ContainerWindow, ex.Message, wait);
				}
			}
			else
			{
				// For example, a line with quantity 2 and an entry quantity of 1 ends with 3, and
				// its row is highlighted for three seconds.
				result.Cantidad = result.Cantidad + AddSKU_Cantidad;
				
				int rIndex = MoveToLinea(sku.ID, AddSKU_Cantidad);

				// HIGHLIGHT CANT: El rowindex se guarda por que las columnas no soportan ListSourceRowIndex en Appereance
				IsAddingCantRow = rIndex;
				// HIGHLIGHT CANT: en el paso activacion
				IsAddingCant = true;
			}

			// Totals are recomputed in every case, including after a business rule failure.
			RecalculateTotals();
		}

		/// <summary>
		/// Returns the grid row handle of the first line with the given article whose quantity has
		/// the same sign as cantidad, after focusing and refreshing that row.
		/// </summary>
		private int MoveToLinea(long idsku, int cantidad)
		{
			int listSourceIndex = 0;

			// Itero a travez de las lineas y me detengo en la que cumple la condicion
			for (int i = 0; i < Actual.LineasReales.Count; i++)
			{
				var item = Actual.LineasReales.ElementAt(i);
				if (item is FacturaLinea)
				{
					FacturaLinea facturaLinea = item as FacturaLinea;
					// The sign check keeps positive and negative lines apart: cantidad 1 does not
					// match a line with quantity -2, since their signs are 1 and -1.
					if (facturaLinea.SKUEmpresa.IDSKUEmpresa == idsku && Math.Sign(cantidad) == Math.Sign(facturaLinea.Cantidad))
					{
						listSourceIndex = i;
						break;
					}
				}
			}

			// Obtengo los datos necesrios de la fila correspondiente
			int handle = GridData.GetRowHandleByListIndex(listSourceIndex);
			int visibleIndex = GridData.GetRowVisibleIndexByHandle(handle);

			GridData.View.MoveFocusedRow(visibleIndex);
			GridData.RefreshRow(handle);

			return handle;
		}
		#endregion Stuff!

		#region Factura

		private void ClearFactura(Factura facturaToLoad)
		{
			// The price list override is cleared first and then set again only when an invoice is
			// loaded.
			ListaPreciosOverride = null;

			// GUARDA!!! Por alguna razon si no existe no se puede hacer CTAE
			Usuario usuario = (Actual == null) ? null : Actual.Vendedor;

			// Inicializa la Factura
			if (facturaToLoad == null)
			{
				// A new invoice takes the current document type and currency and today's date for
				// both document and due dates.
				Actual = new Factura();
				Actual.TipoDocumento = TipoDocumento;
				Actual.FechaDocumento = DateTime.Today;
				Actual.FechaVencimiento = DateTime.Today;

				Actual.Moneda = Moneda;

				if (usuario != null)
					Actual.Vendedor = usuario;

				else
					Actual.Vendedor = SessionManager.GetInstance().Usuario;

				// Inicializa el punto de venta y el tipo de factura
				// SIMULACION
				SeriePreImp = null;
				// The simulation series and number are cleared for a new invoice.
				NumeroPreImp = 0;
			}
			else
			{
				// Carga factura especifica
				Actual = facturaToLoad;
				// The window's type and currency follow the loaded invoice, so the later currency
				// and price lookups use them.
				TipoDocumento = Actual.TipoDocumento;
				Moneda = Actual.Moneda;

				ListaPreciosOverride = facturaToLoad.ListaPrecio;
				// The price list button shows the loaded invoice's list.
				BtnEditListaPrecios.Entity = facturaToLoad.ListaPrecio;
				RaisePropertyChanged(this, (x) => x.ListaPreciosOverride);
				
				// SIMULACION
				SeriePreImp = Actual.SerieInterna;
				NumeroPreImp = Actual.NumeroInterno;
			}

			// UI fijo
			RaisePropertyChanged(this, (x) => x.Actual);
			
			// SIMULACION
			RaisePropertyChanged(this, (x) => x.SeriePreImp);
			// Both simulation fields are bound, so each one raises a change after being reset or
			// loaded.
			RaisePropertyChanged(this, (x) => x.NumeroPreImp);

			// ====== FOCO ======
			if (skuSelectionEdit != null)
				skuSelectionEdit.Focus();
		}

		private void RecalculateTotals()
		{
			// The facade computes the totals on the invoice, bindings are refreshed, and the grid
			// reloads so the Total column is computed again.
			Facade.CalculateFacturaTotals(Actual);
			RaisePropertyChanged(this, (x) => x.Actual);

			if (GridData != null)
				GridData.RefreshData();
		}
		/// <summary>Busca el cliente por codigo</summary>
		/// <param name="code">Codigo del cliente</param>
		/// <param name="wait">Cursor de espera</param>
		/// <returns>Retorna el cliente, sino se encuentra retorna null</returns>
		object SearchClienteByCode(string code, WaitCursorHelper wait)
		{
			// The first retail client matching the code is taken, then loaded in full as
			// ClienteFinalRetail.
			ClienteFinalRetailSelectionData cliente = Facade.GetClientesRetailByFilters(null, code, null, null, null, null, true, false, null, null, _QueryHelper).FirstOrDefault();
			if (cliente == null) return null;
			else return Facade.GetObjectByID<ClienteFinalRetail>(cliente.ID, _QueryHelper);
		}
		/// <summary>Busca el cliente interactivamente</summary>
		/// <param name="wait">Cursor de espera</param>
		/// <returns>Retorna el cliente, sino se encuentra retorna null</returns>
		object SearchClienteClick(WaitCursorHelper wait)
		{
			ClienteSelection clienteSelection = SingletonEntitySelectionWindow<Cliente, ClienteSelection>.GetSingle(App, wait);
			// The popup lists only final consumers.
			clienteSelection.SetTipoCliente(ClienteSelection.TipoClienteFiltro.Consumidor_Final);
			if (clienteSelection.ShowPopup(ContainerWindow, wait))
				if (clienteSelection.SelectedItem != null) return Facade.GetObjectByID<ClienteFinalRetail>(clienteSelection.SelectedItem.ID, _QueryHelper);
			// Null when the popup is cancelled or nothing is selected.
			return null;
		}
		#endregion Cliente

		/// <summary>
		/// True only inside Constructor; the currency and document type handlers skip their work
		/// while it is set.
		/// </summary>
		private bool _IsLoading;
		/// <summary>
		/// Row handle of the highlighted row, exposed through IsAddingCantRow.
		/// </summary>
		private int _IsAddingCantRow;
		/// <summary>
		/// Set by each column's cell validation and combined in GridHasValidationErrors.
		/// </summary>
		private bool _gridHasCantidadErrors;
		private bool _gridHasDescuentoErrors;
		private bool _gridHasPrecioErrors;
	}
}
