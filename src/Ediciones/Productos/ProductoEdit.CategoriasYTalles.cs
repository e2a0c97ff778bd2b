/*
 * Builds and runs the category and SKU sections of the product edit form. LoadCategorias clears
 * the panel, then adds one row (label, lookup combo, add-value button) for each category of the
 * product's management unit that does not define SKUs, and links child combos to their parent
 * combos. LoadCurvaTalles fetches the SKU structures, builds the SKU grid columns once, and shows
 * the size column only for products that require sizes. Grid event handlers fill unbound cells
 * with values read from Actual.SKUs, write size-curve quantities back, and hide rows per the
 * session company. combosCategorias, estructurasForSKUs and _ColumnsCreated carry state between
 * these calls.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using IPoint.Common.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Ediciones.Productos {
  public partial class ProductoEdit : EntityEditForm<Producto>, INotifyPropertyChanged {
    public ProductoEmpresa ActualEmpresa { get; set; }

    public string UltimaCompraMoneda { get; set; }

    public decimal? UltimaCompraCosto { get; set; }

    public string UltimaCompraFecha { get; set; }

    public string UltimaCompraSerie { get; set; }

    public string UltimaCompraNumero { get; set; }

    public string UltimaCompraProveedor { get; set; }

    public List<Impuesto> ImpuestosLookup { get; set; }

    public List<Moneda> MonedasLookup { get; set; }

    public DataTable PreciosData { get; set; }

    #region Categorias

    /// <summary>
    /// CleanCategorias runs first, so calling this again rebuilds the panel instead of adding a
    /// second set of rows.
    /// </summary>
    private void LoadCategorias() {
      CleanCategorias();

      if (Actual.UnidadGestion == null)
        throw new ErrorDeProgramacionException("No se puede definir un producto sin Unidad de Gestión");

      var estructuras = CommonFacade.GetAllEstructurasDeUnidadGestion(new EntityID<UnidadGestion>(Actual.IDUnidadGestion),
        PrincipalBase.SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias)
        .Where(x => !x.DefineSKU)
        .ToList();

      // Rows are laid out in OrdenDespliegue order, not in the order the structures were returned.
      var categorias = estructuras.OrderBy(x => x.OrdenDespliegue).Select(x => x.Categoria).ToList<CategoriaProducto>();

      // Existing ValoresProducto entries are kept, so a reload reuses the values already held and
      // only falls back to the product's stored values when the list is null or empty.
      if (ValoresProducto == null || !ValoresProducto.Any())
        ValoresProducto = Actual.ValoresCategoria.ToList();

      foreach (var categoria in categorias) {
        var categoriaEstructura = estructuras.First(x => x.IDCategoria == categoria.ID);
        var stack = new StackPanel() { Orientation = Orientation.Horizontal };
        var cmb = new LookUpEditExtended {
          DisplayMember = "Valor",
          ItemsSource = categoriaEstructura.ValoresRealesHeredados,
          Tag = new ComboCategoriaTag { Categoria = categoria },
          MinWidth = 140,
          MaxWidth = 140,
          InvalidValueBehavior = DevExpress.Xpf.Editors.Validation.InvalidValueBehavior.AllowLeaveEditor
        };
        cmb.Columns.Add(new GridColumn {
          FieldName = "Codigo",
          Header = EntitiesFields.Property_Codigo
        });
        cmb.Columns.Add(new GridColumn {
          FieldName = "Valor",
          Header = EntitiesFields.Property_Valor
        });

        // The product's own value for the category wins; the structure's real default is used only
        // when the product has none.
        var valorProducto = ValoresProducto.Where(x => x.IDCategoria == categoria.IDCategoriaProducto).FirstOrDefault();
        if (valorProducto != null) {
          cmb.SelectedItem = valorProducto;
        } else {
          cmb.SelectedItem = categoriaEstructura.ValorDefectoReal;
        }

        // Only required categories get the validator, so an optional combo may be left empty.
        if (categoriaEstructura.Requerido)
          cmb.Validate += cmbCat_Validate;

        var lbl = new TextBlock() { Style = (Style)Application.Current.Resources["etiquetaCampo"], Width = 80 };
        lbl.Text = categoria.Nombre;
        lbl.ToolTip = lbl.Text;
        var btn = new Button();
        btn.Focusable = false;
        // The button shares the combo's tag, so the click handler can tell which category it
        // belongs to.
        btn.Tag = cmb.Tag;
        Image img = new Image();
        img.Source = EditCategoriaImage;
        btn.Content = img;
        btn.ToolTip = StringUtils.FormatString("Agregar un Valor a {0}", categoria.Nombre);
        btn.Click += bEditCategorias_Click;
        stack.Children.Add(lbl);
        stack.Children.Add(cmb);
        stack.Children.Add(btn);
        contentCategorias.Children.Add(stack);
        combosCategorias.Add(cmb);

        // The handler is attached after SelectedItem is set, so that assignment does not raise it;
        // the direct call with null arguments applies the initial selection once.
        cmb.SelectedIndexChanged += cmbCat_SelectedIndexChanged;
        cmbCat_SelectedIndexChanged(cmb, null);
      }
      // Parent links are made in a second pass because a parent combo may come later in display
      // order. A category whose parent is not shown gets no link.
      foreach (var cmb in combosCategorias) {
        var catPadre = ((ProductoEdit.ComboCategoriaTag)cmb.Tag).Categoria.CategoriaPadre;
        if (catPadre != null && categorias.Contains(catPadre)) {
          var cmbPadre = combosCategorias.Where(c => ((ProductoEdit.ComboCategoriaTag)c.Tag).Categoria.Equals(catPadre)).First();
          ((ProductoEdit.ComboCategoriaTag)cmbPadre.Tag).CombosCategoriasHijas.Add(cmb);
          cmbPadre.SelectedIndexChanged += cmbCategoriaPadre_SelectedIndexChanged;
        }
      }

    }

    /// <summary>
    /// Removing a handler that was never added does nothing, so every combo can safely lose all
    /// three handlers whether or not it was required or a parent.
    /// </summary>
    private void CleanCategorias() {
      foreach (var cmb in combosCategorias) {
        cmb.Validate -= cmbCat_Validate;
        cmb.SelectedIndexChanged -= cmbCategoriaPadre_SelectedIndexChanged;
        cmb.SelectedIndexChanged -= cmbCat_SelectedIndexChanged;
      }

      // Buttons are reached through the row StackPanels that LoadCategorias built.
      foreach (var child in contentCategorias.Children) {
        if (child is StackPanel) {
          foreach (var c in ((StackPanel)child).Children) {
            if (c is Button) {
              ((Button)c).Click -= bEditCategorias_Click;
            }
          }
        }
      }

      combosCategorias.Clear();
      contentCategorias.Children.Clear();
    }

    /// <summary>
    /// Depends on the row layout made by LoadCategorias: the combo's parent is a StackPanel whose
    /// first child is the label, whose text names the category in the error.
    /// </summary>
    private void cmbCat_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e) {
      try {
        if (e.Value == null) {
          var cmb = sender as LookUpEditExtended;
          var stack = (StackPanel)cmb.Parent;
          var lbl = (TextBlock)stack.Children[0];
          e.SetError(string.Format(Messages.ProductoEdit_EmptyCategoria, lbl.Text), DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
        }
      } catch (Exception ex) {
        ExceptionHandler.HandleException(ex, this);
      }
    }

    #endregion

    /// <summary>
    /// Returns the full entity with its Talles loaded, or null when nothing was selected.
    /// </summary>
    public object SearchTalleriaClick(WaitCursorHelper wait) {
      var selectedTalleria = SelectEntity<TalleriaProducto>(wait);
      if (selectedTalleria != null)
        return Facade.GetObjectByID<TalleriaProducto>(selectedTalleria.ID, _QueryHelper, true, x => x.Talles);
      else
        return null;
    }

    public object SearchTalleriaByCode(string code, WaitCursorHelper wait) {
      // Only the first entity matching the code is used; null means no match.
      var talleria = Facade.GetTalleriasByFilters(code, _QueryHelper).FirstOrDefault();
      if (talleria == null)
        return null;

      return Facade.GetObjectByID<TalleriaProducto>(talleria.ID, _QueryHelper, true, x => x.Talles);
    }

    /// <summary>
    /// The layout stays as it was when no extra fields are defined for Producto.
    /// </summary>
    private void AddDatoXFields() {
      var fields = GetDatoXFields("Producto");
      if (fields.Any()) {
        LayCtrlDatoX.Visibility = Visibility.Visible;
        foreach (var lc in fields)
          LayCtrlDatoX.Children.Add(lc);
      }
    }

    #region SKUs

    /// <summary>
    /// A missing size curve is created here so the quantity cells always have a curve to read and
    /// write.
    /// </summary>
    private void LoadCurvaTalles() {
      if (Actual.CurvaTalles == null)
        Actual.CurvaTalles = new CurvaTalles();

      estructurasForSKUs = CommonFacade.GetAllEstructurasUnidadGestionForSKU(new EntityID<UnidadGestion>(Actual.IDUnidadGestion),
        PrincipalBase.SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias);

      // Columns are built from the structures of the first call only; later calls refresh
      // estructurasForSKUs but keep the existing columns.
      if (!_ColumnsCreated) {
        CreateSKUGridColumns();
        _ColumnsCreated = true;
      }

      // Single throws unless exactly one column has the field name Talle, which
      // CreateSKUGridColumns adds.
      var talleGridColumn = gridSkus.Columns.Single<GridColumn>(x => x.FieldName == "Talle");
      talleGridColumn.Visible = talleGridColumn.ShowInColumnChooser = Actual.RequiereTalle;
    }

    /// <summary>
    /// Adds, in order: size, one read-only column per SKU structure category, the stock flag, one
    /// hidden column per product category value, and the internal code when a company is in
    /// session.
    /// </summary>
    private void CreateSKUGridColumns() {
      GridColumn col = null;

      col = new GridColumn();
      col.FieldName = "Talle";
      col.Header = EntitiesFields.Entity_Talle;
      col.MinWidth = 10;
      col.Width = 100;
      col.AllowEditing = DefaultBoolean.False;
      col.Visible = false;
      gridSkus.Columns.Add(col);
      col.Visible = true;

      foreach (var e in estructurasForSKUs) {
        col = new GridColumn();
        col.FieldName = e.Categoria.NombreWithoutSpaces;
        col.Header = e.Categoria.Nombre;
        col.MinWidth = 10;
        col.Width = 100;
        col.AllowEditing = DefaultBoolean.False;
        col.UnboundType = UnboundColumnType.String;
        col.Visible = false;
        gridSkus.Columns.Add(col);
        col.Visible = true;
      }

      col = new GridColumn();
      col.Header = ResourceHelper.GetPropertyDisplayName(typeof(SKU).Name, "ContabilizaStock");
      col.FieldName = "ContabilizaStock";
      col.AllowEditing = DefaultBoolean.False;
      col.Width = 120;
      col.MinWidth = 10;
      col.AutoFilterCondition = AutoFilterCondition.Equals;
      col.Visible = false;
      col.CellTemplate = this.FindResource("RedonlyCheckEditColumnCellTemplate") as DataTemplate;
      gridSkus.Columns.Add(col);
      col.Visible = true;

      var categorias = PrincipalBase.AllCategoriasProducto;

      // First throws if a product value's category is not in AllCategoriasProducto.
      foreach (var vc in Actual.ValoresCategoria) {
        var cat = categorias.Where(x => x.IDCategoriaProducto == vc.IDCategoria).First();
        col = new GridColumn();
        col.FieldName = cat.NombreWithoutSpaces;
        col.Header = cat.Nombre;
        col.Visible = false;
        col.MinWidth = 10;
        col.Width = 100;
        col.AllowEditing = DefaultBoolean.False;
        col.UnboundType = UnboundColumnType.String;
        gridSkus.Columns.Add(col);
      }

      // The internal code is per company, so the column exists only when the session has one.
      if (App.SessionManager.Empresa != null) {
        col = new GridColumn();
        col.FieldName = "CodigoInterno";
        col.Header = EntitiesFields.SKUEmpresa_CodigoInterno;
        col.MinWidth = 10;
        col.Width = 130;
        col.AllowEditing = DefaultBoolean.False;
        col.UnboundType = UnboundColumnType.String;
        gridSkus.Columns.Add(col);
      }

      GridControlHelper.ReloadTableViewEditableColumnsStyle(gridSkus);

      // Rows are shown in the sizes' own order, ascending.
      gridSkus.Columns["Talle.Orden"].SortOrder = ColumnSortOrder.Ascending;
    }

    /// <summary>
    /// With a company in session, a row stays visible if its SKU is new or has an entry for that
    /// company; otherwise the grid's default filtering applies.
    /// </summary>
    private void gridSkus_CustomRowFilter(object sender, RowFilterEventArgs e) {
      try {
        if (App.SessionManager.Empresa != null) {
          var sku = Actual.SKUs.ElementAt(e.ListSourceRowIndex);
          var skuEmpresa = sku.GetSKUEmpresa(App.SessionManager.Empresa.ID);
          e.Visible = sku.IsNewEntity() || skuEmpresa != null;
          e.Handled = !e.Visible;
        }
      } catch (Exception ex) {
        ExceptionHandler.HandleException(ex, this);
      }
    }

    private void GridControl_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e) {
      try {
        // Nothing is read or written while the form is saving.
        if (this.IsSaving) return;

        if (e.Column != null) {
          if (e.IsGetData) {
            // Assumes the grid row index matches the position in Actual.SKUs.
            var sku = Actual.SKUs.ElementAt(e.ListSourceRowIndex);

            if (e.Column.FieldName.Equals("CodigoInterno")) {
              var empresa = sku.GetSKUEmpresa(App.SessionManager.Empresa.ID);
              if (empresa != null && empresa.CodigoInterno != null)
                e.Value = empresa.CodigoInterno.CodigoBarras;
            } else if (e.Column.FieldName.Equals("Cantidad")) {
              // Without sizes every SKU counts as one unit. With sizes, a size lacking a curve
              // item gets one with quantity 0, so reading a cell can add an item to the curve.
              if (!this.Actual.RequiereTalle) {
                e.Value = 1;
              } else {
                if (sku.Producto.CurvaTalles != null) {
                  var ctItem = sku.Producto.CurvaTalles.Items.Where(x => x.IDTalle == sku.IDTalle).FirstOrDefault();
                  if (ctItem == null) {
                    ctItem = new CurvaTallesItem { Cantidad = 0, CurvaTalles = sku.Producto.CurvaTalles, Talle = sku.Talle };
                    sku.Producto.CurvaTalles.Items.Add(ctItem);
                  }
                  e.Value = ctItem.Cantidad;
                }
              }
            } else {
              // Any other column is matched to a category by NombreWithoutSpaces, the same name
              // used as the field name when the column was made.
              var categoria = PrincipalBase.AllCategoriasProducto.Where(x => x.NombreWithoutSpaces.Equals(e.Column.FieldName)).FirstOrDefault();
              if (categoria != null) {
                var valCat = sku.Valores.Where(x => x.IDCategoria == categoria.IDCategoriaProducto).FirstOrDefault();
                if (valCat != null)
                  e.Value = valCat.Valor;
              }
            }
          }
          // Only an existing curve item is updated; StartTracking is called before the change, and
          // RefreshData then redraws the grid. A non-int value makes the cast throw, which goes to
          // ExceptionHandler.
          if (e.IsSetData) {
            if (e.Column.FieldName == "Cantidad" && this.Actual.RequiereTalle) {
              var sku = Actual.SKUs[e.ListSourceRowIndex];
              if (sku.Producto.CurvaTalles != null) {
                var cp = sku.Producto.CurvaTalles.Items.Where(x => x.IDTalle == sku.IDTalle).FirstOrDefault();
                if (cp != null) {
                  cp.StartTracking();
                  cp.Cantidad = (int)e.Value;
                  gridSkus.RefreshData();
                }
              }
            }
          }
        }
      } catch (Exception ex) {
        ExceptionHandler.HandleException(ex, this);
      }
    }

    #endregion

  }

}
