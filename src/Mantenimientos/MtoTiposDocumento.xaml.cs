/*
 * Maintenance window for TipoDocumento records, built on a base maintenance class that supplies
 * Actual, State, MtoControl and the save flow. Initialize loads the lookup lists into the view's
 * CollectionViewSource resources, and Controls_Loaded captures each editor as it loads, matched by
 * its Tag. ActualChanged copies the entity's integer counters into decimal bindable properties and
 * filters the cash-movement list, while DoSave copies them back and checks them before the base
 * save runs. UpdateControls and EnableControl apply the per-type rules, showing, hiding, locking
 * and clearing fields. The change handlers rerun those rules whenever a type, return or
 * cancellation flag changes.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using IPoint.Commons.Properties;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Configuracion;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using IPoint.Commons.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.LayoutControl;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Lógica de interacción para MtoTiposDocumento.xaml
    /// </summary>
    public partial class MtoTiposDocumento : INotifyPropertyChanged
    {

        /// <summary>
        /// Set by Controls_Loaded, and passed to SetModified after an image is picked so the change
        /// counts as an edit.
        /// </summary>
        public Image ImgImagen;
        /// <summary>
        /// These control fields stay null until the Loaded event of the element with the matching
        /// Tag fires. UpdateControls dereferences the layout items directly, so it expects
        /// Controls_Loaded to have run for them first.
        /// </summary>
        LookUpEditExtended CmbTipoMovimientoStockSalida;
        LookUpEditExtended CmbTipoMovimientoStockEntrada;
        LookUpEditExtended CmbTipoMovCaja, CmbTipoContraDoc, CmbTipoDocGenVale;
        CheckEdit ChkContado, ChkMueveStock, ChkAdmiteCancelacion, ChkCalculaImpuestos, ChkGeneraAsiento, ChkInterno;
        CheckEdit ChkVentas, ChkReqFactura, ChkEsDevolucion, ChkManual, ChkMueveCaja;
        TextEdit TxtCodigo, TxtNombre, TxtPrefijo, TxtTextotVias;
        ComboBoxEditEnum CmbTipo;
        EntitySelectionEdit BtnReportLayout;
        DevExpress.Xpf.Core.RadioButtonList RblTipoImpresion;
        LayoutGroup GrpConfigStockCaja, GrpConfigGeneral;
        LayoutItem SPDiasVenc, LayoutItemImprimible, LayoutItemReporte, MovStockEntrada, MovStockSalida, MovCaja;
        LayoutItem ItemChkReqFactura, ItemChkEsDevolucion, ItemChkManual, ItemTipoDocGenVale, ItemTipoContraDoc, ItemAdmCancelacion;
        /// <summary>
        /// The as-cast yields null when the base facade is not a ServerFacade.
        /// </summary>
        public new ServerFacade Facade { get { return base.Facade as ServerFacade; } }
        /// <summary>
        /// The cash-movement types offered to the user, a sign-filtered subset of
        /// AllTiposMovCajaLookup that UpdateTipoMovimientoCajaSource replaces and announces.
        /// </summary>
        public List<TipoMovimientoCaja> TiposMovCajaLookup { get; set; }
        ///<summary>Cantidad de vías a imprimir</summary>
        public decimal CantVias { get; set; }
        ///<summary>Cantidad de líneas del formulario</summary>
        public decimal CantLineasFormulario { get; set; }
        ///<summary>Días de vencimiento</summary>
        public decimal DiasVencimiento { get; set; }
        ///<summary>Indica si mueve caja</summary>
        public Boolean MueveCaja { get; set; }

        /// <summary>
        /// The full cash-movement type list, loaded once per Initialize and used as the source for
        /// every later filter.
        /// </summary>
        List<TipoMovimientoCaja> AllTiposMovCajaLookup;
        
        public MtoTiposDocumento(IIPointApp app) : base(app) { }

        protected override System.Collections.Generic.List<TipoDocumento> NewItemList()
        {
            // Loads every TipoDocumento for the list, passing the ImagenMenu selector along with
            // the query.
            return Facade.GetAllObject<TipoDocumento>(_QueryHelper, true, x=>x.ImagenMenu);
        }

        protected override void SaveEntity(TipoDocumento e, WaitCursorHelper wait)
        {
            // A type that does not admit cancellation must not keep a counter-document, so it is
            // cleared before saving. This reads Actual, not the parameter e.
            if (!Actual.AdmiteCancelacion)
                Actual.TipoDocContraDoc = null;
            Facade.SaveTipoDocumento(e);
            // Refreshes the list and then reruns Initialize, so the lookups built from the
            // document types include the record just saved.
            RefreshSource(wait);
            Initialize();
        }

        /// <summary>Inicializa el Mto</summary>
        protected override InitParams Initialize()
        {
            // Copies the facade result into a new list, and the bindable property starts as that
            // same unfiltered list.
            AllTiposMovCajaLookup = new List<TipoMovimientoCaja>(Facade.GetAllObject<TipoMovimientoCaja>(_QueryHelper, true));
            TiposMovCajaLookup = AllTiposMovCajaLookup;

            // Runs after the cash-movement list is set, so the initial binding already has data.
            InitializeComponent();

            // The stock movement types are split by Signo into two resources, negative ones into
            // one and positive ones into the other.
            var listTms = Facade.GetAllObject<TipoMovimientoStock>(_QueryHelper, true);
            (MtoControl.Resources["tipoMovStockNegativoLookup"] as CollectionViewSource).Source = listTms.Where(x=>x.Signo==Signo.Negativo);
            (MtoControl.Resources["tipoMovStockPositivoLookup"] as CollectionViewSource).Source = listTms.Where(x => x.Signo == Signo.Positivo);

            // One document-type list feeds both the counter-document lookup and, filtered to Vale,
            // the vale-generation lookup.
            var listTsc = Facade.GetAllEmptyObject<TipoDocumento>(_QueryHelper, true);
            (MtoControl.Resources["tipoDocLookup"] as CollectionViewSource).Source = listTsc;

            (MtoControl.Resources["tipoDocValeLookup"] as CollectionViewSource).Source = listTsc.Where(x => x.Tipo == TipoDoc.Vale);

            (MtoControl.Resources["tipoValues"] as CollectionViewSource).Source = TipoDocLabelConverter.Values;

            // The base class is handed MtoControl as its basic control.
            return new InitParams() { ControlBasico = MtoControl };

        }

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // The decimal properties are cast to int, which truncates, so 2.7 copies is stored as
            // 2.
            Actual.CantViasImprimir = (int)CantVias;
            Actual.CantLineasFormulario = (int)CantLineasFormulario;
            Actual.DiasVencimiento = (int)DiasVencimiento;
            // Normalizes a null TextoVias to "" so the Split below cannot fail.
            if (Actual.TextoVias == null) Actual.TextoVias = "";
            // When a copy count is given, TextoVias must hold exactly that many ';'-separated
            // labels. For example, 3 with "A;B;C" passes, while 3 with "A;B" fails. Because ""
            // splits into one element, an empty text passes only with a count of 0 or 1.
            if (Actual.CantViasImprimir != 0 && Actual.CantViasImprimir != Actual.TextoVias.Split(';').Length)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.MtoTiposDocumento_TextoViasNoCorrespondeACantVias, wait);
                // Returning false stops the save before the base implementation runs.
                return false;
            }
            return base.DoSave(closing, wait);
        }

        public override void ActualChanged()
        {
            base.ActualChanged();
            // With no current record, the bindable properties keep their previous values.
            if(Actual==null) return;
            CantVias = Actual.CantViasImprimir;
            CantLineasFormulario = Actual.CantLineasFormulario;
            DiasVencimiento = Actual.DiasVencimiento;
            // MueveCaja is not stored on the entity. It is derived from whether a cash-movement
            // type is set.
            MueveCaja = Actual.TipoMovimientoCaja != null;
            // The properties are plain auto-properties, so each change must be raised by hand for
            // bindings to refresh.
            RaisePropertyChanged(this, x => x.MueveCaja);
            RaisePropertyChanged(this, x => x.CantVias);
            RaisePropertyChanged(this, x => x.CantLineasFormulario);
            RaisePropertyChanged(this, x => x.DiasVencimiento);
            // The cash-movement list depends on EsDevolucion, so it is refiltered for every newly
            // selected record.
            UpdateTipoMovimientoCajaSource();
        }


        /// <summary>
        /// Computes an extra allow-flag h and combines it with the requested state using b
        /// &amp;&amp; h. These rules can therefore only disable a control the base would enable,
        /// never enable one it disables. With no current record, b passes through unchanged.
        /// </summary>
        public override void EnableControl(Control c, bool b)
        {
            if (Actual != null)
            {
                bool h = true;
                // ChkInterno is never editable while a record is selected.
                if (c == ChkInterno)  {h = false; }
                else if(Actual.InternoSistema)
                {
                    //Solo puede editar
                    bool movStock = c == ChkMueveStock || c == CmbTipoMovimientoStockSalida || c == CmbTipoMovimientoStockEntrada || c == ChkMueveCaja;
                    // Types marked InternoSistema lock their type, code, stock and cash settings
                    // and the generic behaviour flags. Any control not listed stays governed only
                    // by b.
                    bool generico = c == ChkAdmiteCancelacion || c == ChkCalculaImpuestos || c == ChkGeneraAsiento || c == ChkVentas || c == ChkContado || c == CmbTipoMovCaja || c == ChkReqFactura || c == ChkEsDevolucion || c == ChkManual || c == CmbTipoContraDoc || c == CmbTipoDocGenVale;
                    h = c != CmbTipo && c != TxtCodigo && !movStock && !generico;
                }
                else
                {
                    // Holds whether the type is Interno. ChkVentas is disabled for that type.
                    bool imprimible = Actual.Tipo == TipoDoc.Interno;

                    // Only the first matching control in this chain is restricted. For example,
                    // ChkContado is enabled only for Factura, and the stock exit combo only while
                    // MueveStock is set.
                    if (c == ChkVentas) h = !imprimible;
                    else if (c == ChkContado) h = Actual.Tipo == TipoDoc.Factura;
                    else if (c == ChkMueveStock) h = !(Actual.Tipo == TipoDoc.Interno);
                    else if (c == CmbTipoMovCaja) h = !(Actual.Tipo == TipoDoc.Interno);
                        else if (c == CmbTipoMovimientoStockSalida) h = Actual.MueveStock;
                }
                b = b && h;
            }
            base.EnableControl(c, b);
        }

        public override void UpdateControls()
        {
            base.UpdateControls();
            if (Actual == null) return;
            // Visibility is driven by the entity. Stock items show only while MueveStock is set,
            // the cash item follows the derived MueveCaja, and the due-days item shows only for
            // Vale.
            MovStockEntrada.Visibility = Actual.MueveStock ? Visibility.Visible : Visibility.Collapsed;
            MovStockSalida.Visibility = Actual.MueveStock ? Visibility.Visible : Visibility.Collapsed;
            MovCaja.Visibility = MueveCaja ? Visibility.Visible : Visibility.Collapsed;
            SPDiasVenc.Visibility = Actual.Tipo == TipoDoc.Vale ? Visibility.Visible : Visibility.Collapsed;
            ItemChkReqFactura.Visibility = Actual.Tipo == TipoDoc.Remito ? Visibility.Visible : Visibility.Collapsed;
            ItemChkEsDevolucion.Visibility = Actual.Tipo == TipoDoc.Remito || Actual.Tipo == TipoDoc.Factura ? Visibility.Visible : Visibility.Collapsed;
            // The counter-document combo is usable only for a non-return type that admits
            // cancellation. Once disabled, its selection is cleared so no stale value remains.
            CmbTipoContraDoc.IsEnabled = !Actual.EsDevolucion && Actual.AdmiteCancelacion;
            if(!CmbTipoContraDoc.IsEnabled)CmbTipoContraDoc.SelectedItem = null;
            ItemTipoContraDoc.Visibility = Actual.Tipo == TipoDoc.Factura || Actual.Tipo == TipoDoc.Remito ? Visibility.Visible : Visibility.Collapsed;
            // Hiding the counter-document and vale-generation items also clears their entity
            // values, so a type switched away from Factura or Remito saves none.
            if (Actual.Tipo != TipoDoc.Factura && Actual.Tipo != TipoDoc.Remito) Actual.TipoDocContraDoc = null;
            ItemAdmCancelacion.Visibility = Actual.Tipo == TipoDoc.Factura || Actual.Tipo == TipoDoc.Remito ? Visibility.Visible : Visibility.Collapsed;
            ChkAdmiteCancelacion.IsEnabled = !Actual.EsDevolucion;
            ItemTipoDocGenVale.Visibility = Actual.Tipo == TipoDoc.Factura ? Visibility.Visible : Visibility.Collapsed;
            if (Actual.Tipo != TipoDoc.Factura) Actual.TipoDocGeneracionVale = null;
            // A return type cannot admit cancellation. The guard makes this reset, and its
            // ActualChanged raise, happen only once, since the flag is false afterwards.
            if(Actual.EsDevolucion && Actual.AdmiteCancelacion)
            {
                Actual.AdmiteCancelacion = false;
                RaiseActualChanged();
            }
            // Validation runs after the fields above were cleared and hidden, so errors reflect
            // the final state, and ValidateString ignores invisible controls.
            UIHelper.DoValidateInVisual(MtoControl.ValidationContainer);

            // Reapplies EnableControl to every child Control, using State != EditState.Off as the
            // requested state. The lambda does its work as a side effect and returns false for
            // every element.
            UIHelper.EnableControls(UIHelper.GetChildControlList(this), c =>
                                                                        {
                                                                            if (!(c is Control)) return false;
                                                                            EnableControl(c as Control, State != EditState.Off);
                                                                            return false;
                                                                        });
        }


        private void Controls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each editor's Loaded event lands here, and its Tag string selects the field to
                // fill. Unknown tags are ignored, and a null Tag throws inside the try and goes to
                // the exception handler.
                switch ((sender as FrameworkElement).Tag.ToString())
                {
                    case "ImgImagen": ImgImagen = sender as Image; break;
                    case "CmbTipo": CmbTipo = sender as ComboBoxEditEnum; break;
                    case "CmbTipoMovimientoStockSalida": CmbTipoMovimientoStockSalida = sender as LookUpEditExtended; break;
                    case "CmbTipoMovimientoStockEntrada": CmbTipoMovimientoStockEntrada = sender as LookUpEditExtended; break;
                    case "CmbTipoMovCaja": CmbTipoMovCaja = sender as LookUpEditExtended; break;
                    case "CmbTipoContraDoc": CmbTipoContraDoc = sender as LookUpEditExtended; break;
                    case "CmbTipoDocGenVale": CmbTipoDocGenVale = sender as LookUpEditExtended; break;
                    case "ChkContado": ChkContado = sender as CheckEdit; break;
                    case "ChkMueveStock": ChkMueveStock = sender as CheckEdit; break;
                    case "TxtCodigo": TxtCodigo = sender as TextEdit; break;
                    case "TxtNombre": TxtNombre = sender as TextEdit; break;
                    case "TxtPrefijo": TxtPrefijo = sender as TextEdit; break;
                    case "TxtTextotVias": TxtTextotVias = sender as TextEdit; break;
                    case "ChkAdmiteCancelacion": ChkAdmiteCancelacion = sender as CheckEdit; break;
                    case "ChkCalculaImpuestos": ChkCalculaImpuestos = sender as CheckEdit; break;
                    case "ChkGeneraAsiento": ChkGeneraAsiento = sender as CheckEdit; break;
                    case "ChkInterno": ChkInterno = sender as CheckEdit; break;
                    case "ChkVentas": ChkVentas = sender as CheckEdit; break;
                    case "ChkReqFactura": ChkReqFactura = sender as CheckEdit; break;
                    case "ChkEsDevolucion": ChkEsDevolucion = sender as CheckEdit; break;
                    case "ChkManual": ChkManual = sender as CheckEdit; break;
                    case "ChkMueveCaja": ChkMueveCaja = sender as CheckEdit; break;
                    case "BtnReportLayout": BtnReportLayout = sender as EntitySelectionEdit; break;
                    case "RblTipoImpresion": RblTipoImpresion = sender as DevExpress.Xpf.Core.RadioButtonList; break;
                    case "GrpConfigStockCaja": GrpConfigStockCaja = sender as LayoutGroup; break;
                    case "GrpConfigGeneral": GrpConfigGeneral = sender as LayoutGroup; break;
                    case "SPDiasVenc": SPDiasVenc = sender as LayoutItem; break;
                    case "MovStockEntrada": MovStockEntrada = sender as LayoutItem; break;
                    case "MovStockSalida": MovStockSalida = sender as LayoutItem; break;
                    case "LayoutItemImprimible": LayoutItemImprimible = sender as LayoutItem; break;
                    case "LayoutItemReporte": LayoutItemReporte = sender as LayoutItem; break;
                    case "MovCaja": MovCaja = sender as LayoutItem; break;
                    case "ItemChkReqFactura": ItemChkReqFactura = sender as LayoutItem; break;
                    case "ItemChkEsDevolucion": ItemChkEsDevolucion = sender as LayoutItem; break;
                    case "ItemChkManual": ItemChkManual = sender as LayoutItem; break;
                    case "ItemTipoDocGenVale": ItemTipoDocGenVale = sender as LayoutItem; break;
                    case "ItemTipoContraDoc": ItemTipoContraDoc = sender as LayoutItem; break;
                    case "ItemAdmCancelacion": ItemAdmCancelacion = sender as LayoutItem; break;
                }
                UpdateTipoImpresion();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #region Event Handlers

        /// <summary>
        /// Applies type-driven defaults for non-system types only. Remito forces stock movement on.
        /// Interno turns off stock, sales and cash sale and clears the cash-movement type.
        /// </summary>
        private void TipoChangedHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Actual == null) return;
                if (!Actual.InternoSistema)
                {
                    if (Actual.Tipo == TipoDoc.Remito) Actual.MueveStock = true;
                    else if (Actual.Tipo == TipoDoc.Interno)
                    {
                        Actual.MueveStock = false;
                        Actual.Ventas = false;
                        Actual.EsContado = false;
                        Actual.TipoMovimientoCaja = null;
                    }
                }

                // Unless the change comes from a focus change, both stock movement selections are
                // cleared, so a movement chosen for the previous type does not survive.
                if (!IsChangingFocus)
                {
                    var cmbMs1 = CmbTipoMovimientoStockSalida;
                    var cmbMs2 = CmbTipoMovimientoStockEntrada;
                    cmbMs2.SelectedItem = null;
                    cmbMs1.SelectedItem = null;
                }

                // Reruns visibility, clearing and enablement for the new type.
                MtoControl.UpdateControls();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ChangedHandler(object sender, RoutedEventArgs e)
        {
            try { MtoControl.UpdateControls(); }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        /// <summary>
        /// Validates only visible controls, so collapsed items, such as the stock combos when
        /// MueveStock is off, cannot block a save. Sources that are not Controls are skipped.
        /// </summary>
        private void ValidateString(string fieldName, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            Control c = e.Source as Control;
            if(c==null) return;
            if (c.IsVisible)
                UIHelper.ValidateString(e, e.Value, fieldName);
        }

        private void TxtCodigo_Validate(object sender, ValidationEventArgs e)
        {
            try { ValidateString(EntitiesFields.Property_Codigo, e); }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void TxtNombre_Validate(object sender, ValidationEventArgs e)
        {
            try { ValidateString(EntitiesFields.TipoDocumento_Nombre, e); }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void TxtPrefijo_Validate(object sender, ValidationEventArgs e)
        {
            try { ValidateString(EntitiesFields.Property_Prefijo, e); }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void CmbTipoMovimientoStock1_Validate(object sender, ValidationEventArgs e)
        {
            try
            {
                // Validation can fire while no record is selected. This handler returns early in
                // that case.
                if (Actual == null) return;
                ValidateString(EntitiesFields.TipoDocumento_TipoMovimientoStockSalida, e);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void CmbTipoMovimientoStock2_Validate(object sender, ValidationEventArgs e)
        {
            try { ValidateString(EntitiesFields.TipoDocumento_TipoMovimientoStockEntrada, e); }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void CmbTipoMovimientoCaja_Validate(object sender, ValidationEventArgs e)
        {
            try { ValidateString(EntitiesFields.Property_TipoMovimientoCaja, e); }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void CmbContraDoc_Validate(object sender, ValidationEventArgs e)
        {
            try
            {
                // Factura and Remito types that admit cancellation must name a counter-document.
                // This matches the rule in UpdateControls that shows that item only for those
                // types.
                if (Actual.AdmiteCancelacion && (Actual.Tipo == TipoDoc.Factura || Actual.Tipo == TipoDoc.Remito) && e.Value == null)
                    e.SetError(Properties.Labels.MtoTipoDocumento_AdmiteCancelacion_ContraDocVacio);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void CmbGenVale_Validate(object sender, ValidationEventArgs e)
        {
            try
            {
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void EditImagen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reuses the picker logic with null event args, which the picker does not read.
                GridImagen_MouseLeftButtonUp(sender, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void GridImagen_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    // Opens the images maintenance as a popup restricted to the MenuLayoutItem
                    // category.
                    MtoImagenes productoImagenesView = new MtoImagenes(App, true, CategoriaImagen.MenuLayoutItem, _QueryHelper);
                    if (productoImagenesView.ShowPopup(ContainerWindow, wait))
                    {
                        // After a confirmed selection, the image is fetched again by the selected
                        // ID before being attached to the record.
                        var imagen= Facade.GetEmptyObjectByID<Imagen>(productoImagenesView.SelectedItem.ID, _QueryHelper, true);
                        Actual.ImagenMenu = imagen;
                        RaiseActualChanged();
                        // Marks ImgImagen as modified so the image change counts as an edit of the
                        // form.
                        SetModified(ImgImagen);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void RemoveImagen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only raises a change when there was an image to remove.
                if (Actual.ImagenMenu != null)
                {
                    Actual.ImagenMenu = null;
                    RaiseActualChanged();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        #endregion

        private void RadioButtonList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Reapplies the print-type handling whenever the radio selection changes.
                UpdateTipoImpresion();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ChkEsDevolucion_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // A return flag flips the sign of the allowed cash movements, so the list is
                // refiltered before the rules rerun. The rerun can also force AdmiteCancelacion
                // off.
                UpdateTipoMovimientoCajaSource();
                UpdateControls();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ChkAdmiteCancelacion_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reruns the rules that enable or clear the counter-document combo.
                UpdateControls();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private object BtnReportLayout_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            // Finds a report layout by code and returns the first match, or null when none
            // matches.
            return Facade.GetAllReprteLayout(code, null, false).FirstOrDefault();
        }

        private void UpdateTipoImpresion()
        {
            if (LayoutItemImprimible == null || LayoutItemReporte == null)
            {
                return;
            }
        }


        private void UpdateTipoMovimientoCajaSource()
        {
            // A return type offers only negative-sign cash movements, and any other type offers
            // only positive ones. For example, EsDevolucion true keeps only the Signo.Negativo
            // entries. A new list is built each call, and Actual must be non-null.
            TiposMovCajaLookup = AllTiposMovCajaLookup.Where(x=>x.Signo==(Actual.EsDevolucion ? Signo.Negativo : Signo.Positivo)).ToList();
            // Raised by hand so the bound cash-movement combo picks up the new list.
            RaisePropertyChanged(this, x => x.TiposMovCajaLookup);
        }


    }
}
