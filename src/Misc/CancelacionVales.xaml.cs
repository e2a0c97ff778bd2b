/*
 * Searches vouchers (Vale) and acts on them from a grid: cancelling, changing the expiry date,
 * linking a gift card code, viewing the issuing invoice, printing, emailing PDFs, and creating
 * vouchers one at a time or in bulk from text files. Filter values are kept in Search, which the
 * screen's controls and ClienteSel_ClienteChanged fill. DoSearch sends those filters to
 * ServerFacade.GetVales and refills ListVales in place. Each action works on the grid's focused
 * row or selected rows, and then refreshes the grid or runs the search again. Both creation paths
 * first need an authorization window for GENERACION_MASIVA_VALES, and they save that authorization
 * before searching again.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using IPoint.Common.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Properties;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.UI.Util;
using IPoint.Commons.UI.Util.XtraReportPreview;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static IPoint.Commons.UI.Util.ReportHelper;

namespace BeldeVik.Misc
{
    public partial class CancelacionVales
    {
        #region Inner classes
        /// <summary>
        /// Filter criteria that DoSearch passes to GetVales. ID and FormularioNumero are kept as
        /// text and parsed to long only when they are not blank.
        /// </summary>
        public class SearchData
        {
            public Sucursal Sucursal { get; set; }
            public bool? Utilizado { get; set; }
            public bool? Cancelado { get; set; }
            public Cliente Cliente { get; set; }
            public DateTime? EmisionDesde { get; set; }
            public DateTime? EmisionHasta { get; set; }
            public DateTime? VencimientoDesde { get; set; }
            public DateTime? VencimientoHasta { get; set; }
            public string ID { get; set; }
            public string FormularioSerie { get; set; }
            public string FormularioNumero { get; set; }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Created in the constructor with defaults: not used, not cancelled, emitted from five
        /// months ago, and the session branch.
        /// </summary>
        public SearchData Search { get;  set; }
        /// <summary>
        /// DoSearch clears and refills this same instance and never replaces it, so anything
        /// holding the reference sees the new results.
        /// </summary>
        public ObservableCollection<Vale> ListVales { get; set; }
        /// <summary>
        /// Loaded once with ImagenReportes included, so printing can look up each voucher's branch
        /// logo without another query.
        /// </summary>
        public List<Sucursal> Sucursales { get; set; }
        /// <summary>
        /// When true, DoSearch keeps only vouchers whose IsValeManual is true. When false, server
        /// results are shown unfiltered.
        /// </summary>
        public bool SoloValesGenerados { get; set; }

        #endregion
        /// <summary>
        /// Builds the default filters and loads branches before InitializeComponent. It then locks
        /// the branch combo, sets up the client selector and hooks the load and open events.
        /// </summary>
        public CancelacionVales(IIPointApp app)
            : base(app)
        {
            // DoSearch and Cancelar_Click cast Facade to ServerFacade without checking, so any
            // other facade is rejected here first.
            if (!(Facade is ServerFacade))
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            Search = new SearchData();
            Search.Utilizado = false;
            Search.Cancelado = false;
            // Only the lower emission bound is set. EmisionHasta stays null.
            Search.EmisionDesde = DateTime.Today.AddMonths(-5);
            ListVales = new ObservableCollection<Vale>();
            Sucursales = Facade.GetAllObject<Sucursal>(null, true, x => x.ImagenReportes);
            Search.Sucursal = app.SessionManager.Sucursal;
            InitializeComponent();
            // A user whose session has a branch can only search that branch, because the combo
            // keeps the branch set above.
            if (app.SessionManager.Sucursal != null)
                cmbSucursal.IsEnabled = false;


            // Runs after the control has loaded and checks PAGAR_VALE_POR_CI against the session's
            // security entity and the user's permissions.
            AfterLoaded += (a, b) =>
            {
                // Obtiene si el usuario tiene los permisos para ver el CI del dueno de un vale
                var entity = app.SessionManager.GetEntidadParaPermisoSeguridad();
                // The permission is looked up once per load. Losing it later does not hide the
                // column until the next load.
                bool hasSeeIdentityPermission = Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.PAGAR_VALE_POR_CI, entity, base.App.SessionManager.PermisosUsuario);
                // Solo si posee el permiso se ve la columna
                ColRef.Visible = ColRef.ShowInColumnChooser = hasSeeIdentityPermission;
            };

            // These client types are set before Init, so Init sees the full list.
            ClienteSel.ClientesMostrados = new[] { TipoCliente.AMBOS, TipoCliente.CONTADO, TipoCliente.FIDELIZADO };
            ClienteSel.Init(this);

            // Init runs again on every open, so the client selector is set up again each time the
            // screen is shown.
            Opened += (a, b) =>
            {
                ClienteSel.Init(this);
            };
        }

        /// <summary>
        /// This screen has no modification control container, so it returns null.
        /// </summary>
        protected override System.Windows.Media.Visual ModificationControlContainer
        {
            get 
            {
                return null;
            }
        }
        #region Props

        /// <summary>
        /// Exposes ContentTitle as the element used for the screen title.
        /// </summary>
        public override System.Windows.FrameworkElement ContentTitleElement
        {
            get
            {
                return ContentTitle;
            }
        }
        #endregion

        /// <summary>
        /// Opens a wait cursor and hands it to DoSearch. Errors that escape the search are reported
        /// through ExceptionHandler.
        /// </summary>
        private void BtnSearch_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    DoSearch(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Takes the caller's wait cursor, so the import and creation paths can reuse their own
        /// open cursor when they search again.
        /// </summary>
        private void DoSearch(WaitCursorHelper wait){
            try
            {
                // The query and the list refill run inside GridControlHelper.HandleSearch, which
                // receives the grid and the wait cursor.
                GridControlHelper.HandleSearch(GrdVales, wait, waitCursor =>
                   {
                       long? id = null;
                       // long.Parse throws on text such as "12a". That exception leaves the
                       // lambda, and the catch below reports anything that reaches it.
                       if (!StringUtils.IsNullOrWhiteSpace(Search.ID))
                           id = long.Parse(Search.ID);
                       long? formNumero = null;
                       if (!StringUtils.IsNullOrWhiteSpace(Search.FormularioNumero))
                           formNumero = long.Parse(Search.FormularioNumero);
                       // Each filter is sent as is, and branch and client are passed as entity
                       // IDs.
                       var vales = (Facade as ServerFacade).GetVales(
                            id,
                            IDsHelper.GetEntityID(Search.Sucursal),
                            Search.Utilizado, 
                            Search.Cancelado,
                            IDsHelper.GetEntityID(Search.Cliente), 
                            Search.EmisionDesde, 
                            Search.EmisionHasta, 
                            Search.VencimientoDesde,
                            Search.VencimientoHasta, 
                            Search.FormularioSerie, 
                            formNumero);
                       // The list is cleared before it is refilled, so each search replaces the
                       // previous results instead of adding to them.
                       ListVales.Clear();
                       if (SoloValesGenerados)
                           vales = vales.Where(x => x.IsValeManual == SoloValesGenerados).ToList();
                       vales.ForEach(x => ListVales.Add(x));
                   });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Cancels the focused voucher after the user confirms CancelValePopup, and stores the
        /// popup's description as the cancellation comment.
        /// </summary>
        private void Cancelar_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var popup = new CancelValePopup(ContainerWindow);
                    if (popup.ShowWindowDialog(wait) == true)
                    {
                        // Reads the focused row only after the popup is confirmed, so the row
                        // being cancelled is the one focused at that moment.
                        var currVale = GrdVales.GetFocusedRow() as Vale;
                        // Tracking starts before the cancellation fields are changed, so the date
                        // and comment below are set after it begins.
                        currVale.StartNulleableTracking();
                        // The cancellation time comes from the client machine's local clock.
                        currVale.FechaCancelacion = DateTime.Now;
                        currVale.ComentariosCancelacion = popup.Descripcion;
                        (Facade as ServerFacade).UpdateVale(currVale);
                        // The Vale object was changed in place, so the grid only needs a redraw,
                        // not a new query.
                        GrdVales.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Opens the invoice that issued the focused voucher. Vouchers with no issuing document get
        /// an information message instead.
        /// </summary>
        private void ViewDocument_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var vale = (Vale)GrdVales.GetFocusedRow();
                    // Returning inside the using still disposes the wait cursor.
                    if (vale == null) return;

                    if (vale.DocumentoEmision != null)
                    {
                        var IDDoc = vale.IsValeVendido == true ? vale.FacturasVendido[0].ID : vale.FacturasAutoGenerado[0].ID;

                        App.ViewDocument(ContainerWindow, TipoDoc.FACTURA, IDDoc, wait);
                    }
                    else
                    {
                       // The message is built from the session user's name, the voucher's creation
                       // date (short date format) and its comments.
                       MessageHandler.ShowInformationMessage(ContainerWindow, 
                        string.Format(Labels.CancelacionVales_ValeMessage, ISessionManager.Usuario.NombreUsuario, vale.FechaCreacion.ToShortDateString(), vale.Comentarios), wait);

                    }
                    

                   
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Changes the focused voucher's expiry date to a date the user picks.
        /// </summary>
        private void CambiarVencimiento_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var vale = (Vale)GrdVales.GetFocusedRow();
                    if (vale == null) return;

                    var popup = new MessageInputPopup(Labels.CancelacionVales_CambiarVencimiento, null, true, true);
                    popup.AddLabel(Labels.CancelacionVales_CambiarVencimiento, "", "");
                    // The date field is required and defaults to seven days from today.
                    popup.AddDateField(Labels.CancelacionVales_Fecha, "", true, null, DateTime.Today.AddDays(7));
                   
                    if (popup.ShowWindowDialog(wait) == true)
                    {
                        //Grabar vencimiento
                        var newDate = (DateTime)popup.GetFieldValue(Labels.CancelacionVales_Fecha);
                        // The server is updated first. The local object and grid change only if
                        // that call does not throw.
                        Facade.CambiarVencimientoVale(IDsHelper.GetEntityID(vale), newDate);
                        vale.Vencimiento = newDate;
                        GrdVales.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Links a gift card code to the focused voucher through a required text field.
        /// </summary>
        private void AsociarGiftCard_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var vale = (Vale)GrdVales.GetFocusedRow();
                    if (vale == null) return;

                    var popup = new MessageInputPopup(Labels.CancelacionVales_AsociarGiftCard, null, true, true);

                    popup.AddTextField(Labels.CancelacionVales_Codigo, Labels.CancelacionVales_ToolTipCodigo, true);
                    if (popup.ShowWindowDialog(wait) == true)
                    {
                        // The code is read as text and used exactly as entered.
                        var newGiftcard = popup.GetFieldValue(Labels.CancelacionVales_Codigo).ToString();
                        // As with the expiry date, the server call comes before the local update,
                        // so a failure leaves the grid unchanged.
                        Facade.AsociarGiftCardVale(IDsHelper.GetEntityID(vale), newGiftcard);
                        vale.CodigoGiftCard = newGiftcard;
                        GrdVales.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Creates vouchers in bulk from data files. It needs authorization, then parsed file rows,
        /// then a currency and document type, before CrearValePorCSV runs.
        /// </summary>
        private void bImportData_ItemClick(object sender, ItemClickEventArgs e)
        { 
            try
            {
                using (var wait = WaitCursor())
                {
                    //Autorización para la generación masiva de vales
                    var autWindow = new AutorizacionWindow(this.App, ContainerWindow, typeof(Vale), 0, Labels.CancelacionVales_AutValesTitle, Labels.CancelacionVales_AutValesDenied, null,
                        null, true, FuncionesSeguridadCodes.GENERACION_MASIVA_VALES);

                    
                    // Files are only read after authorization succeeds. Refusing authorization
                    // ends the action with nothing created.
                    if (autWindow.ShowWindowDialog(wait) == true)
                    {
                        // Null means the format choice was cancelled or a file failed to parse. An
                        // empty list means the file dialog was dismissed. Both end the action
                        // here.
                        List<ValeSelectionData> fileValidEntities = LeerArchivoValesCSV();
                        if (fileValidEntities == null || fileValidEntities.Count == 0) return;

                        //Elegir Moneda y Documento
                        var monedas = Facade.GetAllObject<Moneda>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
                        // Only non-manual VALE document types printed in VENTA mode are offered.
                        var documentos = Facade.GetAllObject<TipoDocumento>(_QueryHelper).Where(x => !x.Manual && x.Tipo == TipoDoc.VALE && x.ModoImpresion == ModoImpresion.VENTA).ToList();
                        var selMonCur = new MessageInputPopup("Seleccionar Moneda y Documento", null, true, true);
                        selMonCur.AddComboField(EntitiesFields.Entity_Moneda, null, true, monedas);
                        selMonCur.AddComboField(EntitiesFields.Entity_Documento, null, true, documentos);
                        // The currency and document popup gets no wait cursor, unlike the other
                        // popups in this handler.
                        if (selMonCur.ShowWindowDialog(null) == true)
                        {
                            var moneda = (Moneda)selMonCur.GetFieldValue(EntitiesFields.Entity_Moneda);
                            var tipoDoc = (TipoDocumento)selMonCur.GetFieldValue(EntitiesFields.Entity_Documento);

                            // All rows from every selected file go to the server in one call, with
                            // the single currency and document type chosen above.
                            Facade.CrearValePorCSV(fileValidEntities, IDsHelper.GetEntityID(moneda), IDsHelper.GetEntityID(tipoDoc));


                            // A failure while saving the authorization is swallowed, so the
                            // vouchers already created are still shown by the search below.
                            try { Facade.SaveAutorizacion(autWindow.Autorizacion);      }  catch {}
                            // Searches again with the current filters. New vouchers appear only if
                            // they match those filters.
                            DoSearch(wait);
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
        /// Lets the user pick one or more .txt or .csv files and parses each with a
        /// DataImportFormat. It returns the combined rows as ValeSelectionData.
        /// </summary>
        private List<ValeSelectionData> LeerArchivoValesCSV()
        {
            var a = new List<ValeSelectionData>();
            // Configure open file dialog box
            var dlg = new OpenFileDialog();
            dlg.DefaultExt = ".txt";
            // Several files can be chosen, and their parsed rows are joined into one list in the
            // order of FileNames.
            dlg.Multiselect = true;
            dlg.Filter = Labels.ArchivosDeDatos + " (*.txt,*.csv)|*.txt;*.csv"; // Filter files by extension

            // Show open file dialog box
            var result = dlg.ShowDialog();

            // Process open file dialog box results 
            if (result == true)
            {
                using (var wait = WaitCursor())
                {
                    DataImportFormat fileFormats = null;

                    try
                    {
                        // Only formats of type IMPORTACION_CVS_VALES are offered. If none exist, a
                        // BusinessException is thrown.
                        var availableFormats = Facade.GetAllDataImportFormats(DataImportType.IMPORTACION_CVS_VALES, _QueryHelper);
                        if (!availableFormats.Any())
                            throw new BusinessException(String.Format(Labels.ImportFile_NoFormatsDefinedOfType, DataImportType.IMPORTACION_CVS_VALES), ExceptionType.TYPE_BUSINESS);

                        // With exactly one format it is used without asking. With two or more, the
                        // user picks one from a combo.
                        if (availableFormats.Count == 1)
                            fileFormats = availableFormats.First();
                        else
                        {
                            var selectButtonPopup = new MessageInputPopup(Labels.ImportData_ImportFormat_Title, null, true, true);
                            var label = Labels.ImportData_ImportFormat_Label;
                            selectButtonPopup.AddComboField(label, null, true, availableFormats, null);

                            result = selectButtonPopup.ShowWindowDialog(wait);
                            if (result == true)
                            {
                                fileFormats = (DataImportFormat)selectButtonPopup.GetFieldValue(label);
                            }
                            else
                            {
                                // Cancelling the format choice returns null, which the caller
                                // treats like an empty result.
                                return null;
                            }
                        }
                        if (fileFormats == null) return null;

                        foreach(var path in dlg.FileNames){
                            // Reads the file's first line to show it to the user. An empty file
                            // makes First throw, and that ends in the generic catch below.
                            var strIgnorarPrimeraLinea = File.ReadLines(path).First();
                            // The user is asked separately for each file whether to skip its first
                            // line, for example a header row.
                            var ignorarPrimeraLinea = MessageHandler.ShowConfirmationMessage(ContainerWindow, String.Format(Labels.ImportProduct_IgnoreFirstLine, strIgnorarPrimeraLinea));

                            var selection = Facade.ParseDataFile(path, fileFormats, ignorarPrimeraLinea);
                            // Cast throws if the parser returns rows of another type, and that
                            // also ends in the generic catch.
                            var fileValidEntities = selection.Cast<ValeSelectionData>().ToList();
                            a.AddRange(fileValidEntities);
                        }
                    }
                    catch (BusinessException)
                    {
                        // Business errors are rethrown so the caller's ExceptionHandler shows
                        // their own message instead of the generic invalid file one.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any other failure discards rows already read from earlier files and
                        // returns null, so nothing is imported.
                        MessageHandler.ShowErrorMessage(ContainerWindow, Labels.DataImport_InvalidFile, null);
                        return null;
                    }
                }
            }
            // Reached with an empty list when the file dialog was dismissed.
            return a;
        }

        /// <summary>
        /// Creates one voucher for a cash client after authorization. The user enters currency,
        /// document type, branch, amount, optional gift card code, optional expiry and comments.
        /// </summary>
        private void bCrearVale_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var autWindow = new AutorizacionWindow(this.App, ContainerWindow, typeof(Vale), 0, Labels.CancelacionVales_AutValesTitle, Labels.CancelacionVales_AutValesDenied, null,
                        null, true, FuncionesSeguridadCodes.GENERACION_MASIVA_VALES);

                    
                    if (autWindow.ShowWindowDialog(wait) == true)
                    {
                        // Reuses the shared client selection window and limits it to CONTADO
                        // clients.
                        var clientesDialog = SingletonEntitySelectionWindow<Cliente, ClienteSelection>.GetSingle(this.App, wait, false);
                        clientesDialog.SetTipoCliente(ClienteSelection.TipoClienteFiltro.CONTADO);
                        if (clientesDialog.ShowPopup(ContainerWindow, wait))
                        {
                            //Si el usuario selecciono un cliente
                            if(clientesDialog.SelectedItem != null)
                            {
                                // Reloads the client by the selected ID so that FullNombre and
                                // IDCliente come from the server. If no client is found, an
                                // exception is thrown.
                                var cliente = Facade.GetAllClientesBase(new List<long> { clientesDialog.SelectedItem.ID }, _QueryHelper).FirstOrDefault();
                                if (cliente == null) throw new ErrorDeProgramacionException(string.Format("No se encontro ningun cliente con el ID {0}", clientesDialog.SelectedItem.ID));

                                //Hay que crear el vale
                                //Buscar las monedas y las tiposdoc para mostrarle en el prompt
                                var monedas = Facade.GetAllObject<Moneda>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
                                var documentos = Facade.GetAllObject<TipoDocumento>(_QueryHelper)
                                                .Where(x => !x.Manual && x.Tipo == TipoDoc.VALE && x.ModoImpresion == ModoImpresion.VENTA)
                                                .ToList();
                                // Unlike the search combo, every branch is offered here, not only
                                // the session branch.
                                var sucursales = Facade.GetAllObject<Sucursal>(_QueryHelper);

                                //Mostrar el popup para que elija los datos
                                var popupCrearVale = new MessageInputPopup("Generar Vale", null, true, true);
                                popupCrearVale.AddLabel(EntitiesFields.Entity_Cliente, null, cliente.FullNombre);
                                popupCrearVale.AddComboField(EntitiesFields.Entity_Moneda, null, true, monedas );
                                popupCrearVale.AddComboField(EntitiesFields.Entity_Documento, null, true, documentos);
                                popupCrearVale.AddComboField(EntitiesFields.Property_Sucursal, null, true, sucursales);
                                // Required numeric field with the "N" display format. Its value is
                                // later converted with Convert.ToDecimal.
                                popupCrearVale.AddTextField(EntitiesFields.Property_Monto,  null, true, MaskType.Numeric, "N");
                                popupCrearVale.AddTextField(EntitiesFields.Vale_CodigoGiftCard, "Código de la GiftCard", false);
                                popupCrearVale.AddDateField(EntitiesFields.Property_FechaVencimiento, null, false);
                                popupCrearVale.AddDescripcionField(EntitiesFields.Property_Comentarios, null, true);
                                if (popupCrearVale.ShowWindowDialog(wait) == true)
                                {
                                    var moneda = (Moneda)popupCrearVale.GetFieldValue(EntitiesFields.Entity_Moneda);
                                    var tipoDoc = (TipoDocumento)popupCrearVale.GetFieldValue(EntitiesFields.Entity_Documento);
                                    var sucursal = (Sucursal)popupCrearVale.GetFieldValue(EntitiesFields.Property_Sucursal);
                                    var monto = Convert.ToDecimal(popupCrearVale.GetFieldValue(EntitiesFields.Property_Monto));
                                    DateTime? vencimiento = null;
                                    // An empty expiry field stays null and is passed on as null.
                                    if (popupCrearVale.GetFieldValue(EntitiesFields.Property_FechaVencimiento) != null)
                                    {
                                        vencimiento = Convert.ToDateTime(popupCrearVale.GetFieldValue(EntitiesFields.Property_FechaVencimiento));
                                    }
                                    var comentarios = (string) popupCrearVale.GetFieldValue(EntitiesFields.Property_Comentarios);
                                    var codigoGiftCard = (string)popupCrearVale.GetFieldValue(EntitiesFields.Vale_CodigoGiftCard);
                                    // The reference is the amount followed by today's short date,
                                    // both formatted in the current culture. For example, 1500.5
                                    // becomes "1500.5 " plus the date in a culture that uses a
                                    // dot.
                                    var referencia = Convert.ToDecimal(monto).ToString() + " " + DateTime.Today.ToShortDateString();

                                    // The branch is sent by its Codigo, not its ID, and the
                                    // company comes from the session.
                                    Facade.CrearVale(
                                        new EntityID<Cliente>(cliente.IDCliente),
                                        IDsHelper.GetEntityID(moneda),
                                        monto,
                                        IDsHelper.GetEntityID(tipoDoc),
                                        comentarios,
                                        sucursal.Codigo,
                                        referencia,
                                        vencimiento,
                                        ISessionManager.Empresa.ID,
                                        codigoGiftCard
                                    );

                                     // As with bulk import, a failure while saving the
                                     // authorization does not undo the created voucher or stop the
                                     // search that follows.
                                     try {
                                        Facade.SaveAutorizacion(autWindow.Autorizacion);
                                     }
                                     catch {}
                                     DoSearch(wait);

                                }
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

        /// <summary>
        /// Copies the selected client into the filters. It does not start a search.
        /// </summary>
        private void ClienteSel_ClienteChanged()
        {
            Search.Cliente = ClienteSel.Cliente;
        }

        /// <summary>
        /// Prints the selected vouchers with a chosen layout. After a successful print dialog, it
        /// stamps them with a print date.
        /// </summary>
        private void bPrintVale_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                {
                    // With nothing selected, the handler returns before any popup is shown.
                    if (GrdVales.SelectedItems == null || GrdVales.SelectedItems.Count == 0) return;

                    List<Vale> vales = new List<Vale>();
                    foreach (Vale vale in GrdVales.SelectedItems)
                    {
                        vales.Add(vale);
                    }

                    if (vales.Count > 0)
                    {
                        // Only layouts of type LAYOUT_VALE_NORVENIX are offered. A null result
                        // means the user cancelled.
                        var selectData = ReportHelper.selectReportPopup(Facade, ISessionManager, TipoReporte.LAYOUT_VALE_NORVENIX, owner: this);
                        if (selectData == null) return;

                        // Each voucher gets its branch's report image from Sucursales, or null if
                        // the branch has none. First throws if a voucher's IDSucursal is not in
                        // that list.
                        vales.ForEach(x => x.LogoSucursal = Sucursales.Where(y => y.ID == x.IDSucursal).First().ImagenReportes != null ? Sucursales.Where(y => y.ID == x.IDSucursal).First().ImagenReportes.Img : null);

                        PrintingStatus statusWindow = new PrintingStatus(selectData);
                        statusWindow.SetData(vales);
                        // The print date is stamped only when the status window returns true.
                        if (statusWindow.ShowDialog() == true)
                        {
                            List<Int64> ids = vales.Select(vale => vale.ID).ToList();
                            // All selected vouchers get the same timestamp, taken once before the
                            // loop.
                            DateTime fechaImp = DateTime.Now;
                            foreach (Vale vale in GrdVales.SelectedItems)
                                vale.FechaImpresion = fechaImp;

                            // The dates were set on the grid objects, so a redraw is enough to
                            // show them.
                            GrdVales.RefreshData();
                        }
                    }
                    else MessageHandler.ShowErrorMessage(this.ContainerWindow, "Error Cantidad", wait);
                }


            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
                
            
        
        }

        /// <summary>
        /// Emails each selected voucher as a PDF to its client.
        /// </summary>
        private void bSendValeMail_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var gridData = GrdVales.SelectedItems;
                    // A null selection ends the action. An empty selection passes through and
                    // sends nothing.
                    if (gridData == null) return;
                    SendValePorMail(gridData, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Envia los vales por mail a sus clientes
        /// </summary>
        /// <param name="vales"></param>
        /// <param name="wait"></param>
        private void SendValePorMail(IList vales, WaitCursorHelper wait)
        {
            try
            {
                var mail = "";
                // validar que ningun vale tenga el email del cliente nulo

                Dictionary<string, string> facturasErroneas = new Dictionary<string, string>();
                // Loads each voucher's client by IDCliente and records the vouchers whose client
                // has no email, keyed by SerieYNroInterno.
                foreach (Vale r in vales)
                {
                    long idCli = r.IDCliente;
                    r.Cliente = Facade.GetEmptyObjectByID<Cliente>(idCli, _QueryHelper, true);

                    mail = r.Cliente.Email;
                    if (StringUtils.IsNullOrEmpty(mail))
                    {
                        // Add throws if two vouchers share the same SerieYNroInterno, and the
                        // outer catch reports that.
                        facturasErroneas.Add(r.SerieYNroInterno, r.Cliente.FullNombre);
                    }
                }

                // If any client has no email, all offending vouchers are listed and no mail is
                // sent, even to clients that have an address.
                if (facturasErroneas.Any())
                {
                    var strError = Labels.CancelacionVales_MailClienteError;
                    foreach (var kvp in facturasErroneas)
                    {
                        strError += $"\n Vale: {kvp.Key}  Cliente: {kvp.Value}";
                    }
                    MessageHandler.ShowErrorMessage(ContainerWindow, strError, wait);
                    return;
                }

                // Offers only layouts whose name contains "VALE", compared in upper case, so
                // "Vale" and "vale" also match.
                IEnumerable<IReporteLayout> reports = Facade.GetAllReprteLayout().Where(x => x.Nombre.ToUpper().Contains("VALE"));

                var mailSelectionPopup = new MessageInputPopup(IPoint.Commons.UI.Properties.Labels.FacturaSelection_EnviarFacturaPorMailPopup_Title, null, true, true);
                mailSelectionPopup.AddComboField(EntitiesFields.Entity_ReporteLayout, null, true, reports.ToList(), nameof(ReporteLayout.Nombre));
                // The subject is required and defaults to "Vale Generado - " followed by the
                // company name.
                mailSelectionPopup.AddTextField(IPoint.Commons.UI.Properties.Labels.FacturaSelection_AsuntoCorreo, null, true, null, null, string.Format("Vale Generado - {0}", App.SessionManager.Empresa.Nombre));
                mailSelectionPopup.AddDescripcionField(IPoint.Commons.UI.Properties.Labels.FacturaSelection_TextoCorreo, null, false);

                var result = mailSelectionPopup.ShowWindowDialog(wait);

                // Prompt user to take action on DialogResult state
                if (result == true)
                {
                    // The PDF is always attached.
                    bool adjuntarPdf = true;

                    var met = mailSelectionPopup.GetFieldValue(EntitiesFields.Entity_ReporteLayout) as IReporteLayout;
                    
                    var asunto = (string)mailSelectionPopup.GetFieldValue(IPoint.Commons.UI.Properties.Labels.FacturaSelection_AsuntoCorreo);
                    var texto = (string)mailSelectionPopup.GetFieldValue(IPoint.Commons.UI.Properties.Labels.FacturaSelection_TextoCorreo);

                    // Builds a separate PDF and a separate send for each voucher, using the client
                    // loaded in the check above.
                    foreach (Vale r in vales)
                    {
                        string pdfPath = GeneratePDFVale(r, met);

                        // Each send reports back through SendMailCompleted.
                        MailUtils.SendMail(PrincipalBase.MailConfiguration,
                            r.Cliente.Email, asunto, texto, adjuntarPdf, pdfPath, SendMailCompleted, null);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }


        }

        /// <summary>
        /// Completion callback for each mail send. Its body is empty, so the result is not used.
        /// </summary>
        private void SendMailCompleted(AsyncCompletedEventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Renders one voucher with the given layout and exports it as a PDF into the mails-to-send
        /// folder, then returns the file path.
        /// </summary>
        private string GeneratePDFVale(Vale vale, IReporteLayout selectedReport)
        {
            var xtraReport = ReportHelper.GetXtraReport(selectedReport);
                    
            if (xtraReport != null)
            {
                // The name is "Vale", the voucher ID, an underscore and the current millisecond.
                // For example, ID 42 at millisecond 7 gives "Vale42_7.pdf".
                var saveFileName = Path.Combine(ApplicationHelper.GetMailsToSendFolder(), "Vale" +
                    StringUtils.FormatString("{0}_{1}", vale.ID, DateTime.Now.Millisecond.ToString() + ".pdf"));
                var models = new List<object>();
                // The data source is a one-item list, so the report renders only this voucher.
                models.Add(vale);
                xtraReport.DataSource = models;
                xtraReport.CreateDocument();
                // The document is created before export, so the exported PDF contains the rendered
                // pages.
                xtraReport.ExportToPdf(saveFileName);
                return saveFileName;
            }
            else throw new ErrorDeProgramacionException("Report es null");
        }

    }
}
