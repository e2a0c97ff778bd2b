using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Common.BL;
using IPoint.Common.BL.Model;
using IPoint.Common.BL.ParamObjects;
using IPoint.Common.BL.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Fichas.Productos;
using BeldeVik.Properties;
namespace BeldeVik.Ediciones.Productos
{
	public class ConsultaArticulo : CasoUso, INotifyPropertyChanged, IComponentConnector, IStyleConnector
	{
		public class PrecioClass
		{
			private decimal PrecioReal;

			private string MonedaSimbolo;

			public string ListaPrecios { get; set; }

			public string Precio => MonedaSimbolo + " " + StringUtils.FormatString("{0:0,0.00}", PrecioReal);

			public bool PrecioHeredado { get; set; }

			public PrecioClass(decimal precio, string monedaSimbolo, string listaPrecios, bool precioHeredado)
			{
				ListaPrecios = listaPrecios;
				PrecioReal = precio;
				MonedaSimbolo = monedaSimbolo;
				PrecioHeredado = precioHeredado;
			}
		}
		private List<CategoriaProducto> AllCategorias;

		private SKUEmpresaSelectionDataHelper _skuHelper;

		private BackgroundWorker bgWorker;

		private bool ReRunBackgroundWork = false;

		internal Border ContentTitle;

		internal EntitySelectionEdit ArticuloSelect;

		internal TextBlock LblCodigoInterno;

		internal TextBlock LblProducto;

		internal TextBlock textBlkTalle;

		internal TextBlock LblTalle;

		internal TextBlock lblArticlunoNoEncontrado;

		internal LayoutItem layDescripcion;

		internal TextBox textDescripcion;

		internal LayoutGroup LayGrpPrecios;

		internal System.Windows.Controls.GroupBox GroupBoxGridCategorias;

		internal StackPanel VideoImage;

		internal Button ImgImagen;

		internal Border brdArticuloBloqueadoVenta;

		internal TextBlock txtArticuloBloqueadoVenta;

		internal TextBlock LblPrecio;

		internal TextBlock LnkPrecio;

		internal TextBlock LblPrecios;

		internal TextBlock LblStockField;

		internal TextBlock LblStock;

		internal TextBlock LblSotckTeoField;

		internal TextBlock LnkStockTeorico;

		internal TextBlock LblStockTeo;

		internal PopupNonTopmost PreciosPopup;

		internal ItemsControl ListPrecios;

		internal PopupNonTopmost StockTeoricoPopup;

		internal PopupNonTopmost CodigosBarrasPopup;

		internal LayoutControl lcCodigosBarras;

		internal BarCheckItem bShowSinStock;

		internal BarContainerControl ActionsBar;

		internal Grid ContentGrid;

		internal GridControl GridData;

		internal GridColumn ColPrecio;

		internal GridColumn ColStock;

		private bool _contentLoaded;

		private ServerFacade Facade => base.Facade as ServerFacade;

		public SKUEmpresa Actual { get; set; }

		public System.Collections.ObjectModel.ObservableCollection<IPoint.Commons.UI.Busquedas.SkuOfProductoSelection.Categoria> Categorias { get; set; }

		public List<IPoint.Commons.UI.Busquedas.SkuOfProductoSelection.SKUClass> SKUs { get; set; }

		public Producto ProductoSustituto { get; set; }

		public List<ProductoRelacionado> ProductosRelacionados { get; set; }

		public Imagen ImagenArt { get; private set; }

		private string ImgURL { get; set; }

		public byte[] Thumbnail { get; set; }

		public ConsultaStock ConsultaStock { get; set; }

		public override FrameworkElement ContentTitleElement => ContentTitle;

		public ConsultaArticulo(IIPointApp app) : base(app)
		{
			if (app.ApplicationID == ApplicationID.IPoint)
			{
				throw new ErrorDeProgramacionException("ConsultaArticulo es solo para el Manager");
			}
			bgWorker = new BackgroundWorker();
			bgWorker.DoWork += bgWorker_DoWork;
			bgWorker.RunWorkerCompleted += bgWorker_RunWorkerCompleted;
			Categorias = new System.Collections.ObjectModel.ObservableCollection<IPoint.Commons.UI.Busquedas.SkuOfProductoSelection.Categoria>();
			AllCategorias = (from x in ((CommonFacade)Facade).GetAllObject<CategoriaProducto>(base._QueryHelper, true, (System.Linq.Expressions.Expression<System.Func<CategoriaProducto, object>>)((CategoriaProducto x) => x.EstructurasUnidadGestion))
				select x).ToList();
			base.IsModificationControlEnabled = false;
			InitializeComponent();
			_skuHelper = new SKUEmpresaSelectionDataHelper(GridData, (int idx) => SKUs[idx].SKU);
			_skuHelper.SetColumnTalleVisibile();
			_skuHelper.SetColumnCalidadVisibile();
			LnkPrecio.Visibility = ((app.SessionManager.Sucursal == null) ? Visibility.Visible : Visibility.Collapsed);
			LblPrecio.Visibility = ((app.SessionManager.Sucursal != null) ? Visibility.Visible : Visibility.Collapsed);
			LblStockField.Visibility = ((app.SessionManager.Sucursal != null) ? Visibility.Visible : Visibility.Collapsed);
			LblSotckTeoField.Visibility = ((app.SessionManager.Sucursal != null) ? Visibility.Visible : Visibility.Collapsed);
			bShowSinStock.IsVisible = (app.SessionManager.Sucursal != null);
			ColPrecio.Visible = (base.App.SessionManager.Sucursal != null);
			ColStock.Visible = (base.App.SessionManager.Sucursal != null);
			foreach (CategoriaProducto c in AllCategorias)
			{
				if (Enumerable.Any(Enumerable.Where(c.EstructurasUnidadGestion, (EstructuraUnidadGestion xx) => xx.DefineSKU)))
				{
					_skuHelper.SetColumnVisibile(c);
				}
			}
		}

		protected override void OnClosing(object sender, CancelEventArgs e, WaitCursorHelper wait)
		{
			StockTeoricoPopup.IsOpen = false;
			if (bgWorker.IsBusy)
			{
				bgWorker.Dispose();
			}
			base.OnClosing(sender, e, wait);
		}

		protected override void OnEscape(WaitCursorHelper wait)
		{
			Close(wait);
		}

		private void ImgImagen_Click(object sender, RoutedEventArgs e)
		{
			if (Actual == null)
			{
				return;
			}
			if (ImagenArt != null)
			{
				byte[] img = ImagenArt.Img;
				ImageViewer w = new ImageViewer(img, LblProducto.Text, LblPrecio.Text, ImgURL);
				w.ShowDialog();
			}
		}

		private void ConsultaArticulo_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				ArticuloSelect.Focus();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void Articulo_KeyPressed(EntitySelectionEdit sender, Key key)
		{
			try
			{
				if (key == Key.Return)
				{
					using (WaitCursorHelper wait = WaitCursor())
					{
						sender.SearchCode(wait);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void ArticuloChanged(object sender, EntityChangeEventArgs e)
		{
			try
			{
				using (WaitCursor())
				{
					if (e.NewValue == null)
					{
						return;
					}
					Categorias.Clear();
					Actual = (e.NewValue as SKUEmpresa);
					string newValue = Actual.SKU.Producto.CodigoInterno + " - " + Actual.SKU.Producto.Nombre;
					string newValue2 = Actual.CodigoInterno.CodigoBarras;
					string text = "$";
					if (SessionManager.GetInstance().Empresa != null)
					{
						text = SessionManager.GetInstance().Empresa.Moneda.Simbolo;
					}
					string newValue3 = "";
					string newValue4 = "";
					string newValue5 = "";
					if (base.App.SessionManager.Sucursal != null)
					{
						decimal num;
						try
						{
							decimal @decimal = ((CommonFacade)Facade).GetPrecioSKUEmpresaRetail(Actual.ID, base.App.SessionManager.Sucursal, base._QueryHelper);
							decimal num2 = @decimal * (1m + (decimal)Actual.ProductoEmpresa.Impuesto.Tasa / 100m);
							num = num2;
						}
						catch (PrecioNotFoundException)
						{
							num = default(decimal);
						}
						catch (CotizacionMonedaNotFoundException)
						{
							num = default(decimal);
						}
						string text2 = "{0:0,0.00}";
						newValue3 = text + " " + string.Format(text2, num);
						ConsultaStock = ((CommonFacade)Facade).GetConsultaStockSKUEmpresa(Actual, SessionManager.GetInstance().Sucursal.ID, groupDeposito: true);
						RaisePropertyChanged(this, (ConsultaArticulo x) => x.ConsultaStock);
						newValue4 = ConsultaStock.CantDeposito.ToString();
						newValue5 = ConsultaStock.CantDisponibleTeorica.ToString();
						LblPrecios.Text = "";
					}
					else
					{
						List<ListaPrecio> list = (from x in Facade.GetListasPreciosActivas(base._QueryHelper)
							orderby x.FechaCreacion descending
							select x).ToList();
						List<EntityID<ListaPrecio>> entityIDs = (from p in list
							select new EntityID<ListaPrecio>(p.IDListaPrecio)).ToList();
						ProductoFilterParam filter = new ProductoFilterParam(new List<long>
						{
							Actual.ID
						});
						List<SKUEmpresaSelectionData> sKUsEmpresaByFilter = ((CommonFacade)Facade).GetSKUsEmpresaByFilter(filter, null, PrincipalBase.SKUFilterUnidadesGestionAll, false, false, null, withServicesData: false, null, base._QueryHelper);
						List<SKUPrecioEdit> preciosSKU = ((CommonFacade)Facade).GetPreciosSKU(sKUsEmpresaByFilter, entityIDs, base._QueryHelper);
						LblPrecios.Text = Labels.ConulatArts_VerLink;
						List<PrecioClass> list2 = new List<PrecioClass>();
						foreach (ListaPrecio lista in list)
						{
							SKUPrecioEdit sKUPrecioEdit = Enumerable.FirstOrDefault(Enumerable.Where(preciosSKU, (SKUPrecioEdit x) => x.IDListaPrecio == lista.ID));
							if (sKUPrecioEdit != null && sKUPrecioEdit.Precio != 0m)
							{
								list2.Add(new PrecioClass(sKUPrecioEdit.PrecioIVAInc, lista.Moneda.Simbolo, lista.Nombre, sKUPrecioEdit.EsHeredado));
							}
						}
						ListPrecios.ItemsSource = list2;
						bShowSinStock.IsChecked = false;
					}
					foreach (CategoriaProducto allCategoria in AllCategorias)
					{
						ValorCategoria valorCategoria = Actual.GetValorCategoria(allCategoria);
						if (valorCategoria != null)
						{
							Categorias.Add(new IPoint.Commons.UI.Busquedas.SkuOfProductoSelection.Categoria
							{
								NombreCategoria = allCategoria.Nombre,
								ValorCategoria = valorCategoria.Valor
							});
						}
					}
					Categorias.Add(new IPoint.Commons.UI.Busquedas.SkuOfProductoSelection.Categoria
					{
						NombreCategoria = "Calidad",
						ValorCategoria = Actual.Calidad?.Nombre
					});
					Categorias.Add(new IPoint.Commons.UI.Busquedas.SkuOfProductoSelection.Categoria
					{
						NombreCategoria = "EsSaldo",
						ValorCategoria = new BoolToStringConverter().Convert(Actual.EsSaldo, null, null, null).ToString()
					});
					Categorias.Add(new IPoint.Commons.UI.Busquedas.SkuOfProductoSelection.Categoria
					{
						NombreCategoria = "Temporada",
						ValorCategoria = Actual.ProductoEmpresa.Producto.TemporadaString
					});
					if (!StringUtils.IsNullOrWhiteSpace(Actual.SKU.Producto.URLVideo))
					{
						VideoImage.Visibility = Visibility.Visible;
					}
					else
					{
						VideoImage.Visibility = Visibility.Hidden;
					}
					ContentGrid.Children.Add(new LoadingAnimation());
					if (!bgWorker.IsBusy)
					{
						bgWorker.RunWorkerAsync();
					}
					else
					{
						ReRunBackgroundWork = true;
					}
					LblCodigoInterno.Text = newValue2;
					LblProducto.Text = newValue;
					LblPrecio.Text = newValue3;
					LblStock.Text = newValue4;
					LblStockTeo.Text = newValue5;
					LblTalle.Text = ((Actual.SKU.Talle == null) ? "" : Actual.SKU.Talle.ToString());
					textBlkTalle.Visibility = (StringUtils.IsNullOrEmpty(LblTalle.Text) ? Visibility.Collapsed : Visibility.Visible);
					textDescripcion.Text = (StringUtils.IsNullOrEmpty(Actual.ProductoEmpresa.Producto.DescripcionCompleta) ? Actual.ProductoEmpresa.Producto.Descripcion : Actual.ProductoEmpresa.Producto.DescripcionCompleta);
					layDescripcion.Visibility = (StringUtils.IsNullOrEmpty(textDescripcion.Text) ? Visibility.Collapsed : Visibility.Visible);
					ImagenArt = ((CommonFacade)Facade).GetImagenProductoVariante(Actual.ProductoEmpresa.IDProducto, Actual.SKU.Variante?.ID);
					if (ImagenArt?.Thumbnail != null && ImagenArt?.Thumbnail.Length >= 10)
					{
						Thumbnail = ImagenArt?.Thumbnail;
						ImgURL = null;
					}
					else
					{
						ImgURL = ((CommonFacade)Facade).GetURLImage(IDsHelper.GetEntityID(ImagenArt));
						if (ImgURL != null)
						{
							using (WebClient webClient = new WebClient())
							{
								Thumbnail = webClient.DownloadData(ImgURL);
							}
						}
						else
						{
							Thumbnail = null;
						}
					}
					brdArticuloBloqueadoVenta.Visibility = ((Actual.EstadoSKU == EstadoSKU.BloqueadoVenta) ? Visibility.Visible : Visibility.Collapsed);
					RaisePropertyChanged(this, (ConsultaArticulo x) => x.Actual);
					RaisePropertyChanged("Thumbnail");
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				try
				{
					if (e.Error == null)
					{
						SKUs = (e.Result as List<IPoint.Commons.UI.Busquedas.SkuOfProductoSelection.SKUClass>);
						RaisePropertyChanged(this, (ConsultaArticulo x) => x.SKUs);
						if (SKUs != null)
						{
							ProductoSustituto = Actual.SKU.Producto.ProductoSustituto;
							ProductosRelacionados = (from x in Actual.SKU.Producto.ProductosRelacionadosOrigen
								orderby x.ProductoDestino.IDImagenPrincipal descending
								select x).ToList();
							RaisePropertyChanged(this, (ConsultaArticulo x) => x.ProductoSustituto);
							RaisePropertyChanged(this, (ConsultaArticulo x) => x.ProductosRelacionados);
						}
					}
					else
					{
						ExceptionHandler.HandleException(e.Error, base.ContainerWindow);
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex, this);
				}
			}
			finally
			{
				List<LoadingAnimation> list = Enumerable.ToList(Enumerable.OfType<LoadingAnimation>(ContentGrid.Children));
				list.ForEach(delegate(LoadingAnimation x)
				{
					ContentGrid.Children.Remove(x);
				});
				if (ReRunBackgroundWork && e.Error == null)
				{
					ContentGrid.Children.Add(new LoadingAnimation());
					ReRunBackgroundWork = false;
					bgWorker.RunWorkerAsync();
				}
			}
		}

		private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				List<IPoint.Commons.UI.Busquedas.SkuOfProductoSelection.SKUClass> list = new List<IPoint.Commons.UI.Busquedas.SkuOfProductoSelection.SKUClass>();
				if (base.App.SessionManager.Sucursal != null)
				{
					List<ConsultaStock> consultaStockProducto = ((CommonFacade)Facade).GetConsultaStockProducto(Actual.ProductoEmpresa.ID);
					List<KeyValuePair<long, decimal>> preciosSKUsEmpresaForSales = ((CommonFacade)Facade).GetPreciosSKUsEmpresaForSales(Enumerable.ToList(Enumerable.Select(consultaStockProducto, (ConsultaStock x) => x.SKUEmpresaData.ID)));
					using List<ConsultaStock>.Enumerator enumerator = consultaStockProducto.GetEnumerator();
					while (enumerator.MoveNext())
					{
						ConsultaStock consultaStock = enumerator.Current;
						decimal num = Enumerable.FirstOrDefault(Enumerable.Select(Enumerable.Where(preciosSKUsEmpresaForSales, (KeyValuePair<long, decimal> x) => x.Key == consultaStock.SKUEmpresaData.ID), (KeyValuePair<long, decimal> x) => x.Value));
						decimal precio = num * (1m + (decimal)consultaStock.SKUEmpresaData.ImpuestoTasa / 100m);
						list.Add(new IPoint.Commons.UI.Busquedas.SkuOfProductoSelection.SKUClass(isSelected: false)
						{
							SKU = consultaStock.SKUEmpresaData,
							Stock = consultaStock.CantDeposito,
							Precio = precio
						});
					}
				}
				else
				{
					List<long> filterIDs = Enumerable.ToList(Enumerable.Select(Actual.ProductoEmpresa.SKUsEmpresa, (SKUEmpresa x) => x.ID));
					List<SKUEmpresaSelectionData> sKUsEmpresaByFilter = ((CommonFacade)Facade).GetSKUsEmpresaByFilter(new ProductoFilterParam(filterIDs), PrincipalBase.SKUFilterCalidadesHabilitadas, PrincipalBase.SKUFilterUnidadesGestionAll, true, false, null, withServicesData: false, null, null);
					foreach (SKUEmpresaSelectionData item in sKUsEmpresaByFilter)
					{
						list.Add(new IPoint.Commons.UI.Busquedas.SkuOfProductoSelection.SKUClass(isSelected: false)
						{
							SKU = item
						});
					}
				}
				e.Result = list;
			}
			catch (Exception e2)
			{
				if (!(e2 is ObjectDisposedException) && (e2.InnerException == null || !(e2.InnerException is ObjectDisposedException)))
				{
					throw;
				}
			}
		}

		private void FichaProducto_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursorHelper wait = WaitCursor())
				{
					FichaProducto fichaProducto = new FichaProducto(base.App, Actual.IDProductoEmpresa, FichaProducto.FichaProductoType.PRODUCTO_EMPRESA);
					fichaProducto.ShowPopup(base.ContainerWindow, wait);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void OtrasSucursales_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursorHelper wait = WaitCursor())
				{
					Principal2 principal = (Principal2)Application.Current.MainWindow;
					IPoint.Commons.UI.Stock.ConsolidadoStock consolidadoStock = new IPoint.Commons.UI.Stock.ConsolidadoStock(new BeldeVikApp(new CasoUsoID(principal.SubMenu_StockConsolidadoStock)), IDsHelper.GetReferenceEntityID(Actual, (SKUEmpresa x) => x.ProductoEmpresa));
					consolidadoStock.SelectLinea(Actual);
					if (consolidadoStock.Open(base.ContainerWindow, wait))
					{
						Close(wait);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void StockTeorico_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Actual != null)
				{
					StockTeoricoPopup.IsOpen = true;
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void CloseStockTeoricoPopup(object sender, RoutedEventArgs e)
		{
			try
			{
				StockTeoricoPopup.IsOpen = false;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void ProductoRelacionado_MouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				StackPanel stackPanel = sender as StackPanel;
				Producto producto = stackPanel.Tag as Producto;
				if (producto == null)
				{
					return;
				}
				if (e.ClickCount >= 2)
				{
					using WaitCursorHelper wait = WaitCursor();
					EntityID<ProductoEmpresa> entityID = ((CommonFacade)Facade).GetProductoEmpresaID(IDsHelper.GetEntityID(producto), base._QueryHelper);
					FichaProducto fichaProducto = new FichaProducto(base.App, entityID.ID, FichaProducto.FichaProductoType.PRODUCTO_EMPRESA);
					fichaProducto.ShowPopup(base.ContainerWindow, wait);
				}
				else
				{
					if (e.ClickCount != 1)
					{
						return;
					}
					long? iDImagenPrincipal = producto.IDImagenPrincipal;
					if (!iDImagenPrincipal.HasValue)
					{
						return;
					}
					Imagen imagen = producto.ImagenPrincipal;
					if (imagen == null)
					{
						using (WaitCursor())
						{
							imagen = ((CommonFacade)Facade).GetEmptyObjectByID<Imagen>(iDImagenPrincipal.Value, (QueryHelper)null, true, new System.Linq.Expressions.Expression<System.Func<Imagen, object>>[0]);
						}
					}
					ImageViewer w = new ImageViewer(imagen.Img, null, null, null);
					w.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void GridData_CustomRowFilter(object sender, RowFilterEventArgs e)
		{
			try
			{
				if (GridData.GetRowByListIndex(e.ListSourceRowIndex) is IPoint.Commons.UI.Busquedas.SkuOfProductoSelection.SKUClass sKUClass)
				{
					e.Visible = ((bShowSinStock.IsChecked == false) ? (sKUClass.Stock > 0.0) : true);
					e.Handled = !e.Visible;
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void bShowWithStock_CheckedChanged(object sender, ItemClickEventArgs e)
		{
			try
			{
				if (GridData != null)
				{
					GridData.RefreshData();
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void ImprimirEtiquetas_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Actual != null)
				{
					using (WaitCursorHelper wait = WaitCursor())
					{
						Dictionary<SKUEmpresaSelectionData, short> dictionary = new Dictionary<SKUEmpresaSelectionData, short>();
						SKUEmpresaSelectionData sKUEmpresaSelectionData = new SKUEmpresaSelectionData();
						SKUEmpresaSelectionData value = (SKUEmpresaSelectionData)sKUEmpresaSelectionData.CreateSelectionDataFromEntity(Actual);
						dictionary.Add(value, 1);
						IPoint.Commons.UI.Misc.ImpresionEtiquetas impresionEtiquetas = new IPoint.Commons.UI.Misc.ImpresionEtiquetas(base.App, dictionary);
						impresionEtiquetas.Open(Application.Current.MainWindow, wait);
						Close(wait);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void Precios_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				PreciosPopup.IsOpen = true;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void ClosePreciosPopup(object sender, RoutedEventArgs e)
		{
			try
			{
				PreciosPopup.IsOpen = false;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private object SerachArticuloByCode(string code, WaitCursorHelper wait)
		{
			ArticuloSelect.AvoidNotFoundMessage = true;
			lblArticlunoNoEncontrado.Visibility = Visibility.Collapsed;
			List<UnidadGestion> list = PrincipalBase.SKUFilterUnidadesGestionHabilitadas;
			List<Calidad> list2 = PrincipalBase.SKUFilterCalidadesHabilitadas;
			SKUEmpresa sKUEmpresa = ((CommonFacade)Facade).GetSKUEmpersaForFacturacion(null, code, list2, list, onlyActive: true);
			if (sKUEmpresa != null)
			{
				return sKUEmpresa;
			}
			ProductoEmpresa productoEmpresaByCoditoInternoOrGTIN = ((CommonFacade)Facade).GetProductoEmpresaByCoditoInternoOrGTIN(code, check_activo: true, base._QueryHelper);
			if (productoEmpresaByCoditoInternoOrGTIN == null)
			{
				lblArticlunoNoEncontrado.Text = StringUtils.FormatString(Labels.ConsultaArticulo_CodeNotFound_SKUEmpresa, code);
				lblArticlunoNoEncontrado.Visibility = Visibility.Visible;
				return null;
			}
			IPoint.Commons.UI.Busquedas.SkuOfProductoSelection skuOfProductoSelection = new IPoint.Commons.UI.Busquedas.SkuOfProductoSelection(base.App, productoEmpresaByCoditoInternoOrGTIN, AgregarProductosPorGrilla.No, IDsHelper.GetEntityID(base.App.SessionManager.Sucursal), conStock: false, soloActivos: true);
			if (skuOfProductoSelection.ShowPopup(base.ContainerWindow, null))
			{
				if (skuOfProductoSelection.LstSelectedSKUEmpresa.Count > 1)
				{
					throw new ErrorDeProgramacionException("La funcionalidad Selección Múltiple de SKUs no debería estar habilitada en Consulta Articulo");
				}
				SKUEmpresaSelectionData sKU = skuOfProductoSelection.LstSelectedSKUEmpresa.First().SKU;
				sKUEmpresa = ((CommonFacade)Facade).GetSKUEmpersaForFacturacion(sKU.GetSelectionEntityID(), null, list2, list, onlyActive: true);
				ArticuloSelect.SetInputText(sKUEmpresa.CodigoInterno.CodigoBarras);
				return sKUEmpresa;
			}
			return null;
		}

		private object SearchArticuloClick(WaitCursorHelper wait)
		{
			lblArticlunoNoEncontrado.Visibility = Visibility.Collapsed;
			SKUEmpresaSelection sKUEmpresaSelection = SingletonEntitySelectionWindow<SKUEmpresa, SKUEmpresaSelection>.GetSingle(new BeldeVikApp(), wait, false);
			if (sKUEmpresaSelection.ShowPopup(base.ContainerWindow, wait))
			{
				Actual = ((CommonFacade)Facade).GetSKUEmpersaForFacturacion(new EntityID<SKUEmpresa>(sKUEmpresaSelection.SelectedItem.ID), null, PrincipalBase.SKUFilterCalidadesHabilitadas, PrincipalBase.SKUFilterUnidadesGestionHabilitadas, onlyActive: true);
				RaisePropertyChanged(this, (ConsultaArticulo x) => x.Actual);
				return Actual;
			}
			return null;
		}

		private void VerLinkVideo_Click(object sender, RoutedEventArgs e)
		{
			if (Actual != null && Actual.SKU.Producto.URLVideo != null)
			{
				if (Uri.TryCreate(Actual.SKU.Producto.URLVideo.Trim(), UriKind.Absolute, out Uri videoUri) && (videoUri.Scheme == Uri.UriSchemeHttp || videoUri.Scheme == Uri.UriSchemeHttps))
				{
					Process.Start(videoUri.AbsoluteUri);
				}
			}
		}

		private void CloseCodigosBarrasPopup(object sender, RoutedEventArgs e)
		{
			try
			{
				CodigosBarrasPopup.IsOpen = false;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void VerCodigosBarras_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Actual != null)
				{
					CodigosBarrasPopup.IsOpen = true;
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private async Task<object> SearchMatchingArticulos(string searchText)
		{
			return await ((CommonFacade)Facade).QuickFindProductos(searchText, null, 9, (QueryHelper)null);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (!_contentLoaded)
			{
				_contentLoaded = true;
				Uri resourceLocator = new Uri("/BeldeVik;component/ediciones/productos/consultaarticulo.xaml", UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				((ConsultaArticulo)target).Loaded += ConsultaArticulo_Loaded;
				break;
			case 2:
				ContentTitle = (Border)target;
				break;
			case 3:
				ArticuloSelect = (EntitySelectionEdit)target;
				ArticuloSelect.EntityChanged += ArticuloChanged;
				ArticuloSelect.SerachEntityByCode += SerachArticuloByCode;
				ArticuloSelect.SearchButtonClick += SearchArticuloClick;
				ArticuloSelect.SearchMatchingEntities += SearchMatchingArticulos;
				break;
			case 4:
				LblCodigoInterno = (TextBlock)target;
				break;
			case 5:
				LblProducto = (TextBlock)target;
				break;
			case 6:
				textBlkTalle = (TextBlock)target;
				break;
			case 7:
				LblTalle = (TextBlock)target;
				break;
			case 8:
				lblArticlunoNoEncontrado = (TextBlock)target;
				break;
			case 9:
				layDescripcion = (LayoutItem)target;
				break;
			case 10:
				textDescripcion = (TextBox)target;
				break;
			case 11:
				LayGrpPrecios = (LayoutGroup)target;
				break;
			case 12:
				GroupBoxGridCategorias = (System.Windows.Controls.GroupBox)target;
				break;
			case 13:
				VideoImage = (StackPanel)target;
				break;
			case 14:
				((Hyperlink)target).Click += VerLinkVideo_Click;
				break;
			case 15:
				ImgImagen = (Button)target;
				ImgImagen.Click += ImgImagen_Click;
				break;
			case 16:
				((Hyperlink)target).Click += FichaProducto_Click;
				break;
			case 17:
				((Hyperlink)target).Click += OtrasSucursales_Click;
				break;
			case 18:
				((Hyperlink)target).Click += VerCodigosBarras_Click;
				break;
			case 19:
				((Hyperlink)target).Click += ImprimirEtiquetas_Click;
				break;
			case 20:
				brdArticuloBloqueadoVenta = (Border)target;
				break;
			case 21:
				txtArticuloBloqueadoVenta = (TextBlock)target;
				break;
			case 22:
				LblPrecio = (TextBlock)target;
				break;
			case 23:
				LnkPrecio = (TextBlock)target;
				break;
			case 24:
				((Hyperlink)target).Click += Precios_Click;
				break;
			case 25:
				LblPrecios = (TextBlock)target;
				break;
			case 26:
				LblStockField = (TextBlock)target;
				break;
			case 27:
				LblStock = (TextBlock)target;
				break;
			case 28:
				LblSotckTeoField = (TextBlock)target;
				break;
			case 29:
				LnkStockTeorico = (TextBlock)target;
				break;
			case 30:
				((Hyperlink)target).Click += StockTeorico_Click;
				break;
			case 31:
				LblStockTeo = (TextBlock)target;
				break;
			case 32:
				PreciosPopup = (PopupNonTopmost)target;
				break;
			case 33:
				((Button)target).Click += ClosePreciosPopup;
				break;
			case 34:
				ListPrecios = (ItemsControl)target;
				break;
			case 35:
				StockTeoricoPopup = (PopupNonTopmost)target;
				break;
			case 36:
				((Button)target).Click += CloseStockTeoricoPopup;
				break;
			case 37:
				CodigosBarrasPopup = (PopupNonTopmost)target;
				break;
			case 38:
				((Button)target).Click += CloseCodigosBarrasPopup;
				break;
			case 39:
				lcCodigosBarras = (LayoutControl)target;
				break;
			case 40:
				((Button)target).Click += base.Close_Click;
				break;
			case 41:
				bShowSinStock = (BarCheckItem)target;
				bShowSinStock.CheckedChanged += bShowWithStock_CheckedChanged;
				break;
			case 42:
				ActionsBar = (BarContainerControl)target;
				break;
			case 43:
				ContentGrid = (Grid)target;
				break;
			case 44:
				GridData = (GridControl)target;
				GridData.CustomRowFilter += GridData_CustomRowFilter;
				break;
			case 45:
				ColPrecio = (GridColumn)target;
				break;
			case 46:
				ColStock = (GridColumn)target;
				break;
			case 47:
				((StackPanel)target).MouseDown += ProductoRelacionado_MouseDown;
				break;
			default:
				_contentLoaded = true;
				break;
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IStyleConnector.Connect(int connectionId, object target)
		{
			if (connectionId == 48)
			{
				((StackPanel)target).MouseDown += ProductoRelacionado_MouseDown;
			}
		}
	}
}
