/*
 * A WPF screen for moving stock of SKUs between branches. The user picks destination branches and
 * products, and the code loads stock and sales per SKU and branch into a list of lines that feeds
 * a pivot grid. Dragging a cell from one branch column group to another records a transfer through
 * AddMovimiento. That call updates both lines, pushes an undo group onto LastMoves and adds a
 * record to Persistente; undo and clear reverse those groups through RemoveMovimiento. Persistente
 * can be saved to XML and loaded back, which reselects branches, reloads products and replays the
 * moves. Accept turns lines with a positive Enviar into orders, previews them and saves them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using IPoint.Commons.UI;
using IPoint.Common.BL;
using IPoint.Commons.Utils;
using IPoint.Entities;
using Microsoft.Win32;
using IPoint.Commons.Exceptions;
using IPoint.Server.BL;
using System.Collections.ObjectModel;
using IPoint.Commons.UI.Interfaces;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Text;
using DevExpress.Xpf.PivotGrid;
using IPoint.Server.BL.Model.ReportsDTO;
using IPoint.Common.BL.Model;
using IPoint.Commons.Properties;
using IPoint.Commons.UI.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.XtraEditors.DXErrorProvider;
using System.Windows;
using IPoint.Commons.UI.BaseWindows;
using BeldeVik.Busquedas;
using DevExpress.Xpf.Core.ConditionalFormatting;
using System.ServiceModel;
using System.Xml.Linq;
using System.Drawing;
using DevExpress.Xpf.PivotGrid.Internal;
using DevExpress.Mvvm.UI;
using System.Windows.Media;
using Labels = BeldeVik.Properties.Labels;

namespace BeldeVik.Stock
{
	[Serializable]
	public partial class RotacionStock : CasoUso
	{
		protected override System.Windows.Media.Visual ModificationControlContainer => PvtGrid;
		/// <summary>
		/// The `as` cast gives null when the base facade is not a ServerFacade, and every facade
		/// call below goes through this property.
		/// </summary>
		private ServerFacade Facade => base.Facade as ServerFacade;
		public MostrarProductoRotStock MostrarProducto { get; set; }
		public MostrarSKURotStock MostrarSKU { get; set; }
		public List<long> IDProductosSel { get; set; }
		public List<Sucursal> Sucursales { get; set; }
		public List<object> SucursalesSeleccionadas { get; set; }		
		public List<GrupoSucursales> GrupoSucursales { get; set; }
		public GrupoSucursales GrupoSucursalesSeleccionado { get; set; }
		/// <summary>
		/// Set to true while cmbSucursalesDestino_EditValueChanged changes the select-all checkbox,
		/// so the Checked and Unchecked handlers leave SucursalesSeleccionadas alone for that
		/// change.
		/// </summary>
		private bool cambioPorComboFlag { get; set; }
		/// <summary>
		/// Start and exclusive end of the branch column group that holds the last clicked cell.
		/// Both are raised as property changes for binding.
		/// </summary>
		public int SelectedMinColumnIndex { get; set; }
		public int SelectedMaxColumnIndex { get; set; }
		/// <summary>
		/// Same group bounds as the selected pair, but for the cell under the pointer; they are
		/// recomputed on every mouse move over the grid.
		/// </summary>
		public int MouseOverMinColumnIndex { get; set; }
		public int MouseOverMaxColumnIndex { get; set; }
		/// <summary>
		/// Found by hit testing in GridContainer_PreviewMouseMove; the drop handlers treat it as
		/// the destination cell of a drag.
		/// </summary>
		public CellsAreaItem MouseOverCell { get; set; }
		/// <summary>
		/// Undo stack: each entry is the list of UndoRotacionStock steps produced by one
		/// AddMovimiento call. BtnUndo pops the last entry, and BtnCleanMovements reverses all of
		/// them.
		/// </summary>
		public ObservableCollection<List<UndoRotacionStock>> LastMoves { get; set; }
		public ScrollableCellsAreaPresenter CellsAreaContentPresenter { get; set; }
		/// <summary>
		/// Sizes keyed by IDTalle, used by PvtGrid_CustomFieldSort to break ties between SKUs of
		/// the same color.
		/// </summary>
		private Dictionary<long, Talle> AllTalles;
		/// <summary>
		/// One RotacionStockClass per SKU and branch. This list is the pivot grid's data source, so
		/// changes to it appear after ReloadData.
		/// </summary>
		List<RotacionStockClass> Lineas;
		List<UnidadGestion> _Unidades;
		/// <summary>
		/// Holds one record per AddMovimiento call, plus the selected branches and products at save
		/// time; it is what gets serialized to XML.
		/// </summary>
		private GuardarMovimientosSerializable Persistente;

		DateTime _fechaVentaDesde;
		public DateTime FechaVentaDesde 
		{ 
			get { return _fechaVentaDesde; } 
			set 
			{ 
				_fechaVentaDesde = value;
				// Both dates feed MesesParaCalculoInventario, so changing either one raises its
				// change notification.
				RaisePropertyChanged("MesesParaCalculoInventario");
			} 
		}

		DateTime _fechaVentaHasta;
		public DateTime FechaVentaHasta 
		{ 
			get { return _fechaVentaHasta; } 
			set 
			{ 
				_fechaVentaHasta = value;
				RaisePropertyChanged("MesesParaCalculoInventario");
			} 
		}
		public double MesesParaCalculoInventario
		{
			get
			{
				// Span in days divided by 30. With the constructor defaults (360 days before today
				// up to tomorrow) the span is 361 days, about 12.03 months.
				return FechaVentaHasta.Subtract(FechaVentaDesde).TotalDays / 30.0;
			}
		}

		/// <summary>
		/// Bounds of the color scale on the months-of-inventory measure. They are pushed into
		/// formatRuleColorScale when the spin edits change and whenever products are added.
		/// </summary>
		public int Min_Meses_Inventario { get; set; }
		public int Max_Meses_Inventario { get; set; }				

		ColorScaleFormatCondition formatRuleColorScale;
		List<Border> HitTestCellList = null;
		/// <summary>
		/// Number of pivot columns per branch. A column index divided by this value (rounded down)
		/// gives the branch group. With 6, column 13 is in group 2, which spans columns 12 to 18.
		/// </summary>
		private int cantidadColumnasActivas = 6;

		public RotacionStock(IIPointApp app)
			: base(app)
		{
			// Default sales window: from 360 days ago up to the start of tomorrow.
			FechaVentaDesde = DateTime.Today.AddDays(-360);
			FechaVentaHasta = DateTime.Today.AddDays(1);
			Min_Meses_Inventario = 1;
			Max_Meses_Inventario = 3;
			// Branches sorted by name. They are used for select-all, for creating destination
			// lines in GetLinea and for resolving branch IDs read from a file.
			Sucursales = ((CommonFacade)Facade).GetAllObject<Sucursal>(_QueryHelper, true).OrderBy(x => x.Nombre).ToList();
			GrupoSucursales = ((CommonFacade)Facade).GetAllObject<GrupoSucursales>(_QueryHelper, true, x => x.Sucursales);
			AllTalles = Facade.GetAllTalles(true, _QueryHelper).ToDictionary(x => x.IDTalle, x => x);
			_Unidades = PrincipalBase.SKUFilterUnidadesGestionAll;
			Lineas = new List<RotacionStockClass>();
			LastMoves = new ObservableCollection<List<UndoRotacionStock>>();
			Persistente = new GuardarMovimientosSerializable();

			// DragDropHelper is used through static members, so the handlers are attached to it
			// directly; ClearHelper is called before they are attached.
			IPoint.Commons.UI.Util.DragDropHelper.ClearHelper();
			IPoint.Commons.UI.Util.DragDropHelper.ItemDropped += new EventHandler<IPoint.Commons.UI.Util.DragDropEventArgs >(DragDropHelper_ItemDropped);
			IPoint.Commons.UI.Util.DragDropHelper.CanStartDragging += new EventHandler<IPoint.Commons.UI.Util.DragDropCanStartDraggingArgs>(DragDropHelper_CanStartDragging);
			IPoint.Commons.UI.Util.DragDropHelper.CanDrop += new EventHandler<IPoint.Commons.UI.Util.DragDropCanDropArgs>(DragDropHelper_CanDrop);

			// The combo boxes and PvtGrid exist only after InitializeComponent, so every control
			// access comes after it.
			InitializeComponent();
			CmbBoxMostrarProducto.SelectedItem = MostrarProductoRotStock.Codigo;
			CmbBoxMostrarSKU.SelectedItem = MostrarSKURotStock.Codigo;

			RotacionReposicionUtils.AddUnboundColumnsToPivot(PvtGrid, MostrarProductoRotStock.Codigo.ToString(), ChkTotalesPorProducto.IsChecked.GetValueOrDefault());
			// Must run before any AddProduct call, because AddProduct writes the bounds of
			// formatRuleColorScale.
			LoadColorScaleFormatConditions();

			IDProductosSel = new List<long>();
			SucursalesSeleccionadas = new List<object>();
			GrupoSucursalesSeleccionado = null;
			cambioPorComboFlag = false;
			CmbBoxMostrarProducto.ItemsSource = MostrarProductoRotStockLabelConverter.Values;
			CmbBoxMostrarSKU.ItemsSource = MostrarSKURotStockLabelConverter.Values;
		}
		public override FrameworkElement ContentTitleElement => ContentTitle;

		/// <summary>
		/// Passes the call to the base only when the sender is a TextEdit; for any other sender it
		/// does nothing.
		/// </summary>
		public override void SetModified(FrameworkElement sender)
		{
			if (sender is TextEdit) base.SetModified(sender);
		}

		/// <summary>
		/// With unsaved changes, a confirmed "exit without saving" returns Yes and anything else
		/// returns Canceled; without changes the base decides.
		/// </summary>
		protected override PromptSaveResult PromptSave(WaitCursorHelper wait)
		{
			if (IsModified)
			{
				return MessageHandler.ShowConfirmationMessage(Application.Current.MainWindow, Messages.Confimation_ExitWithoutSave, wait)
						? PromptSaveResult.Yes
						: PromptSaveResult.Canceled;
			}
			return base.PromptSave(wait);			
		}

		/// <summary>
		/// Needs at least one destination branch. When the product popup is confirmed, it disables
		/// the branch combo so later loads use the same branches, records the picked product IDs
		/// and loads stock lines for them.
		/// </summary>
		private void AgregarProductos_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursorHelper wait = WaitCursor())
				{
					if (!cmbSucursalesDestino.SelectedItems.Any())
					{
						MessageHandler.ShowErrorMessage(ContainerWindow, Labels.ReposicionLocales_EmptySucursalesDestino, wait);
						return;
					}
					//Filtro de Productos
					SingletonEntitySelectionWindow<Producto, ProductoSelection>.ClearMultiSelection();
					// The previous multi-selection is cleared first, so the popup opens with
					// nothing picked.
					ProductoSelection result = SingletonEntitySelectionWindow<Producto, ProductoSelection>.GetMulti(App, wait, false);
					if (result.ShowPopup(Application.Current.MainWindow, wait))
					{
						cmbSucursalesDestino.IsEnabled = false;
						FiltrosExpander.IsExpanded = false;
						var productos = result.SelectedItems.OfType<EntitySelectionData>().Select(x => x.ID).ToList();
						var sucursalDestinos = cmbSucursalesDestino.SelectedItems.Select(x => (x as Sucursal).IDSucursal).ToList();
						// The IDs are added before AddProduct removes already loaded products from
						// the productos list, so IDProductosSel receives every picked ID.
						IDProductosSel.AddRange(productos);
						AddProduct(productos, sucursalDestinos);									
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void BtnCancel_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursorHelper wait = WaitCursor())
				{
					Close(wait);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// Only lines with Enviar above zero are used, and each entry in a line's Envios becomes
		/// one tuple. Example: the line for SKU A at branch 1 with Envios {2: 3, 4: 1} yields (A,
		/// 1, 2, 3) and (A, 1, 4, 1). With no lines at all the result is an empty list and the
		/// facade is not called.
		/// </summary>
		private List<PedidoSelectionData> GeneratePedidos()
		{
			var res = new List<PedidoSelectionData>();
			if(Lineas != null && Lineas.Any())
			{
				List<Tuple<EntityID<SKUEmpresa>, EntityID<Sucursal>, EntityID<Sucursal>, double>> movimientos = new List<Tuple<EntityID<SKUEmpresa>, EntityID<Sucursal>, EntityID<Sucursal>, double>>();
				//Escribo las lineas seleccionadas en el Standard de ConsultaStock para generar los pedidos.
				foreach (var linea in Lineas.Where(x => x.Enviar > 0))
				{
					movimientos.AddRange(
						linea.Envios.Select(
							x => new Tuple<EntityID<SKUEmpresa>, EntityID<Sucursal>, EntityID<Sucursal>, double>(linea.SKU.GetSelectionEntityID(), linea.Sucursal.GetEntityID(), x.Key.GetEntityID(), x.Value)));
				}

				res = Facade.CreatePedidosFromRotacionStock(movimientos);
			}
			return res;
		}

		/// <summary>
		/// Builds the orders, shows them in a preview and saves them if the preview is confirmed.
		/// IsModified is cleared before Close so that PromptSave does not ask again about unsaved
		/// changes.
		/// </summary>
		private void BtnAccept_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursorHelper wait = WaitCursor())
				{
					//Generar los pedidos.
					var pedidos = GeneratePedidos();

					var preview = new PreviewPedidosPopup(App, pedidos, true);
					if (preview.ShowPopup(Application.Current.MainWindow, wait))
					{
						// This check comes after the preview, so the popup has already been shown
						// with whatever GeneratePedidos returned.
						if (pedidos == null) 
						{
							MessageHandler.ShowErrorMessage(ContainerWindow, Labels.RotacionStock_AcceptSinPedidos, wait);
							return;
						}

						// Orders become Pendiente only when the preview reports ConfirmPedidos;
						// otherwise they keep the state the facade gave them.
						if (preview.ConfirmPedidos) pedidos.ForEach(ped => ped.EstadoPedido = EstadoPedido.Pendiente);

						Facade.SavePedidos(pedidos);
						IsModified = false;
						Close(wait);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// Shows the same orders as Accept, with the popup's flag set to false, and saves nothing.
		/// </summary>
		private void BtnPreview_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursorHelper wait = WaitCursor())
				{
					//Generar los pedidos.
					var pedidos = GeneratePedidos();
					var preview = new PreviewPedidosPopup(App, pedidos, false);
					preview.ShowPopup(Application.Current.MainWindow, wait);
				}
			}
			catch( Exception ex )
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// After confirmation, reverts the last undo group step by step with the stored origin,
		/// destination and quantity, then drops that group and reloads the grid.
		/// </summary>
		private void BtnUndo_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursor())
				{
					if (MessageHandler.ShowConfirmationMessage(ContainerWindow, Labels.RotacionStock_CancelarUltimoMovimiento))
					{
						if(LastMoves.Any())
						{
							var lastMove = LastMoves.Last();
							foreach(var undoRotacionStock in lastMove)
								RemoveMovimiento(undoRotacionStock.Origen, undoRotacionStock.Destino, undoRotacionStock.Cantidad);

							// Every AddMovimiento call that changes lines adds exactly one record
							// here and one group to LastMoves. Removing the last of each keeps the
							// two lists in step.
							if (Persistente.Movimientos.Any())
								Persistente.Movimientos.Remove(Persistente.Movimientos.Last());
							LastMoves.Remove(lastMove);
							PvtGrid.ReloadData();
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// Does nothing when no moves are recorded. Otherwise it stores the selected branch IDs and
		/// loaded product IDs in Persistente, serializes it with XmlSerializer as UTF-8 into memory
		/// and writes those bytes to the chosen file.
		/// </summary>
		private void BtnSaveMovements_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursor())
				{

					if (Persistente == null || !Persistente.Movimientos.Any())
						return;

					var dlg = new SaveFileDialog()
					{
						FileName = "Movimientos_RotacionStock", // Default file name
						DefaultExt = ".xml",
						Filter = "XML Files|*.xml"
					};

					var result = dlg.ShowDialog();
					if (result == true)
					{
						string filename = dlg.FileName;

						if (cmbSucursalesDestino.SelectedItems.Any()) //No permite no tener el CMB seleccionado con datos, igual se verifica acá
						{
							// The branch IDs are appended to whatever IDSucursales already holds.
							foreach (Sucursal sucursal in cmbSucursalesDestino.SelectedItems)
								Persistente.IDSucursales.Add(sucursal.IDSucursal);
						}

						if (IDProductosSel.Any())
							Persistente.IDSKUEmpresa = IDProductosSel;

						XmlSerializer xsSubmit = new XmlSerializer(typeof(GuardarMovimientosSerializable));
						var stream = new MemoryStream();
						using (var writer1 = new XmlTextWriter(stream, Encoding.UTF8))
						{
							xsSubmit.Serialize(writer1, Persistente);
							stream = (MemoryStream)writer1.BaseStream;
							String result1 = UTF8ByteArrayToString(stream.ToArray());

							using (var bw = new FileStream(filename, FileMode.Create, FileAccess.Write))
							{
								// WriteTo copies the whole memory stream to the file, whatever the
								// stream's current position.
								stream.WriteTo(bw);
								bw.Close();
								stream.Close();
								writer1.Close();
							}
						}
					}
					else
					{
						return;
					}
				}

			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// Loads only when the dialog returns true; a cancelled dialog leaves everything unchanged.
		/// </summary>
		private void BtnLoadMovements_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursor())
				{
					var dlg = new OpenFileDialog()
					{
						DefaultExt = ".xml",
						Filter = "XML Files|*.xml"
					};

					var result = dlg.ShowDialog();
					if(result == true)
						LoadPreviousMovements(dlg.FileName);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}
		/// <summary>
		/// After confirmation, clears the saved records and reverts every undo group from first to
		/// last. LastMoves is emptied and the grid reloaded only when there were groups to revert.
		/// </summary>
		private void BtnCleanMovements_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursor())
				{
					if (MessageHandler.ShowConfirmationMessage(ContainerWindow, Labels.ReposicionLocales_CancelarMovimientos))
					{
						Persistente.Movimientos.Clear();
						if (LastMoves.Any())
						{
							foreach (var lastMove in LastMoves)
								foreach (var undoRotacionStock in lastMove)
									RemoveMovimiento(undoRotacionStock.Origen, undoRotacionStock.Destino, undoRotacionStock.Cantidad);

							LastMoves.Clear();
							PvtGrid.ReloadData();
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}


		/// <summary>
		/// The cells presenter named PART_Cells exists only once the pivot's template is applied,
		/// which is why it is looked up on Loaded. The mouse-move handler uses it for
		/// auto-scrolling during a drag.
		/// </summary>
		private void CasoUso_Loaded_1(object sender, RoutedEventArgs e)
		{
			CellsAreaContentPresenter = LayoutTreeHelper.GetVisualChildren(PvtGrid).OfType<ScrollableCellsAreaPresenter>().FirstOrDefault(c => c.Name == "PART_Cells");
		}

		/// <summary>
		/// Copies the current month bounds into the color scale and refreshes the grid so the cell
		/// colors are recalculated.
		/// </summary>
		private void SpinEdit_EditValueChanged(object sender, EditValueChangedEventArgs e)
		{
			try
			{
				using (WaitCursor())
				{
					formatRuleColorScale.MinValue = Min_Meses_Inventario;
					formatRuleColorScale.MaxValue = Max_Meses_Inventario;
					PvtGrid.RefreshData();
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// Every pivot field gets the same width. A value that does not parse as an int throws, and
		/// the catch reports it.
		/// </summary>
		private void EditValueChanged_SEdtWitdh(object sender, EditValueChangedEventArgs e)
		{
			try
			{
				using (WaitCursor())
				{
					int NewWitdht = int.Parse(e.NewValue.ToString());
					PvtGrid.Fields.ToList().ForEach(x => x.Width = NewWitdht);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// Chooses the SKU row text according to MostrarSKU. Codigo gives the internal code plus a
		/// space. Nombre gives the name without quality when the quality code is "0" or "P",
		/// otherwise the full name, and falls back to the code when the chosen name is empty.
		/// Completo gives the code with size and color.
		/// </summary>
		private void PvtGrid_FieldValueDisplayText(object sender, PivotFieldDisplayTextEventArgs e)
		{
			try
			{

				//Seteo el displaytext para el SKU del TB de pivotvariable, si bien tengo una plantilla me traigo todos los datos en el viewmodel
				//No todos los consumos de la pivote hacen uso de la plantilla, por eso lo hago de esta manera
				if (e.Field != null && e.Field == PvtGrid.Fields.Where(x => x.Name.Equals("FieldSKU")).FirstOrDefault())
				{
					var SKU = e.Value as SKUEmpresaSelectionData;
					if (SKU == null) return;
					if (MostrarSKU.Equals(MostrarSKURotStock.Codigo))
					{
						e.DisplayText = SKU.CodigoInterno + " ";
					}
					else if (MostrarSKU.Equals(MostrarSKURotStock.Nombre))
					{
						if (SKU.CalidadCod == "0" || SKU.CalidadCod == "P")
							e.DisplayText = SKU.NombreSinCalidad;
						else
							e.DisplayText = SKU.Nombre;

						if (StringUtils.IsNullOrEmpty(e.DisplayText)) e.DisplayText = SKU.CodigoInterno + " ";
					}
					else if (MostrarSKU.Equals(MostrarSKURotStock.Completo))
					{
						e.DisplayText = (e.Value as SKUEmpresaSelectionData).CodigoInternoTalleYColor;
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// Fills the unbound columns from the SKU object stored in the row's FieldSKU. String
		/// fields are matched by name, and category fields carry their CategoriaProducto in Tag.
		/// Single throws unless exactly one unit matches the SKU's IDUnidadGestion, and the catch
		/// reports that case.
		/// </summary>
		private void PvtGrid_CustomUnboundFieldData(object sender, PivotCustomFieldDataEventArgs e)
		{
			try
			{
				PivotGridField SKUField = PvtGrid.Fields.Where(x => x.Name.Equals("FieldSKU")).ToList().FirstOrDefault();
				if (SKUField == null) return;
				var sku = e.GetListSourceColumnValue(SKUField.FieldName) as SKUEmpresaSelectionData;

				if (e.Field.UnboundType == FieldUnboundColumnType.String)
				{
					if (e.Field.Name == "Field_UnidadGestion")
						e.Value = _Unidades.Single(x => x.ID == sku.IDUnidadGestion).Nombre;
					else if (e.Field.Name.StartsWith("Field_Cat_"))
					{
						var cat = sku.GetValorCategoria((e.Field.Tag as CategoriaProducto).ID, false);
						if (cat != null)
							e.Value = cat.Valor;
					}
					else if (e.Field.Name == "Field_Talle")
					{
						e.Value = sku.Talle.Nombre;
					}
					else if (e.Field.Name == "Field_Calidad")
						e.Value = sku.Calidad;
					else if (e.Field.Name == "Field_MostrarProducto_Codigo")
						e.Value = sku.ProductoCodigo;
					else if (e.Field.Name == "Field_MostrarProducto_Nombre")
						e.Value = sku.Producto;
					else if (e.Field.Name == "Field_MostrarProducto_CodigoYNombre")
						e.Value = sku.CodigoYNombreProducto;
				}

				// FieldSKU receives the SKU object itself, so the display-text and sort handlers
				// get an SKUEmpresaSelectionData value.
				if (e.Field.Name == "FieldSKU")
					e.Value = sku;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void PvtGrid_CellClick(object sender, PivotCellEventArgs e)
		{
			try
			{
				// Example with 6 columns per group: a click on column 8 gives floor(8 / 6) = 1, so
				// the selection spans columns 6 to 12.
				int index = (int)Math.Floor((double)e.ColumnIndex / cantidadColumnasActivas);
				SelectedMinColumnIndex = cantidadColumnasActivas * index;
				SelectedMaxColumnIndex = SelectedMinColumnIndex + cantidadColumnasActivas;

				RaisePropertyChanged<RotacionStock>(this, x => x.SelectedMinColumnIndex);
				RaisePropertyChanged<RotacionStock>(this, x => x.SelectedMaxColumnIndex);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void PvtGrid_CellDoubleClick(object sender, PivotCellEventArgs e)
		{

			try
			{

				int index = (int)Math.Floor((double)e.ColumnIndex / cantidadColumnasActivas);
				SelectedMinColumnIndex = cantidadColumnasActivas * index;
				// A group's branch is read from its first column.
				Sucursal sucOrigen = PvtGrid.GetFieldValue(FieldSucursal, SelectedMinColumnIndex) as Sucursal;

				var sku = PvtGrid.GetFieldValue(PvtGrid.Fields.Where(x => x.Name.Equals("FieldSKU")).FirstOrDefault(), e.RowIndex) as SKUEmpresaSelectionData;
				if (sku == null) return;
				var sucOrigenLinea = Lineas.Where(x => x.Sucursal.ID == sucOrigen.ID && x.SKU.ID == sku.ID).FirstOrDefault();
				var sucDestinos = Lineas.Where(x => x.Sucursal.ID != sucOrigen.ID && x.SKU.ID == sku.ID).ToList();
				if (sucOrigenLinea == null)
					return;

			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// A drag may start only when there is a focused cell and the dragged item is a non-total
		/// cell in the focused row and in the same branch group. Example with 6 per group: focused
		/// column 3 and dragged column 5 are both in group 0, so the drag is allowed; a dragged
		/// column of 7 is in group 1, so it is refused.
		/// </summary>
		private void DragDropHelper_CanStartDragging(object sender, IPoint.Commons.UI.Util.DragDropCanStartDraggingArgs e)
		{
			try
			{
				var FocusedCell = PvtGrid.FocusedCell;
				if (FocusedCell == null)
				{
					e.CanStart = false;
					return;
				}
				var origenCell = e.DraggedData as CellsAreaItem;
				if (origenCell == null)
				{
					e.CanStart = false;
					return;
				}
				if (origenCell.IsTotalAppearance)
				{
					e.CanStart = false;
					return;
				}
				if (PvtGrid.FocusedCell.Y != origenCell.RowIndex)
				{
					e.CanStart = false;
					return;
				}
				int LatestIndex = (int)Math.Floor((double)origenCell.ColumnIndex / cantidadColumnasActivas);
				int FocuseIndex = (int)Math.Floor((double)PvtGrid.FocusedCell.X / cantidadColumnasActivas);
				e.CanStart = LatestIndex == FocuseIndex;
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// A drop is allowed only onto a hovered cell in a different branch group. The row is not
		/// compared here; the drop always uses the origin row's SKU.
		/// </summary>
		private void DragDropHelper_CanDrop(object sender, IPoint.Commons.UI.Util.DragDropCanDropArgs e)
		{
			try
			{
				if(MouseOverCell == null)
				{
					e.CanDrop = false;
					return;
				}

				var origenCell = e.DraggedData as CellsAreaItem;
				if (origenCell == null)
				{
					e.CanDrop = false;
					return;
				}

				int LatestIndex = (int)Math.Floor((double)(origenCell).ColumnIndex / cantidadColumnasActivas);
				int FinalIndex = (int)Math.Floor((double)MouseOverCell.ColumnIndex / cantidadColumnasActivas);
				e.CanDrop = LatestIndex != FinalIndex;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// Acts only when the drop target is PvtGrid. The SKU comes from the origin cell's row, the
		/// origin branch from the origin column and the destination branch from the hovered column.
		/// The origin line must exist, and a missing destination line is created and added to
		/// Lineas.
		/// </summary>
		private void DragDropHelper_ItemDropped(object sender, IPoint.Commons.UI.Util.DragDropEventArgs e)
		{
			try
			{
				using (var wait = WaitCursor())
				{
					if (e.DropTarget.Equals(PvtGrid))
					{
						var origenCell = (CellsAreaItem)e.Content;
						var destinoCell = MouseOverCell;

						//Me traigo valores del origen.
						var sku = PvtGrid.GetFieldValue(PvtGrid.Fields.Where(x => x.Name.Equals("FieldSKU")).FirstOrDefault(), origenCell.RowIndex) as SKUEmpresaSelectionData;
						Sucursal sucOrigen = PvtGrid.GetFieldValue(FieldSucursal, origenCell.ColumnIndex) as Sucursal;
						Sucursal sucDestino = PvtGrid.GetFieldValue(FieldSucursal, destinoCell.ColumnIndex) as Sucursal;

						var itemOrigen = Lineas.Where(x => x.Sucursal.ID == sucOrigen.ID && x.SKU.ID == sku.ID).FirstOrDefault();
						if (itemOrigen == null)
							return;
						var itemDestino = Lineas.Where(x => x.Sucursal.ID == sucDestino.ID && x.SKU.ID == sku.ID).FirstOrDefault();
						if(itemDestino == null)
						{
							// The new destination line starts with zero stock, zero to send, zero
							// to receive and zero sales units.
							itemDestino = new RotacionStockClass(sku, sucDestino, 0, 0, 0, FechaVentaDesde, FechaVentaHasta, 0);
							Lineas.Add(itemDestino);
						}

						//Si es = 1 Envio directamente una unidad, no pregunto y ahorro logica.
						//Si es mayor a 1 Envio y el usuario toma el item, pregunto por la cantidad
						if (itemOrigen.StockMenosEnviar != 1)
						{
							var popup = new MessageInputPopup(StringUtils.FormatString(Labels.RotacionStock_PopupMovimiento_CantidadSKUsMovimiento, sucDestino.Nombre), null, true, true);
							popup.AddLabel(Labels.RotacionStock_PopupMovimiento_SKU, null , sku.CodigoInterno);
							string CalculoEnOrigen = itemOrigen.Stock.ToString() + " (stock) -  " + itemOrigen.Enviar.ToString() + " (enviar) = " + itemOrigen.StockMenosEnviar.ToString();
							string CalculoEnDestino = itemDestino.Saldo.ToString() + " (saldo)";
							popup.AddLabel(Labels.RotacionStock_PopupMovimiento_StockEnOrigen, Labels.RotacionStock_PopupMovimiento_StockEnOrigen + ": " + sucOrigen.Nombre, CalculoEnOrigen);
							popup.AddLabel(Labels.RotacionStock_PopupMovimiento_StockEnDestino,  Labels.RotacionStock_PopupMovimiento_StockEnDestino + ": " + sucDestino.Nombre, CalculoEnDestino);
							// The field's minimum is 0 when nothing is left to send and 1
							// otherwise. Entering more than StockMenosEnviar only shows a warning
							// and does not block accepting the popup.
							int minCantidad = itemOrigen.StockMenosEnviar <= 0 ? 0 : 1;
							popup.AddTextField(IPoint.Commons.Properties.EntitiesFields.Property_Cantidad, StringUtils.FormatString(Labels.RotacionStock_PopupMovimiento_CantidadTip, sku.CodigoInterno, sucDestino.Nombre), true, MaskType.Numeric, "d", minCantidad, false, null, (s, args) => {
								popup.SetError("", ErrorType.Warning);
								int cantidad = (int)args.NewValue;
								if (itemOrigen.StockMenosEnviar < cantidad)
									popup.SetError(Labels.RotacionStock_PopupMovimiento_SaldoInsuficiente, ErrorType.Warning);
							});

							if (popup.ShowWindowDialog(wait) == true)
							{
								int cantidad = (int)popup.GetFieldValue(IPoint.Commons.Properties.EntitiesFields.Property_Cantidad);
								// A confirmed quantity of zero is rejected with an error, and no
								// move is recorded.
								if (cantidad < 1)
								{
									MessageHandler.ShowErrorMessage(ContainerWindow, Labels.RotacionStock_PopupMovimiento_CantidadMenorCero, wait);
									return;
								}
								
								AddMovimiento(itemOrigen, itemDestino, cantidad);
								//Se calcula el resto al tener el RotacionStockClass Lineas como DataSource del PivotGrid																
								PvtGrid.ReloadData();
								SetModified(PvtGrid);
							}
						}
						else
						{
							AddMovimiento(itemOrigen, itemDestino, 1);
							//Se calcula el resto al tener el RotacionStockClass Lineas como DataSource del PivotGrid																
							PvtGrid.ReloadData();
							SetModified(PvtGrid);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// Hit tests the grid at the pointer and collects every Border named DDLayerBorder that is
		/// hit or found among the children of a hit element. Later matches in the list overwrite
		/// MouseOverCell, so after the Reverse the borders found first by the hit test win.
		/// </summary>
		private void GridContainer_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			HitTestCellList = new List<Border>();
			System.Windows.Point point = e.GetPosition(GridContainer);
			VisualTreeHelper.HitTest(GridContainer, null,
				  new HitTestResultCallback((HitTestResult result) =>
				  {
						if (result == null || result.VisualHit == null)
							return HitTestResultBehavior.Stop;

						DependencyObject hitObject = result.VisualHit;
						if (hitObject is FrameworkElement)
						{
							var element = (hitObject as FrameworkElement).Name;
							if (element == "DDLayerBorder")
								HitTestCellList.Add(hitObject as Border);

							var listaNietos = IPoint.Commons.UI.UIHelper.GetChildControlList(hitObject as FrameworkElement);
							foreach (var nieto in listaNietos)
							{
								if (nieto.Name == "DDLayerBorder")
									HitTestCellList.Add(nieto as Border);
							}

						}
						return HitTestResultBehavior.Continue;
					}
				  ),
				  new PointHitTestParameters(point));

			HitTestCellList.Reverse();

			MouseOverCell = null;

			foreach (Border visualHit in HitTestCellList)
			{
				// A border counts when WPF reports the mouse over it. Otherwise, while
				// DDAdornerLayer is visible, its bounds relative to GridContainer are tested
				// against the pointer.
				if (visualHit.IsMouseOver || visualHit.IsMouseDirectlyOver)
					MouseOverCell = visualHit.Tag as CellsAreaItem;
				else if (DDAdornerLayer.Visibility == Visibility.Visible)
				{
					var position = visualHit.TransformToAncestor(GridContainer).Transform(new System.Windows.Point(0, 0));
					// The position and size are truncated to ints to build a System.Drawing
					// rectangle for the containment test.
					Rectangle rect = new Rectangle(new System.Drawing.Point((int)position.X, (int)position.Y), new System.Drawing.Size((int)visualHit.ActualWidth, (int)visualHit.ActualHeight));
					if (rect.Contains((int)point.X, (int)point.Y))
						MouseOverCell = visualHit.Tag as CellsAreaItem;
				}

			}

			var pointInScrollArea = e.GetPosition(CellsAreaContentPresenter);
			// During a drag, the pointer in the right tenth of the cells area scrolls one column
			// right, and in the left tenth one column left. With a width of 500, x between 450 and
			// 500 scrolls right and x between 0 and 50 scrolls left.
			if (IPoint.Commons.UI.Util.DragDropHelper.IsDragging)
			{
				if (pointInScrollArea.X > CellsAreaContentPresenter.ActualWidth * 0.9 && pointInScrollArea.X < CellsAreaContentPresenter.ActualWidth)
					PvtGrid.ScrollTo(new System.Drawing.Point(PvtGrid.LeftTopCoord.X + 1, PvtGrid.LeftTopCoord.Y));

				if (pointInScrollArea.X < CellsAreaContentPresenter.ActualWidth * 0.1 && pointInScrollArea.X > 0)
					PvtGrid.ScrollTo(new System.Drawing.Point(PvtGrid.LeftTopCoord.X - 1, PvtGrid.LeftTopCoord.Y));
			}

			// When no cell is under the pointer, the previous hover bounds stay as they were and
			// no change is raised.
			if (MouseOverCell != null)
			{
				int index = (int)Math.Floor((double)MouseOverCell.ColumnIndex / cantidadColumnasActivas);
				MouseOverMinColumnIndex = cantidadColumnasActivas * index;
				MouseOverMaxColumnIndex = MouseOverMinColumnIndex + cantidadColumnasActivas;

				RaisePropertyChanged<RotacionStock>(this, x => x.MouseOverMinColumnIndex);
				RaisePropertyChanged<RotacionStock>(this, x => x.MouseOverMaxColumnIndex);
				RaisePropertyChanged<RotacionStock>(this, x => x.MouseOverCell);
			}
		}

		/// <summary>
		/// Finds the line for a branch and SKU. When it is missing and EsItemDestino is set, a line
		/// is built from the SKU of any existing line for that SKU and the branch from Sucursales,
		/// with the given stock figures and zero sales. Otherwise a missing line gives null.
		/// </summary>
		private RotacionStockClass GetLinea(long IDSucursal, long IDSKUEmpresa, bool EsItemDestino = false, double Stock = 0, double Enviar = 0, double Recibir = 0)
		{
			var res = Lineas.Where(x => x.Sucursal.IDSucursal == IDSucursal && x.SKU.IDSKU == IDSKUEmpresa).FirstOrDefault();
			if (res == null && EsItemDestino)
			{
				//Crear Linea
				SKUEmpresaSelectionData sku = Lineas.Where(x => x.SKU.IDSKU == IDSKUEmpresa).FirstOrDefault().SKU;
				Sucursal Sucursal = Sucursales.Where(x => x.IDSucursal == IDSucursal).FirstOrDefault();
				res = new RotacionStockClass(sku, Sucursal, Stock, Enviar, Recibir, FechaVentaDesde, FechaVentaHasta, 0);
				Lineas.Add(res);
			}
			return res;
		}
		/// <summary>
		/// Does nothing when both lines belong to the same branch. If the destination already sends
		/// units back to the origin, the new quantity first cancels that opposite move: an equal
		/// amount removes it, a smaller amount reduces it, and a larger amount removes it and sends
		/// only the rest. Example: destino.Envios[origen] = 2 and a drag of 3 cancels the 2 and
		/// sends 1 from origen to destino.
		/// </summary>
		private void AddMovimiento(RotacionStockClass origen, RotacionStockClass destino, double cantidad)
		{
			List<UndoRotacionStock> Movimientos = new List<UndoRotacionStock>();
			double cantidadTotal = cantidad;
			if (!(origen.Sucursal != null && origen.Sucursal.Equals(destino.Sucursal)))
			{
				try
				{
					if (destino.Envios.ContainsKey(origen.Sucursal))
					{
						var unePreExistente = destino.Envios[origen.Sucursal];
						if (unePreExistente > 0)
						{
							if (unePreExistente == cantidad)
							{
								//Tego * 2
								destino.Envios.Remove(origen.Sucursal);
								destino.Enviar = destino.Enviar - unePreExistente;
								origen.Recibir = origen.Recibir - unePreExistente;
								// The undo step has the roles swapped and a negative quantity, so
								// RemoveMovimiento adds the cancelled units back to
								// destino.Enviar, destino.Envios and origen.Recibir.
								Movimientos.Add(new UndoRotacionStock() { Origen = destino, Destino = origen, Cantidad = (-unePreExistente) });
								// The record keeps the original origin, destination and quantity,
								// so replaying it through AddMovimiento on load reproduces the
								// same cancellation.
								Persistente.Movimientos.Add(new RegistroMovimientosSerializable(origen, destino,  cantidad));
								return;
							}
							else if (unePreExistente > cantidad)
							{
								//Tengo 2 unidades, le saco 1, las tengo enune.
								destino.Envios[origen.Sucursal] = destino.Envios[origen.Sucursal] - cantidad;
								destino.Enviar= destino.Enviar-cantidad;
								origen.Recibir = origen.Recibir-cantidad;
								Movimientos.Add(new UndoRotacionStock() { Origen = destino, Destino = origen, Cantidad = (-cantidad) });
								Persistente.Movimientos.Add(new RegistroMovimientosSerializable(origen,destino,  cantidad));
								return;
							}
							else if (unePreExistente < cantidad)
							{
								//Tengo 2 unidades, arrastro 3
								//cancelo el movimiento existente 
								destino.Envios.Remove(origen.Sucursal);
								destino.Enviar = destino.Enviar - unePreExistente;
								origen.Recibir = origen.Recibir - unePreExistente;
								// Only the remainder continues to the normal path below: 3 dragged
								// against 2 pending leaves 1.
								cantidad = cantidad - unePreExistente;
								Movimientos.Add(new UndoRotacionStock() { Origen = destino, Destino = origen, Cantidad = (-unePreExistente) });
							}
						}
					}

					//En caso de que me qqueden unidades por agregar, lo hago de forma normal
					origen.Enviar += cantidad;
					// Envios accumulates per destination branch, so repeated drags to the same
					// branch add to a single entry.
					if (origen.Envios.ContainsKey(destino.Sucursal))
						origen.Envios[destino.Sucursal] = origen.Envios[destino.Sucursal] + cantidad;
					else
						origen.Envios.Add(destino.Sucursal, cantidad);

					destino.Recibir += cantidad;

					Movimientos.Add(new UndoRotacionStock() { Origen = origen, Destino = destino, Cantidad = cantidad  });
					// The record stores cantidadTotal, the quantity before any cancellation, so a
					// replay starts from the same input.
					Persistente.Movimientos.Add(new RegistroMovimientosSerializable(origen, destino, cantidadTotal));
				}
				finally
				{
					// Runs on the early returns too, so moves that only cancel an opposite move
					// still get their undo group; an unchanged call adds nothing.
					if (Movimientos.Any())
						LastMoves.Add(Movimientos);					
				}
			}
			return;

		}
		/// <summary>
		/// Reverses AddMovimiento's bookkeeping. A zero Envios entry is removed, and a missing
		/// entry is created with the negated quantity. A negative quantity adds instead: (destino,
		/// origen, -2) raises destino.Enviar by 2, raises destino.Envios[origen] by 2 (or creates
		/// it as 2) and raises origen.Recibir by 2.
		/// </summary>
		private void RemoveMovimiento(RotacionStockClass origen, RotacionStockClass destino, double cantidad)
		{
			origen.Enviar = origen.Enviar - cantidad;
			if (origen.Envios.ContainsKey(destino.Sucursal))
			{
				//Me fijo si me estan pidiendo mas de lo que habia enviado del SKU desde el origen a ese destino.
				//Ejemplo, habia enviado uno, sacaron 3. 1-(3)
				origen.Envios[destino.Sucursal] = origen.Envios[destino.Sucursal] - cantidad;				
				if (origen.Envios[destino.Sucursal] == 0)
					origen.Envios.Remove(destino.Sucursal);
			}				

			else
				origen.Envios.Add(destino.Sucursal, -cantidad);

			destino.Recibir = destino.Recibir - cantidad;
		}
		/// <summary>
		/// Copies the file into memory and deserializes it. It selects the saved branches that
		/// still exist and are offered by the combo, loads the saved products and replays each
		/// move, which records it again in Persistente and LastMoves. Errors are only logged, not
		/// shown to the user.
		/// </summary>
		private void LoadPreviousMovements(string Path)
		{
			try
			{
				using (var wait = new WaitCursorHelper(this))
				{
					MemoryStream output = new MemoryStream();

					using (var fileStream = File.OpenRead(Path))
					{
						fileStream.CopyTo(output);
						output.Seek(0, System.IO.SeekOrigin.Begin);
						XmlSerializer xsSubmit = new XmlSerializer(typeof(GuardarMovimientosSerializable));
						var writer1 = new XmlTextWriter(output, Encoding.UTF8);
						GuardarMovimientosSerializable FileMovements = xsSubmit.Deserialize(output) as GuardarMovimientosSerializable;

						// A branch is selected only if it is found in Sucursales and is also in
						// the combo's ItemsSource.
						if (FileMovements.IDSucursales.Any())
						{
							var itemsSource = (List<Sucursal>)cmbSucursalesDestino.ItemsSource;
							foreach (var IDSucursal in FileMovements.IDSucursales)
							{
								//chequeo que la sucursal exista antes de pasarsela
								var sucursal = Sucursales.Where(x => x.IDSucursal == IDSucursal).FirstOrDefault();
								if (sucursal != null && itemsSource.Contains(sucursal))
									cmbSucursalesDestino.SelectedItems.Add(sucursal);
							}
						}
						
						if (FileMovements.IDSKUEmpresa.Any())
						{
							// AddProduct receives all saved branch IDs, including any the combo
							// did not offer. It removes already loaded products from the file's
							// list before that list is added to IDProductosSel.
							AddProduct(FileMovements.IDSKUEmpresa, FileMovements.IDSucursales);
							IDProductosSel.AddRange(FileMovements.IDSKUEmpresa);
						}

						if (FileMovements.Movimientos.Any())
						{
							foreach (var movimiento in FileMovements.Movimientos)
							{
								// Origin lines are looked up without creation, while destination
								// lines are created when missing, as on a drop.
								RotacionStockClass line = GetLinea(movimiento.ItemOrigen.IDSucursal, movimiento.ItemOrigen.IDSKUEmpresa, false, movimiento.ItemOrigen.Stock, movimiento.ItemOrigen.Enviar, movimiento.ItemOrigen.Recibir);
								RotacionStockClass line2 = GetLinea(movimiento.ItemDestino.IDSucursal, movimiento.ItemDestino.IDSKUEmpresa, true, movimiento.ItemDestino.Stock, movimiento.ItemDestino.Enviar, movimiento.ItemDestino.Recibir);
								AddMovimiento(line, line2, movimiento.Cantidad);
							}
							//Se calcula el resto al tener el RotacionStockClass Lineas como DataSource del PivotGrid																
							PvtGrid.ReloadData();
							SetModified(PvtGrid);
							PvtGrid.RefreshData();
						}
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.LogUnhandledException(ex);
			}
		}
		/// <summary>
		/// Decodes the bytes as UTF-8.
		/// </summary>
		private String UTF8ByteArrayToString(Byte[] characters)
		{

			UTF8Encoding encoding = new UTF8Encoding();
			String constructedString = encoding.GetString(characters);
			return (constructedString);
		}
		/// <summary>
		/// Encodes the string as UTF-8.
		/// </summary>
		private Byte[] StringToUTF8ByteArray(string pXmlString)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			Byte[] byteArray = encoding.GetBytes(pXmlString);
			return byteArray;
		}

		/// <summary>
		/// Skips products that already have lines, then loads stock per SKU and branch and net
		/// sales over the current date window. It adds one line per stock row, using the row's
		/// sales units or 0 when no sales match. The grid's data source is set only once, because
		/// later loads add to the same list.
		/// </summary>
		private void AddProduct(List<long> IDsProductos, List<long> IDsSucursalesSeleccionadas)
		{
			// RemoveAll changes the caller's list, so callers see only the product IDs that were
			// actually new.
			IDsProductos.RemoveAll(y => Lineas.Select(x => x.SKU.IDProducto).ToList().Contains(y)); //Producto no puede haber sido cargado previamente.	
			List<ConsultaStock> resSIGDV = Facade.GetConsultaStockSKUsEmpresa(IDsProductos, IDsSucursalesSeleccionadas, true, _QueryHelper);
			var skus = resSIGDV.Select(x => x.SKUEmpresaData).Distinct().ToList();
			// Every stock row must carry its SKU data; otherwise the lines below could not be
			// built.
			if (skus.Any(x => x == null)) throw new ErrorDeProgramacionException("Error al obetner la consulta de Stock, retorno SKUsEmpresa sin Cargar los datos");
			// Sales are keyed by (IDSkuEmpresa, IDSucursal); ToDictionary throws if the facade
			// returns two rows with the same pair.
			Dictionary<Tuple<long, long>, RptVentasPorArticulo> VentasSKUEmpresa = Facade.GetVentasPorArticulo(skus, IDsSucursalesSeleccionadas, FechaVentaDesde, FechaVentaHasta, CommonFacade.TipoReporteVentas.Neto, _QueryHelper).ToDictionary(x => new Tuple<long, long>(x.IDSkuEmpresa, x.IDSucursal), x => x);

			foreach (ConsultaStock SIGDV in resSIGDV)
			{
				RptVentasPorArticulo item;
				VentasSKUEmpresa.TryGetValue(new Tuple<long, long>(SIGDV.IDSkuEmpresa, SIGDV.IDSucursal), out item);
				Lineas.Add(new RotacionStockClass(SIGDV.SKUEmpresaData, SIGDV.Sucursal, SIGDV.CantDeposito, SIGDV.CantARemitir, SIGDV.CantPedida, FechaVentaDesde, FechaVentaHasta, item == null ? 0 : item.Unidades)); //Si esto falla porque no esta cargado el SKUEmpresaData, quiso asignar un consumo
			}
			RaisePropertyChanged<RotacionStock>(this, x => x.Lineas);
			if (PvtGrid.DataSource == null)
				PvtGrid.DataSource = Lineas;

			formatRuleColorScale.MinValue = Min_Meses_Inventario;
			formatRuleColorScale.MaxValue = Max_Meses_Inventario;

			PvtGrid.ReloadData();
		}

		/// <summary>
		/// The color scale goes red at the minimum, green in the middle and yellow at the maximum
		/// of months of inventory. It is applied at the branch by SKU level of the pivot.
		/// </summary>
		private void LoadColorScaleFormatConditions()
		{
			// Color scale format condition
			formatRuleColorScale = new ColorScaleFormatCondition();
			formatRuleColorScale.Format = new ColorScaleFormat() { ColorMin = System.Windows.Media.Colors.Red, ColorMiddle = System.Windows.Media.Colors.Green, ColorMax = System.Windows.Media.Colors.Yellow };
			formatRuleColorScale.ApplyToSpecificLevel = true;
			formatRuleColorScale.ColumnName = "FieldSucursal";
			formatRuleColorScale.RowName = "FieldSKU";
			formatRuleColorScale.MeasureName = "FieldMesesInventario";
			formatRuleColorScale.MinValue = Min_Meses_Inventario;
			formatRuleColorScale.MaxValue = Max_Meses_Inventario;
			PvtGrid.AddFormatCondition(formatRuleColorScale);
		}

		/// <summary>
		/// Adds every branch not already selected and keeps the existing picks. When the check came
		/// from combo sync, the selection is left unchanged and only the flag is reset.
		/// </summary>
		private void chkSeleccionarTodo_Checked(object sender, RoutedEventArgs e)
		{
			if (!cambioPorComboFlag)
			{
				var SelectuedWithAll = new List<object>(SucursalesSeleccionadas);
				foreach (var elem in Sucursales)
				{
					if (!SelectuedWithAll.Contains(elem))
					{
						SelectuedWithAll.Add(elem);
					}
				}
				SucursalesSeleccionadas = SelectuedWithAll;
				RaisePropertyChanged("SucursalesSeleccionadas");
			}
			cambioPorComboFlag = false;
		}

		private void chkSeleccionarTodo_Unchecked(object sender, RoutedEventArgs e)
		{
			if (!cambioPorComboFlag)
			{
				SucursalesSeleccionadas = new List<object>();
				RaisePropertyChanged("SucursalesSeleccionadas");
			}
			cambioPorComboFlag = false;
		}

		/// <summary>
		/// Ticks the select-all box exactly when the selection count equals the branch count. The
		/// flag stays up during the assignment so the checkbox handlers do not rewrite the
		/// selection.
		/// </summary>
		private void cmbSucursalesDestino_EditValueChanged(object sender, EditValueChangedEventArgs e)
		{
			if (SucursalesSeleccionadas == null)
				return;
			cambioPorComboFlag = true;
			chkSeleccionarTodo.IsChecked = SucursalesSeleccionadas.Count == Sucursales.Count;
			cambioPorComboFlag = false;

		}

		private void BtnCleanSucursales_Click(object sender, RoutedEventArgs e)
		{
			SucursalesSeleccionadas = new List<object>();
			RaisePropertyChanged("SucursalesSeleccionadas");
		}

		/// <summary>
		/// Adds the chosen group's branches to the current selection, skipping branches already
		/// selected.
		/// </summary>
		private void BtnAddSucursalesFromGroup_Click(object sender, RoutedEventArgs e)
		{
			var SelectuedWithAll = new List<object>(SucursalesSeleccionadas);

			foreach (var elem in GrupoSucursalesSeleccionado.Sucursales)
			{
				if (!SelectuedWithAll.Contains(elem))
				{
					SelectuedWithAll.Add(elem);
				}
			}
			SucursalesSeleccionadas = SelectuedWithAll;
			RaisePropertyChanged("SucursalesSeleccionadas");
		}

		/// <summary>
		/// Each toggle adds or removes one column per branch group, which shifts every group
		/// calculation in the click, drag and hover handlers.
		/// </summary>
		private void chkColumnas_Checked(object sender, RoutedEventArgs e)
		{
			cantidadColumnasActivas++;
		}

		private void chkColumnas_Unchecked(object sender, RoutedEventArgs e)
		{
			cantidadColumnasActivas--;
		}

		/// <summary>
		/// Rebuilds the product columns for the current display mode and the totals-per-product
		/// setting.
		/// </summary>
		private void chkTotalesProductosChecked(object sender, RoutedEventArgs e)
		{
			RotacionReposicionUtils.AddColumnsPivotMostrarProducto(PvtGrid, MostrarProducto.ToString(), ChkTotalesPorProducto.IsChecked.GetValueOrDefault());
		}

		private void CmbBoxMostrarProducto_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			RotacionReposicionUtils.AddColumnsPivotMostrarProducto(PvtGrid, MostrarProducto.ToString(), ChkTotalesPorProducto.IsChecked.GetValueOrDefault());
		}

		/// <summary>
		/// Sorts SKU rows by color text with CompareTo and breaks ties by comparing their sizes
		/// from AllTalles. When either value or either size ID is null, the method returns without
		/// setting Result.
		/// </summary>
		private void PvtGrid_CustomFieldSort(object sender, PivotCustomFieldSortEventArgs e)
		{
			if (e.Field.Name == "FieldSKU")
			{
				if (e.Value1 == null || e.Value2 == null)
					return;
				e.Handled = true;
				var colorValue1 = e.GetListSourceColumnValue(e.ListSourceRowIndex1, "SKU.Color")?.ToString() ?? "";
				var colorValue2 = e.GetListSourceColumnValue(e.ListSourceRowIndex2, "SKU.Color")?.ToString() ?? "";

				var compareResult = colorValue1.CompareTo(colorValue2);

				if (compareResult == 0)
				{
					var IDTalle1 = e.GetListSourceColumnValue(e.ListSourceRowIndex1, "SKU.IDTalle");
					var IDTalle2 = e.GetListSourceColumnValue(e.ListSourceRowIndex2, "SKU.IDTalle");
					if (IDTalle1 == null || IDTalle2 == null)
						return;
					var Talle1 = AllTalles[(long)IDTalle1];
					var Talle2 = AllTalles[(long)IDTalle2];

					e.Result = Talle1.CompareTo(Talle2);
				}
				else
					e.Result = compareResult;
			}
		}
	}
}
