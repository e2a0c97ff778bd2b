/*
 * Edits the accounting configuration of the company the session is logged into, with one grid per
 * kind of record plus a company-level settings object and the company's branches. LoadData fetches
 * each record list through Facade into a private backing list, wraps it in an observable
 * collection that a grid binds to, and fills the lookup sources used by the grid editors. Grid
 * events prefill new rows, validate cells and rows, and call SetModified, while removals mark
 * entities as deleted. DoSave rejects duplicate keys in the visible collections and then hands the
 * backing lists, which still hold the removed rows, to Facade.SaveConfiguracionContable.
 */
using DevExpress.Data;
using DevExpress.Xpf.Core;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Commons.Properties;
using IPoint.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BeldeVik.Properties;
using DevExpress.Xpf.Grid;
using System.Windows.Input;
using IPoint.Commons.UI.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using IPoint.Commons.Exceptions;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for ConfigContable.xaml
    /// </summary>
    public partial class ConfigContable : CasoUso, INotifyPropertyChanged
    {
        /// <summary>
        /// Company entity loaded with its ConfiguracionContable; new rows in every grid take their
        /// Empresa, and their default Moneda, from it.
        /// </summary>
        private Empresa _Empresa;

        /// <summary>
        /// Backing lists as returned by Facade. The observable collections below start as copies of
        /// them, and LoadData mirrors only added items back, so these lists go to the save call
        /// with new rows and removed rows alike.
        /// </summary>
        private List<ConfiguracionContableUnidadGestion> _ConfigUG;
        private List<ImpuestoEmpresa> _ConfigImpuestos;
        private List<ConfiguracionContableTarjetaCredito> _ConfigTC;
        private List<TipoMovimientoCajaEmpresa> _ConfigMovCaja;
        private List<TipoMedioPagoEmpresa> _ConfigMP;
        private List<ConfiguracionContableVale> _ConfigV;
        private List<ConfContableEmpresaGen> _ConfigCGral;

        /// <summary>
        /// Lookup sources for the grid editors, rebuilt on every LoadData. The first entry of each
        /// list is the default put into new rows, or null when the list is empty.
        /// </summary>
        private List<UnidadGestion> _UnidadesGestion;
        private List<Calidad> _Calidades;
        private List<Moneda> _Monedas;
        /// <summary>
        /// Filled by RefreshCuentasLookup rather than with the other lookups, sorted by Codigo and
        /// limited to the logged-in company.
        /// </summary>
        private List<CuentaContable> _CuentasContables;
        private List<Impuesto> _Impuestos;
        private List<TarjetaCredito> _TarjetasCredito;
        private List<TipoMovimientoCaja> _MovimientosCaja;
        private List<TipoMedioPago> _MediosPago;
        private List<TipoDocumento> _TiposVale;
        private List<TipoCuentaContableGeneral> _CuentasGrales;

        /// <summary>
        /// Company-level settings bound to the form; LoadData attaches an empty one when the
        /// company has none, so bindings and the save call never receive null.
        /// </summary>
        public ConfiguracionContableEmpresa ConfiguracionEmpresa { get; set; }
        /// <summary>
        /// Collections the grids bind to. They are plain auto-properties without change
        /// notification, so LoadData raises PropertyChanged for each one after replacing it.
        /// </summary>
        public ObservableCollection<ConfiguracionContableUnidadGestion> ConfigUG { get; set; }
        public ObservableCollection<ImpuestoEmpresa> ConfigImpuestos { get; set; }
        public ObservableCollection<ConfiguracionContableTarjetaCredito> ConfigTC { get; set; }
        public ObservableCollection<TipoMovimientoCajaEmpresa> ConfigMovCaja { get; set; }
        public ObservableCollection<TipoMedioPagoEmpresa> ConfigMP { get; set; }
        public ObservableCollection<ConfiguracionContableVale> ConfigV { get; set; }
        public ObservableCollection<ConfContableEmpresaGen> ConfigCuentasGrales { get; set; }

        /// <summary>
        /// Branches of the logged-in company, edited in place in GridS and passed to the save call
        /// as they are, with no separate backing list.
        /// </summary>
        public List<Sucursal> Sucursales { get; set; }

        /// <summary>
        /// A logged-in company is required because LoadData and every new-row default read it;
        /// LoadData(true) also runs InitializeComponent at the point in loading where it is needed.
        /// </summary>
        public ConfigContable(IIPointApp app)
            : base(app)
        {
            if (app.SessionManager.Empresa == null)
                throw new ErrorDeProgramacionException("Se debe estar logueado a una empresa para entrar a Configuración Contable");

            LoadData(true);
        }

        /// <summary>
        /// Hands the XAML title element to the base class.
        /// </summary>
        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        #region Save
        /// <summary>
        /// Checks each grid for duplicate keys in a fixed order (UG, Impuestos, CuentasGrales, TC,
        /// MovCaja, MP, V) and stops at the first duplicate, showing one message and returning
        /// false so nothing is saved. The checks run on the observable collections, so a row
        /// already removed from a grid cannot clash with the row that replaced it. Keys are
        /// anonymous types, so two rows match only when every member compares equal.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            //Validar UnidadesGestion unicas
            foreach (var groupedUG in ConfigUG.GroupBy(x => new { x.UnidadGestion, x.Calidad, x.Moneda, x.Empresa, x.EsSaldo, x.ImpuestoIVA }))
            {
                // Example: two rows with the same UnidadGestion, Moneda and Empresa, Calidad null,
                // EsSaldo true and the same ImpuestoIVA form one group of count 2, which shows the
                // message without Calidad and "S" for EsSaldo. Rows that differ only in
                // ImpuestoIVA fall into separate groups, and ImpuestoIVA is not shown in the
                // message.
                if (groupedUG.Count() > 1)
                {
                    // The message variant depends on whether the key has a Calidad, since a null
                    // Calidad has no name to show.
                    if (groupedUG.Key.Calidad != null)
                        MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Labels.ConfigContable_Unique_UnidadGestionConCalidad,
                            groupedUG.Key.UnidadGestion.Nombre, groupedUG.Key.Empresa.Nombre, groupedUG.Key.Moneda.Nombre, groupedUG.Key.Calidad.Nombre, groupedUG.Key.EsSaldo ? "S" : "N"), wait);
                    else
                        MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Labels.ConfigContable_Unique_UnidadGestionSinCalidad,
                           groupedUG.Key.UnidadGestion.Nombre, groupedUG.Key.Empresa.Nombre, groupedUG.Key.Moneda.Nombre, groupedUG.Key.EsSaldo ? "S" : "N"), wait);
                    // Returning here means only the first duplicate group found is reported, and
                    // the later grids are not checked until this one passes.
                    return false;
                }
            }

            // Verificar Unicidad de la Entidad que recibe el error //
            var groupedImpuestos = ConfigImpuestos.GroupBy(x => new { x.Impuesto, x.Moneda, x.Empresa });
            // Impuesto, Moneda and Empresa form the key, so the same tax may appear once per
            // currency; CuentaContable is not part of it.
            foreach (var g in groupedImpuestos)
            {
                if (g.Count() > 1)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Labels.ConfigContable_Unique_Impuestos,
                       g.Key.Impuesto.Nombre, g.Key.Empresa.Nombre, g.Key.Moneda.Nombre), wait);
                    return false;
                }
            }

            // TipoCuenta is shown through ToString() rather than a Nombre property, since it comes
            // from the converter's value list and not from an entity.
            var groupedCuentasGrales = ConfigCuentasGrales.GroupBy(x => new { x.TipoCuenta, x.Moneda, x.Empresa });
            foreach (var g in groupedCuentasGrales)
            {
                if (g.Count() > 1)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Labels.ConfigContable_Unique_CuentaGral,
                       g.Key.TipoCuenta.ToString(), g.Key.Empresa.Nombre, g.Key.Moneda.Nombre), wait);
                    return false;
                }
            }

            // The key member is renamed Tarjeta and read back under that name in the message; at
            // most one row per card, currency and company.
            var groupedTC = ConfigTC.GroupBy(x => new { Tarjeta = x.TarjetaCredito, x.Moneda, x.Empresa });
            foreach (var g in groupedTC)
            {
                if (g.Count() > 1)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Labels.ConfigContable_Unique_TarjetasCredito,
                       g.Key.Tarjeta.Nombre, g.Key.Empresa.Nombre, g.Key.Moneda.Nombre), wait);
                    return false;
                }
            }

            // Same pattern: at most one row per TipoMovimientoCaja, Moneda and Empresa.
            var groupedMovCaja = ConfigMovCaja.GroupBy(x => new { TipoMovimiento = x.TipoMovimientoCaja, x.Moneda, x.Empresa });
            foreach (var g in groupedMovCaja)
            {
                if (g.Count() > 1)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Labels.ConfigContable_Unique_MovimientosCaja,
                       g.Key.TipoMovimiento.Nombre, g.Key.Empresa.Nombre, g.Key.Moneda.Nombre), wait);
                    return false;
                }
            }

            // At most one row per TipoMedioPago, Moneda and Empresa; CuentaContable is not in the
            // key, so a Vale row without an account counts the same as any other row.
            var groupedMP = ConfigMP.GroupBy(x => new { x.TipoMedioPago, x.Moneda, x.Empresa });
            foreach (var g in groupedMP)
            {
                if (g.Count() > 1)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Labels.ConfigContable_Unique_MediosPago,
                       g.Key.TipoMedioPago.Nombre, g.Key.Empresa.Nombre, g.Key.Moneda.Nombre), wait);
                    return false;
                }
            }

            // At most one row per TipoDocumento, Moneda and Empresa; neither CuentaCobro nor
            // CuentaEmision is part of the key.
            var groupedVales = ConfigV.GroupBy(x => new { Vale = x.TipoDocumento, x.Moneda, x.Empresa });
            foreach (var g in groupedVales)
            {
                if (g.Count() > 1)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Labels.ConfigContable_Unique_Vale,
                       g.Key.Vale.Nombre, g.Key.Empresa.Nombre, g.Key.Moneda.Nombre), wait);
                    return false;
                }
            }

            // Passes the backing lists, not the observable collections: they hold loaded rows,
            // rows added through the grids and removed rows flagged by MarkAsDeleted. An exception
            // thrown here leaves DoSave before the success message.
            Facade.SaveConfiguracionContable(ConfiguracionEmpresa, _ConfigUG, _ConfigImpuestos, _ConfigTC, _ConfigMovCaja, _ConfigMP, _ConfigV, _ConfigCGral, Sucursales);

            // Only reached after the save call returns without throwing.
            MessageHandler.ShowInformationMessage(ContainerWindow, Labels.ConfigContable_SaveSucceed, wait);
            return true;
        }

        #endregion

        #region Window Events

        /// <summary>
        /// The wait cursor is disposed whether Save returns or throws, and any exception, including
        /// one from Facade, goes to ExceptionHandler instead of escaping the click handler.
        /// </summary>
        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    Save(false, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Runs before the tab switch happens; with no pending edits the switch simply goes ahead.
        /// </summary>
        private void DXTabControl_SelectionChanging(object sender, TabControlSelectionChangingEventArgs e)
        {
            try
            {
                if (IsModified)
                    using (WaitCursorHelper wait = WaitCursor())
                    {
                        // Yes saves and lets the switch go ahead, No discards the edits by
                        // reloading, Cancel keeps the current tab.
                        MessageConfirmationResult mr = MessageHandler.ShowConfirmationMessageCancel(ContainerWindow, Messages.Confimation_SaveBeforeExit, wait);
                        switch (mr)
                        {
                            case MessageConfirmationResult.Yes:
                                Save(false, wait);
                                break;

                            case MessageConfirmationResult.No:
                                // LoadData(false) replaces every collection from a recreated
                                // context without running InitializeComponent again, so edits in
                                // all grids are dropped, not just those on the current tab.
                                IsModified = false;
                                LoadData(false);
                                break;

                            case MessageConfirmationResult.Cancel:
                                // Cancelling the event keeps the current tab selected with its
                                // edits still in place.
                                e.Cancel = true;
                                break;
                        }
                    }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Grid Events
        /// <summary>
        /// Shared cell validator: any visible column whose value is null gets the empty-value error
        /// named after its header, and hidden columns are skipped so their nulls pass.
        /// </summary>
        private void GridColumn_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
        {
            try
            {
                if (e.Value == null && e.Column.Visible)
                    e.SetError(string.Format(Messages.Validation_Empty, e.Column.Header.ToString()));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Config UG
        private void bNewConfigUG_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                UIHelper.HandleNewItem(GridUG);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Does nothing without a focused row. RemoveFromGrid is given the bound collection and
        /// returns the removed item or null; since the add-only handlers in LoadData never take it
        /// out of _ConfigUG, MarkAsDeleted flags it there for the save call.
        /// </summary>
        private void bRemoveConfigUG_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                ConfiguracionContableUnidadGestion item = GridControlHelper.GetFocusedItem<ConfiguracionContableUnidadGestion>(GridUG);
                if (item == null)
                    return;

                ConfiguracionContableUnidadGestion it = RemoveFromGrid<ConfiguracionContableUnidadGestion>(GridUG, ConfigUG, true);
                if (it != null) it.MarkAsDeleted();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Prefills a new row with the company, its currency and the first entry of each lookup; an
        /// empty lookup leaves null, which ConfigUGView_ValidateRow then reports. CuentaDescuentos
        /// gets the same first account as CuentaContable, and Calidad is left unset.
        /// </summary>
        private void ConfigUGView_InitNewRow(object sender, DevExpress.Xpf.Grid.InitNewRowEventArgs e)
        {
            try
            {
                this.GridUG.SetCellValue(e.RowHandle, this.GridUG.Columns["Empresa"], _Empresa);
                this.GridUG.SetCellValue(e.RowHandle, this.GridUG.Columns["Moneda"], _Empresa.Moneda);
                this.GridUG.SetCellValue(e.RowHandle, this.GridUG.Columns["ImpuestoIVA"], _Impuestos.FirstOrDefault());
                this.GridUG.SetCellValue(e.RowHandle, this.GridUG.Columns["UnidadGestion"], _UnidadesGestion.FirstOrDefault());
                this.GridUG.SetCellValue(e.RowHandle, this.GridUG.Columns["CuentaContable"], _CuentasContables.FirstOrDefault());
                this.GridUG.SetCellValue(e.RowHandle, this.GridUG.Columns["CuentaDescuentos"], _CuentasContables.FirstOrDefault());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Every committed cell edit in GridUG goes through SetModified, with no filtering by
        /// column.
        /// </summary>
        private void ConfigUGView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            try
            {
                SetModified(GridUG);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Reports only the first null field, in the order UnidadGestion, CuentaContable,
        /// CuentaDescuentos, Moneda. Both account fields use the CuentaContable display name, so
        /// the message alone does not tell them apart. Calidad and ImpuestoIVA are not required.
        /// </summary>
        private void ConfigUGView_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            try
            {
                // Nothing to check when the grid supplies no row object.
                if (e.Value == null)
                    return;

                ConfiguracionContableUnidadGestion cont = (ConfiguracionContableUnidadGestion)e.Value;
                if (cont.UnidadGestion == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(UnidadGestion).Name)));
                else if (cont.CuentaContable == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(CuentaContable).Name)));
                else if (cont.CuentaDescuentos == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(CuentaContable).Name)));
                else if (cont.Moneda == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(Moneda).Name)));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Config Impuestos
        private void bNewConfigImpuestos_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                UIHelper.HandleNewItem(GridImpuestos);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Same removal pattern as the UG grid: the row leaves the bound collection but stays in
        /// _ConfigImpuestos, flagged as deleted.
        /// </summary>
        private void bRemoveConfigImpuestos_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                ImpuestoEmpresa item = GridControlHelper.GetFocusedItem<ImpuestoEmpresa>(GridImpuestos);
                if (item == null)
                    return;

                ImpuestoEmpresa it = RemoveFromGrid<ImpuestoEmpresa>(GridImpuestos, ConfigImpuestos, true);
                if (it != null) it.MarkAsDeleted();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Same defaults as the UG grid: company, its currency, the first tax and the first
        /// account, each null if its lookup is empty.
        /// </summary>
        private void ConfigImpuestosView_InitNewRow(object sender, DevExpress.Xpf.Grid.InitNewRowEventArgs e)
        {
            try
            {
                this.GridImpuestos.SetCellValue(e.RowHandle, this.GridImpuestos.Columns["Empresa"], _Empresa);
                this.GridImpuestos.SetCellValue(e.RowHandle, this.GridImpuestos.Columns["Moneda"], _Empresa.Moneda);
                this.GridImpuestos.SetCellValue(e.RowHandle, this.GridImpuestos.Columns["Impuesto"], _Impuestos.FirstOrDefault());
                this.GridImpuestos.SetCellValue(e.RowHandle, this.GridImpuestos.Columns["CuentaContable"], _CuentasContables.FirstOrDefault());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ConfigImpuestosView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            try
            {
                SetModified(GridImpuestos);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Reports only the first null of Impuesto, CuentaContable and Moneda; a row with both
        /// Impuesto and Moneda null shows the Impuesto message until that column is filled.
        /// </summary>
        private void ConfigImpuestosView_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            try
            {
                if (e.Value == null)
                    return;

                ImpuestoEmpresa cont = (ImpuestoEmpresa)e.Value;
                if (cont.Impuesto == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(Impuesto).Name)));
                else if (cont.CuentaContable == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(CuentaContable).Name)));
                else if (cont.Moneda == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(Moneda).Name)));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Config TC
        private void bNewConfigTC_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                UIHelper.HandleNewItem(GridTC);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Same removal pattern: the entity stays in _ConfigTC and is flagged for deletion.
        /// </summary>
        private void bRemoveConfigTC_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                ConfiguracionContableTarjetaCredito item = GridControlHelper.GetFocusedItem<ConfiguracionContableTarjetaCredito>(GridTC);
                if (item == null)
                    return;

                ConfiguracionContableTarjetaCredito it = RemoveFromGrid<ConfiguracionContableTarjetaCredito>(GridTC, ConfigTC, true);
                if (it != null) it.MarkAsDeleted();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Defaults TarjetaCredito and CuentaContable to the first lookup entries, or null when a
        /// lookup has none.
        /// </summary>
        private void ConfigTCView_InitNewRow(object sender, DevExpress.Xpf.Grid.InitNewRowEventArgs e)
        {
            try
            {
                this.GridTC.SetCellValue(e.RowHandle, this.GridTC.Columns["Empresa"], _Empresa);
                this.GridTC.SetCellValue(e.RowHandle, this.GridTC.Columns["Moneda"], _Empresa.Moneda);
                this.GridTC.SetCellValue(e.RowHandle, this.GridTC.Columns["TarjetaCredito"], _TarjetasCredito.FirstOrDefault());
                this.GridTC.SetCellValue(e.RowHandle, this.GridTC.Columns["CuentaContable"], _CuentasContables.FirstOrDefault());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ConfigTCView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            try
            {
                SetModified(GridTC);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Reports the first null among TarjetaCredito, CuentaContable and Moneda.
        /// </summary>
        private void ConfigTCView_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            try
            {
                if (e.Value == null)
                    return;

                ConfiguracionContableTarjetaCredito cont = (ConfiguracionContableTarjetaCredito)e.Value;
                if (cont.TarjetaCredito == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(TarjetaCredito).Name)));
                else if (cont.CuentaContable == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(CuentaContable).Name)));
                else if (cont.Moneda == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(Moneda).Name)));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #region Config Mov Caja
        private void bNewConfigMovCaja_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                UIHelper.HandleNewItem(GridMovCaja);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Same removal pattern: the entity stays in _ConfigMovCaja and is flagged for deletion.
        /// </summary>
        private void bRemoveConfigMovCaja_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                TipoMovimientoCajaEmpresa item = GridControlHelper.GetFocusedItem<TipoMovimientoCajaEmpresa>(GridMovCaja);
                if (item == null)
                    return;

                TipoMovimientoCajaEmpresa it = RemoveFromGrid<TipoMovimientoCajaEmpresa>(GridMovCaja, ConfigMovCaja, true);
                if (it != null) it.MarkAsDeleted();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Defaults TipoMovimientoCaja and CuentaContable to the first lookup entries, or null when
        /// a lookup has none.
        /// </summary>
        private void ConfigMovCajaView_InitNewRow(object sender, DevExpress.Xpf.Grid.InitNewRowEventArgs e)
        {
            try
            {
                this.GridMovCaja.SetCellValue(e.RowHandle, this.GridMovCaja.Columns["Empresa"], _Empresa);
                this.GridMovCaja.SetCellValue(e.RowHandle, this.GridMovCaja.Columns["Moneda"], _Empresa.Moneda);
                this.GridMovCaja.SetCellValue(e.RowHandle, this.GridMovCaja.Columns["TipoMovimientoCaja"], _MovimientosCaja.FirstOrDefault());
                this.GridMovCaja.SetCellValue(e.RowHandle, this.GridMovCaja.Columns["CuentaContable"], _CuentasContables.FirstOrDefault());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ConfigMovCajaView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            try
            {
                SetModified(GridMovCaja);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Reports the first null among TipoMovimientoCaja, CuentaContable and Moneda.
        /// </summary>
        private void ConfigMovCajaView_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            try
            {
                if (e.Value == null)
                    return;

                TipoMovimientoCajaEmpresa cont = (TipoMovimientoCajaEmpresa)e.Value;
                if (cont.TipoMovimientoCaja == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(TipoMovimientoCaja).Name)));
                else if (cont.CuentaContable == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(CuentaContable).Name)));
                else if (cont.Moneda == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(Moneda).Name)));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Config MP
        private void bNewConfigMP_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                UIHelper.HandleNewItem(GridMP);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Same removal pattern: the entity stays in _ConfigMP and is flagged for deletion.
        /// </summary>
        private void bRemoveConfigMP_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                TipoMedioPagoEmpresa item = GridControlHelper.GetFocusedItem<TipoMedioPagoEmpresa>(GridMP);
                if (item == null)
                    return;

                TipoMedioPagoEmpresa it = RemoveFromGrid<TipoMedioPagoEmpresa>(GridMP, ConfigMP, true);
                if (it != null) it.MarkAsDeleted();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Only company and currency are preset; TipoMedioPago and CuentaContable stay null here
        /// and are filled by ConfigMPView_CellValueChanged, depending on which column the user
        /// edits first.
        /// </summary>
        private void ConfigMPView_InitNewRow(object sender, DevExpress.Xpf.Grid.InitNewRowEventArgs e)
        {
            try
            {
                this.GridMP.SetCellValue(e.RowHandle, this.GridMP.Columns["Empresa"], _Empresa);
                this.GridMP.SetCellValue(e.RowHandle, this.GridMP.Columns["Moneda"], _Empresa.Moneda);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Requests passed from ConfigMPView_CellValueChanging to ConfigMPView_CellValueChanged for
        /// the same edit: the first asks for a default account, the second for a default payment
        /// type.
        /// </summary>
        private bool _SetFstCuentaMP;
        private bool _SetFstTipoMP;
        /// <summary>
        /// Decides which default the edit needs. Choosing a non-Vale TipoMedioPago requests a
        /// default account; choosing a Vale requests nothing, because Vale rows must have no
        /// account. Editing any other column while the row has no TipoMedioPago requests a default
        /// type.
        /// </summary>
        private void ConfigMPView_CellValueChanging(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            try
            {
                TipoMedioPagoEmpresa medioPago = e.Row as TipoMedioPagoEmpresa;
                if (e.Column.FieldName == "TipoMedioPago")
                {
                    TipoMedioPago tmed = e.Value as TipoMedioPago;
                    if (tmed != null)
                    {
                        if (tmed.TipoMPago != TipoMPago.Vale)
                            _SetFstCuentaMP = true;
                    }
                }
                else
                {
                    // Example: on a fresh row the user first chooses a CuentaContable;
                    // TipoMedioPago is null here, so the Changed handler puts the first entry of
                    // _MediosPago into it.
                    if (GridMP.GetCellValue(e.RowHandle, GridMP.Columns["TipoMedioPago"]) == null)
                        _SetFstTipoMP = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Applies the requested defaults once the new value is in place, only into cells that are
        /// still null and only when the matching lookup has entries.
        /// </summary>
        private void ConfigMPView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            try
            {
                SetModified(GridMP);

                if (_SetFstCuentaMP && GridMP.GetCellValue(e.RowHandle, GridMP.Columns["CuentaContable"]) == null && _CuentasContables.Any())
                    GridMP.SetCellValue(e.RowHandle, GridMP.Columns["CuentaContable"], _CuentasContables.FirstOrDefault());
                // Cleared unconditionally, so a request that could not be applied does not carry
                // over to a later edit or another row.
                _SetFstCuentaMP = false;

                if (_SetFstTipoMP && GridMP.GetCellValue(e.RowHandle, GridMP.Columns["TipoMedioPago"]) == null && _MediosPago.Any())
                    GridMP.SetCellValue(e.RowHandle, GridMP.Columns["TipoMedioPago"], _MediosPago.FirstOrDefault());
                _SetFstTipoMP = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// A Vale payment type must have no account, and any other type must have one. While
        /// TipoMedioPago is still null the cell is not checked, and the row check reports it.
        /// </summary>
        private void CuentaContable_ConfigMP_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                if (e.Column.Visible)
                {
                    // The row's current TipoMedioPago decides which of the two account rules
                    // applies to the edited value.
                    TipoMedioPagoEmpresa medioPago = e.Row as TipoMedioPagoEmpresa;
                    if (medioPago.TipoMedioPago == null)
                        return;
                    if (e.Value == null)
                    {
                        if (medioPago.TipoMedioPago.TipoMPago != TipoMPago.Vale)
                            e.SetError(string.Format(Messages.Validation_Empty, e.Column.Header.ToString()));
                    }
                    else
                    {
                        // Example: with a Vale type, choosing any account fails with the
                        // CuentaNoAplica message, and clearing the account makes the cell pass.
                        if (medioPago.TipoMedioPago.TipoMPago == TipoMPago.Vale)
                            e.SetError(string.Format(Labels.ConfigContable_ValidateTipoMedioPagoEmpresa_CuentaNoAplica, ResourceHelper.GetEntytyDisplayName(typeof(Vale).Name)));
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Applies the same account rule to the whole row, which also covers an account chosen
        /// before the type, when the cell validator returned early. A null TipoMedioPago is
        /// reported first and Moneda last, one message at a time.
        /// </summary>
        private void ConfigMPView_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            try
            {
                if (e.Value == null)
                    return;

                TipoMedioPagoEmpresa cont = (TipoMedioPagoEmpresa)e.Value;
                if (cont.TipoMedioPago == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(TipoMedioPago).Name)));
                else if (cont.CuentaContable == null && cont.TipoMedioPago.TipoMPago != TipoMPago.Vale)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(CuentaContable).Name)));
                else if (cont.CuentaContable != null && cont.TipoMedioPago.TipoMPago == TipoMPago.Vale)
                    e.SetError(string.Format(Labels.ConfigContable_ValidateTipoMedioPagoEmpresa_CuentaNoAplica, ResourceHelper.GetEntytyDisplayName(typeof(Vale).Name)));
                else if (cont.Moneda == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(Moneda).Name)));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Config Vales
        private void bNewConfigV_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                UIHelper.HandleNewItem(GridV);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Same removal pattern: the entity stays in _ConfigV and is flagged for deletion.
        /// </summary>
        private void bRemoveConfigV_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                ConfiguracionContableVale item = GridControlHelper.GetFocusedItem<ConfiguracionContableVale>(GridV);
                if (item == null)
                    return;

                ConfiguracionContableVale it = RemoveFromGrid<ConfiguracionContableVale>(GridV, ConfigV, true);
                if (it != null) it.MarkAsDeleted();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// TipoDocumento defaults to the first Vale document type; CuentaCobro and CuentaEmision
        /// both get the first account.
        /// </summary>
        private void ConfigVView_InitNewRow(object sender, DevExpress.Xpf.Grid.InitNewRowEventArgs e)
        {
            try
            {
                this.GridV.SetCellValue(e.RowHandle, this.GridV.Columns["Empresa"], _Empresa);
                this.GridV.SetCellValue(e.RowHandle, this.GridV.Columns["Moneda"], _Empresa.Moneda);
                this.GridV.SetCellValue(e.RowHandle, this.GridV.Columns["TipoDocumento"], _TiposVale.FirstOrDefault());
                this.GridV.SetCellValue(e.RowHandle, this.GridV.Columns["CuentaCobro"], _CuentasContables.FirstOrDefault());
                this.GridV.SetCellValue(e.RowHandle, this.GridV.Columns["CuentaEmision"], _CuentasContables.FirstOrDefault());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ConfigVView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            try
            {
                SetModified(GridV);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Both account checks name CuentaContable in the message, so the message alone does not
        /// tell CuentaCobro from CuentaEmision.
        /// </summary>
        private void ConfigVView_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            try
            {
                if (e.Value == null)
                    return;

                ConfiguracionContableVale cont = (ConfiguracionContableVale)e.Value;
                if (cont.TipoDocumento == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(TipoDocumento).Name)));
                else if (cont.CuentaCobro == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(CuentaContable).Name)));
                else if (cont.CuentaEmision == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(CuentaContable).Name)));
                else if (cont.Moneda == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(Moneda).Name)));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Config Sucursales
        /// <summary>
        /// GridS edits the Sucursales entities directly; this is the only GridS handler in this
        /// region, so edits there only mark the form modified.
        /// </summary>
        private void ConfigSView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            try
            {
                SetModified(GridS);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Config Cuentas Grales

        private void bNewConfigCGral_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                UIHelper.HandleNewItem(GridCuentasGrales);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Same removal pattern: the entity stays in _ConfigCGral and is flagged for deletion.
        /// </summary>
        private void bRemoveConfigCGral_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                ConfContableEmpresaGen item = GridControlHelper.GetFocusedItem<ConfContableEmpresaGen>(GridCuentasGrales);
                if (item == null)
                    return;

                ConfContableEmpresaGen it = RemoveFromGrid<ConfContableEmpresaGen>(GridCuentasGrales, ConfigCuentasGrales, true);
                if (it != null) it.MarkAsDeleted();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Requires CuentaContable, then Moneda; TipoCuenta is not checked here.
        /// </summary>
        private void ConfigCuentaGral_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            try
            {
                if (e.Value == null)
                    return;

                ConfContableEmpresaGen cont = (ConfContableEmpresaGen)e.Value;
                if (cont.CuentaContable == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(CuentaContable).Name)));
                else if (cont.Moneda == null)
                    e.SetError(string.Format(Messages.Validation_Empty, ResourceHelper.GetEntytyDisplayName(typeof(Moneda).Name)));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ConfigCuentasGralesView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            try
            {
                SetModified(GridCuentasGrales);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// TipoCuenta defaults to the first converter value and CuentaContable to the first of the
        /// company's accounts.
        /// </summary>
        private void ConfigCuentasGralesView_InitNewRow(object sender, DevExpress.Xpf.Grid.InitNewRowEventArgs e)
        {
            try
            {
                this.GridCuentasGrales.SetCellValue(e.RowHandle, this.GridCuentasGrales.Columns["Empresa"], _Empresa);
                this.GridCuentasGrales.SetCellValue(e.RowHandle, this.GridCuentasGrales.Columns["Moneda"], _Empresa.Moneda);
                this.GridCuentasGrales.SetCellValue(e.RowHandle, this.GridCuentasGrales.Columns["TipoCuenta"], _CuentasGrales.FirstOrDefault());
                this.GridCuentasGrales.SetCellValue(e.RowHandle, this.GridCuentasGrales.Columns["CuentaContable"], _CuentasContables.FirstOrDefault());

           }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Load
        /// <summary>
        /// Rebuilds all state from a recreated query context, in an order that matters: record
        /// lists, then their observable wrappers and mirroring handlers, then lookups, then
        /// InitializeComponent on first load, which creates the named combo boxes
        /// RefreshCuentasLookup fills. Called with true from the constructor and with false to
        /// discard edits.
        /// </summary>
        private void LoadData(bool initializeComponent = false)
        {
            // Recreated first so every Facade call below goes through the new context.
            _QueryHelper.ReCreateContext();
            _ConfigUG = Facade.GetAllObject<ConfiguracionContableUnidadGestion>(_QueryHelper);
            _ConfigImpuestos = Facade.GetAllObject<ImpuestoEmpresa>(_QueryHelper);
            _ConfigTC = Facade.GetAllObject<ConfiguracionContableTarjetaCredito>(_QueryHelper);
            _ConfigMovCaja = Facade.GetAllObject<TipoMovimientoCajaEmpresa>(_QueryHelper);
            _ConfigMP = Facade.GetAllObject<TipoMedioPagoEmpresa>(_QueryHelper);
            _ConfigV = Facade.GetAllObject<ConfiguracionContableVale>(_QueryHelper);
            _ConfigCGral = Facade.GetAllObject<ConfContableEmpresaGen>(_QueryHelper);

            ConfigUG = new ObservableCollection<ConfiguracionContableUnidadGestion>(_ConfigUG);
            ConfigImpuestos = new ObservableCollection<ImpuestoEmpresa>(_ConfigImpuestos);
            ConfigTC = new ObservableCollection<ConfiguracionContableTarjetaCredito>(_ConfigTC);
            ConfigMovCaja = new ObservableCollection<TipoMovimientoCajaEmpresa>(_ConfigMovCaja);
            ConfigMP = new ObservableCollection<TipoMedioPagoEmpresa>(_ConfigMP);
            ConfigV = new ObservableCollection<ConfiguracionContableVale>(_ConfigV);
            ConfigCuentasGrales = new ObservableCollection<ConfContableEmpresaGen>(_ConfigCGral);

            // Mirrors only additions into the backing list, so new grid rows reach the save call.
            // Removals are not mirrored: a removed entity stays in the backing list, where
            // MarkAsDeleted flags it.
            ConfigUG.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    _ConfigUG.AddRange(e.NewItems.Cast<ConfiguracionContableUnidadGestion>());
            };
            ConfigImpuestos.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    _ConfigImpuestos.AddRange(e.NewItems.Cast<ImpuestoEmpresa>());
            };
            ConfigTC.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    _ConfigTC.AddRange(e.NewItems.Cast<ConfiguracionContableTarjetaCredito>());
            };
            ConfigMovCaja.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    _ConfigMovCaja.AddRange(e.NewItems.Cast<TipoMovimientoCajaEmpresa>());
            };
            ConfigMP.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    _ConfigMP.AddRange(e.NewItems.Cast<TipoMedioPagoEmpresa>());
            };

            ConfigV.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    _ConfigV.AddRange(e.NewItems.Cast<ConfiguracionContableVale>());
            };
            ConfigCuentasGrales.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    _ConfigCGral.AddRange(e.NewItems.Cast<ConfContableEmpresaGen>());
            };

            ConfigUG.StartCollectionTrackings();
            ConfigImpuestos.StartCollectionTrackings();
            ConfigTC.StartCollectionTrackings();
            ConfigMovCaja.StartCollectionTrackings();
            ConfigMP.StartCollectionTrackings();
            ConfigV.StartCollectionTrackings();
            ConfigCuentasGrales.StartCollectionTrackings();

            // Sorted by Nombre, so the default put into a new row is the alphabetically first
            // entry.
            _UnidadesGestion = Facade.GetAllEmptyObject<UnidadGestion>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
            _Calidades = Facade.GetAllEmptyObject<Calidad>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
            _Monedas = Facade.GetAllEmptyObject<Moneda>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
            _Impuestos = Facade.GetAllEmptyObject<Impuesto>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
            _TarjetasCredito = Facade.GetAllEmptyObject<TarjetaCredito>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
            _MovimientosCaja = Facade.GetAllEmptyObject<TipoMovimientoCaja>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
            _MediosPago = Facade.GetAllEmptyObject<TipoMedioPago>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
            // Only document types of kind Vale, kept in the order Facade returns them rather than
            // sorted.
            _TiposVale = Facade.GetAllEmptyObject<TipoDocumento>(_QueryHelper).Where(x => x.Tipo == TipoDoc.Vale).ToList();
            // General account types come from the converter's value list, not from Facade.
            _CuentasGrales = TipoCuentaContableGeneralConverter.Values.ToList();

            // Branches come through the company's Sucursales navigation, are copied into a new
            // list and tracked before binding.
            Sucursales = Facade.GetEmptyObjectByID<Empresa>(App.SessionManager.Empresa.ID, _QueryHelper, true, x => x.Sucursales).Sucursales.ToList();
            Sucursales.StartCollectionTrackings();

            // Must run before RefreshCuentasLookup, which sets the named combo boxes created here.
            if (initializeComponent)
                InitializeComponent();

            _Empresa = Facade.GetObjectByID<Empresa>(App.SessionManager.Empresa.ID, _QueryHelper, false, x => x.ConfiguracionContable);

            // A company with no settings gets an empty ConfiguracionContableEmpresa attached, so
            // the form has something to bind and the save call receives it.
            if (_Empresa.ConfiguracionContable == null)
                _Empresa.ConfiguracionContable = new ConfiguracionContableEmpresa();

            ConfiguracionEmpresa = _Empresa.ConfiguracionContable;
            ConfiguracionEmpresa.StartNulleableTracking();

            // Account lookups are filled by their own method, which also sets the three
            // company-level account combo boxes.
            RefreshCuentasLookup();

            (Resources["UnidadGestionLookup"] as System.Windows.Data.CollectionViewSource).Source = _UnidadesGestion;
            (Resources["CalidadLookup"] as System.Windows.Data.CollectionViewSource).Source = _Calidades;
            (Resources["MonedaLookup"] as System.Windows.Data.CollectionViewSource).Source = _Monedas;
            (Resources["ImpuestoLookup"] as System.Windows.Data.CollectionViewSource).Source = _Impuestos;
            (Resources["TarjetaCreditoLookup"] as System.Windows.Data.CollectionViewSource).Source = _TarjetasCredito;
            (Resources["TipoMovimientoCajaLookup"] as System.Windows.Data.CollectionViewSource).Source = _MovimientosCaja;
            (Resources["TipoMedioPagoLookup"] as System.Windows.Data.CollectionViewSource).Source = _MediosPago;
            (Resources["TipoValeLookup"] as System.Windows.Data.CollectionViewSource).Source = _TiposVale;
            (Resources["TipoCuentaContableGralLookup"] as System.Windows.Data.CollectionViewSource).Source = _CuentasGrales;

            // The collection properties do not notify on their own, so these calls make the
            // bindings pick up the instances built by this load.
            RaisePropertyChanged(this, x => x.ConfigUG);
            RaisePropertyChanged(this, x => x.ConfigImpuestos);
            RaisePropertyChanged(this, x => x.ConfigTC);
            RaisePropertyChanged(this, x => x.ConfigMovCaja);
            RaisePropertyChanged(this, x => x.ConfigMP);
            RaisePropertyChanged(this, x => x.ConfiguracionEmpresa);
            RaisePropertyChanged(this, x => x.ConfigV);
            RaisePropertyChanged(this, x => x.Sucursales);
            RaisePropertyChanged(this, x => x.ConfigCuentasGrales);
        }

        /// <summary>
        /// Reloads accounts sorted by Codigo and, while a company is logged in, keeps only that
        /// company's accounts; the first of them becomes the default account for new rows in every
        /// grid. InitializeComponent must have run first, since this sets the named combo boxes.
        /// </summary>
        public void RefreshCuentasLookup()
        {
            _CuentasContables = Facade.GetAllEmptyObject<CuentaContable>(_QueryHelper).OrderBy(x => x.Codigo).ToList();
            if (App.SessionManager.Empresa != null)
                _CuentasContables = _CuentasContables.Where(x => x.IDEmpresa == App.SessionManager.Empresa.ID).ToList();
            (Resources["CuentaContableLookup"] as System.Windows.Data.CollectionViewSource).Source = _CuentasContables;
            // The three company-level account pickers share the same filtered list as the grid
            // lookups.
            CmbCuentaDescuentos.ItemsSource = _CuentasContables;
            CmbCuentaRedondeo.ItemsSource = _CuentasContables;
            CmbCuentaRecargos.ItemsSource = _CuentasContables;
        }
        #endregion
    }
}
