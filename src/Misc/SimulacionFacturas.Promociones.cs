/*
 * Simulates an invoice so that promotions can be tried against it. The constructor either builds a
 * blank Factura or takes the one passed in, makes sure it has a branch with its POS list, and
 * loads the rule property tree, the product categories and the product properties. Any failure
 * there is stored and shown when the window loads, and the window then closes. Each added line
 * gets a Properties dictionary of "Linea."-prefixed values for the rule engine, and the detail
 * panel can overwrite them. Analyzing runs EjecutarPromocionesComisiones, writes the returned
 * discounts onto the invoice and its lines, and recalculates totals.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using IPoint.CommisionsEngine;
using IPoint.Common.BL;
using IPoint.Common.BL.ParamObjects;
using IPoint.Commons;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.ParserReglas;
using IPoint.Server.BL;
using BeldeVik.Properties;
using IPoint.Promociones.Commons;
using IPoint.Commons.BL.Parser.Elements;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Lógica de interacción para SimulacionFacturas.xaml
    /// </summary>
    public partial class SimulacionFacturas : CasoUso
    {
        /// <summary>
        /// Casts the base facade directly. Any other facade type throws, and inside the constructor
        /// that exception ends up in CtrEx. A null base yields null, which the constructor rejects
        /// with ErrorDeProgramacionException.
        /// </summary>
        private ServerFacade Facade
        {
            get
            {
                return (ServerFacade)base.Facade;
            }
        }

        /// <summary>
        /// The invoice being simulated, either passed in or created blank. Since the window is its
        /// own DataContext, changes to it are announced with RaisePropertyChanged on this property.
        /// </summary>
        public Factura Invoice { get; set; }
        /// <summary>
        /// POS list of the invoice's branch, copied once in the constructor after the branch is
        /// resolved.
        /// </summary>
        public List<POS> POSs { get; set; }

        /// <summary>
        /// The single promotion under test. Only its own constructor sets it, and BtnAnalize_Click
        /// prefers it over GrupoPromociones when both are set.
        /// </summary>
        private Promocion Promocion;
        /// <summary>
        /// The promotion group under test. When it is non-null, AnalizePromo tells
        /// EjecutarPromocionesComisiones to run only the enabled members.
        /// </summary>
        private PromocionesGrupo GrupoPromociones;
        /// <summary>
        /// Business variables in effect on a date: the current time at construction, then the
        /// chosen document date after each DtFecha change. They are handed to the rule engine on
        /// every analysis.
        /// </summary>
        private List<VariableNegocio> VariablesNegocio;
        /// <summary>
        /// The enabled nodes of the rule property tree, flattened. Each Codigo becomes a key in
        /// every new line's Properties, and most also become a field in the detail panel.
        /// </summary>
        private System.Collections.Generic.List<ReglaPropiedad> PropiedadesArticulo;
        private System.Collections.Generic.List<CategoriaProducto> AllCategorias;
        private System.Collections.Generic.List<PropiedadProducto> AllPropiedadesProd;
        /// <summary>
        /// Exception caught during construction. It is held until Window_Loaded shows it and closes
        /// the window.
        /// </summary>
        private Exception CtrEx;
        /// <summary>
        /// True for unexpected failures. It is set to false only when the user declines to pick a
        /// branch, so that case shows its message without a stack trace.
        /// </summary>
        private bool ShowCtrExStacktrace;
        /// <summary>
        /// Customer selector captured on its first Loaded event; it is null until then.
        /// </summary>
        private ClienteSelctionEdit ClienteSel;

        /// <summary>
        /// Every setup step runs inside one try, so any failure, including a missing facade or a
        /// declined branch choice, is stored in CtrEx instead of escaping the constructor. A null
        /// factura yields a blank invoice dated now, with no internal series and number 0.
        /// </summary>
        public SimulacionFacturas(IIPointApp app, WaitCursorHelper wait, Factura factura)
            : base(app)
        {
            this.ShowCtrExStacktrace = true;

            try
            {
                base.IsModificationControlEnabled = false;

                if (this.Facade == null)
                    throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

                if (factura == null)
                {
                    this.Invoice = new Factura();
                    this.Invoice.FechaDocumento = DateTime.Now;
                    this.Invoice.SerieInterna = null;
                    this.Invoice.NumeroInterno = 0;
                }
                else
                {
                    this.Invoice = factura;
                }
                                
                // Only document types of the invoice kind are kept; the currency list is loaded
                // unfiltered.
                this.TiposDocumentos = this.Facade.GetAllEmptyObject<TipoDocumento>(base._QueryHelper).Where(x => x.Tipo == TipoDoc.Factura).ToList();
                this.Monedas = this.Facade.GetAllEmptyObject<Moneda>(base._QueryHelper);

                // Uses the current time; DtFecha_EditValueChanged replaces these variables when
                // the document date changes.
                this.VariablesNegocio = this.Facade.GetEffectiveVariablesNegocio(DateTime.Now, base._QueryHelper);

                // InitializeComponent has to run before the named controls are used, such as
                // GroupFacturaDt below.
                InitializeComponent();

                // An invoice that already has a branch keeps it. Otherwise the session branch is
                // used, or the user picks one when the session has none.
                if(this.Invoice.Sucursal == null)
                {
                    Sucursal sucursal = base.App.SessionManager.Sucursal;
                    if(sucursal == null)
                    {
                        // Loads the company's branches with their POSs and address, so the branch
                        // the user picks already carries the POS list read below.
                        TrackableCollection<Sucursal> sucursales = this.Facade.GetEmptyObjectByID<Empresa>(app.SessionManager.Empresa.ID, base._QueryHelper, true, x => x.Sucursales[0].POSs, x => x.Sucursales[0].Direccion).Sucursales;

                        MessageInputPopup fieldSelection = new MessageInputPopup("Selección de Sucursal");
                        fieldSelection.AddComboField("Sucursal", null, true, sucursales, "Nombre");
                        // When the dialog result is false, the constructor aborts with a plain
                        // message. ShowCtrExStacktrace is cleared first, so Window_Loaded shows
                        // only that message.
                        if (!fieldSelection.ShowWindowDialog(wait) == true)
                        {
                            this.ShowCtrExStacktrace = false;
                            throw new Exception("Debe Seleccionar una Sucursal.");
                        }
                        sucursal = fieldSelection.GetFieldValue("Sucursal") as Sucursal;
                    } else
                    {
                        // The session branch is reloaded by ID with POSs and Direccion included,
                        // so the POS list read below comes from this load.
                        sucursal = this.Facade.GetEmptyObjectByID<Sucursal>(sucursal.ID, base._QueryHelper, true, x => x.POSs, x => x.Direccion);
                    }

                    this.Invoice.Sucursal = sucursal;
                }

                // Invoice.Sucursal is non-null here: either it was already set or the block above
                // just assigned it.
                this.GroupFacturaDt.Header += " - Sucursal: " + this.Invoice.Sucursal.Nombre;
                this.POSs = this.Invoice.Sucursal.POSs.ToList();
                base.RaisePropertyChanged(this, x => x.POSs);

                // Categories come from the shared PrincipalBase list. The facade's rule property
                // tree is flattened by GetPropiedades into its enabled nodes.
                this.AllCategorias = PrincipalBase.AllCategoriasProducto;
                this.AllPropiedadesProd = this.Facade.GetAllEmptyObject<PropiedadProducto>(base._QueryHelper);
                this.PropiedadesArticulo = GetPropiedades(this.Facade.GetPromocionesPorpiedadesArticulo());

                // The DataContext is set last, once the invoice and every bound list are ready. If
                // an earlier step throws, it stays unset.
                base.DataContext = this;
            }
            catch (Exception ctrEx)
            {
                this.CtrEx = ctrEx;
            }
        }

        /// <summary>
        /// Chains to the main constructor first, so Promocion is set even when setup failed; in
        /// that case Window_Loaded still closes the window.
        /// </summary>
        public SimulacionFacturas(IIPointApp app, WaitCursorHelper wait, Promocion promocion, Factura factura) : this(app, wait, factura)
        {
            this.Promocion = promocion;
        }

        /// <summary>
        /// Chains to the main constructor first and then records the group; the Promocion field
        /// stays null, so the group is what gets analyzed.
        /// </summary>
        public SimulacionFacturas(IIPointApp app, WaitCursorHelper wait, PromocionesGrupo grupoPromociones, Factura factura) : this(app, wait, factura)
        {
            this.GrupoPromociones = grupoPromociones;
        }

        /// <summary>
        /// If construction failed, shows the stored message (plus the stack trace unless it was
        /// suppressed) and closes the window. Otherwise it puts focus on the seller field.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = base.WaitCursor())
                {
                    if (this.CtrEx != null)
                    {
                        string strMsg = this.CtrEx.Message;
                        if (this.ShowCtrExStacktrace)
                            strMsg += Environment.NewLine + this.CtrEx.StackTrace;
                        MessageHandler.ShowErrorMessage(base.ContainerWindow, strMsg, wait);
                        this.Close(wait);
                    }
                    else
                    {
                        TxtSeller.Focus();
                    }
                }
            }
            catch (Exception ctrEx)
            {
                ExceptionHandler.HandleException(ctrEx, this);
            }
        }

        /// <summary>
        /// Runs the promotion or group under test and shows all resulting messages in one
        /// information box, joined by newlines. With neither set, no rules run and only the totals
        /// are recalculated.
        /// </summary>
        private void BtnAnalize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = base.WaitCursor())
                {
                    System.Collections.Generic.List<string> messages = new System.Collections.Generic.List<string>();

                    // A lone promotion is wrapped in a one-member group, so both cases go through
                    // the same AnalizePromo path.
                    if (this.Promocion != null)
                        messages = this.AnalizePromo(new PromocionesGrupo() { PromocionesEnGrupo = { new PromocionEnGrupo() { Promocion = this.Promocion } } }, wait);
                    else if (this.GrupoPromociones != null)
                        // The members run together in their order, as at a sale: one that applies
                        // disables the later ones it names, and the discounts of all that apply are
                        // kept.
                        messages = this.AnalizePromo(this.GrupoPromociones, wait);

                    if (messages.Any())
                        MessageHandler.ShowInformationMessage(base.ContainerWindow, StringUtils.Flatten(messages, Environment.NewLine), wait);

                    // Totals are recalculated after every analysis so that the discounts written
                    // by AnalizePromo reach the bound totals.
                    this.RecalculateTotals();
                }
            }
            catch (Exception ctrEx)
            {
                ExceptionHandler.HandleException(ctrEx, this);
            }
        }

        /// <summary>
        /// Adds one unit of the chosen SKU as a new line and fills its Properties in three passes:
        /// rule property values read by reflection, category code and value pairs, and product
        /// property values. Its new GUID InvoiceArticleID is what AnalizePromo matches article
        /// discounts against. Cancelling the selection leaves the invoice unchanged.
        /// </summary>
        private void New_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = base.WaitCursor())
                {
                    SKUEmpresaSelection detSelection = SingletonEntitySelectionWindow<SKUEmpresa, SKUEmpresaSelection>.GetSingle(base.App, wait, false);

                    if (detSelection.ShowPopup(base.ContainerWindow, wait))
                    {
                        // Loads the selected SKU through the facade with the enabled quality and
                        // management-unit filters. The tax and the property lists read below come
                        // from this loaded SKU.
                        SKUEmpresa sku = this.Facade.GetSKUEmpersaForFacturacion(detSelection.SelectedItem.GetSelectionEntityID(), null, PrincipalBase.SKUFilterCalidadesHabilitadas, PrincipalBase.SKUFilterUnidadesGestionHabilitadas, false, base._QueryHelper);
                        System.Collections.Generic.List<FacturaLinea> invLines = this.Invoice.Lineas.ToList();

                        // The tax entity and its rate both come from the SKU's product; the
                        // quantity always starts at 1.
                        FacturaLinea newFacturaLinea = new FacturaLinea()
                        {
                            InvoiceArticleID = Guid.NewGuid().ToString(),
                            Cantidad = 1,
                            SKUEmpresa = sku,
                            Properties = new Dictionary<string, object>(),
                            ImpuestoIVA = sku.ProductoEmpresa.Impuesto,
                            Impuesto = (decimal)sku.ProductoEmpresa.Impuesto.Tasa,
                            Factura = this.Invoice,
                        };
                        
                        // Each rule code is resolved as a property path starting from the line.
                        // For example, Linea.SKUEmpresa.ProductoEmpresa.Impuesto becomes
                        // SKUEmpresa.ProductoEmpresa.Impuesto. The loop reads SKUEmpresa from the
                        // line, then ProductoEmpresa from it, and leaves Impuesto to be read after
                        // the loop.
                        foreach (ReglaPropiedad propItem in this.PropiedadesArticulo)
                        {
                            string propCodigo = propItem.Codigo.Replace("Linea.", "");
                            object obj = newFacturaLinea;

                            while (propCodigo.IndexOf(".") != -1)//Propiedades anidadas
                            {
                                string pName = propCodigo.Substring(0, propCodigo.IndexOf("."));
                                PropertyInfo objProp = obj.GetType().GetProperty(pName);
                                // If a segment names no property, or a link in the path is null,
                                // the walk stops with obj null and the stored value is null.
                                if (objProp == null)
                                {
                                    obj = null;
                                    break;
                                }

                                obj = objProp.GetValue(obj);
                                if (obj == null)
                                    break;

                                propCodigo = propCodigo.Substring(propCodigo.IndexOf(".") + 1);
                            }

                            object value = null;
                            if (obj != null)
                                value = obj.GetType().GetProperty(propCodigo).GetValue(obj);

                            // The key is the full code with its prefix. Dictionary.Add needs
                            // distinct keys, so a rule code equal to a category or product
                            // property key built below would throw.
                            newFacturaLinea.Properties.Add(propItem.Codigo, value);
                        }

                        // Each category yields two keys, NombreWithoutSpaces followed by _Codigo
                        // and by _Valor. Both are null when the SKU has no value for that
                        // category.
                        foreach (CategoriaProducto cat in this.AllCategorias)
                        {
                            ValorCategoria valorCat = sku.GetValorCategoria(cat);
                            newFacturaLinea.Properties.Add("Linea." + cat.NombreWithoutSpaces + "_Codigo", valorCat?.Codigo);
                            newFacturaLinea.Properties.Add("Linea." + cat.NombreWithoutSpaces + "_Valor", valorCat?.Valor);
                        }

                        foreach (PropiedadProducto prop in this.AllPropiedadesProd)
                        {
                            // A value on the SKU wins and the product's value is the fallback.
                            // With neither, the key is still added with null, so every product
                            // property gets an entry.
                            PropiedadProducto valorProp = sku.Propiedades.Where(x => x.IDPropiedadProducto == prop.ID).FirstOrDefault();
                            if (valorProp == null)
                                valorProp = sku.ProductoEmpresa.Propiedades.Where(x => x.IDPropiedadProducto == prop.ID).FirstOrDefault();

                            newFacturaLinea.Properties.Add("Linea." + prop.Nombre, valorProp != null ? valorProp.Valor : null);
                        }

                        // The grid is refreshed explicitly after the change notice; totals are not
                        // recalculated here.
                        this.Invoice.Lineas.Add(newFacturaLinea);
                        base.RaisePropertyChanged(this, x => x.Invoice);
                        this.GridItems.RefreshData();
                    }
                }
            }
            catch (Exception ctrEx)
            {
                ExceptionHandler.HandleException(ctrEx, this);
            }
        }

        private void Remove_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Removes the focused line; it does nothing when no row has focus.
                FacturaLinea factLineaSel = this.GridItems.GetFocusedRow() as FacturaLinea;
                if (factLineaSel == null)
                    return;

                this.Invoice.Lineas.Remove(factLineaSel);
                base.RaisePropertyChanged(this, x => x.Invoice);
                this.GridItems.RefreshData();
            }
            catch (Exception ctrEx)
            {
                ExceptionHandler.HandleException(ctrEx, this);
            }
        }

        private void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                // Totals are recomputed before the refresh so that the refreshed grid shows the
                // derived amounts for the edited cell.
                this.RecalculateTotals();
                this.GridItems.RefreshData();
            }
            catch (Exception ctrEx)
            {
                ExceptionHandler.HandleException(ctrEx, this);
            }
        }

        /// <summary>
        /// Builds the row detail panel in code: three collapsed, collapsible group boxes (line rule
        /// properties, categories, product properties), each split into two columns. Each field is
        /// a TextEdit bound to the row through ItemPropertyGetter, with its Properties key as the
        /// converter parameter and its definition in Tag. Edits flow back through the matching
        /// EditValueChanged handler. The finished LayoutControl becomes the child of the Border
        /// that raised the event.
        /// </summary>
        private void GridDetailContainer_Initialized(object sender, EventArgs e)
        {
            try
            {
                LayoutControl controlDet = new LayoutControl()
                {
                    ItemSpace = 0,
                    Orientation = Orientation.Vertical,
                    StretchContentHorizontally = true,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0)
                };

                LayoutGroup groupDetalle = new LayoutGroup()
                {
                    ItemSpace = 0,
                    Orientation = Orientation.Horizontal,
                    View = LayoutGroupView.GroupBox,
                    Header = Labels.SimulacionFacturas_Detail_PropiedadesLinea,
                    IsCollapsible = true,
                    IsCollapsed = true,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Margin = new Thickness(0)
                };

                LayoutGroup group1 = new LayoutGroup()
                {
                    ItemSpace = 0,
                    Orientation = Orientation.Vertical,
                    Margin = new Thickness(5, 0, 5, 0)
                };

                LayoutGroup group2 = new LayoutGroup()
                {
                    ItemSpace = 0,
                    Orientation = Orientation.Vertical,
                    Margin = new Thickness(5, 0, 5, 0)
                };

                controlDet.Children.Add(groupDetalle);
                groupDetalle.Children.Add(group1);
                groupDetalle.Children.Add(group2);

                // Rule codes that end in any of these suffixes get no field here; every other
                // enabled rule property does.
                var lstProps = this.PropiedadesArticulo.Where(prop => !prop.Codigo.EndsWith("CodigoSKU") && 
                                                                       !prop.Codigo.EndsWith("Descuento") && 
                                                                       !prop.Codigo.EndsWith("ImporteLinea") && 
                                                                       !prop.Codigo.EndsWith("Impuesto") && 
                                                                       !prop.Codigo.EndsWith("PrecioLineaImpuestoInc") && 
                                                                       !prop.Codigo.EndsWith("PrecioUnitario") && 
                                                                       !prop.Codigo.EndsWith("PrecioUnitarioImpuestoInc") && 
                                                                       !prop.Codigo.EndsWith("PrecioUnitarioLista") &&
                                                                       !prop.Codigo.EndsWith("PrecioUnitarioMasDescuentos"));

                // The first column takes the larger half. For example, 5 fields give Ceiling(2.5)
                // = 3: after the third field --mitad reaches 0, so fields 1 to 3 go left and 4 to
                // 5 go right.
                int mitad = (int)Math.Ceiling((decimal)lstProps.Count() / 2);

                LayoutGroup grupoActual = group1;
                foreach (ReglaPropiedad prop in lstProps)
                {
                    LayoutItem item = new LayoutItem()
                    {
                        Label = prop.Codigo.Replace("Linea.", ""),
                        Content = new TextEdit()
                        {
                            BorderBrush = Brushes.LightGray,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Tag = prop
                        }
                    };
                    (item.Content as TextEdit).SetBinding(TextEdit.EditValueProperty, new Binding(".") { Converter = new ItemPropertyGetter(), ConverterParameter = prop.Codigo });
                    (item.Content as TextEdit).EditValueChanged += SimulacionFacturas_PropArt_EditValueChanged;

                    (item.Content as TextEdit).PreviewKeyDown += SimulacionFacturas_PreviewKeyDown;
                    (item.Content as TextEdit).PreviewKeyUp += SimulacionFacturas_PreviewKeyUp;

                    grupoActual.Children.Add(item);

                    if (--mitad == 0)
                        grupoActual = group2;
                }

                LayoutGroup groupDetalle1 = new LayoutGroup()
                {
                    ItemSpace = 0,
                    Orientation = Orientation.Horizontal,
                    View = LayoutGroupView.GroupBox,
                    Header = Labels.SimulacionFacturas_Detail_Categorias,
                    IsCollapsible = true,
                    IsCollapsed = true,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                };

                LayoutGroup group11 = new LayoutGroup()
                {
                    ItemSpace = 0,
                    Orientation = Orientation.Vertical,
                    Margin = new Thickness(5, 0, 5, 0)
                };

                LayoutGroup group21 = new LayoutGroup()
                {
                    ItemSpace = 0,
                    Orientation = Orientation.Vertical,
                    Margin = new Thickness(5, 0, 5, 0)
                };

                controlDet.Children.Add(groupDetalle1);
                groupDetalle1.Children.Add(group11);
                groupDetalle1.Children.Add(group21);

                // Same column split for categories. Each field shows the _Valor key, while an edit
                // writes both keys of its category.
                mitad = (int)Math.Ceiling((decimal)this.AllCategorias.Count / 2);

                grupoActual = group11;
                foreach (CategoriaProducto prop in this.AllCategorias)
                {
                    LayoutItem item = new LayoutItem()
                    {
                        Label = prop.Codigo + ": " + prop.Nombre,
                        Content = new TextEdit()
                        {
                            BorderBrush = Brushes.LightGray,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Tag = prop
                        }
                    };
                    (item.Content as TextEdit).SetBinding(TextEdit.EditValueProperty, new Binding(".") { Converter = new ItemPropertyGetter(), ConverterParameter = "Linea." + prop.NombreWithoutSpaces + "_Valor" });
                    (item.Content as TextEdit).EditValueChanged += SimulacionFacturas_Cat_EditValueChanged;
                    (item.Content as TextEdit).PreviewKeyDown += SimulacionFacturas_PreviewKeyDown;
                    (item.Content as TextEdit).PreviewKeyUp += SimulacionFacturas_PreviewKeyUp;

                    grupoActual.Children.Add(item);

                    if (--mitad == 0)
                        grupoActual = group21;
                }

                LayoutGroup groupDetalle2 = new LayoutGroup()
                {
                    ItemSpace = 0,
                    Orientation = Orientation.Horizontal,
                    View = LayoutGroupView.GroupBox,
                    Header = Labels.SimulacionFacturas_Detail_PropiedadesProducto,
                    IsCollapsible = true,
                    IsCollapsed = true,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                };

                LayoutGroup group12 = new LayoutGroup()
                {
                    ItemSpace = 0,
                    Orientation = Orientation.Vertical,
                    Margin = new Thickness(5, 0, 5, 0)
                };

                LayoutGroup group22 = new LayoutGroup()
                {
                    ItemSpace = 0,
                    Orientation = Orientation.Vertical,
                    Margin = new Thickness(5, 0, 5, 0)
                };

                controlDet.Children.Add(groupDetalle2);
                groupDetalle2.Children.Add(group12);
                groupDetalle2.Children.Add(group22);

                // Product properties use their Nombre, with spaces kept, as the key after the
                // Linea. prefix, matching how New_ItemClick built it.
                mitad = (int)Math.Ceiling((decimal)this.AllPropiedadesProd.Count / 2);

                grupoActual = group12;
                foreach (PropiedadProducto prop in this.AllPropiedadesProd)
                {
                    LayoutItem item = new LayoutItem()
                    {
                        Label = prop.Nombre,
                        Content = new TextEdit()
                        {
                            BorderBrush = Brushes.LightGray,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Tag = prop
                        }
                    };

                    (item.Content as TextEdit).SetBinding(TextEdit.EditValueProperty, new Binding(".") { Converter = new ItemPropertyGetter(), ConverterParameter = "Linea." + prop.Nombre });
                    (item.Content as TextEdit).EditValueChanged += SimulacionFacturas_PropProd_EditValueChanged;
                    (item.Content as TextEdit).PreviewKeyDown += SimulacionFacturas_PreviewKeyDown;
                    (item.Content as TextEdit).PreviewKeyUp += SimulacionFacturas_PreviewKeyUp;

                    grupoActual.Children.Add(item);

                    if (--mitad == 0)
                        grupoActual = group22;
                }

                (sender as System.Windows.Controls.Border).Child = controlDet;
            }
            catch (Exception ctrEx)
            {
                ExceptionHandler.HandleException(ctrEx, this);
            }
        }

        /// <summary>
        /// Swallows the Tab release and clears keyboard focus from whatever element holds it.
        /// </summary>
        private void SimulacionFacturas_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                e.Handled = true;
                System.Windows.Input.Keyboard.ClearFocus();
            }
        }

        /// <summary>
        /// Tab is handled here and focus is moved by hand. Only an exact Shift modifier moves back;
        /// any other combination moves forward.
        /// </summary>
        private void SimulacionFacturas_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                e.Handled = true;
                if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                    (sender as TextEdit).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                else
                    (sender as TextEdit).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Writes the edited value under the rule code, into the line that the field's RowData
        /// context belongs to. The indexer adds the key if it is missing.
        /// </summary>
        private void SimulacionFacturas_PropArt_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            try
            {
                TextEdit txt = sender as TextEdit;
                ReglaPropiedad reglaProp = txt.Tag as ReglaPropiedad;
                FacturaLinea linea = (txt.DataContext as RowData).Row as FacturaLinea;
                linea.Properties[reglaProp.Codigo] = e.NewValue;
            }
            catch (Exception ctrEx)
            {
                ExceptionHandler.HandleException(ctrEx, this);
            }
        }

        /// <summary>
        /// The edited text becomes both the category code and its value, so the rules see the same
        /// value under both keys.
        /// </summary>
        private void SimulacionFacturas_Cat_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            try
            {
                TextEdit txt = sender as TextEdit;
                CategoriaProducto catProd = txt.Tag as CategoriaProducto;
                FacturaLinea linea = (txt.DataContext as RowData).Row as FacturaLinea;

                linea.Properties["Linea." + catProd.NombreWithoutSpaces + "_Codigo"] = e.NewValue;
                linea.Properties["Linea." + catProd.NombreWithoutSpaces + "_Valor"] = e.NewValue;
            }
            catch (Exception ctrEx)
            {
                ExceptionHandler.HandleException(ctrEx, this);
            }
        }

        /// <summary>
        /// Stores the edited text under the product property's key on the row's line.
        /// </summary>
        private void SimulacionFacturas_PropProd_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            try
            {
                TextEdit txt = sender as TextEdit;
                PropiedadProducto prop = txt.Tag as PropiedadProducto;
                FacturaLinea linea = (txt.DataContext as RowData).Row as FacturaLinea;

                linea.Properties["Linea." + prop.Nombre] = e.NewValue;
            }
            catch (Exception ctrEx)
            {
                ExceptionHandler.HandleException(ctrEx, this);
            }
        }

        /// <summary>
        /// One-way lookup into a grid row's Properties. It returns null when the bound value is not
        /// RowData, when its row is not a FacturaLinea, or when the key is absent; a null parameter
        /// is looked up as the empty key.
        /// </summary>
        private class ItemPropertyGetter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                RowData rowData = value as RowData;
                if (rowData == null)
                    return null;

                FacturaLinea row = rowData.Row as FacturaLinea;
                if (row == null)
                    return null;

                if (row.Properties.ContainsKey(parameter?.ToString() ?? ""))
                    return row.Properties[parameter?.ToString() ?? ""];
                else
                    return null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returns the picked user reloaded by ID with its Empleado, or null when the selection is
        /// cancelled.
        /// </summary>
        private object Usuario_SearchButtonClick(WaitCursorHelper wait)
        {
            EntitySelectionData<Usuario> entityData = base.SelectEntity<Usuario>(wait);
            if (entityData == null)
                return null;
            else
                return this.Facade.GetObjectByID<Usuario>(entityData.ID, base._QueryHelper, true, x => x.Empleado);
        }

        /// <summary>
        /// Passes the typed code as the second filter argument and takes the first match; if there
        /// is none, it returns null.
        /// </summary>
        private object Usuario_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            var entityData = this.Facade.GetUsuariosByFilters(null, code, null, null, true, base._QueryHelper).FirstOrDefault();
            if (entityData == null)
                return null;
            else
                return this.Facade.GetObjectByID<Usuario>(entityData.ID, base._QueryHelper, true, x => x.Empleado);
        }

        /// <summary>
        /// Returns the chosen price list reloaded by ID, or null when the selection is cancelled.
        /// </summary>
        private object ListaPrecio_SearchButtonClick(WaitCursorHelper wait)
        {
            EntitySelectionData<ListaPrecio> entityData = base.SelectEntity<ListaPrecio>(wait);
            if (entityData == null)
                return null;
            else
                return this.Facade.GetObjectByID<ListaPrecio>(entityData.ID, base._QueryHelper);
        }

        /// <summary>
        /// Treats the typed text as the price list's name.
        /// </summary>
        private object ListaPrecio_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            return this.Facade.GetListaPrecioByNombre(code, base._QueryHelper);
        }

        /// <summary>
        /// Configures the customer selector only on its first Loaded event, limited to retail and
        /// wholesale customers. It is initialised again every time this window raises Opened.
        /// </summary>
        private void ClienteSel_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ClienteSel != null)
                    return;

                this.ClienteSel = sender as ClienteSelctionEdit;
                this.ClienteSel.ClientesMostrados = new TipoCliente[] { TipoCliente.Retail, TipoCliente.Mayorista };
                this.ClienteSel.Init(this, null, null, null);

                base.Opened += (a, b) =>
                {
                    this.ClienteSel.Init(this, null, null, null);
                };

            }
            catch (Exception ctrEx)
            {
                ExceptionHandler.HandleException(ctrEx, this);
            }
        }

        /// <summary>
        /// A chosen customer is reloaded as ClienteRetail with its addresses; clearing the selector
        /// sets the invoice's customer to null.
        /// </summary>
        private void ClienteSelctionEdit_ClienteChanged()
        {
            try
            {
                Cliente cliente = this.ClienteSel.Cliente;
                if(cliente != null)
                    cliente = this.Facade.GetEmptyObjectByID<ClienteRetail>(this.ClienteSel.Cliente.ID, base._QueryHelper, true, x => x.Direcciones);
                this.Invoice.Cliente = cliente;
                base.RaisePropertyChanged(this, x => x.Invoice);
            }
            catch (Exception ctrEx)
            {
                ExceptionHandler.HandleException(ctrEx, this);
            }
        }

        /// <summary>
        /// Every change in the discount editor recalculates the totals at once.
        /// </summary>
        private void Descuento_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            try
            {
                this.RecalculateTotals();
            }
            catch (Exception ctrEx)
            {
                ExceptionHandler.HandleException(ctrEx, this);
            }
        }

        /// <summary>
        /// Runs the group's promotions against the invoice and overwrites the promotion discounts
        /// with their result. Returns the screen messages they produced.
        /// </summary>
        private System.Collections.Generic.List<string> AnalizePromo(PromocionesGrupo grupoPromocion, WaitCursorHelper wait)
        {
            System.Collections.Generic.List<string> messages = new System.Collections.Generic.List<string>();

            if(grupoPromocion != null)
            {
                // The discounts of an earlier run are reset before the rules run, so the totals
                // the rules read, and the result, reflect only these promotions.
                this.Invoice.DescuentoPromoReglas = 0;
                this.Invoice.Lineas.ToList().ForEach(x => x.DescuentoPromoReglas = 0);
                // usePromoHabilitada is true only when a whole group is under test, so a single
                // promotion runs even if it is disabled.
                System.Collections.Generic.List<PromoAction> actions = EjecutarPromocionesComisiones(this.Facade, this.Invoice, grupoPromocion, this.GrupoPromociones != null, this.AllCategorias, this.VariablesNegocio, TipoPromocionComision.Promociones);

                decimal promoDiscount = 0;


                // Actions are applied in list order, and they assign rather than add, so a later
                // action replaces an earlier discount on the same target. For example, two article
                // actions of 10 and 5 on one line leave 5. Actions of any other kind only
                // contribute their message.
                if (actions != null)
                {
                    foreach (PromoAction action in actions)
                    {
                        switch (action.Action)
                        {
                            case PromoActionsEnum.RebajaArticulo:
                                // First needs a line whose InvoiceArticleID matches the action;
                                // those GUIDs are assigned in New_ItemClick.
                                FacturaLinea fLinea = this.Invoice.Lineas.Where(x => x.InvoiceArticleID == action.InvoiceArticleID).First();
                                fLinea.DescuentoPromoReglas = (double)action.Discount;
                                break;
                            case PromoActionsEnum.RebajaTotalFactura:
                                this.Invoice.DescuentoPromoReglas = (double)action.Discount;
                                promoDiscount = action.Discount;
                                break;
                        }

                        // Messages are collected in action order for BtnAnalize_Click to show.
                        if (action.ShowMessage)
                        {
                            messages.Add(action.Message);
                        }
                    }
                }
            }

            return messages;
        }

        /// <summary>
        /// Static entry point to the rule engine for both promotions and commissions. It builds one
        /// field container from the invoice and the business variables, fills in missing category
        /// properties on every line, registers DateFunctions, and then branches on tipo. Any other
        /// tipo, and a commission run with no result, returns an empty list.
        /// </summary>
        public static System.Collections.Generic.List<PromoAction> EjecutarPromocionesComisiones(ServerFacade facade, Factura invoice, PromocionesGrupo grupoPromociones, bool usePromoHabilitada, List<CategoriaProducto> allCategorias, List<VariableNegocio> variablesNegocio, TipoPromocionComision tipo)
        {
            ContenedorObjetos fields = ProcesadorReglas.getInstance().CreateContenedorObjetos(invoice, variablesNegocio);
            foreach (FacturaLinea fLinea in invoice.Lineas)
            {
                foreach (CategoriaProducto catPord in allCategorias)
                {
                    // Category values are set on every line before the rules are evaluated, unless
                    // the line already holds them, as after an edit in the detail panel.
                    if (!fLinea.Properties.ContainsKey("Linea." + catPord.NombreWithoutSpaces + "_Valor"))
                        fLinea.SetValorCategoriaPropertiesForRules(catPord);
                }
            }
            fields.setProperty("DateFunctions", new DateFunctions());
            if (tipo == TipoPromocionComision.Comisiones)
            {
                // The seller's employee type is the default. The branch position lookup overrides
                // it with Item1's type when present, otherwise with Item2's.
                var puestos = facade.GetPuestoEmpleadoPorDefectoOExcepcionEnSucursal(invoice.Vendedor.Empleado.GetEntityID(), invoice.Sucursal);
                TipoEmpleado empleadoAplicaComision = invoice.Vendedor.Empleado.TipoEmpleado;
                if (puestos.Item1 != null)
                    empleadoAplicaComision = puestos.Item1.TipoEmpleado;
                else if (puestos.Item2 != null)
                    empleadoAplicaComision = puestos.Item2.TipoEmpleado;

                // A commission becomes a single Comision action carrying the applied amount,
                // tagged with the group member it came from.
                PromocionAplicada comision = facade.GenerateComisionVendedor(invoice, empleadoAplicaComision.GetEntityID(), grupoPromociones, variablesNegocio);
                if (comision != null)
                {
                    return new System.Collections.Generic.List<PromoAction>
                    {
                        new PromoAction(PromoActionsEnum.Comision, (decimal)comision.DescuentoAplicado) { Tag = comision.PromocionEnGrupoAux }
                    };
                }
            }
            else if (tipo == TipoPromocionComision.Promociones)
            {
                System.Collections.Generic.List<PromoAction> actions = new System.Collections.Generic.List<PromoAction>();

                if (grupoPromociones != null)
                {
                    System.Collections.Generic.List<long> promoDeshab = new System.Collections.Generic.List<long>();
                    // With usePromoHabilitada only enabled members run. Members run in ascending
                    // Orden and all read the same field container.
                    foreach (PromocionEnGrupo promo in grupoPromociones.PromocionesEnGrupo.Where(x => !usePromoHabilitada || x.Promocion.Habilitada).OrderBy(x => x.Orden))
                    {
                        // A member that an earlier, applied member disabled is skipped. For
                        // example, if A (Orden 1) lists B (Orden 2) and returns actions, B never
                        // runs; if A returns an empty list, B runs. Members that already ran are
                        // never affected.
                        if (promoDeshab.Contains(promo.IDPromocion))
                            continue;

                        System.Collections.Generic.List<PromoAction> aplicables = ProcesadorReglas.getInstance().ExcecutePromo(promo.Promocion, invoice, fields);
                        // A null result skips the member without disabling anything.
                        if (aplicables == null)
                            continue;

                        if (aplicables.Any() && promo.PromocionesDeshabilita != null)
                            promoDeshab.AddRange(promo.PromocionesDeshabilita.Select(x => x.IDPromocion));

                        // Each action is stamped with its promotion's ID, and actions that show a
                        // message get the promotion's screen message.
                        aplicables.ForEach(x =>
                        {
                            x.PromoID = promo.IDPromocion;
                            if (x.ShowMessage)
                                x.Message = promo.Promocion.MensajePantalla;
                        });

                        actions.AddRange(aplicables);
                    }
                }
                return actions;
            }

            return new System.Collections.Generic.List<PromoAction>();
        }

        /// <summary>
        /// Flattens the tree depth-first, parent before children, keeping only enabled nodes; the
        /// children of a disabled node are still visited. For example, a disabled root with enabled
        /// children A and B gives [A, B].
        /// </summary>
        private List<ReglaPropiedad> GetPropiedades(ReglaPropiedad prop)
        {
            var lstRet = new List<ReglaPropiedad>();

            if (prop.IsEnabled)
                lstRet.Add(prop);

            foreach (ReglaPropiedad child in prop.Hijos)
                lstRet.AddRange(this.GetPropiedades(child));

            return lstRet;
        }

        /// <summary>
        /// Replaces the business variables with those in effect on the new document date, so the
        /// next analysis uses them. It expects the editor to supply a DateTime.
        /// </summary>
        private void DtFecha_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            this.VariablesNegocio = this.Facade.GetEffectiveVariablesNegocio((DateTime)e.NewValue, base._QueryHelper);
        }
    }
}
