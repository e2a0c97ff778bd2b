/*
 * Lists cash-register movements filtered by date range, movement type, payment medium, currency,
 * branch, register and, optionally, one register opening. The constructor loads the lookup lists
 * and a cache of all registers, sets both dates to the facade's current date, and locks the branch
 * to the session branch when there is one. If an opening ID was passed, it also runs the search at
 * once. Each search replaces ListMov and raises its change notification, and the grid's Sucursal
 * and Caja columns are filled from the register cache. Actions on the focused row open a balance
 * popup, open the source document, or change the date of a manual movement within its
 * opening-to-closing window.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Properties;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using BeldeVik.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for ConsultaMovimientosCaja.xaml
    /// </summary>
    public partial class ConsultaMovimientosCaja : CasoUso
    {
        /// <summary>
        /// Every register with its branch loaded, cached once at construction. The unbound-column
        /// handler finds each row's register here with Single, so an ID_Caja that is missing or
        /// repeated in this list throws, and the exception handler reports it.
        /// </summary>
        List<Caja> _Cajas;
        /// <summary>
        /// Replaced as a whole on each search rather than changed in place, so the change
        /// notification raised after the assignment is what tells bound controls about the new
        /// rows.
        /// </summary>
        public ObservableCollection<VW_Movimientos_Caja> ListMov { get; set; }
        /// <summary>
        /// When set, limits the search to the movements of one register opening. Only the
        /// constructor argument sets it.
        /// </summary>
        public int? AperturaCajaID { get; set; }
        public List<TipoMovimientoCaja> TipoMovCajaLookup { get; set; }
        public List<TipoMedioPago> TipoMedioPagoLookup { get; set; }
        public List<Moneda> MonedaLookup { get; set; }
        public List<Sucursal> SucursalLookup { get; set; }
        /// <summary>
        /// The search widens these to the floor of the start date and the ceiling of the end date.
        /// A null bound stays null and applies no limit.
        /// </summary>
        public DateTime? FechaDesde { get; set; }
        public DateTime? FechaHasta { get; set; }
        public Moneda Moneda { get; set; }
        public TipoMovimientoCaja TipoMovimientoCaja { get; set; }
        public TipoMedioPago TipoMedioPago { get; set; }
        public Sucursal Sucursal { get; set; }
        public Caja Caja { get; set; }
        public Moneda MonedaLocal { get; set; }

        public override FrameworkElement ContentTitleElement { get { return ContentTitle; } }
        protected override System.Windows.Media.Visual ModificationControlContainer { get { return null; } }

        public ConsultaMovimientosCaja(IIPointApp app, EntityID<ArqueoCaja> pAperturaCajaID = null)
            : base(app)
        {
            TipoMovCajaLookup = Facade.GetAllObject<TipoMovimientoCaja>(_QueryHelper, true);
            TipoMedioPagoLookup = this.Facade.GetAllObject<TipoMedioPago>(_QueryHelper, true);
            MonedaLookup = this.Facade.GetAllObject<Moneda>(_QueryHelper, true);
            // Branches are loaded with their Cajas, which fill the register combo when the branch
            // changes. Registers are loaded with their Sucursal, which the branch-name column
            // reads.
            SucursalLookup = this.Facade.GetAllEmptyObject<Sucursal>(_QueryHelper, true, x => x.Cajas);
            _Cajas = Facade.GetAllEmptyObject<Caja>(_QueryHelper, true, x => x.Sucursal);

            // Both bounds start on the same day, so the first search covers that whole single day
            // once floor and ceiling are applied.
            FechaDesde = FechaHasta = Facade.GetFechaActual();
            this.MonedaLocal = this.App.SessionManager.Empresa.Moneda;

            if (pAperturaCajaID != null)
                this.AperturaCajaID = (int)pAperturaCajaID.ID;

            InitializeComponent();

            // This runs after InitializeComponent because GrdMov and ColFechaHora exist only once
            // it has run.
            this.GrdMov.SortBy(this.ColFechaHora, DevExpress.Data.ColumnSortOrder.Ascending);

            if (app.SessionManager.Sucursal != null)
            {
                // First throws if the session branch is not in the lookup. Raising the change
                // pushes the branch into the combo, which is then disabled so the user cannot
                // search other branches.
                this.Sucursal = this.SucursalLookup.Where(x => x.ID == app.SessionManager.Sucursal.ID).First();
                this.RaisePropertyChanged(x => x.Sucursal);
                this.CmbSucursal.IsEnabled = false;
            }

            // The search runs automatically only when the screen is opened for one opening. The
            // handler never reads its arguments, so passing nulls is harmless.
            if (pAperturaCajaID != null) BtnSearch_Click(null, null);

        }

        /// <summary>
        /// Builds the filter from the current property values, with IDsHelper turning each selected
        /// entity into an ID. GridControlHelper.HandleSearch runs the query under the wait cursor,
        /// and errors go to ExceptionHandler instead of propagating.
        /// </summary>
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper searchCursor = this.WaitCursor())
                {
                    GridControlHelper.HandleSearch(GrdMov, searchCursor, (WaitCursorHelper waitCursor) =>
                    {
                        // The stored int is wrapped back into an EntityID. When it is null, no
                        // opening filter is applied.
                        var aperturaCajaID = AperturaCajaID.HasValue ? new EntityID<ArqueoCaja>(AperturaCajaID.Value) : null;
                        ListMov = new ObservableCollection<VW_Movimientos_Caja>(
                             this.Facade.GetMovimientosCajaByFilter(DateTimeUtil.GetDateFloorOrNull(this.FechaDesde),
                                                                    DateTimeUtil.GetDateCeilingOrNull(this.FechaHasta),
                                                                    IDsHelper.GetEntityID(this.TipoMovimientoCaja),
                                                                    IDsHelper.GetEntityID(this.TipoMedioPago),
                                                                    IDsHelper.GetEntityID(this.Moneda),
                                                                    IDsHelper.GetEntityID(this.Sucursal), 
                                                                    IDsHelper.GetEntityID(this.Caja),
                                                                    aperturaCajaID,
                                                                    false));
                        RaisePropertyChanged(x => x.ListMov);
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Supplies the values of the unbound Sucursal and Caja columns. The row is fetched from
        /// ItemsSource by ListSourceRowIndex, which indexes the source list rather than the
        /// displayed order, so grid sorting does not change which row is read.
        /// </summary>
        private void GrdMov_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            try
            {
                if (e.IsGetData)
                {
                    VW_Movimientos_Caja row = ((System.Collections.IList)GrdMov.ItemsSource)[e.ListSourceRowIndex] as VW_Movimientos_Caja;
                    // Items that are not movements leave the column value unset.
                    if (row == null) return;

                    var caja = this._Cajas.Single(x => x.IDCaja == row.ID_Caja);

                    if (e.Column.FieldName == "Sucursal")
                    {
                        e.Value = caja.Sucursal.Nombre;
                    }
                    else if (e.Column.FieldName == "Caja")
                    {
                        e.Value = caja.NombreCaja;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Refills the register combo on every branch change. It is cleared first, so clearing the
        /// branch leaves it empty; otherwise the branch's first register is selected.
        /// </summary>
        private void CmbSucursales_SelectedIndxeChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                this.CmbCajas.ItemsSource = null;
                if (Sucursal != null)
                {
                    this.CmbCajas.ItemsSource = Sucursal.Cajas;
                    CmbCajas.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Opens the SaldoCaja popup for the focused row's currency, payment medium, register and
        /// timestamp. The popup's app is built from the main window cast to Principal2; if that
        /// cast yields null, the member access throws and the catch reports it.
        /// </summary>
        private void cSaldo_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper waitCursor = this.WaitCursor())
                {
                    var rv = (VW_Movimientos_Caja)GrdMov.GetFocusedRow();
                    if (rv == null) return;

                    var app = Application.Current.MainWindow as Principal2;
                    var s = new IPoint.Commons.UI.Misc.SaldoCaja(new BeldeVikApp(new CasoUsoID(app.SubMenu_SaldoCaja)), new EntityID<Moneda>(rv.ID_Moneda), new EntityID<TipoMedioPago>(rv.ID_Tipo_Medio_Pago), new EntityID<Caja>(rv.ID_Caja), rv.Fecha_Hora);
                    s.ShowPopup(Application.Current.MainWindow, waitCursor);


                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Tries document kinds in a fixed order: sales invoice, then purchase invoice, sales
        /// receipt and purchase receipt, and opens the first match. If none matches, nothing
        /// happens. For example, a row with ID_Documento 42 and no ID_Factura_Medio_Pago skips the
        /// sales-invoice check and first looks for purchase invoice 42.
        /// </summary>
        private void ViewDocument_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (WaitCursorHelper waitCursor = new WaitCursorHelper(this))
            {
                var rv = (VW_Movimientos_Caja)GrdMov.GetFocusedRow();

                if (rv == null || !rv.ID_Documento.HasValue) return;

                // A sales invoice is checked only when the movement carries an invoice
                // payment-medium ID.
                if (rv.ID_Factura_Medio_Pago.HasValue)
                {//Venta
                    var factura = this.Facade.GetFactura(new EntityID<Factura>(rv.ID_Documento.Value));
                    if (factura != null)
                    {
                        base.App.ViewDocument(Application.Current.MainWindow, TipoDoc.Factura, rv.ID_Documento.Value, waitCursor);
                        return;
                    }
                }

                var facturaCompra = this.Facade.GetFacturaCompra(new EntityID<FacturaCompra>(rv.ID_Documento.Value));
                if (facturaCompra != null)
                {
                    base.App.ViewDocument(Application.Current.MainWindow, TipoDoc.FacturaCompra, rv.ID_Documento.Value, waitCursor);
                    return;
                }

                //Venta
                var recibo = (from x in this.Facade.GetRecibosByFilter(recibo_ID: new EntityID<Recibo>(rv.ID_Documento.Value))
                              select x).FirstOrDefault();
                if (recibo != null)
                {
                    base.App.ViewDocument(Application.Current.MainWindow, TipoDoc.ReciboVentaSimple, rv.ID_Documento.Value, waitCursor);
                    return;
                }

                var reciboCompra = (from x in this.Facade.GetRecibosCompraByFilter(recibo_ID: new EntityID<Recibo>(rv.ID_Documento.Value))
                                    select x).FirstOrDefault();
                if (reciboCompra != null)
                {
                    base.App.ViewDocument(Application.Current.MainWindow, TipoDoc.ReciboCompraSimple, rv.ID_Documento.Value, waitCursor);
                    return;
                }
            }
        }

        /// <summary>
        /// Only manual movements can be redated. The allowed window runs from the opening's date to
        /// its closing's date, or to the current time while the register is still open.
        /// </summary>
        private void cEditFecha_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper waitCursor = this.WaitCursor())
                {
                    VW_Movimientos_Caja row = (VW_Movimientos_Caja)GrdMov.GetFocusedRow();
                    if (row == null) return;

                    if (!row.Manual)
                    {
                        MessageHandler.ShowErrorMessage(this.ContainerWindow, Labels.ConsultaMovimientoCaja_ModificarFechaMovManuales, waitCursor);
                        return;
                    }


                    // Value throws when the row has no opening ID; the catch below reports it.
                    var aperturaCaja = this.Facade.GetObjectByID<ArqueoCaja>(row.ID_Arqueo_Apertura.Value, this._QueryHelper);
                    if (aperturaCaja == null) return;

                    EntityID<ArqueoCaja> aperturaID = new EntityID<ArqueoCaja>(aperturaCaja.IDArqueoCaja);

                    var cierreCaja = this.Facade.GetCierreCajaByAperturaCaja(aperturaID, this._QueryHelper);

                    var fechaMin = aperturaCaja.Fecha;
                    var fechaMax = cierreCaja != null ? cierreCaja.Fecha : DateTime.Now;

                    MessageInputPopup message = new MessageInputPopup(Labels.MovimientoCaja_EditarFecha, null, true, true);


                    message.AddDateField(EntitiesFields.Property_FechaHora, EntitiesFields.Property_FechaHora,
                        true, "dd/MM/yyyy HH:mm", row.Fecha_Hora, false, null, null);

                    var result = message.ShowWindowDialog(waitCursor);

                    if (result == true)
                    {
                        // The field value comes back as object; the double cast unboxes it to
                        // DateTime.
                        DateTime fechaMod = (DateTime)(object)message.GetFieldValue(EntitiesFields.Property_FechaHora);

                        // Both ends of the window are accepted here, and the next step adjusts
                        // them.
                        if (fechaMod < fechaMin || fechaMod > fechaMax)
                        {
                            MessageHandler.ShowErrorMessage(this.ContainerWindow, string.Format(Labels.ConsultaMovimientosCaja_ErrorModificarFecha, fechaMin.ToString("dd/MM/yyyy HH:mm"), fechaMax.ToString("dd/MM/yyyy HH:mm")), waitCursor);
                            return;

                        }
                        // A date equal to a boundary is moved one minute inward so it lies
                        // strictly inside the window. For example, with an opening at 08:00,
                        // picking 08:00 stores 08:01; with a closing at 18:30, picking 18:30
                        // stores 18:29. The in-memory row is changed before the update is sent.
                        row.Fecha_Hora = fechaMod == fechaMin ? fechaMin.AddMinutes(1) : fechaMod == fechaMax ? fechaMax.AddMinutes(-1) : fechaMod;

                        var id = new EntityID<MovimientoCaja>(row.ID_Movimiento_Caja);
                        this.Facade.UpdateMovimientoCaja(id, row.Fecha_Hora);
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

    }
}
