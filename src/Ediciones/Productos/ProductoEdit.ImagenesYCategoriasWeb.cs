/*
 * Event handlers for the product editor's images, web categories, supplier lookup, code entry and
 * audit tab, all working on the edited product Actual. The image tab keeps two views in step:
 * Actual.Imagenes (ProductoImagen entities with NroImagen) and allImagenes (ImageProducto rows
 * with Orden), and layoutImages shows a subset of allImagenes chosen by the tileColores variant
 * selection. Before the shown list is switched, SetOrdenImagenes writes the visible order back
 * into both views. Image edits then call DXTabControl_SelectionChanged to rebuild the shown list.
 * The web category grid is a filtered copy of the CategoriasWeb DataTable, rebuilt whenever the
 * chosen interface changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Layout.Core;

using IPoint.Commons;
using IPoint.Common.BL;
using IPoint.Common.BL.Model;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Commons.Utils;
using IPoint.Commons.UI.Util;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Configuracion;
using IPoint.Entities;
using IPoint.Server.BL;
using Entities = IPoint.Entities;

using BeldeVik.Properties;

namespace BeldeVik.Ediciones.Productos
{
	/// <summary>
	/// Interaction logic for ProductoEdit.xaml
	/// </summary>
	public partial class ProductoEdit : EntityEditForm<Producto>
	{
		private void Save_Click(Object sender, RoutedEventArgs e)
		{
			// An existing product whose company settings are being made inactive cannot be saved
			// while any stock row has a non-zero quantity; the error message ends the save.
			if (!Actual.IsNewEntity() && ActualEmpresa != null && !ActualEmpresa.Activo)
			{
				bool hayStock = Facade.GetConsultaStockProducto(Actual.ID, true, null, null).Any(x => !x.AreAllZero());

				if (hayStock)
				{
					MessageHandler.ShowErrorMessage(ContainerWindow, Messages.CannotSetInactiveProductWithStock, new WaitCursorHelper(this));
					return;
				}
			}

			// The copy window for the next product is prepared before the base save runs.
			if (ChkNuevoAfterSave.IsChecked == true)
			{
				using (WaitCursorHelper waitCursor = new WaitCursorHelper(this))
				{
					CreateCopyProductoWindow(waitCursor);
				}
			}

			base.Save_Click(sender, e);
		}

		private void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
		{
			try
			{
				TableView view = (TableView) sender;
				// Marks the form modified so edits inside the grid are treated like other field
				// changes.
				GridControlHelper.SetModified(view.Grid, e, this);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private Object SearchProveedorClick(WaitCursorHelper wait)
		{
			// Returns null when the selection dialog yields nothing, so the caller gets no
			// supplier.
			EntitySelectionData<Proveedor> e = this.SelectEntity<Proveedor>(wait);
			if (e != null)
				return Facade.GetEmptyObjectByID<Entities.Proveedor>(e.ID, this._QueryHelper, true, new System.Linq.Expressions.Expression<Func<Proveedor, object>>[] { }); else return null;

		}

		private object SearchProveedorByCode(string code, WaitCursorHelper wait)
		{
			return Facade.GetEmptyObjectByCode<Entities.Proveedor>(code, this._QueryHelper, true, new System.Linq.Expressions.Expression<Func<Proveedor, object>>[] { });
		}

		private void VerPreciosButton_Click(Object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursorHelper waitCursor = WaitCursor())
				{
					// Navigation to the company prices tab is refused while the basic-data section
					// has validation errors.
					if (ValidationService.GetHasValidationError(DatosBasicosValidationContainer))
					{
						MessageHandler.ShowInformationMessage(ContainerWindow, Messages.Validation_HasHerrors2, waitCursor);
						return;
					}

					Tabs.SelectedItem = TabConfiguracionEmpresa;
					TabsConfEmpresa.SelectedItem = TabConfiguracionEmpresaPrecioArts;
				}

			}
			catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
		}

		private void VerCostosButton_Click(Object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursorHelper waitCursor = WaitCursor())
				{
					// Same guard as the prices button, leading to the cost sub-tab instead.
					if (ValidationService.GetHasValidationError(DatosBasicosValidationContainer))
					{
						MessageHandler.ShowInformationMessage(ContainerWindow, Messages.Validation_HasHerrors2, waitCursor);
						return;
					}

					Tabs.SelectedItem = TabConfiguracionEmpresa;
					TabsConfEmpresa.SelectedItem = TabConfiguracionEmpresaCosto;
				}

			}
			catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
		}

		private void AgregarImagen_Click(Object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursorHelper waitCursor = WaitCursor())
				{
					MtoImagenes mto = new MtoImagenes(App, true, CategoriaImagen.Productos, this._QueryHelper);
					if (mto.ShowPopup(ContainerWindow, waitCursor))
					{
						var cat = tileColores.SelectedItem as ValorCategoria;
						// New images go after the highest Orden in the selected variant, or among
						// images with no variant when nothing is selected; a missing Orden counts
						// as 0. With a highest Orden of 3, two selected images get NroImagen 4 and
						// 5.
						int nroImgMayor = allImagenes.Where(x => cat == null && x.CategoriaVariante == null || x.CategoriaVariante != null && x.CategoriaVariante.Equals(cat)).MaxIfAny(x => x.Orden ?? 0);

						foreach (ImagenSelectionData imgSelected in mto.SelectedItems)
						{
							Imagen imagen = Facade.GetEmptyObjectByID<Imagen>(imgSelected.ID, this._QueryHelper, true, new System.Linq.Expressions.Expression<Func<Imagen, object>>[] { });
							Actual.Imagenes.Add(new ProductoImagen
							{
								IDImagen = imagen.ID,
								NroImagen = ++nroImgMayor,
								Producto = Actual,
								Imagen = imagen,
								IDCategoriaVariante = cat?.ID,
								CategoriaVariante = cat
							});
						}
						RaiseActualChanged(waitCursor);
						this.SetModified(ImgImagen);
					}
				}
				// Rebuilds the shown image list so newly added images appear.
				this.DXTabControl_SelectionChanged(null, null);
			}
			catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
		}

		private void BtnZoom_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			int rowHandle = this.layoutImages.View.GetRowHandleByMouseEventArgs(e);
			// Clicks that do not land on an ImageProducto row are ignored.
			if (!(layoutImages.GetRow(rowHandle) is ImageProducto currentImage))
				return;

			long? idImgProducto = currentImage.IdImagen;

			if (!idImgProducto.HasValue)
				return;

			var imgProduc = Facade.GetEmptyObjectByID<Entities.Imagen>(idImgProducto.Value);
			// The viewer gets both the stored image bytes and its URL; Show opens it without
			// blocking the editor.
			var url = Facade.GetURLImage(new EntityID<Imagen>(IDsHelper.CeroIfNull(idImgProducto)));

			var viewer = new ImageViewer(imgProduc.Img, null, null, url);
			viewer.Show();
		}

		private void RemoveImage_Click(Object sender, RoutedEventArgs e)
		{
			try
			{
				ImageProducto imagenSelected = layoutImages.SelectedItem as ImageProducto;
				// Removing the main image also clears the product's main-image reference and ID.
				if (imagenSelected.esPrincipal)
				{
					Actual.IDImagenPrincipal = null;
					Actual.ImagenPrincipal = null;
				}
				ProductoImagen prodImagen = Actual.Imagenes.Where(x => x.IDImagen == imagenSelected.IdImagen).FirstOrDefault();
				// Entries that already exist in storage are recorded in ImagenesRemoved and
				// removed with delete; entries added in this session were never stored, so a plain
				// Remove is enough.
				if (prodImagen.ChangeTracker.State != ObjectState.Added)
				{
					ImagenesRemoved.Add(prodImagen);
					Actual.Imagenes.RemoveWithDelete(prodImagen);
				}
				else
					Actual.Imagenes.Remove(prodImagen);
				this.DXTabControl_SelectionChanged(null, null);
			}
			catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
		}

		private void MarcarPrincipal_Click(Object sender, RoutedEventArgs e)
		{
			try
			{
				ImageProducto imagenSelected = layoutImages.SelectedItem as ImageProducto;
				// Nothing changes when the chosen image is already the main one; otherwise both
				// the navigation and the ID are set so they stay consistent.
				if (Actual.IDImagenPrincipal != imagenSelected.IdImagen)
				{
					Actual.ImagenPrincipal = Actual.Imagenes.Where(x => x.IDImagen == imagenSelected.IdImagen).First().Imagen;
					Actual.IDImagenPrincipal = imagenSelected.IdImagen;
					this.DXTabControl_SelectionChanged(null, null);
				}
			}
			catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
		}

		private void tileColores_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Stores the order of the list currently on screen before it is replaced by another
			// variant's images.
			SetOrdenImagenes();

			ValorCategoria itemCatVariante = tileColores.SelectedItem as ValorCategoria;
			// With no variant selected, this label becomes " - ".
			this.ValorVariante = itemCatVariante?.Codigo + " - " + itemCatVariante?.Valor;
			this.RaisePropertyChanged(this, x => x.ValorVariante);

			// Only images tied to a variant are listed here, sorted by their current Orden.
			layoutImages.ItemsSource = allImagenes.Where(x => x.CategoriaVariante != null && x.CategoriaVariante.ID == itemCatVariante?.ID).OrderBy(x => x.Orden).ToList();
		}

		private void SetOrdenImagenes()
		{
			if (this.layoutImages.ItemsSource == null) return;
			// Walks the visible list in display order and renumbers images from 1, restarting the
			// counter whenever the variant changes. For variants A, A, B the numbers are 1, 2, 1.
			var imagenes = (this.layoutImages.ItemsSource as IList).Cast<ImageProducto>().ToList();
			ValorCategoria valorVariante = imagenes.Select(x => x.CategoriaVariante).FirstOrDefault();
			int i = 0;
			foreach (ImageProducto img in imagenes)
			{
				if (valorVariante.IdOrMenos1IfNull() != img.CategoriaVariante.IdOrMenos1IfNull())
				{
					valorVariante = img.CategoriaVariante;
					i = 0;
				}

				// Images whose NroImagen is 0 keep that value and do not use up a number.
				if (Actual.Imagenes.Where(x => x.IDImagen == img.IdImagen).First().NroImagen == 0) continue;
				i++;
				// Both the entity NroImagen and the row Orden get the same value, so the two image
				// views agree.
				Actual.Imagenes.Where(x => x.IDImagen == img.IdImagen).First().NroImagen = i;
				allImagenes.Where(x => x.IdImagen == img.IdImagen).First().Orden = i;
			}
		}

		private void VerTodasImagenes_Click(object sender, RoutedEventArgs e)
		{
			SetOrdenImagenes();
			this.tileColores.SelectedItem = null;
			// Shows every image, grouped by variant and ordered by Orden inside each group.
			this.layoutImages.ItemsSource = allImagenes.OrderBy(x => x.CategoriaVariante).ThenBy(x => x.Orden).ToList();
		}

		private void CmbInterfaz_EditValueChanged(object sender, EditValueChangedEventArgs e)
		{
			// Without a chosen interface name the whole CategoriasWeb table is shown; otherwise
			// only rows whose WEB column matches the name.
			if (this.Web == null || this.Web.Nombre.IsNullOrWhiteSpace())
				this.GridData.ItemsSource = CategoriasWeb;
			else
			{
				EnumerableRowCollection<DataRow> rows = DataTableExtensions.AsEnumerable(CategoriasWeb)
					.Where(row => DataRowExtensions.Field<string>(row, "WEB") == this.Web.Nombre);

				// CopyToDataTable throws on an empty sequence, so no matching rows leaves the grid
				// empty instead.
				if (rows.Any())
					this.GridData.ItemsSource = DataTableExtensions.CopyToDataTable(rows);
				else
					this.GridData.ItemsSource = null;
			}
			this.GridData.RefreshData();

			// Combos and column captions are reloaded after the grid source changes, then columns
			// are resized to fit.
			LoadComboBox();

			SetNombresCategoriasColumnas();
			(GridData.View as TableView).BestFitColumns();
		}

		private void BtnAgregarProductosCategoriasWeb_Click(object sender, RoutedEventArgs e)
		{
			Boolean habilitadoCanalWeb = false;

			// When Actual has unsaved changes, the stored product's web flag is read instead, so
			// the flag only counts once it has been saved.
			if (this.Actual.ChangeTracker.State == ObjectState.Unchanged)
				habilitadoCanalWeb = Actual.HabilitadoCanalesWeb;
			else
			{
				var prodEnBD = Facade.GetEmptyObjectByID<Producto>(this.Actual.ID);
				habilitadoCanalWeb = prodEnBD.HabilitadoCanalesWeb;
			}

			if (!habilitadoCanalWeb)
			{
				MessageHandler.ShowErrorMessage(this.ContainerWindow, "Producto no habilitado para canales web. Luego de habiltiarlo guarde el producto y vuelva a abrir esta pantalla.");
				return;
			}

			if (this.Web == null || this.Web?.Nombre == "")
				return;

			// Registers the product for the chosen web, then reloads the categories by internal
			// code and re-filters the grid through the interface-change handler.
			Facade.SaveCategoriasProductosWeb(this.Actual.ID.ToString(), this.Web.Nombre, true, this.Actual.Nombre, 0, 0, 0, "", "", "", "", "", "", "", "", "", "", "");
			CategoriasWeb = Facade.GetCategoriasProductosWeb(Actual.CodigoInterno, null);
			CmbInterfaz_EditValueChanged(null, null);
		}

		public class ComboCategoriaTag
		{
			public EstructuraUnidadGestion Estructura;
			public CategoriaProducto Categoria;
			public TextBlock TxtBlockPadre;
			public List<LookUpEditExtended> CombosCategoriasHijas = new List<LookUpEditExtended>();
		}

		private void VerCategoriasWebButton_Click(object sender, RoutedEventArgs e)
		{
			Tabs.SelectedItem = TabCategoriasWeb;
			DXTabControl_SelectionChanged(null, null);
		}

		private void VerLinkViceo_Click(object sender, RoutedEventArgs e)
		{
			// The video link is opened only when, after trimming, it is an absolute http or https
			// URL; anything else is silently ignored.
			if (!this.Actual.URLVideo.IsNullOrWhiteSpace()
				&& Uri.TryCreate(this.Actual.URLVideo.Trim(), UriKind.Absolute, out Uri videoUri)
				&& (videoUri.Scheme == Uri.UriSchemeHttp || videoUri.Scheme == Uri.UriSchemeHttps))
				Process.Start(videoUri.AbsoluteUri);
		}


		private void tabItemDatosAuditoria_Loaded(object sender, RoutedEventArgs e)
		{
			// A new product has no audit data, so the tab is disabled.
			if (Actual.IsNewEntity())
			{
				tabItemDatosAuditoria.IsEnabled = false;
				return;
			}
			UsuarioCreacion = Facade.GetObjectByID<Usuario>(Actual.UsrCreacion)?.NombreUsuario;
			// The modifier name stays null when the product has never been modified.
			UsuarioModificacion = Actual.UsrModificacion.HasValue ? Facade.GetObjectByID<Usuario>(Actual.UsrModificacion.Value)?.NombreUsuario : null;

			this.RaisePropertyChanged("UsuarioCreacion");
			this.RaisePropertyChanged("UsuarioModificacion");
		}


		private void LoadImagenesIfNull()
		{
			try
			{
				// Loading is skipped while the query helper is closing, and any load error is
				// discarded.
				if (!this._QueryHelper.isClosing)
					Facade.LoadPropertiesIfNull<IPoint.Entities.Producto>(Actual, this._QueryHelper, x => x.Imagenes, x => x.Imagenes[0].Imagen);
			}
			catch (Exception) { }
		}

		private bool IsImpuestoIVA(Entities.Impuesto x)
		{
			// Compares against the IVA tax configured for the session's company.
			return x.ID == App.SessionManager.Empresa.IDImpuestoIVA;
		}

		private void TxtCodigoEditable_EditValueChanged(object sender, EditValueChangedEventArgs e)
		{
			// For a new product in a unit with automatic codes, the internal code is the editable
			// prefix plus the generated suffix, e.g. "ABC" and "0012" give "ABC0012".
			if (Actual.UnidadGestion.CodigoProducoAutomatico && Actual.IsNewEntity())
			{
				Actual.CodigoInterno = TxtCodigoEditable.Text + TxtCodigoNoEditable.Text;
				TxtCodigoInterno.Text = TxtCodigoEditable.Text + TxtCodigoNoEditable.Text;
			}
			// The prefix becomes read-only once the product has SKUs.
			TxtCodigoEditable.IsReadOnly = Actual.TieneSKUs;
		}

		private void TxtCodigoEditable_LostFocus(object sender, RoutedEventArgs e)
		{
			// No new number is requested when the prefix equals ultimoCodBuscadoAutomatico.
			if (ultimoCodBuscadoAutomatico.Equals(TxtCodigoEditable.Text))
				return;

			using (WaitCursor())
			{
				TxtCodigoNoEditable.Text = Facade.GetNextNumeroProducto(TxtCodigoEditable.Text);
			}
		}

		private void CheckTemporadaANivelProdChanged(object sender, EditValueChangedEventArgs e)
		{
			// Unchecking clears the season at product level; checking takes the product's current
			// Temporada.
			if (!chkTemporadaNivelProd.IsChecked.Value) ActualTemporada = null;
			else ActualTemporada = Actual.Temporada;
			this.RaisePropertyChanged("ActualTemporada");
		}

		private void checkRecostearVentasChanged(object sender, EditValueChangedEventArgs e)
		{
			// The date field and its label show only when RecostearVentas is true; false or null
			// collapse both.
			DateFromRecostear.Visibility = RecostearVentas == true ? Visibility.Visible : Visibility.Collapsed;
			LabelDateFromRecostear.Visibility = RecostearVentas == true ? Visibility.Visible : Visibility.Collapsed;
		}
	}
}
