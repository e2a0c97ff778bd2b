/*
 * Imports products or price updates from a delimited text file into the server in two background
 * stages. A file is parsed against the chosen import format into ImportLines. The copy worker then
 * sends those lines in batches to a staging table under the current ProcessID. Missing seasons,
 * sizes and suppliers found in the staged rows can then be created through prompts, and the
 * execute worker applies the staged rows. The button handlers and the workers share processOK and
 * copiaIniciada, which decide when ProcessID moves forward so each staging run gets its own ID,
 * and the log grid is loaded for the current ProcessID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Server.BL;
using IPoint.Commons.Utils;
using Microsoft.Win32;
using IPoint.Common.BL.Utils;
using IPoint.Common.BL;
using IPoint.Entities;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.Interfaces;
using IPoint.Entities.Utils;
using IPoint.Entities.Utils.DataImportFormatTypes;
using IPoint.Commons.UI;
using IPoint.Commons.UI.Misc;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for ImportProductos.xaml
    /// </summary>
    public partial class ImportProductos : CasoUso
    {
        /// <summary>
        /// Set from the user's answer when a file is opened, then passed to ParseDataFile so the
        /// header line is skipped or parsed as data.
        /// </summary>
        bool IgnoreFirstLine;
        /// <summary>
        /// Set true only by the execute worker after its facade call returns without throwing.
        /// While it is true, the copy worker skips staging, and the next file load moves ProcessID
        /// forward.
        /// </summary>
        private bool processOK { get; set; }
        /// <summary>
        /// Progress window shared by both stages: the copy stage creates it with the line count,
        /// and the execute stage replaces it with one of total 0. Each completion handler closes
        /// whichever instance is current.
        /// </summary>
        private BkgTaskStatus bkgTaskStatusWnd;

        private BackgroundWorker _backgroundWorkerCopy;
        private BackgroundWorker _backgroundWorkerExecute;
        /// <summary>
        /// Set true as soon as the copy worker stages its first batch. The next file load or the
        /// next Process click uses it to move to a fresh ProcessID, so rows are not staged twice
        /// under one ID.
        /// </summary>
        private bool copiaIniciada;
        /// <summary>
        /// Rows for the prompt last shown; each Get*Faltantes method overwrites this before opening
        /// its dialog.
        /// </summary>
        public List<Values> Valores;
        /// <summary>
        /// Typed view of the base facade; the constructor throws if it is not a ServerFacade, so
        /// later calls can rely on the cast.
        /// </summary>
        ServerFacade Facade
        {
            get { return base.Facade as ServerFacade; }
        }

        public DataImportFormat SelectedFormat { get; set; }

        public List<DataImportFormat> LoadProductoImportFormats { get; set; }

        public List<DataImportFormat> PreciosProductosImportFormats { get; set; }

        public List<DataImportFormat> PreciosSKUsImportFormats { get; set; }

        public List<ImportProductoSelectionData> ImportLines { get; set; }

        /// <summary>
        /// Identifies one staging run in the entry table and in the import log, and is substituted
        /// into the three missing-value queries.
        /// </summary>
        public int ProcessID { get; set; }

        public bool PrecioIva { get; set; }

        public bool ProcesarCeros { get; set; }

        public bool SoloCrearProducto { get; set; }

        public bool BloquearSKUsInexistentes { get; set; }

        public bool CrearValoresCategoria { get; set; }
        
        public string CodCategoria { get; set; }

        public bool IgnorarActualizacionPrecio { get; set; }

        public ListaPrecioSelectionData ListaPrecio1 { get; set; }
        public ListaPrecioSelectionData ListaPrecio2 { get; set; }
        public ListaPrecioSelectionData ListaPrecio3 { get; set; }
        public ListaPrecioSelectionData ListaPrecio4 { get; set; }
        public ListaPrecioSelectionData ListaPrecio5 { get; set; }
        public ListaPrecioSelectionData ListaPrecio6 { get; set; }


        public bool EsChequeo { get; set; }

        public bool EsActualizacion { get; set; }

        public bool EsImportProductos { get; set; }

        public bool EsActualizacionPrecioPorProducto { get; set; }

        public bool EsActualizacionPrecioPorSKU { get; set; }

        public List<Empresa> Empresas { get; set; }

        public Empresa SelectedEmpresa { get; set; }


        /// <summary>
        /// Running count of staged lines; the copy worker writes it and the progress handler reads
        /// it on the UI thread.
        /// </summary>
        int LineasProcesadas = 0;
        /// <summary>
        /// Lines sent per staging call; starts at 100 and is set to 500 on each Process click
        /// before the copy worker starts.
        /// </summary>
        int TamanioLote = 100;

        /// <summary>
        /// Lists distinct season codes in this process's staged rows for which
        /// dbo.GET_TEMPORADA_BY_CODE returns null; null codes are excluded.
        /// </summary>
        private string _TemporadasFaltantesQuery = "SELECT DISTINCT Codigo_TEMPORADA as CodTemporada FROM __Load_Productos_Entry WHERE  Process_ID = {0} AND Codigo_TEMPORADA IS NOT NULL AND dbo.GET_TEMPORADA_BY_CODE(Codigo_TEMPORADA) IS NULL";
        /// <summary>
        /// Lists distinct size codes in staged rows with no Talle row of the same CODIGO. A null
        /// code has no match, so it appears as '-NULL-'.
        /// </summary>
        private string _TallesFaltantesQuery = "SELECT DISTINCT  ISNULL(Codigo_TALLE ,'-NULL-') AS TalleCOD FROM   __Load_Productos_Entry AS l LEFT OUTER JOIN Talle ON Talle.CODIGO = [Codigo_TALLE] WHERE  Process_ID = {0} AND Talle.ID_Talle IS NULL";
        /// <summary>
        /// Lists distinct supplier codes with no Proveedor row, comparing upper-cased codes against
        /// dbo.UPPER_TRIMED of the staged code. Null codes are excluded, and the returned code is
        /// the trimmed, upper-cased form.
        /// </summary>
        private string _ProveedoresFaltantesQuery = "SELECT DISTINCT  dbo.UPPER_TRIMED(ISNULL(Codigo_PROVEEDOR ,'-NULL-')) AS ProveedorCOD  FROM   __Load_Productos_Entry AS l LEFT OUTER JOIN Proveedor ON UPPER(Proveedor.CODIGO) = dbo.UPPER_TRIMED([Codigo_PROVEEDOR]) WHERE  Process_ID = {0} AND Proveedor.ID_Proveedor IS NULL and Codigo_PROVEEDOR is not null ";

        public ImportProductos()
        {
            // Without a facade there is no last ID to read, so the run starts at 1.
            ProcessID = 1;
            IsModificationControlEnabled = false;
            InitializeComponent();
        }



        /// <summary>
        /// Loads the three format lists and the companies, selects the session's company, and picks
        /// the next ProcessID after the last one recorded. It then wires the two workers.
        /// </summary>
        public ImportProductos(IIPointApp app)
            : base(app)
        {
            IgnoreFirstLine = false;
            IsModificationControlEnabled = false;
            // Validation Rules
            if (!(Facade is ServerFacade)) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            // Get Lists
            LoadProductoImportFormats = Facade.GetAllDataImportFormats(DataImportType.Productos, _QueryHelper);
            // One list per mode; rbTipoImportCheked picks which one feeds the format combo.
            PreciosProductosImportFormats = Facade.GetAllDataImportFormats(DataImportType.PreciosProductos, _QueryHelper);
            PreciosSKUsImportFormats = Facade.GetAllDataImportFormats(DataImportType.PreciosSKUs, _QueryHelper);
            Empresas = Facade.GetAllEmptyObject<Empresa>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
            RaisePropertyChanged("Empresas");

            // Default data
            SelectedEmpresa = Empresas.SingleOrDefault(x => x.Equals(SessionManager.GetInstance().Empresa));
            EsChequeo = true;
            CodCategoria = "";
            // Example: if the last recorded process is 41, this window starts at 42, so its
            // staging and log rows do not mix with earlier runs.
            ProcessID = (int)Facade.GetImportProductosLastProcessID() + 1;
            PrecioIva = true;
            SoloCrearProducto = true;
            BloquearSKUsInexistentes = false;
            CrearValoresCategoria = false;
            ProcesarCeros = false;
            IgnorarActualizacionPrecio = false;

            // Misc
            InitializeComponent();
            // Each instance has its own workers, bound to its own handlers.
            _backgroundWorkerCopy = new BackgroundWorker();
            _backgroundWorkerCopy.DoWork += new DoWorkEventHandler(bw_DoWorkCopy);
            _backgroundWorkerCopy.WorkerReportsProgress = true;
            _backgroundWorkerCopy.WorkerSupportsCancellation = true;
            _backgroundWorkerCopy.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChangedCopy);
            _backgroundWorkerCopy.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompletedCopy);

            _backgroundWorkerExecute = new BackgroundWorker();
            _backgroundWorkerExecute.DoWork += new DoWorkEventHandler(bw_DoWorkExecute);
            _backgroundWorkerExecute.WorkerReportsProgress = true;
            _backgroundWorkerExecute.WorkerSupportsCancellation = true;
            _backgroundWorkerExecute.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChangedExecute);
            _backgroundWorkerExecute.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompletedExecute);
            

        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        /// <summary>
        /// Requires a selected format, asks for a .txt or .csv file, reads its first line to ask
        /// whether it is a header, parses all lines, and resets the run state. It then shows the
        /// log for the current ProcessID.
        /// </summary>
        private void ButtonImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Selected Format
                if (SelectedFormat == null)
                {
                    MessageHandler.ShowInformationMessage(ContainerWindow, IPoint.Commons.UI.Properties.Labels.ImportFile_DataImportFormatNotSelected);
                    return;
                }

                // Select file to open
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.DefaultExt = ".txt";
                openFileDialog.Multiselect = false;
                openFileDialog.Filter = IPoint.Commons.UI.Properties.Labels.ArchivosDeDatos + " (*.txt,*.csv)|*.txt;*.csv";

                Nullable<bool> dialogOK = openFileDialog.ShowDialog();
                if (dialogOK == true)
                {

                    // Parse file and lines
                    try
                    {
                        using (WaitCursor())
                        {
                            // First() throws on an empty file; the inner catch then shows the
                            // invalid-file message and disables Preview and Process.
                            string firstLine = File.ReadLines(openFileDialog.FileName).First();
                            IgnoreFirstLine = MessageHandler.ShowConfirmationMessage(ContainerWindow, String.Format(Properties.Labels.ImportProduct_IgnoreFirstLine, firstLine));

                            ImportLines = null;
                            List<EntitySelectionData> query = Facade.ParseDataFile(openFileDialog.FileName, SelectedFormat, IgnoreFirstLine);
                            // ParseDataFile returns base selection rows; the cast assumes the
                            // format produces ImportProductoSelectionData.
                            ImportLines = query.Cast<ImportProductoSelectionData>().ToList();
                            // ProcessID moves forward after a completed execute pass or once rows
                            // were staged. This way a new file stages under a fresh ID and the old
                            // ID's log rows are left as they were. Example: process 41 runs, the
                            // next load uses 42.
                            if (processOK || copiaIniciada) ProcessID++;
                            copiaIniciada = false;
                            // Busca en la lista si hay productos con mas de una fila.
                            // De ser asi avisa para que tome el ultimo producto y elimina de la ImportLine los anteriores
                            if (EsActualizacionPrecioPorProducto)
                            {
                                // Rows are grouped by product code plus quality code, so the same
                                // product with different qualities is not treated as a duplicate.
                                var grup = ImportLines.GroupBy(x => new { x.SkuEmpresa.ProductoCodigo, x.SkuEmpresa.CalidadCod }).ToList();
                                var duplicados = grup.Where(x => x.Count() > 1).ToList();
                                if (duplicados.Any())
                                {
                                    string msj = "";
                                    foreach (var item in duplicados)
                                    {
                                        // Builds one line per duplicated product listing every
                                        // price in file order, using list price 1 when present and
                                        // cost otherwise. Example: product A with 10, 12 and 15
                                        // gives "A:  10 | 12 | 15 | ".
                                        string row = item.First().SkuEmpresa.ProductoCodigo + ":  ";
                                        foreach (var asd in item)
                                        {
                                            if (asd.PrecioLista1.HasValue)
                                            {
                                                row += asd.PrecioLista1.Value.ToString() + " | ";
                                            }
                                            else
                                            {
                                                row += asd.Costo.Value.ToString() + " | ";
                                            }
                                        }
                                        row += "\n";
                                        msj += row;
                                    }
                                    
                                    // Declining returns before the buttons are enabled and before
                                    // the log refresh. The parsed lines stay in ImportLines, and
                                    // the finally block still raises their change.
                                    if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, "Se encontró más de un Precio para los siguientes Productos. \n ¿Desea importar el último?  \n " + msj)) return;

                                    foreach (var item in duplicados)
                                    {
                                        // A group keeps the source order, so removing all but the
                                        // last element keeps the file's final row. Example: 10 and
                                        // 12 are removed and 15 stays.
                                        for (int i = 0; i < item.Count() - 1; i++)
                                        {
                                            ImportLines.Remove(item.ElementAt(i));
                                        }
                                    }
                                }
                            }
                            ButtonPreview.IsEnabled = true;
                            BtnProcesar.IsEnabled = true;
                            processOK = false;
                            RaisePropertyChanged("ProcessID");
                        }
                        // Once a file is loaded, the import and price-update radio buttons are
                        // locked so the mode cannot change under the parsed lines.
                        rbImportProductos.IsEnabled = rbActualizacionPrecios.IsEnabled = false;
                        ButtonViewLog_Click(sender, e);
                    }
                    catch (Exception ex)
                    {
                        ButtonPreview.IsEnabled = false;
                        BtnProcesar.IsEnabled = false;
                        MessageHandler.ShowErrorMessage(this.ContainerWindow, IPoint.Commons.UI.Properties.Labels.DataImport_InvalidFile + Environment.NewLine + ex.Message);
                    }
                    finally
                    {
                        RaisePropertyChanged("ImportLines");
                        
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Validates the company, lets a wizard supply values the file format lacks, then opens the
        /// progress window and starts the copy worker. Cancelling the wizard stops the run before
        /// anything is staged.
        /// </summary>
        private void ButtonProcess_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Empresa
                if (SelectedEmpresa == null)
                    throw new BusinessException(IPoint.Commons.UI.Properties.Labels.ImportProductos_EmpresaNotSelected);

                // Solicitar valores a pedido del usuario que no encuentre el archivo
                if (EsImportProductos)
                {
                    // The wizard receives the format's field list so it can offer only what the
                    // file does not provide.
                    ImportProductWizzard importProductWizzard = new ImportProductWizzard(App, SelectedFormat.Fields, false);

                    if (importProductWizzard.ShowPopup(ContainerWindow))
                    {
                        // Temporalidad and EsSaldo are written only when the format has no such
                        // field, so file values are kept. The other wizard choices overwrite every
                        // line whenever they are selected.
                        bool temporalidad = !SelectedFormat.Fields.Contains(importProductWizzard.TemporalidadFieldName);
                        bool esSaldo = !SelectedFormat.Fields.Contains(importProductWizzard.EsSaldoFieldName);
                        foreach (ImportProductoSelectionData ln in ImportLines)
                        {
                            if (importProductWizzard.SelectedUnidadGestion != null)
                                ln.CodigoUnidadGestion = importProductWizzard.SelectedUnidadGestion.Codigo;

                            if (importProductWizzard.SelectedProveedor != null)
                                ln.CodigoProveedor = importProductWizzard.SelectedProveedor.Codigo;

                            if (importProductWizzard.SelectedTemporada != null)
                                ln.CodigoTemporada = importProductWizzard.SelectedTemporada.Codigo;

                            if (temporalidad)
                                ln.Temporalidad = ((int)importProductWizzard.SelectedTemporalidad).ToString();

                            if (importProductWizzard.SelectedCalidad != null)
                                ln.SkuEmpresa.CalidadCod = importProductWizzard.SelectedCalidad.Codigo;
                            if (esSaldo)
                                ln.EsSaldo = importProductWizzard.EsSaldo;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // In price mode the wizard is shown only for per-product price formats without
                    // a quality column, and it sets only the quality code.
                    if (!SelectedFormat.Fields.Contains("CodigoCalidad") && SelectedFormat.Type == DataImportType.PreciosProductos)
                    {
                        ImportProductWizzard importProductWizzard = new ImportProductWizzard(App, SelectedFormat.Fields, true);
                        if (importProductWizzard.ShowPopup(ContainerWindow))
                        {
                            foreach (ImportProductoSelectionData ln in ImportLines)
                            {
                                if (importProductWizzard.SelectedCalidad != null)
                                    ln.SkuEmpresa.CalidadCod = importProductWizzard.SelectedCalidad.Codigo;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }

                ParamExpander.IsExpanded = false;
                // Example: 1250 lines at 500 per batch give three staging calls of 500, 500 and
                // 250.
                TamanioLote = 500;

                // Progress Window
                string titulo = EsImportProductos ? "Importación de Productos" : "Importación de Precios";
                string nomLista = EsImportProductos ? "Producto" : "Precios de Productos";
                string lblCopy = EsImportProductos ? "Importando Productos..." : "Importando Precios...";
                // The window's total is the line count, matching the absolute LineasProcesadas
                // value that the progress handler reports.
                bkgTaskStatusWnd = new BkgTaskStatus(titulo, nomLista ,lblCopy, ImportLines.Count(), false, true);
                bkgTaskStatusWnd.Show();

                // Run copy task
                if (copiaIniciada && !processOK)
                {
                    ProcessID++;
                    copiaIniciada = false;
                    RaisePropertyChanged("ProcessID");
                }
                _backgroundWorkerCopy.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Shows the parsed lines in a maximized preview, using the column mapping of the current
        /// mode. It does nothing until a file has been loaded.
        /// </summary>
        private void ButtonPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (ImportLines == null) return;
                    var dataImportFormatType = EsImportProductos ?
                        (DataImportFormatType)new ProductoDataImportFormatType(PrincipalBase.AllCategoriasProducto) :
                        (DataImportFormatType)new PreciosProductosDataImportFormatType(PrincipalBase.AllCategoriasProducto);
                    var mapping = MtoDataImportFormat.GetDataMappingsForPreview(dataImportFormatType);
                    MtoDataImportFormatPreview wndPreview = new MtoDataImportFormatPreview(ImportLines.Cast<EntitySelectionData>().ToList(), mapping);
                    wndPreview.WindowState = WindowState.Maximized;
                    wndPreview.ShowWindowDialog(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private Object SearchListaPrecioClick(WaitCursorHelper wait)
        {
            return this.SelectEntity<ListaPrecio>(wait);
        }

        /// <summary>
        /// Returns the first price list matching the code filter, or null when none matches.
        /// </summary>
        private Object SearchListaPrecioByCode(string code, WaitCursorHelper wait)
        {
            return Facade.GetListasPreciosByFilters(code, null).FirstOrDefault();
        }

        /// <summary>
        /// Reloads the grid with the server's log rows for the current ProcessID and fits the
        /// columns. Other handlers call it directly to show the result of a load or execute.
        /// </summary>
        private void ButtonViewLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    GridData.ItemsSource = Facade.GetImportProductosLog(ProcessID);
                    GridData.RefreshData();
                    (GridData.View as DevExpress.Xpf.Grid.TableView).BestFitColumns();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Only warns when other price lists inherit from the chosen one; the selection itself is
        /// kept.
        /// </summary>
        private void SearchListaPrecio_EntityChanged(object sender, IPoint.Commons.UI.Controls.EntityChangeEventArgs e)
        {
            ListaPrecioSelectionData value = (ListaPrecioSelectionData)e.NewValue;
            if (value == null) return;

            //  Verificar herencia
            bool hasHerencia = Facade.ExistsListasPreciosHeredanDe(new EntityID<ListaPrecio>(value.ID));
            if (hasHerencia)
                MessageHandler.ShowInformationMessage(ContainerWindow, IPoint.Commons.UI.Properties.Labels.ImportProductos_ListaPreciosNotAdequate);
        }

        /// <summary>
        /// Swaps the format combo to the list for the active mode, checking import, then per
        /// product, then per SKU, and selects its first format.
        /// </summary>
        private void rbTipoImportCheked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (EsImportProductos) CmbFormato.ItemsSource = LoadProductoImportFormats;
                else if (EsActualizacionPrecioPorProducto) CmbFormato.ItemsSource = PreciosProductosImportFormats;
                else if (EsActualizacionPrecioPorSKU) CmbFormato.ItemsSource = PreciosSKUsImportFormats;
                CmbFormato.SelectedIndex = 0;
                RaisePropertyChanged("EsActualizacionPrecio");
                RaisePropertyChanged("EsActualizacionPrecioPorSKU");
                RaisePropertyChanged("EsImportProductos");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        #region Background Actions
        // Copy data
        void bw_DoWorkCopy(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread and sends ImportLines in batches of TamanioLote to the
            // mode's staging call under ProcessID. A failing call ends the loop, and the error
            // reaches the completed handler.
            LineasProcesadas = 0;
            for (int offset = 0; offset < ImportLines.Count(); offset += TamanioLote)
            {
                // The last batch is cut to the lines left. Example: 1250 lines at offset 1000 give
                // 250 instead of 500, so GetRange stays in bounds.
                int tamanioLote = offset + TamanioLote > ImportLines.Count() ? ImportLines.Count() - offset : TamanioLote;
                List<ImportProductoSelectionData> range = ImportLines.GetRange(offset, tamanioLote);
                // After a successful execute, nothing is staged again, but progress still advances
                // to the end.
                if (!processOK)
                {
                    copiaIniciada = true;
                    if (EsImportProductos)
                        Facade.ImportProductos_CopyToEntryTable(range, ProcessID);
                    else if (EsActualizacionPrecioPorProducto)
                        Facade.UpdatePrecios_CopyToEntryTable(range, ProcessID);
                    else if (EsActualizacionPrecioPorSKU)
                        Facade.UpdatePreciosPorSKU_CopyToEntryTable(range, ProcessID);
                }
                LineasProcesadas += tamanioLote;
                // The percentage is passed for the event, but the handler uses the absolute count.
                // Example: 500 of 1250 gives 40.
                _backgroundWorkerCopy.ReportProgress(LineasProcesadas * 100 / ImportLines.Count());
            }
        }

        void bw_ProgressChangedCopy(object sender, ProgressChangedEventArgs e)
        {
           bkgTaskStatusWnd.ReportProcess(LineasProcesadas);
        }

        /// <summary>
        /// Closes the copy window and, when the copy succeeded, runs the missing-value prompts in
        /// order. The execute stage starts only if all three prompts return true.
        /// </summary>
        void bw_RunWorkerCompletedCopy(object sender, RunWorkerCompletedEventArgs e)
        {
            if (bkgTaskStatusWnd != null)
            {
                bkgTaskStatusWnd.Close();
            }

            // With no lines the progress counts as complete, which avoids dividing by zero.
            int progress = ImportLines.Count() == 0 ? 100 : LineasProcesadas * 100 / ImportLines.Count();
            if (e.Error == null)
            {
                if (progress != 100)
                    WindowExtensions.BreakIntoDebugger();
                {
                    
                    bool faltanTemporadas = false;
                    bool faltanTalles = false;
                    bool faltanProveedores = false;

                    // Each prompt returns false only when its dialog closes without a result. That
                    // stops the chain, so later prompts and the execute stage do not run, and the
                    // staged rows stay under this ProcessID.
                    faltanTemporadas = GetTemporadasFaltantes();
                    if (faltanTemporadas) faltanTalles = GetTallesFaltantes();
                    if (faltanTalles) faltanProveedores = GetProveedoresFaltantes();
                    if (faltanTemporadas && faltanTalles && faltanProveedores) 
                    {
                        // Launch final task
                        string titulo = EsImportProductos ? "Aplicando cambios en Productos" : "Aplicando cambios en Precios";
                        string nomLista = EsImportProductos ? "Producto" : "Precios de Productos";
                        string lblCopy = EsImportProductos ? "Aplicando cambios en Productos..." : "Aplicando cambios en Precios...";
                        bkgTaskStatusWnd = new BkgTaskStatus(titulo, nomLista, lblCopy, 0, false, false);
                        bkgTaskStatusWnd.Show();
                        _backgroundWorkerExecute.RunWorkerAsync();
                    }
                }
            }

            if (e.Error != null)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, "Error: " + e.Error.ToString());
            }
        }
        
        // Actualiz Precios, Costo y/o  Margen
        void bw_DoWorkExecute(object sender, DoWorkEventArgs e)
        {
            if (EsImportProductos)
            {
                Facade.ImporProductosExcecute(ProcessID, SelectedEmpresa.ID, PrecioIva, BloquearSKUsInexistentes, EsActualizacion, CodCategoria, IgnorarActualizacionPrecio, SoloCrearProducto, CrearValoresCategoria, ProcesarCeros, ListaPrecio1 != null ? ListaPrecio1.ID : (Nullable<long>)null, ListaPrecio2 != null ? ListaPrecio2.ID : (Nullable<long>)null, ListaPrecio3 != null ? ListaPrecio3.ID : (Nullable<long>)null, ListaPrecio4 != null ? ListaPrecio4.ID : (Nullable<long>)null, ListaPrecio5 != null ? ListaPrecio5.ID : (Nullable<long>)null, ListaPrecio6 != null ? ListaPrecio6.ID : (Nullable<long>)null);
            }
            else if (EsActualizacionPrecioPorProducto)
            {
                // Per-product and per-SKU updates share one facade call; only the true or false
                // argument after IgnorarActualizacionPrecio differs.
                Facade.UpdatePreciosExcecute(ProcessID, SelectedEmpresa.ID, PrecioIva, EsActualizacion, IgnorarActualizacionPrecio, true, ProcesarCeros, ListaPrecio1 != null ? ListaPrecio1.ID : (Nullable<long>)null, ListaPrecio2 != null ? ListaPrecio2.ID : (Nullable<long>)null, ListaPrecio3 != null ? ListaPrecio3.ID : (Nullable<long>)null, ListaPrecio4 != null ? ListaPrecio4.ID : (Nullable<long>)null, ListaPrecio5 != null ? ListaPrecio5.ID : (Nullable<long>)null, ListaPrecio6 != null ? ListaPrecio6.ID : (Nullable<long>)null);
            }
            else if (EsActualizacionPrecioPorSKU)
            {
                Facade.UpdatePreciosExcecute(ProcessID, SelectedEmpresa.ID, PrecioIva, EsActualizacion, IgnorarActualizacionPrecio, false, ProcesarCeros, ListaPrecio1 != null ? ListaPrecio1.ID : (Nullable<long>)null, ListaPrecio2 != null ? ListaPrecio2.ID : (Nullable<long>)null, ListaPrecio3 != null ? ListaPrecio3.ID : (Nullable<long>)null, ListaPrecio4 != null ? ListaPrecio4.ID : (Nullable<long>)null, ListaPrecio5 != null ? ListaPrecio5.ID : (Nullable<long>)null, ListaPrecio6 != null ? ListaPrecio6.ID : (Nullable<long>)null);
            }
            // Reached only if the facade call did not throw; it blocks re-staging and moves the
            // next load to a new ProcessID.
            processOK = true;
        }

        void bw_ProgressChangedExecute(object sender, ProgressChangedEventArgs e)
        {

        }

        /// <summary>
        /// Closes the execute window and shows the log for this ProcessID. It then reports any
        /// error the execute worker threw.
        /// </summary>
        void bw_RunWorkerCompletedExecute(object sender, RunWorkerCompletedEventArgs e)
        {

            if (bkgTaskStatusWnd != null)
            {
                bkgTaskStatusWnd.Close();
                ButtonViewLog_Click(sender, null);
            }

            if (e.Error != null)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, "Error: " + e.Error.ToString());
            }
        }
        #endregion
        #region Faltantes
        public List<Temporada> TemporadasFaltantes { get; set; }
        public List<Talle> TallesFaltantes { get; set; }

        /// <summary>
        /// Asks the user to create seasons whose codes are staged but unknown. It returns true to
        /// continue, both when nothing is missing and when the dialog is answered yes or no, and
        /// false only when the dialog closes without a result.
        /// </summary>
        private bool GetTemporadasFaltantes()
        {
            if (ProcessID <= 0) return true;

            string query = string.Format(_TemporadasFaltantesQuery, ProcessID);
            var templist = Facade.ExecuteSelectSQL(query);

            Valores = new List<Values>();
            // The code fills both Codigo and Valor1, so the season name defaults to its code.
            Valores = templist.Rows.Cast<System.Data.DataRow>().Select(row => new Values() { Codigo = row["CodTemporada"].ToString(), Valor1 = row["CodTemporada"].ToString() }).ToList();

            if (Valores == null || Valores.Count == 0) return true;

            ImpoProductosAltaValores wnd = new ImpoProductosAltaValores();
            wnd.LoadTemporadas(Valores);
            wnd.ShowDialog();

            if (!wnd.Resultado.HasValue) return false;

            // A false result skips creation but still returns true, so the import continues with
            // the codes still missing.
            if (wnd.Resultado.Value)
            {
                foreach (var item in wnd.Valores)
                {
                    Temporada t = new Temporada();
                    t.Codigo = item.Codigo;
                    t.Nombre = item.Valor1;
                    Facade.SaveTemporada(t);
                }
            }
            return true;
        }

        /// <summary>
        /// Same flow as the season prompt, for size codes; each saved size copies the dialog's two
        /// values and order.
        /// </summary>
        private bool GetTallesFaltantes()
        {
            if (ProcessID <= 0) return true;

            string query = string.Format(_TallesFaltantesQuery, ProcessID);
            var templist = Facade.ExecuteSelectSQL(query);

            Valores = new List<Values>();
            // Each size starts with its code as Valor1 and an order of 1.
            Valores = templist.Rows.Cast<System.Data.DataRow>().Select(row => new Values() { Codigo = row["TalleCOD"].ToString(), Valor1 = row["TalleCOD"].ToString(), Orden = 1 }).ToList();

            if (Valores == null || Valores.Count == 0) return true;

            ImpoProductosAltaValores wnd = new ImpoProductosAltaValores();
            wnd.LoadTalles(Valores);
            wnd.ShowDialog();

            if (!wnd.Resultado.HasValue) return false;

            if (wnd.Resultado.Value)
            {
                foreach (var item in wnd.Valores)
                {
                    Talle t = new Talle();
                    t.Codigo = item.Codigo;
                    t.Valor1 = item.Valor1;
                    t.Valor2 = item.Valor2;
                    t.Orden = item.Orden;
                    Facade.SaveTalle(t);
                }
            }
            return true;
        }

        /// <summary>
        /// Same flow as the season prompt, for supplier codes; each supplier is saved with its code
        /// as the default name.
        /// </summary>
        private bool GetProveedoresFaltantes()
        {
            if (ProcessID <= 0) return true;

            string query = string.Format(_ProveedoresFaltantesQuery, ProcessID);
            var templist = Facade.ExecuteSelectSQL(query);

            Valores = new List<Values>();
            Valores = templist.Rows.Cast<System.Data.DataRow>().Select(row => new Values() { Codigo = row["ProveedorCOD"].ToString(), Valor1 = row["ProveedorCOD"].ToString() }).ToList();

            if (Valores == null || Valores.Count == 0) return true;

            ImpoProductosAltaValores wnd = new ImpoProductosAltaValores();
            wnd.LoadProveedores(Valores);
            wnd.ShowDialog();

            if (!wnd.Resultado.HasValue) return false;

            if (wnd.Resultado.Value)
            {
                foreach (var item in wnd.Valores)
                {
                    Proveedor t = new Proveedor();
                    t.Codigo = item.Codigo;
                    t.Nombre = item.Valor1;
                    t.DatosEmpresa = new DatosEmpresa() { Contacto = new DatosEmpresaContacto() };
                    // Each new supplier gets an empty contact and one home address whose street is
                    // the text "Ingrese Calle".
                    t.DatosEmpresa.Direcciones.Add(new DatosEmpresaDireccion() { TipoDireccion = TipoDireccion.Domicilio, Direccion = new Direccion() { Calle = "Ingrese Calle" } });
                    Facade.SaveProveedor(t);
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Row type shared by the three missing-value dialogs: a code, up to two values and an
        /// order. Only the size prompt uses Valor2 and Orden.
        /// </summary>
        public class Values
        {

            public string Codigo { get; set; }
            public string Valor1 { get; set; }
            public string Valor2 { get; set; }
            public int Orden { get; set; }
            public Values() { }
        }
    }
}
