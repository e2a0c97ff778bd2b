/*
 * Lets the user query products, edit the values of the chosen product properties in a grid and
 * save only the changed values back through the server facade. BtnConsultar_Click rebuilds
 * PropiedadesData, a DataTable with five fixed product columns followed by a pair of columns per
 * selected property (current value, then loaded value), and records each pair's position in
 * _PosColumnas. Edits come from typing in the grid or from bSetValue_ItemClick. DoSave compares
 * each pair and sends the differing values in batches of 20. Other toolbar handlers add a
 * property, import values from files, delete a property everywhere, or clear repeated assignments
 * of one property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.Utils;
using IPoint.Commons.UI.Interfaces;
using IPoint.Server.BL;
using IPoint.Commons.UI;
using IPoint.Entities;
using IPoint.Commons.UI.Util;
using IPoint.Common.BL.ParamObjects;
using DevExpress.Xpf.Bars;
using System.Data;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Misc;
using Microsoft.Win32;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using static IPoint.Commons.UI.Util.GridControlHelper;
using IPoint.Common.BL;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using DevExpress.Data;
using DevExpress.Utils;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Lógica de interacción para MtoPropiedades.xaml
    /// </summary>
    public partial class MtoPropiedades : CasoUso
    {

        #region Fields

        private SKUEmpresaSelectionDataHelper _skuHelper;
        private Dictionary<long, ProductoEmpresaSelectionData> ProductosEmpresaDatas; //{ProductoEmpresaID,ProductoEmpresaSelectionData}[]
        /// <summary>
        /// Every management unit from PrincipalBase, keyed by ID; ToDictionary throws if two units
        /// share an ID, which would stop the constructor.
        /// </summary>
        private Dictionary<long, UnidadGestion> _UnidadesGestionLookup;
        /// <summary>
        /// Maps a property name to the index of its PROP_ column in a row's value array.
        /// BtnConsultar_Click fills it and bSetValue_ItemClick reads it, so it only matches the
        /// table built by the last query.
        /// </summary>
        private Dictionary<string, int> _PosColumnas; //Nombre Columna,Pos Columna
        /// <summary>
        /// Prefix of both the DataTable column and the grid column Name that hold a property's
        /// current value; PrepareDataStructures and DoSave find property columns by this prefix.
        /// </summary>
        private string COLUMN_NAME_NAME_PROP_PREFIX = "PROP_";
        /// <summary>
        /// Field name that marks an import format as carrying the property name in each record.
        /// </summary>
        private string PROP_NAME = "NombrePropiedad";

        #endregion

        #region Properties

        private bool cambioPorComboFlag { get; set; }

        public DataTable PropiedadesData { get; set; }

        public UnidadGestion SelectedUG { get; set; }

        public List<PropiedadProducto> AllPropiedades { get; set; }
        /// <summary>
        /// Property list offered to the user, reloaded after a property is deleted;
        /// bAddProp_ItemClick checks new names against it.
        /// </summary>
        public List<PropiedadProductoLOV> Propiedades { get; set; }

        /// <summary>
        /// Items are cast to PropiedadProductoLOV throughout, so the binding must put only that
        /// type here.
        /// </summary>
        public List<object> PropiedadesSeleccionadas { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Uses an 'as' cast, so this is null when the base facade is of another type, and the
        /// first facade call would then throw.
        /// </summary>
        private ServerFacade Facade
        {
            get
            {
                return base.Facade as ServerFacade;
            }
        }

        /// <summary>
        /// The lookup is built before InitializeComponent, while the property list and the filter
        /// control are set up after it. SKUFilterControl is a XAML element and exists only once
        /// InitializeComponent has run. RaisePropertyChanged tells bindings that the list was
        /// replaced.
        /// </summary>
        public MtoPropiedades(IIPointApp app) : base(app)
        {
            _PosColumnas = new Dictionary<string, int>();
            _UnidadesGestionLookup = PrincipalBase.SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias.ToDictionary(x => x.ID);
            InitializeComponent();
            Propiedades = Facade.GetPropiedadesProductos();
            base.RaisePropertyChanged(this, x => x.Propiedades);
            SKUFilterControl.Init(Facade, _QueryHelper, App);
        }

        #endregion

        #region CasoUso Implementation

        protected override Visual ModificationControlContainer
        {
            get
            {
                return null;
            }
        }

        public override FrameworkElement ContentTitleElement
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Saves only rows the user changed since the last AcceptChanges, then passes control to
        /// the base save.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            if (this.PropiedadesData != null)
            {
                // GetChanges returns null when no row is in the Modified state, which ends the
                // save early with success and skips base.DoSave.
                DataTable updatedProductData = this.PropiedadesData.GetChanges(DataRowState.Modified);
                if (updatedProductData == null) return true;
                var allRows = updatedProductData.AsEnumerable();
                List<PropiedadProductoEdit> changes = new List<PropiedadProductoEdit>();
                foreach (var item in allRows)
                {                    
                    // Rebuilds the list of property names for every row by stripping the prefix
                    // from each PROP_ column, for example PROP_COLOR gives COLOR.
                    foreach (var propNombre in updatedProductData.Columns.Cast<DataColumn>().Where(c => c.ColumnName.StartsWith(COLUMN_NAME_NAME_PROP_PREFIX)).Select(c => c.ColumnName.Substring(COLUMN_NAME_NAME_PROP_PREFIX.Length)).ToList())
                    { 
                        PropiedadProductoLOV prop = new PropiedadProductoLOV() { Nombre = propNombre };
                        // The value shown in the grid is compared with the copy stored at load
                        // time in VALPROPORIGINAL_. Because EqualsIgnoreCase is used, a change
                        // that only alters letter case is not sent.
                        var valActual = item.Field<string>(COLUMN_NAME_NAME_PROP_PREFIX + prop.Nombre);
                        var valOrigen = item.Field<string>("VALPROPORIGINAL_" + prop.Nombre);
                        if (!valActual.EqualsIgnoreCase(valOrigen))
                        {
                            // ID_PRODUCTO holds the ProductoEmpresa ID, so each change is keyed by
                            // the product-company record and the property name.
                            long productoID = item.Field<long>("ID_PRODUCTO");
                            var propChange = new PropiedadProductoEdit()
                            {
                                ID_ProductoEmpresa = productoID,
                                Nombre_Propiedad = prop.Nombre,
                                Valor_Propiedad = valActual
                            };
                            changes.Add(propChange);
                        }
                    }
                }
                //Save changes in portions of 20
                for (int i = 0; i < changes.Count; i += 20)
                {
                    // Batches of 20 in list order; for example 45 changes are sent as 20, 20 and
                    // 5.
                    List<PropiedadProductoEdit> list = changes.Skip(i).Take(20).ToList();
                    Facade.SavePopiedadesProducto(list);
                }
                // Marks every row Unchanged so the same edits are not found and sent again on the
                // next save.
                this.PropiedadesData.AcceptChanges();
                this.GridData.RefreshData();
            }
            return base.DoSave(closing, wait);
        }

        protected override void OnClosed(object sender, EventArgs e, WaitCursorHelper wait)
        {
            base.OnClosed(sender, e, wait);
        }

        #endregion

        private void GridData_CustomRowFilter(object sender, RowFilterEventArgs e)
        {

        }

        private void cmbPropiedades_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the grid: checks that at least one property is selected, runs the product
        /// filter, fetches the assigned values of the selected properties for those products, then
        /// fills a new DataTable row by row.
        /// </summary>
        private void BtnConsultar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper waitCursor = this.WaitCursor())
                {
                    if (PropiedadesSeleccionadas == null || PropiedadesSeleccionadas.Count() == 0)
                    {
                        MessageHandler.ShowInformationMessage(ContainerWindow, Properties.Labels.MtoPropiedades_SeleccionarPropiedad, waitCursor);
                        return;
                    }
                    ProductoFilterParam param = SKUFilterControl.GetFilter();
                    param.IncluirImagen = false;
                    List<ProductoEmpresaSelectionData> selectedProductos = Facade.GetProductosEmpresaByFilter(param, PrincipalBase.SKUFilterUnidadesGestionHabilitadas, this._QueryHelper);
                    // Result is keyed by product ID, then by property name, giving that product's
                    // stored value.
                    Dictionary<long, Dictionary<string, string>> propAsignadas = Facade.GetPropiedadesProductosAsignadas(selectedProductos.Select(x => x.ID).ToList(),
                        PropiedadesSeleccionadas.Cast<PropiedadProductoLOV>().Select(x => x.Nombre).ToList());

                    // The old source is detached and the data update is left open until the fill
                    // delegate calls EndDataUpdate, so the grid does not redraw while the table is
                    // rebuilt.
                    this.GridData.BeginDataUpdate();
                    this.GridData.ItemsSource = null;

                    // Must run before CreatePropiedadesColumn, because it replaces PropiedadesData
                    // with a table that has only the five fixed columns.
                    PrepareDataStructures();
                    _PosColumnas.Clear();
                    // Columns are added in selection order, so each property gets its
                    // current-value column followed by its original-value column. This order must
                    // match the index arithmetic in the fill loop below.
                    foreach (var prop in PropiedadesSeleccionadas)
                        this.CreatePropiedadesColumn(prop as PropiedadProductoLOV);

                    GridControlHelper.HandleSearch(GridData, waitCursor, delegate (WaitCursorHelper searchWait)
                     {
                         //Rows
                         foreach (var producto in selectedProductos)
                         {
                             // Index 0 to 4 are the fixed columns created in
                             // PrepareDataStructures; property pairs start at index 5.
                             object[] values = new object[PropiedadesData.Columns.Count];
                             values[0] = producto.ID;
                             values[1] = producto.CodigoInterno;
                             values[2] = producto.Nombre;
                             values[3] = producto.Temporada;
                             values[4] = producto.EsSaldo;
                             // i points at the last filled index; each property advances it by
                             // exactly two. With two properties A and B, A uses indices 5 and 6
                             // and B uses 7 and 8, and _PosColumnas gets A=5 and B=7.
                             int i = 4;
                             foreach (var propName in PropiedadesSeleccionadas)
                             {
                                 var propLOV = propName as PropiedadProductoLOV;
                                 int pos;
                                 // The position is written again for every product with the same
                                 // value; it also replaces the entry left by an earlier query.
                                 if (!_PosColumnas.TryGetValue(propLOV.Nombre, out pos))
                                     _PosColumnas.Add(propLOV.Nombre, i + 1);
                                 else
                                     _PosColumnas[propLOV.Nombre] = i + 1;
                                 // A property added in this session has no stored values, so both
                                 // cells start empty and any value typed in later differs from the
                                 // original and is saved.
                                 if (propLOV.IsNew == true)
                                 {
                                     values[++i] = "";
                                     values[++i] = "";
                                     continue;
                                 }
                                 Dictionary<string, string> dataPropiedad;
                                 if (propAsignadas.TryGetValue(producto.ID, out dataPropiedad))
                                 {
                                     string valPropiedad = string.Empty;
                                     if (dataPropiedad.TryGetValue(propLOV.Nombre, out valPropiedad))
                                     {
                                         // The same value goes into the current cell and the
                                         // original cell, so the row only counts as changed once
                                         // the user edits it.
                                         values[++i] = valPropiedad;
                                         values[++i] = valPropiedad;
                                     }
                                     else
                                     {
                                         // No value stored for this property: both cells are
                                         // skipped and stay null.
                                         i = i + 2;
                                     }
                                 }
                                 else
                                 {
                                     i = i + 2;
                                 }

                             }
                             // ID_PRODUCTO is the primary key, so a product ID that appears twice
                             // in the result makes Rows.Add throw.
                             PropiedadesData.Rows.Add(values);
                         }
                         // Rows were added as Added; accepting makes them Unchanged so that only
                         // later edits appear as Modified in DoSave.
                         this.PropiedadesData.AcceptChanges();
                         this.GridData.ItemsSource = PropiedadesData;
                         this.GridData.EndDataUpdate();
                         this.GridData.RefreshData();
                         this.FilterExpander.IsExpanded = false;
                     });
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TableView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {

        }

        /// <summary>
        /// Asks for a new property name, rejects it if it clashes with a known or already selected
        /// property, then adds it to the selection as new and re-runs the query so the grid gets
        /// its column.
        /// </summary>
        private void bAddProp_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper waitCursor = this.WaitCursor())
                {
                    MessageInputPopup popup = new MessageInputPopup(Properties.Labels.MtoPropiedades_NuevaPropiedad, null,true,true);                    
                    popup.AddTextField(Properties.Labels.MtoPropiedades_Propiedad);
                    var result = popup.ShowWindowDialog(waitCursor);
                    if (result == true)
                    {

                        string NombrePropiedad = popup.GetFieldValue(Properties.Labels.MtoPropiedades_Propiedad) as string;
                        // Known properties are compared both with the typed name and with its
                        // trimmed, underscored form, while selected properties are compared only
                        // with the underscored form. For example "Talla Extra" is checked as
                        // "Talla Extra" and as "Talla_Extra".
                        if (Propiedades.Where(x => x.Nombre.EqualsIgnoreCaseTrimmed(NombrePropiedad) || x.Nombre.EqualsIgnoreCaseTrimmed(NombrePropiedad.Trim().Replace(" ", "_"))).Any()
                            || (PropiedadesSeleccionadas != null && PropiedadesSeleccionadas.OfType<PropiedadProductoLOV>().Any(x => x.Nombre.EqualsIgnoreCaseTrimmed(NombrePropiedad.Trim().Replace(" ", "_")))))
                        {
                            MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.MtoPropiedades_PropiedadExistente.FormatString(new object[] { NombrePropiedad.ToUpper() }), waitCursor);
                            return;
                        }
                        PropiedadProductoLOV NewProp = new PropiedadProductoLOV();
                        // Spaces become underscores, so the stored name matches the column suffix
                        // used in PROP_ column names.
                        NewProp.Nombre = NombrePropiedad.Trim().Replace(" ","_");
                        NewProp.IsNew = true;
                        if (PropiedadesSeleccionadas == null)
                            PropiedadesSeleccionadas = new List<object>();
                        PropiedadesSeleccionadas.Add(NewProp);                        
                        base.RaisePropertyChanged(this, x => x.PropiedadesSeleccionadas);
                        // Runs the full query path with null event args; the new property has
                        // IsNew set, so its cells are filled with empty strings.
                        this.BtnConsultar_Click(sender,null);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Bulk edit: the user picks one of the selected properties and a value, and the value is
        /// written to that property's current-value cell in every selected grid row. Nothing is
        /// saved until DoSave.
        /// </summary>
        private void bSetValue_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper waitCursor = this.WaitCursor())
                {                    
                    var rows=GridData.SelectedItems.OfType<DataRowView>().ToList();
                    if (rows == null || rows.Count == 0 || PropiedadesSeleccionadas == null || PropiedadesSeleccionadas.Count==0)
                        return;

                    var propiedades = PropiedadesSeleccionadas.Cast<PropiedadProductoLOV>().ToList();

                    MessageInputPopup popup = new MessageInputPopup(Properties.Labels.MtoPropiedades_ActualizacionMasiva, null, true, true);
                    popup.AddComboField(Properties.Labels.MtoPropiedades_Propiedad, null, true,propiedades,"Nombre");
                    popup.AddTextField(Properties.Labels.MtoPropiedades_ValorPropiedad, Properties.Labels.MtoPropiedades_ValorPropiedad_ToolTip, false);
                    var result = popup.ShowWindowDialog(waitCursor);
                    if (result == true)
                    {

                        var selectedProp= popup.GetFieldValue(Properties.Labels.MtoPropiedades_Propiedad) as PropiedadProductoLOV;
                        var newValue = popup.GetFieldValue(Properties.Labels.MtoPropiedades_ValorPropiedad) as string;
                        foreach (var rowObj in rows)
                        {
                            var row = rowObj.Row;
                            int posColValor = 0;
                            // Only the current-value column at the recorded position is written;
                            // the original column keeps the loaded value, so DoSave sees the
                            // difference. A property with no position raises
                            // ErrorDeProgramacionException, which the outer catch reports.
                            if (_PosColumnas.TryGetValue(selectedProp.Nombre,out posColValor))
                            {
                                row[posColValor] = newValue;
                            }
                            else
                                throw new ErrorDeProgramacionException("No se encontró la Columna correspondiente a la Propiedad: " + selectedProp.Nombre);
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
        /// Imports property values from one or more text or CSV files: picks an import format,
        /// parses and checks each file for duplicates, resolves product codes to IDs, and saves
        /// only if every code is found.
        /// </summary>
        private void bImportData_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var fileDialog = new OpenFileDialog();
                fileDialog.DefaultExt = ".txt";
                fileDialog.Multiselect = true;
                fileDialog.Filter = Properties.Labels.ArchivosDeDatos + " (*.txt,*.csv)|*.txt;*.csv";

                if (fileDialog.ShowDialog() != true)
                    return;

                using (WaitCursorHelper waitCursor = this.WaitCursor())
                {
                    string NombrePropForceAttr = String.Empty;
                    var productPropiedades = new List<PropiedadProductoEdit>();
                    DataImportFormat selectedFormat = null;
                    try
                    {
                        // With no format the import stops with a business error. With exactly one
                        // format it is used directly; with several the user picks one, and
                        // cancelling ends the import.
                        var formats = Facade.GetAllDataImportFormats(DataImportType.ProductoPropiedad, _QueryHelper);
                        if (!formats.Any())
                        {
                            throw new BusinessException(String.Format(Properties.Labels.ImportFile_NoFormatsDefinedOfType, DataImportType.ProductoPropiedad), ExceptionType.Business);
                        }
                        if (formats.Count == 1)
                            selectedFormat = formats.First();
                        else
                        {
                            MessageInputPopup popup = new MessageInputPopup(Properties.Labels.ImportData_ImportFormat_Title, null, true, true);
                            string label = Properties.Labels.ImportData_ImportFormat_Label;
                            popup.AddComboField(label, null, true, formats);
                            var result = popup.ShowWindowDialog(waitCursor);
                            if (result == true)
                                selectedFormat = (DataImportFormat)popup.GetFieldValue(label);
                            else
                                return;
                        }
                        if (selectedFormat == null)
                            return;
                        //Comprobar si el archivo contiene el nombre de la propiedad
                        if (!selectedFormat.Fields.Contains(PROP_NAME))
                        {
                            //Obtener el nombre de la propiedad
                            if (PropiedadesSeleccionadas == null || PropiedadesSeleccionadas.Count != 1)
                            {
                                MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.MtoPropiedades_NombrePropiedadRequerida);
                                return;
                            }
                            NombrePropForceAttr = PropiedadesSeleccionadas.First().ToString();
                        }
                        //Leer el archivo
                        foreach (var fileName in fileDialog.FileNames)
                        {
                            // Records from all files go into one list, and the duplicate check
                            // runs on the whole list after each file, so a repeat across two files
                            // is reported against the later file.
                            productPropiedades.AddRange(Facade.ParseDataFile(fileName, selectedFormat, false).Cast<PropiedadProductoEdit>());
                            //Comprobar duplicados
                            var duplicated = CheckForDuplicates(productPropiedades, selectedFormat.Fields.Contains(PROP_NAME));
                            if (duplicated.Any())
                            {
                                // Joins the duplicate keys with commas; Aggregate is safe here
                                // because the list is known to be non-empty.
                                MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.MtoPropiedades_DuplicatedValues.FormatString(new object[] { fileName, duplicated.Select(x => x).Aggregate((x, y) => x + ", " + y) }));
                                return;
                            }
                        }
                    }
                    catch (BusinessException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Properties.Labels.DataImport_InvalidFile);
                        return;
                    }
                    //Comprobar existencia de productos
                    var missingCodes = CheckProductExistence(productPropiedades,NombrePropForceAttr);
                    if (missingCodes.Any())
                    {
                        var title = string.Format("Productos no encontrados: {0}", missingCodes.Count);
                        var cods = "";
                        missingCodes.ToList().ForEach(x =>
                        {
                            cods += x + Environment.NewLine;
                        });
                        TextViewer viewer = new TextViewer(title, cods, false);
                        viewer.ShowWindowDialog(waitCursor);
                        return;
                    }

                    //Guardar propiedades
                    for (int i = 0; i < productPropiedades.Count; i += 20)
                    {
                        List<PropiedadProductoEdit> list = productPropiedades.Skip(i).Take(20).ToList();
                        Facade.SavePopiedadesProducto(list);
                    }

                    MessageHandler.ShowInformationMessage(ContainerWindow, string.Format(Properties.Labels.MtoPropiedad_RegistrosProcesados, productPropiedades.Count),waitCursor);
                    // Only refreshes the current grid; the imported values do not show in the
                    // DataTable until the query is run again.
                    this.GridData.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Deletes a chosen property on the server after confirmation, reloads the property list
        /// and removes the property's grid column. Cancelling either dialog does nothing.
        /// </summary>
        private void bDelProp_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper waitCursor = this.WaitCursor())
                {
                    MessageInputPopup popup = new MessageInputPopup(Properties.Labels.MtoPropiedades_EliminarPropiedad, null, true, true);
                    popup.AddComboField(Properties.Labels.MtoPropiedades_EliminarPropiedad, Properties.Labels.MtoPropiedades_EliminarPropiedad, true, Propiedades, "Nombre");
                    var result = popup.ShowWindowDialog(waitCursor);
                    if (result == true)
                    {
                        var selProp = popup.GetFieldValue(Properties.Labels.MtoPropiedades_EliminarPropiedad) as PropiedadProductoLOV;
                        var response = MessageHandler.ShowConfirmationMessageCancel(ContainerWindow, Properties.Labels.MtoPropiedades_ConfirmarEliminarPropiedad.FormatString(new object[] { selProp.Nombre }), waitCursor);
                        if (response == MessageConfirmationResult.Yes)
                        {
                            Facade.DeletePopiedadesProducto(selProp.Nombre);
                            Propiedades = Facade.GetPropiedadesProductos();
                            base.RaisePropertyChanged(this, x => x.Propiedades);
                            // Only the grid column is removed; the PROP_ and VALPROPORIGINAL_
                            // columns stay in PropiedadesData until the next query rebuilds it.
                            this.RemovePropiedadesColumn(selProp.Nombre);
                            MessageHandler.ShowInformationMessage(ContainerWindow, string.Format("Proceso finalizado."), waitCursor);
                            this.GridData.RefreshData();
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
        /// For the single selected property, walks each group of repeated assignments returned by
        /// the server. It removes one record itself when all records in the group are identical,
        /// and otherwise asks the user which record to remove.
        /// </summary>
        private void bClearProp_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper waitCursor = this.WaitCursor())
                {
                    // Requires exactly one selected property; none or several show the same
                    // message.
                    if (PropiedadesSeleccionadas == null || !PropiedadesSeleccionadas.Any() || PropiedadesSeleccionadas.Count > 1)
                    {
                        MessageHandler.ShowInformationMessage(ContainerWindow, Properties.Labels.MtoPropiedades_SeleccionarSoloUnaPropiedad, waitCursor);
                        return;
                    }
                    var NombrePropiedad = PropiedadesSeleccionadas.Cast<PropiedadProductoLOV>().First().Nombre;
                    var repetidas = Facade.GetPropiedadesProductosAsignadasRepetidas(NombrePropiedad);
                    for (int i = 0; i < repetidas.Count; i++)
                    {
                        var item = repetidas[i];
                        List<PropiedadProducto> rows = item.ToList();
                        //si todos los valores son iguales se elimina uno de ellos
                        if (item.GroupBy(x => new { x.Nombre, x.Valor }).Count() == 1)
                        {
                            Facade.DeleteObject(item.First());
                            continue;
                        }
                        //si no son iguales se mostrará un combo sobre la opciones mostradas
                        var cboinput = new MessageInputPopup(Properties.Labels.MtoPropiedades_EliminarPropiedad, null, true, true);
                        // Shows progress as "i+1 de n" and the group key; cancelling this dialog
                        // leaves that group unchanged and moves on.
                        cboinput.AddLabel("Contador", "", string.Format("{0} de {1}", i + 1, repetidas.Count));
                        cboinput.AddLabel("Producto Empresa","", string.Format("{0}",item.Key));
                        cboinput.AddComboField(Properties.Labels.MtoPropiedades_EliminarPropiedad, Properties.Labels.MtoPropiedades_EliminarPropiedad, true, rows,"Info");
                        var result = cboinput.ShowWindowDialog(waitCursor);
                        if (result == true)
                        {
                            var selProp = cboinput.GetFieldValue(Properties.Labels.MtoPropiedades_EliminarPropiedad) as PropiedadProducto;
                            Facade.DeleteObject(selProp);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }



        #region Helpers

        /// <summary>
        /// Disposes any previous table after detaching it from the grid, then creates a new table
        /// with only the five fixed columns and a primary key on ID_PRODUCTO.
        /// </summary>
        private void PrepareDataStructures()
        {
            if (this.PropiedadesData!=null)
            {
                // Accepting first clears pending row states, so edits made after the last save in
                // the old table are dropped here.
                this.PropiedadesData.AcceptChanges();
                PropiedadesData.Clear();          
                PropiedadesData.Dispose();
                this.GridData.ItemsSource = null;
                this.GridData.RefreshData();
            }

            this.ProductosEmpresaDatas = new Dictionary<long, ProductoEmpresaSelectionData>();
          
            this.PropiedadesData = new DataTable();
            var pkColumn = new DataColumn("ID_PRODUCTO", typeof(long));
            this.PropiedadesData.Columns.Add(pkColumn);
            this.PropiedadesData.PrimaryKey = new DataColumn[] { pkColumn };
            this.PropiedadesData.Columns.Add("PRODUCTO_CODIGO", typeof(string)); 
            this.PropiedadesData.Columns.Add("PRODUCTO_NOMBRE", typeof(string)); 
            this.PropiedadesData.Columns.Add("TEMPORADA", typeof(string)); 
            this.PropiedadesData.Columns.Add("ES_SALDO", typeof(bool));

            // Property grid columns from a previous query are hidden, not removed, so
            // CreatePropiedadesColumn can show them again by name instead of creating duplicates.
            var toDel = this.GridData.Columns.Where(x => x.Name.StartsWith(COLUMN_NAME_NAME_PROP_PREFIX)).ToList();
            toDel.ForEach(x => x.Visible = x.ShowInColumnChooser = false);
        }

        /// <summary>
        /// Adds the current-value and original-value DataTable columns for one property, and shows
        /// or creates its grid column. Only the current value gets a grid column, bound by
        /// FieldName to PROP_ plus the name. When propiedad is null, NombrePropiedad supplies the
        /// name.
        /// </summary>
        private void CreatePropiedadesColumn(PropiedadProductoLOV propiedad, string NombrePropiedad = null)
        {
            string nom = (propiedad != null ? propiedad.Nombre : NombrePropiedad);
            string fName = COLUMN_NAME_NAME_PROP_PREFIX + nom;
            this.PropiedadesData.Columns.Add(fName, typeof(string));
            this.PropiedadesData.Columns.Add("VALPROPORIGINAL_" + nom, typeof(string));  
            var colName = string.Format(COLUMN_NAME_NAME_PROP_PREFIX + "{0}", nom);
                
            var existingCol = this.GridData.Columns.Where(x => x.Name == colName).FirstOrDefault();
            // A new grid column is editable, 80 wide and fixed in width; an existing one, hidden
            // by PrepareDataStructures, is made visible again and shown in the column chooser.
            if (existingCol == null)
            {
                var col = new GridColumn();
                col.FieldName = fName;
                existingCol = col;
                existingCol.Name = colName;
                existingCol.HeaderToolTip = nom;
                existingCol.Header = nom;
                existingCol.Visible = true;
                existingCol.Width = 80;
                col.AllowEditing = DefaultBoolean.True;
                col.UnboundType = UnboundColumnType.String;
                existingCol.FixedWidth = true;
                this.GridData.Columns.Add(col);
            }
            else
            {
                existingCol.Visible = existingCol.ShowInColumnChooser = true;
            }
        }

        /// <summary>
        /// Removes the grid column whose Name is PROP_ plus the given name, if it exists; the
        /// DataTable is left as it is.
        /// </summary>
        private void RemovePropiedadesColumn(string NombrePropiedad)
        {
            string nom = NombrePropiedad;
            string fName = COLUMN_NAME_NAME_PROP_PREFIX + nom;
            var colName = string.Format(COLUMN_NAME_NAME_PROP_PREFIX + "{0}", nom);

            var existingCol = this.GridData.Columns.Where(x => x.Name == colName).FirstOrDefault();
            if (existingCol != null)
            {
                this.GridData.Columns.Remove(existingCol);
            }
        }

        /// <summary>
        /// Returns the keys that occur more than once, or an empty list. Without a property-name
        /// field the key is the product code alone; with it the key is code and property, shown as
        /// "COLOR - P001".
        /// </summary>
        private static  IList<string> CheckForDuplicates(IEnumerable<PropiedadProductoEdit> propiedadProductoEdits,bool containsPropName)
        {
            List<string> result = new List<string>();
            if (!containsPropName)
            {
                var prodProids = propiedadProductoEdits.GroupBy(x => x.CodigoProducto).Where(x => x.Count() > 1).ToList();
                if(prodProids.Any())
                result.AddRange(prodProids.Select(x => x.Key));
            }
            else
            {
                var prodPropids = propiedadProductoEdits.GroupBy(x => new { x.CodigoProducto, x.Nombre_Propiedad }).Where(x => x.Count() > 1).ToList();
                if (prodPropids.Any())
                    result.AddRange(prodPropids.Select(x => x.Key.Nombre_Propiedad + " - " + x.Key.CodigoProducto));
            }
            return result;
        }

        /// <summary>
        /// Looks up all distinct product codes in the enabled management units in batches of 200
        /// (450 codes are queried as 200, 200 and 50). It then sets each record's product ID, or
        /// adds its code to the returned list when the code is not found.
        /// </summary>
        private IList<string> CheckProductExistence(IList<PropiedadProductoEdit> propiedadProductoEdits,string propertyName)
        {
            var result = new List<string>();
            var itemCodigos = propiedadProductoEdits.Select(x => x.CodigoProducto).Distinct().ToList();

            List<UnidadGestion> UGs = PrincipalBase.SKUFilterUnidadesGestionHabilitadas;
            List<ProductoEmpresaSelectionData> ProductosEmpresa = new List<ProductoEmpresaSelectionData>();
            for (int i = 0; i < itemCodigos.Count; i+=200)
            {
                ProductoFilterParam param = new ProductoFilterParam();
                List<string> codes = itemCodigos.Skip(i).Take(200).ToList();
                param.CodigosInternoProducto = codes;
                ProductosEmpresa.AddRange(Facade.GetProductosEmpresaByFilter(param, UGs));
            }
            foreach (var item in propiedadProductoEdits)
            {
                var prodEmpresa = ProductosEmpresa.FirstOrDefault(x => x.CodigoInterno == item.CodigoProducto);
                // Once a code is in the result, every later record with that code is also added to
                // it, so a missing code appears once per record that uses it.
                if (prodEmpresa == null || result.Contains(item.CodigoProducto))
                    result.Add(item.CodigoProducto);
                else
                    item.ID_ProductoEmpresa = prodEmpresa.ID;
                // Records parsed without a property name take the name chosen by the caller;
                // records that already have one keep it.
                item.Nombre_Propiedad= item.Nombre_Propiedad ?? propertyName;
            }
            return result;
        }



        #endregion

    }

}
