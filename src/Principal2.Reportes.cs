/*
 * Collects report and maintenance parameters from the user through MessageInputPopup dialogs and
 * passes them to the Facade or to report objects. The popup dialogs are built, shown with the
 * shared wait helper, and read back only when ShowWindowDialog returns true. Field values are read
 * back by the same key that created them, so each Add call and its GetFieldValue call must use the
 * same label. The rest of the class opens help pages as documents, maps notification types to menu
 * item names, and re-runs the search in an open CRM document.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using IPoint.Common.BL;
using IPoint.Server.BL;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Entities;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.UI.Clientes;
using IPoint.Reports.ReportesLegales;
using IPoint.Promociones.Commons;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI;
using IPoint.Commons.Utils;
using IPoint.Commons.UI.Properties;
using DevExpress.Xpf.Bars;
using System.Windows.Threading;
using System.Diagnostics.Eventing.Reader;
using DevExpress.Xpf.Docking;
using Commons = IPoint.Commons;

namespace BeldeVik
{
    /// <summary>
    /// Interaction logic for Principal2.xaml
    /// </summary>
    public partial class Principal2 : PrincipalBase, IPoint.Commons.UI.Interfaces.IPrincipal, IPoint.Commons.Interfaces.IPrincipalUtil
    {
        /// <summary>
        /// Asks for a start date and a flag, then has the Facade recompute invoice costs. Any
        /// exception, including a cancelled dialog's absence of work, is routed to ExceptionHandler
        /// rather than propagating.
        /// </summary>
        private void ActualizarCostosFacturas(WaitCursorHelper wait)
        {
            try
            {
                var msgInput = new MessageInputPopup("Actualizar Costos en Facturas");
                msgInput.AddLabel(labelText: Labels.ActualizarCostoFacturas);
                // The default start is the first day of the previous month: with today in month M,
                // the field starts on day one of month M-1.
                msgInput.AddDateField(Commons.Properties.EntitiesFields.Property_FechaDesde,
                    isMandatory: true, valor: DateTimeUtil.GetFirstDayOfMonth(DateTime.Today.AddMonths(-1)));
                msgInput.AddBoolField("Solo actualizar Facturas sin Costear", value: false);
                if (msgInput.ShowWindowDialog(wait) == true)
                {
                    var fechaDesde = (DateTime)msgInput.GetFieldValue(Commons.Properties.EntitiesFields.Property_FechaDesde);
                    // The bool field is created with value false, so the cast reads a definite
                    // value when the user leaves it untouched.
                    bool actualizarSoloFacturasSinCostear = (bool)msgInput.GetFieldValue("Solo actualizar Facturas sin Costear");
                    Facade.ActualizarCostosFacturas(fechaDesde, actualizarSoloFacturasSinCostear);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// Builds the IVA subdiary report from a date range, optional branch and starting page
        /// number and shows it in a preview dialog. Unlike ActualizarCostosFacturas, it has no
        /// try/catch, so failures reach the caller.
        /// </summary>
        private void GenerateSubDiarioIVA(WaitCursorHelper wait)
        {
            var msgInput = new MessageInputPopup("Subdiario de IVA");
            msgInput.AddDateField(Commons.Properties.EntitiesFields.Property_FechaDesde, 
                isMandatory: true, valor: DateTimeUtil.GetFirstDayOfMonth(DateTime.Today.AddMonths(-1)));
            // Paired with the start default, the range covers the whole previous month, from its
            // first to its last day.
            msgInput.AddDateField(Commons.Properties.EntitiesFields.Property_FechaHasta,
                isMandatory: true, valor: DateTimeUtil.GetLastDayOfMonth(DateTime.Today.AddMonths(-1)));
            // The branch list is loaded from the Facade with all filters null and sorted by Nombre
            // for display; the combo is optional, and its hint says that leaving it blank means
            // all branches.
            msgInput.AddComboField(Commons.Properties.EntitiesFields.Entity_Sucursal, "Dejar en blanco para traer todas las sucursales.",
                items: Facade.SearchSucursales(null, null, null, null).OrderBy(x => x.Nombre).ToList(),
                displayMemberPath: "Nombre", isMandatory: false);
            // The numeric mask admits up to thirteen digits.
            msgInput.AddTextField(Labels.SubdiarioIVA_StartPage, isMandatory: true, maskType: DevExpress.Xpf.Editors.MaskType.Numeric, mask: "############0;");

            if (msgInput.ShowWindowDialog(wait) == true)
            {
                var fechaDesde = (DateTime)msgInput.GetFieldValue(Commons.Properties.EntitiesFields.Property_FechaDesde);
                var fechaHasta = (DateTime)msgInput.GetFieldValue(Commons.Properties.EntitiesFields.Property_FechaHasta);
                var sucursal = (SucursalSelectionData)msgInput.GetFieldValue(Commons.Properties.EntitiesFields.Entity_Sucursal);
                // The masked text is parsed with int.Parse, so a value beyond int range throws
                // OverflowException here.
                int startPageLibroIva = int.Parse(StringUtils.ToStringOrEmpty(msgInput.GetFieldValue(Labels.SubdiarioIVA_StartPage)));
                var report = this.Facade.GenerarSubDiarioIVAReport(fechaDesde, fechaHasta, sucursal, startPageLibroIva);
                report.ShowPreviewDialog();
            }
        }

        /// <summary>
        /// Builds the income/expense subdiary on the client side. Cash movements are fetched for
        /// the range and branch, then filtered and wrapped in a single data object that becomes the
        /// report's only DataSource row.
        /// </summary>
        private void GenerateSubDiarioIngresosEgresos(WaitCursorHelper wait)
        {
            var msgInput = new MessageInputPopup("Subdiario de Ingresos/Egresos");
            msgInput.AddDateField(Commons.Properties.EntitiesFields.Property_FechaDesde,
                isMandatory: true, valor: DateTimeUtil.GetFirstDayOfMonth(DateTime.Today.AddMonths(-1)));
            msgInput.AddDateField(Commons.Properties.EntitiesFields.Property_FechaHasta,
                isMandatory: true, valor: DateTimeUtil.GetLastDayOfMonth(DateTime.Today.AddMonths(-1)));
            msgInput.AddComboField(Commons.Properties.EntitiesFields.Entity_Sucursal,
                items: Facade.SearchSucursales(null, null, null, null).OrderBy(x => x.Nombre).ToList(),
                displayMemberPath: "Nombre", isMandatory: false);
            msgInput.AddTextField(Labels.SubdiarioIVA_StartPage, isMandatory: true, maskType: DevExpress.Xpf.Editors.MaskType.Numeric, mask: "############0;");

            if (msgInput.ShowWindowDialog(wait) == true)
            {
                var fechaDesde = (DateTime)msgInput.GetFieldValue(Commons.Properties.EntitiesFields.Property_FechaDesde);
                var fechaHasta = (DateTime)msgInput.GetFieldValue(Commons.Properties.EntitiesFields.Property_FechaHasta);
                var sucursal = (SucursalSelectionData)msgInput.GetFieldValue(Commons.Properties.EntitiesFields.Entity_Sucursal);
                // The query receives the floor of the start date and the ceiling of the end date.
                // The data object below keeps the raw picked dates for display.
                var movimientos = Facade.GetMovimientosCajaByFilter(
                        DateTimeUtil.GetDateFloor(fechaDesde), DateTimeUtil.GetDateCeiling(fechaHasta),
                        null, null, null, sucursal.GetSelectionEntityID(), null, null, true
                    );
                // Drops movements whose Tipo_Medio_Pago_Medio_Pago equals 3 before they reach the
                // report.
                movimientos = movimientos.Where(x => x.Tipo_Medio_Pago_Medio_Pago != 3).ToList();
                int startPageLibroIva = int.Parse(StringUtils.ToStringOrEmpty(msgInput.GetFieldValue(Labels.SubdiarioIVA_StartPage)));
                // The start page goes to the report constructor here, whereas the IVA subdiary
                // passes it to the Facade.
                var report = new SubdiarioIngresosEgresosCaja(startPageLibroIva);

                var data = new MovimientosCajaSubdiarioData
                {
                    FechaDesde = fechaDesde,
                    FechaHasta = fechaHasta,
                    Sucursal = sucursal,
                    Movimientos = movimientos
                };

                // A one-element list is used because the report binds to a collection; the
                // movements travel inside that single element.
                report.DataSource = new List<MovimientosCajaSubdiarioData>
                {
                    data
                };

                report.ShowPreviewDialog();
            }
        }

        /// <summary>
        /// Asks for a date range and an output directory, has the Facade write the retail sales
        /// report files there, and then opens the directory.
        /// </summary>
        private void GenerateVentasMinoristasReport(WaitCursorHelper wait)
        {
            var msgInput = new MessageInputPopup("Ventas Minoristas (REGINFO)");
            msgInput.AddDateField(Commons.Properties.EntitiesFields.Property_FechaDesde,
                isMandatory: true, valor: DateTimeUtil.GetFirstDayOfMonth(DateTime.Today.AddMonths(-1)));
            msgInput.AddDateField(Commons.Properties.EntitiesFields.Property_FechaHasta,
                isMandatory: true, valor: DateTimeUtil.GetLastDayOfMonth(DateTime.Today.AddMonths(-1)));
            // The RegEx mask is `.:\\.*`, which requires input that starts with a drive letter,
            // colon and backslash.
            msgInput.AddTextField(Labels.ArqueoSelection_GenAsientos_DirectorioSalida,
                Labels.ArqueoSelection_GenAsientos_DirectorioSalida_Tip,
                true, DevExpress.Xpf.Editors.MaskType.RegEx, ".:\\\\.*");

            if (msgInput.ShowWindowDialog(wait) == true)
            {
                var fechaDesde = (DateTime)msgInput.GetFieldValue(Commons.Properties.EntitiesFields.Property_FechaDesde);
                var fechaHasta = (DateTime)msgInput.GetFieldValue(Commons.Properties.EntitiesFields.Property_FechaHasta);
                var rootPath = StringUtils.TrimOrEmpty(msgInput.GetFieldValue(IPoint.Commons.UI.Properties.Labels.ArqueoSelection_GenAsientos_DirectorioSalida) as string);
                // The existence check runs before the Facade call, so a missing directory raises a
                // BusinessException and nothing is generated.
                if (!Directory.Exists(rootPath))
                    throw new BusinessException("No se encontró el directorio: " + rootPath, ExceptionType.ErrorCargaDatos);

                Facade.GenerateVentasMinoristasReport(
                    DateTimeUtil.GetDateFloor(fechaDesde), DateTimeUtil.GetDateCeiling(fechaHasta),
                    rootPath);

                // The directory path is handed to Process.Start after generation completes.
                System.Diagnostics.Process.Start(rootPath);
            }
        }

        /// <summary>
        /// Opens the changelog page in an embedded browser document. The app context and the
        /// document are both keyed by the same submenu item.
        /// </summary>
        private void AbrirChangelog(WaitCursorHelper wait)
        {
            var web = new IPointWebBrowser(new BeldeVikApp(new Commons.UI.CasoUsoID(SubMenu_VerChangeLog)), "http://support.example/tiki-view_blog.php?blogId=3", "ChangeLog - beldeVik");
            OpenNewDocument(this.SubMenu_VerChangeLog, web, wait);
        }

        /// <summary>
        /// Opens the video channel page in the same way as the changelog, keyed by
        /// SubMenu_CanalYoutube.
        /// </summary>
        private void AbrirCanalYouTube(WaitCursorHelper wait)
        {
            var web = new IPointWebBrowser(new BeldeVikApp(new Commons.UI.CasoUsoID(SubMenu_CanalYoutube)), "https://www.youtube.com/channel/CHANNEL_ID_PLACEHOLDER", "Canal YouTube Brilania");
            OpenNewDocument(this.SubMenu_CanalYoutube, web, wait);
        }

        /// <summary>
        /// Returns the Name of the menu item that acts on a notification type. Types with no case
        /// fall through the switch and yield an empty string.
        /// </summary>
        public string GetNotificacionActionMenuName(TipoNotificacion tipoNotificacion)
        {
            switch (tipoNotificacion)
            {
                // These six stock and transfer notification types all lead to the stock remitos
                // menu.
                case TipoNotificacion.DispatchTransfer:
                case TipoNotificacion.CompletedTransferReceived:
                case TipoNotificacion.MovimientoStockRecibidoEnAlerta:
                case TipoNotificacion.ExportacionMovimientoStockExitosa:
                case TipoNotificacion.ErrorActualizacionMovEnTransitoStockCentral:
                case TipoNotificacion.ReporteStockSucursalIncosistente:
                    return SubMenu_StockRemitos.Name;
                case TipoNotificacion.PedidosEnEspera:
                    return SubMenu_StockPedidos.Name;
                case TipoNotificacion.ArqueosCaja:
                    return SubMenu_ConsultaArqueos.Name;
                case TipoNotificacion.StockAuditMovimientosPendientesSinConfirmar:
                    return SubMenu_StockAuditMovHold.Name;
            }
            return "";
        }

        /// <summary>
        /// Looks up a menu bar button by name through GetMenuButtonItem. It pairs with
        /// GetNotificacionActionMenuName, whose returned names can be passed here.
        /// </summary>
        public BarButtonItem GetBarButtonItem(string name)
        {
            return GetMenuButtonItem(name);
        }

        /// <summary>
        /// Supplies this window's Facade to PrincipalBase.
        /// </summary>
        protected override CommonFacade GetFacade()
        {
            return this.Facade;
        }

        /// <summary>
        /// Re-runs the search in the CRM calls document if DocumentOpened finds one for that menu
        /// item; when it returns null, nothing happens.
        /// </summary>
        internal void RefresCRMWindow(WaitCursorHelper wait)
        {
            var crmDocument = DocumentOpened(this.SubMenu_Clientes_CRMLlamados, wait);
            if (crmDocument != null)
            {
                var content = (crmDocument as DocumentPanel).Content;
                // The search is executed only when the panel content is a CRMLlamados, so other
                // content is left as is.
                if (content is CRMLlamados)
                    (content as CRMLlamados).ExecuteSearch(wait);
            }
        }
    }
}
