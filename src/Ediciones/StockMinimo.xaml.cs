/*
 * Drives a screen that bulk-imports minimum stock values from a text or CSV file, either per
 * internal product code or per barcode, and keeps an in-memory copy of the current minimum stock
 * items for display. Reading a file takes the chosen import format, parses the file through the
 * server facade, validates code lengths and strips every line whose key appears more than once,
 * offering to save those lines as a CSV. It then previews the result. Processing sends the
 * remaining lines to the server and refreshes the in-memory items for just the imported codes. The
 * product and SKU modes each hold their own line list; switching modes clears the other list,
 * resets the selected format and disables both buttons.
 */
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Properties;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Entities.Utils.DataImportFormatTypes;
using IPoint.Server.BL;
using BeldeVik.Misc;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Ediciones
{
    public partial class StockMinimo : CasoUso
    {
        /// <summary>
        /// Product mode is selected and both buttons are off at start; InicializarVariables sets
        /// these starting values.
        /// </summary>
        private bool _isProductoSeleccionado;
        private bool _isSKUSeleccionado;
        private bool _isBtnLeerArchivoEnabled;
        private bool _isBtnProcesarEnabled;
        private DataImportFormat _formatoSeleccionado;
        private List<StockMinimoItem> _stockMinimoItems;
        private List<DataImportFormat> _formatosImportacionProducto;
        /// <summary>
        /// Loading formats for one mode clears the other mode's list, and BtnProcesar_Click checks
        /// the product list first.
        /// </summary>
        private List<ImportProductoStockMinimoSelectionData> _lineasProductoImportadas;
        private List<ImportSKUStockMinimoEntitySelectionData> _lineasSKUImportadas;
        /// <summary>
        /// Current minimum stock items, indexed twice: by internal code plus branch and by barcode
        /// plus branch. They are loaded once at construction, and
        /// ReconstruirDiccionariosStockMinimo replaces both indexes after each import.
        /// </summary>
        private StockMinimoDictionaries _stockMinimoDictionaries;
        /// <summary>
        /// Format lists per import type. Each list is fetched from the server the first time its
        /// mode is selected and reused on later toggles for the life of the window.
        /// </summary>
        private Dictionary<DataImportType, List<DataImportFormat>> _formatosEnCache;

        /// <summary>
        /// Every property below follows this pattern. The field is set and a change is raised only
        /// when the new value differs under !=. For the list properties that means a different list
        /// reference, so calling Clear or Add on the current list raises nothing.
        /// </summary>
        public bool IsProductoSeleccionado
        {
            get => _isProductoSeleccionado;
            set
            {
                if (_isProductoSeleccionado != value)
                {
                    _isProductoSeleccionado = value;
                    RaisePropertyChanged("IsProductoSeleccionado");
                }
            }
        }

        public bool IsSKUSeleccionado
        {
            get => _isSKUSeleccionado;
            set
            {
                if (_isSKUSeleccionado != value)
                {
                    _isSKUSeleccionado = value;
                    RaisePropertyChanged("IsSKUSeleccionado");
                }
            }
        }

        public bool IsBtnLeerArchivoEnabled
        {
            get => _isBtnLeerArchivoEnabled;
            set
            {
                if (_isBtnLeerArchivoEnabled != value)
                {
                    _isBtnLeerArchivoEnabled = value;
                    RaisePropertyChanged("IsBtnLeerArchivoEnabled");
                }
            }
        }

        public bool IsBtnProcesarEnabled
        {
            get => _isBtnProcesarEnabled;
            set
            {
                if (_isBtnProcesarEnabled != value)
                {
                    _isBtnProcesarEnabled = value;
                    RaisePropertyChanged("IsBtnProcesarEnabled");
                }
            }
        }

        public DataImportFormat FormatoSeleccionado
        {
            get => _formatoSeleccionado;
            set
            {
                if (_formatoSeleccionado != value)
                {
                    _formatoSeleccionado = value;
                    RaisePropertyChanged("FormatoSeleccionado");
                }
            }
        }

        /// <summary>
        /// Bound list of all held items, replaced as a whole by SetStockMinimoItems.
        /// </summary>
        public List<StockMinimoItem> StockMinimoItems
        {
            get => _stockMinimoItems;
            set
            {
                if (_stockMinimoItems != value)
                {
                    _stockMinimoItems = value;
                    RaisePropertyChanged("StockMinimoItems");
                }
            }
        }

        /// <summary>
        /// Holds the format list of the active mode, product or SKU; both format loaders assign it.
        /// </summary>
        public List<DataImportFormat> FormatosImportacionProducto
        {
            get => _formatosImportacionProducto;
            set
            {
                if (_formatosImportacionProducto != value)
                {
                    _formatosImportacionProducto = value;
                    RaisePropertyChanged("FormatosImportacionProducto");
                }
            }
        }

        public List<ImportProductoStockMinimoSelectionData> LineasProductoImportadas
        {
            get => _lineasProductoImportadas;
            set
            {
                if (_lineasProductoImportadas != value)
                {
                    _lineasProductoImportadas = value;
                    RaisePropertyChanged("LineasProductoImportadas");
                }
            }
        }

        public List<ImportSKUStockMinimoEntitySelectionData> LineasSKUImportadas
        {
            get => _lineasSKUImportadas;
            set
            {
                if (_lineasSKUImportadas != value)
                {
                    _lineasSKUImportadas = value;
                    RaisePropertyChanged("LineasSKUImportadas");
                }
            }
        }

        /// <summary>
        /// Facade is cast with as, so this is null when Facade is another type, and every server
        /// call below would then throw NullReferenceException.
        /// </summary>
        private ServerFacade ServerFacade => Facade as ServerFacade;

        public StockMinimo(IIPointApp aplicacion)
            : base(aplicacion)
        {
            // Order matters here. InicializarVariables creates the format cache and both line
            // lists, which CargarFormatosProductos reads and clears, so swapping these calls would
            // throw NullReferenceException. DataContext is set last, once the properties hold
            // their starting values.
            InitializeComponent();
            InicializarVariables();
            CargarFormatosProductos();
            DataContext = this;
        }


        #region Métodos para especificar el comportamiento de elementos XAML

        private void InicializarVariables()
        {
            // One server round trip loads every item at construction; later imports refresh only
            // the imported codes.
            _stockMinimoDictionaries = ServerFacade.GetAllSKUsSucursalInDataBase();
            SetStockMinimoItems();
            IsProductoSeleccionado = true;
            IsSKUSeleccionado = false;
            IsBtnLeerArchivoEnabled = false;
            IsBtnProcesarEnabled = false;
            LineasProductoImportadas = new List<ImportProductoStockMinimoSelectionData>();
            LineasSKUImportadas = new List<ImportSKUStockMinimoEntitySelectionData>();
            _formatosEnCache = new Dictionary<DataImportType, List<DataImportFormat>>();
        }

        private void BtnLeerArchivo_Click(object sender, RoutedEventArgs e)
        {
            // The button stays off while the read runs, and finally turns it back on in every
            // case, including failed validation, a cancelled dialog and exceptions.
            DeshabilitarBtnLeerArchivo();
            try
            {
                using WaitCursorHelper wait = WaitCursor();
                if (!ValidarConfiguracionImportacion(wait)) return;

                var dlg = new OpenFileDialog
                {
                    DefaultExt = ".txt",
                    Multiselect = false,
                    Filter = $"{Labels.ArchivosDeDatos} (*.txt,*.csv)|*.txt;*.csv"
                };
                // ShowDialog returns bool?, so both cancel and null skip processing.
                if (dlg.ShowDialog() == true)
                {
                    ProcesarArchivo(dlg.FileName, wait);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from reading, parsing or casting the file land here, for example an
                // empty file.
                ExceptionHandler.HandleException(ex, this);
            }
            finally
            {
                HabilitarBtnLeerArchivo();
            }
        }

        private void BtnProcesar_Click(object sender, RoutedEventArgs e)
        {
            DeshabilitarBtnProcesar();
            try
            {
                using WaitCursorHelper wait = WaitCursor();
                // Products take precedence: when the product list has lines, the SKU list is not
                // examined. Finally re-enables the button even when nothing was imported.
                if (LineasProductoImportadas.Count > 0)
                {
                    ImportarProductos(wait);
                }
                else if (LineasSKUImportadas.Count > 0)
                {
                    ImportarSKUs(wait);
                }
                else
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, "No hay datos para importar. Por favor, primero lea un archivo.", wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            finally
            {
                HabilitarBtnProcesar();
            }
        }

        private void RadioButtonProducts_Seleccionado(object sender, RoutedEventArgs e)
        {
            CargarFormatosProductos();
        }

        private void RadioButtonSKUs_Seleccionado(object sender, RoutedEventArgs e)
        {
            CargarFormatosSKUs();
        }

        private void CmbFormato_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // A chosen format enables reading only; processing stays off until a file has passed
            // validation.
            if (FormatoSeleccionado != null)
            {
                HabilitarBtnLeerArchivo();
            }
            else
            {
                DeshabilitarBtnLeerArchivo();
                DeshabilitarBtnProcesar();
            }
        }

        #endregion

        #region Procesamiento de Duplicados

        

        /// <summary>
        /// Groups by an anonymous type, which compares by value, so lines with the same code and
        /// branch form one group. Every line of a repeated key is removed, not just the extras. For
        /// example, three lines for P1 at S01 and one for P2 at S01 leave only the P2 line. Removal
        /// happens whether or not the user saves the CSV.
        /// </summary>
        private void ProcesarDuplicadosProductos(WaitCursorHelper wait)
        {
            var grupos = LineasProductoImportadas
                .GroupBy(x => new { x.CodigoInterno, x.CodigoSucursal })
                .ToList();

            var duplicados = grupos.Where(x => x.Count() > 1).ToList();

            if (duplicados.Count > 0)
            {
                var csvContent = GenerarCSVDuplicadosProductos(duplicados);
                MostrarYGuardarDuplicados(csvContent, wait);

                // Quitar todos los registros que estén duplicados
                var registrosDuplicados = duplicados.SelectMany(x => x).ToList();

                // Except compares lines with their default equality and returns a new list, so the
                // setter raises a change.
                LineasProductoImportadas = LineasProductoImportadas.Except(registrosDuplicados).ToList();
            }
        }

        /// <summary>
        /// Same steps as the product version, keyed on barcode plus branch.
        /// </summary>
        private void ProcesarDuplicadosSKUs(WaitCursorHelper wait)
        {
            var grupos = LineasSKUImportadas
                .GroupBy(x => new { x.CodigoBarras, x.CodigoSucursal })
                .ToList();

            var duplicados = grupos.Where(x => x.Count() > 1).ToList();

            if (duplicados.Count > 0)
            {
                var csvContent = GenerarCSVDuplicadosSKUs(duplicados);
                MostrarYGuardarDuplicados(csvContent, wait);

                // Quitar todos los registros que estén duplicados
                var registrosDuplicados = duplicados.SelectMany(x => x).ToList();

                LineasSKUImportadas = LineasSKUImportadas.Except(registrosDuplicados).ToList();
            }
        }

        /// <summary>
        /// The list of groups with anonymous keys is accepted as IGrouping&lt;object, ...&gt;
        /// through generic covariance. Lines are written group by group, with values unquoted and
        /// StockMinimo formatted by the current culture through interpolation.
        /// </summary>
        private System.Text.StringBuilder GenerarCSVDuplicadosProductos(IEnumerable<IGrouping<object, ImportProductoStockMinimoSelectionData>> duplicados)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("Código Interno,Sucursal,Stock Mínimo");

            foreach (var grupo in duplicados)
            {
                foreach (var registro in grupo)
                {
                    sb.AppendLine($"{registro.CodigoInterno},{registro.CodigoSucursal},{registro.StockMinimo}");
                }
            }

            return sb;
        }

        private System.Text.StringBuilder GenerarCSVDuplicadosSKUs(IEnumerable<IGrouping<object, ImportSKUStockMinimoEntitySelectionData>> duplicados)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("Código Barras,Sucursal,Stock Mínimo");

            foreach (var grupo in duplicados)
            {
                foreach (var registro in grupo)
                {
                    sb.AppendLine($"{registro.CodigoBarras},{registro.CodigoSucursal},{registro.StockMinimo}");
                }
            }

            return sb;
        }

        /// <summary>
        /// Cancelling either the question or the save dialog writes nothing. Encoding.UTF8 makes
        /// WriteAllText put a byte order mark before the text.
        /// </summary>
        private void MostrarYGuardarDuplicados(System.Text.StringBuilder contenidoCSV, WaitCursorHelper wait)
        {
            var guardar = MessageHandler.ShowConfirmationMessage(
                ContainerWindow,
                "Se encontró más de un registro para algunos productos.\n¿Desea descargar la información de los duplicados en un archivo CSV?",
                wait);

            if (guardar)
            {
                var saveDialog = new SaveFileDialog
                {
                    Filter = "Archivos CSV (*.csv)|*.csv",
                    DefaultExt = "csv",
                    FileName = "Duplicados.csv"
                };

                if (saveDialog.ShowDialog() == true)
                {
                    System.IO.File.WriteAllText(saveDialog.FileName, contenidoCSV.ToString(), System.Text.Encoding.UTF8);
                    MessageHandler.ShowInformationMessage(ContainerWindow, "El archivo CSV se ha guardado exitosamente.", wait);
                }
            }
        }

        #endregion

        #region Métodos de Importación

        private void ImportarProductos(WaitCursorHelper wait)
        {
            // Exceptions are handled here, so the in-memory refresh and the success message run
            // only after the server import returns. A failure leaves the held items unchanged.
            try
            {
                ServerFacade.ImportacionMasivaStockMinimoProductos(LineasProductoImportadas);
                ActualizarStockMinimoItemsPorProductoEnMemoria();
                MessageHandler.ShowInformationMessage(ContainerWindow, "La importación se realizó exitosamente.", wait);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ImportarSKUs(WaitCursorHelper wait)
        {
            // Same sequence as ImportarProductos, for barcode lines.
            try
            {
                ServerFacade.ImportacionMasivaStockMinimoSKUs(LineasSKUImportadas);
                ActualizarStockMinimoItemsPorSkuEnMemoria();
                MessageHandler.ShowInformationMessage(ContainerWindow, "La importación se realizó exitosamente.", wait);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ProcesarArchivo(string rutaArchivo, WaitCursorHelper wait)
        {
            // ReadLines is lazy, so only the first line is read. First throws
            // InvalidOperationException on an empty file, and the read click handler catches it.
            // The line is shown so the user can judge whether it is a header.
            string primeraLinea = System.IO.File.ReadLines(rutaArchivo).First();
            bool ignorarPrimeraLinea = MessageHandler.ShowConfirmationMessage(
                ContainerWindow,
                string.Format(Properties.Labels.ImportProduct_IgnoreFirstLine, primeraLinea),
                wait);

            // Parsing uses the chosen format, and the user's answer tells it whether to skip line
            // one.
            List<EntitySelectionData> lineasImportadas = ServerFacade.ParseDataFile(rutaArchivo, FormatoSeleccionado, ignorarPrimeraLinea);

            if (IsProductoSeleccionado)
            {
                // ToList forces the Cast, which throws InvalidCastException if the parser returned
                // entries of another type. The list is assigned before validation, which clears it
                // on failure.
                LineasProductoImportadas = lineasImportadas.Cast<ImportProductoStockMinimoSelectionData>().ToList();
                if (ValidarProductosIngresados(wait))
                {
                    // Duplicate removal and the preview run only when validation passed.
                    ProcesarDuplicadosProductos(wait);
                    MostrarGrillaVistaPreviaImportacionProductos(lineasImportadas, wait);
                }
            }
            else if (IsSKUSeleccionado)
            {
                LineasSKUImportadas = lineasImportadas.Cast<ImportSKUStockMinimoEntitySelectionData>().ToList();
                if (ValidarSkuIngresados(wait))
                {
                    ProcesarDuplicadosSKUs(wait);
                    MostrarGrillaVistaPreviaImportacionSKU(lineasImportadas, wait);
                }
            }
        }

        private void MostrarGrillaVistaPreviaImportacionProductos(List<EntitySelectionData> datos, WaitCursorHelper wait)
        {
            // The preview columns come from a new format object for this import type, built with
            // every product category, rather than from the chosen format.
            DataImportFormat formatoProductoStockMinimo = new StockMinimoProductoDataImportFormat(PrincipalBase.AllCategoriasProducto);
            var dataMappings = MtoDataImportFormat.GetDataMappingsForPreview(formatoProductoStockMinimo);

            var ventanaPreview = new MtoDataImportFormatPreview(datos, dataMappings)
            {
                WindowState = WindowState.Maximized
            };
            ventanaPreview.ShowWindowDialog(wait);
        }

        private void MostrarGrillaVistaPreviaImportacionSKU(List<EntitySelectionData> datos, WaitCursorHelper wait)
        {
            DataImportFormat formatoStockMinimoPorSkus = new StockMinimoSKUDataImportFormat(PrincipalBase.AllCategoriasProducto);
            var mapeoDeDatos = MtoDataImportFormat.GetDataMappingsForPreview(formatoStockMinimoPorSkus);

            var ventanaPreview = new MtoDataImportFormatPreview(datos, mapeoDeDatos)
            {
                WindowState = WindowState.Maximized
            };
            ventanaPreview.ShowWindowDialog(wait);
        }

        #endregion

        #region Métodos Auxiliares

        private void CargarFormatosProductos()
        {
            // Formats are fetched only when this type is missing from the cache. A switch then
            // resets the selected format and both buttons before the new list is bound.
            if (!_formatosEnCache.ContainsKey(DataImportType.StockMinimoProducto))
            {
                _formatosEnCache[DataImportType.StockMinimoProducto] = ServerFacade.GetAllDataImportFormats(DataImportType.StockMinimoProducto, _QueryHelper);
            }
            CambioFormatosSeleccionables();
            FormatosImportacionProducto = _formatosEnCache[DataImportType.StockMinimoProducto];
            // Clearing the SKU lines stops a later Procesar from sending lines that were read
            // under the other mode.
            LineasSKUImportadas.Clear();
        }

        /// <summary>
        /// Mirror of CargarFormatosProductos for the SKU type. It clears the product lines, which
        /// would otherwise win in BtnProcesar_Click.
        /// </summary>
        private void CargarFormatosSKUs()
        {
            if (!_formatosEnCache.ContainsKey(DataImportType.StockMinimoSKU))
            {
                _formatosEnCache[DataImportType.StockMinimoSKU] = ServerFacade.GetAllDataImportFormats(DataImportType.StockMinimoSKU, _QueryHelper);
            }
            CambioFormatosSeleccionables();
            FormatosImportacionProducto = _formatosEnCache[DataImportType.StockMinimoSKU];
            LineasProductoImportadas.Clear();
        }

        private void CambioFormatosSeleccionables()
        {
            // Clearing the selection first ensures that no format from the previous list stays
            // selected against the new one.
            FormatoSeleccionado = null;
            DeshabilitarBtnLeerArchivo();
            DeshabilitarBtnProcesar();
        }

        private void HabilitarBtnLeerArchivo()
        {
            IsBtnLeerArchivoEnabled = true;
        }

        private void HabilitarBtnProcesar()
        {
            IsBtnProcesarEnabled = true;
        }

        private void DeshabilitarBtnLeerArchivo()
        {
            IsBtnLeerArchivoEnabled = false;
        }

        private void DeshabilitarBtnProcesar()
        {
            IsBtnProcesarEnabled = false;
        }

        private void ActualizarStockMinimoItemsPorProductoEnMemoria()
        {
            // Codes are deduplicated before the server query. The server returns lists per key;
            // these are flattened and merged into the held items, and the bound list is then
            // rebuilt.
            var productosImportados = LineasProductoImportadas
                .Select(x => x.CodigoInterno)
                .Distinct()
                .ToList();

            var nuevosValoresEnBase = ServerFacade.GetStockMinimoPorProductos(productosImportados);
            var nuevosValores = nuevosValoresEnBase.Values.SelectMany(v => v).ToList();

            ReconstruirDiccionariosStockMinimo(nuevosValores);
            SetStockMinimoItems();
        }

        private void ActualizarStockMinimoItemsPorSkuEnMemoria()
        {
            // Same refresh, keyed by barcode.
            var skusImportados = LineasSKUImportadas
                .Select(x => x.CodigoBarras)
                .Distinct()
                .ToList();

            var nuevosValoresEnBase = ServerFacade.GetStockMinimoPorSKUs(skusImportados);
            var nuevosValores = nuevosValoresEnBase.Values.SelectMany(v => v).ToList();

            ReconstruirDiccionariosStockMinimo(nuevosValores);
            SetStockMinimoItems();
        }

        /// <summary>
        /// The given items replace the held items with the same IDSKUSucursal, all other items are
        /// kept, and both dictionaries are rebuilt from the result. Keys join code and branch with
        /// an underscore: item P1 at branch S01 becomes "P1_S01".
        /// </summary>
        private void ReconstruirDiccionariosStockMinimo(List<StockMinimoItem> items)
        {
            // When the server returns several items with the same IDSKUSucursal, only the first is
            // used.
            var nuevos = items.GroupBy(x => x.IDSKUSucursal).ToDictionary(g => g.Key, g => g.First());
            // Held items are read from the product index because, as built below, each item sits
            // there once, whereas the SKU index holds an item once per barcode. Held items without
            // a replacement are kept unchanged.
            items = _stockMinimoDictionaries.DiccionarioPorProducto.Values.SelectMany(v => v)
                .Where(x => !nuevos.ContainsKey(x.IDSKUSucursal)).Concat(nuevos.Values).ToList();
            var productoDict = new Dictionary<string, List<StockMinimoItem>>();
            var skuDict = new Dictionary<string, List<StockMinimoItem>>();

            foreach (var item in items)
            {
                string claveProducto = item.CodigoInterno + "_" + item.SucursalCodigo;
                if (!productoDict.ContainsKey(claveProducto))
                    productoDict[claveProducto] = new List<StockMinimoItem>();
                productoDict[claveProducto].Add(item);

                // Items without barcodes appear only in the product index. An item with barcodes
                // B1 and B2 at branch S01 is listed under both B1_S01 and B2_S01.
                if (item.CodigoBarras != null)
                {
                    foreach (var sku in item.CodigoBarras)
                    {
                        string claveSku = sku + "_" + item.SucursalCodigo;
                        if (!skuDict.ContainsKey(claveSku))
                            skuDict[claveSku] = new List<StockMinimoItem>();
                        skuDict[claveSku].Add(item);
                    }
                }
            }

            // The shared object gets new dictionaries rather than having its old ones edited in
            // place.
            _stockMinimoDictionaries.DiccionarioPorProducto = productoDict;
            _stockMinimoDictionaries.DiccionarioPorSKU = skuDict;
        }

        private void SetStockMinimoItems()
        {
            // ToList builds a new list on each call, so the setter raises a change every time.
            StockMinimoItems = _stockMinimoDictionaries.DiccionarioPorProducto.Values.SelectMany(v => v).ToList();
        }

        #endregion

        #region Validaciones

        private bool ValidarConfiguracionImportacion(WaitCursorHelper wait)
        {
            // Runs with the wait cursor active. Either failure shows a message and stops the read
            // before the file dialog opens.
            if (FormatoSeleccionado == null)
            {
                MessageHandler.ShowInformationMessage(ContainerWindow, Labels.ImportFile_DataImportFormatNotSelected, wait);
                return false;
            }

            if (!IsProductoSeleccionado && !IsSKUSeleccionado)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, "Debe seleccionar un formato de artículo (Producto o SKU)", wait);
                return false;
            }

            return true;
        }

        private bool ValidarProductosIngresados(WaitCursorHelper wait)
        {
            // Limits are inclusive: a branch code of 400 characters passes and one of 401 fails;
            // internal codes fail above 300 characters. Only the first offending line is reported.
            // On failure the whole list is cleared and processing is disabled, so nothing from
            // that file can be imported. A null code throws NullReferenceException, which the read
            // click handler catches.
            var sucursalCodIncorrecto = LineasProductoImportadas.FirstOrDefault(p => p.CodigoSucursal.Length > 400);
            if (sucursalCodIncorrecto != null)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, "Código Sucursal demasiado largo: '" + sucursalCodIncorrecto.CodigoSucursal + "'", wait);
                DeshabilitarBtnProcesar();
                LineasProductoImportadas.Clear();
                return false;
            }

            var codInternoIncorrecto = LineasProductoImportadas.FirstOrDefault(p => p.CodigoInterno.Length > 300);
            if (codInternoIncorrecto != null)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, "Código Interno demasiado largo: '" + codInternoIncorrecto.CodigoInterno + "'", wait);
                DeshabilitarBtnProcesar();
                LineasProductoImportadas.Clear();
                return false;
            }

            // Passing validation is what enables processing for this file.
            HabilitarBtnProcesar();
            return true;
        }

        private bool ValidarSkuIngresados(WaitCursorHelper wait)
        {
            // Same checks as ValidarProductosIngresados, with barcodes limited to 300 characters.
            var sucursalCodIncorrecto = LineasSKUImportadas.FirstOrDefault(p => p.CodigoSucursal.Length > 400);
            if (sucursalCodIncorrecto != null)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, "Código Sucursal demasiado largo: '" + sucursalCodIncorrecto.CodigoSucursal + "'", wait);
                DeshabilitarBtnProcesar();
                LineasSKUImportadas.Clear();
                return false;
            }

            var barrasCodIncorrecto = LineasSKUImportadas.FirstOrDefault(p => p.CodigoBarras.Length > 300);
            if (barrasCodIncorrecto != null)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, "Código de Barras demasiado largo: '" + barrasCodIncorrecto.CodigoBarras + "'", wait);
                DeshabilitarBtnProcesar();
                LineasSKUImportadas.Clear();
                return false;
            }

            HabilitarBtnProcesar();
            return true;
        }

        #endregion
    }
}
