/*
 * Shows a grid where company SKUs' named product properties can be viewed and edited, with two
 * table columns for each chosen property. A query builds a DataTable from the SKU filter and the
 * selected properties, and it keeps each loaded value in a hidden original-value column. DoSave
 * compares the current values with those originals and sends only the differences to the server,
 * 20 at a time. Toolbar actions can add a new property column, set one property on all selected
 * rows, import values from text or CSV files, delete a property, and work through groups of
 * repeated assignments of one property. The column layout built by PrepareDataStructures and
 * CreatePropiedadesColumn is state they share: _PosColumnas records where each property's editable
 * column lies, so bulk edits can write by index.
 */
using DevExpress.Data;
using DevExpress.XtraEditors.DXErrorProvider;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Core;
using IPoint.Common.BL;
using IPoint.Common.BL.ParamObjects;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Lógica de interacción para MtoPropiedadesSKU.xaml
    /// </summary>

    public partial class MtoPropiedadesSKU : CasoUso
    {
        private SKUEmpresaSelectionDataHelper _skuHelper;

        private bool cambioPorComboFlag { get; set; }

        /// <summary>
        /// The base facade cast with as, so it is null when the base facade is not a ServerFacade;
        /// every server call in this class goes through it.
        /// </summary>
        private ServerFacade Facade { get { return base.Facade as ServerFacade; } }

        /// <summary>
        /// Grid source, rebuilt on each query. It has five fixed columns (ID_SKU_EMPRESA as primary
        /// key, product, internal code, size code, quality), then a PROP_ column and a
        /// VALPROPORIGINAL_ column for each selected property.
        /// </summary>
        public DataTable PropiedadesData { get; set; }

        public UnidadGestion SelectedUG { get; set; }

        public List<PropiedadProducto> AllPropiedades { get; set; }

        /// <summary>
        /// Every property known to the server, loaded in the constructor and reloaded after a
        /// deletion; name clash checks and the delete prompt use it.
        /// </summary>
        public List<PropiedadProductoLOV> Propiedades { get; set; }
        /// <summary>
        /// Items chosen in the property selector. The code casts them to PropiedadProductoLOV, and
        /// properties added in this screen are appended here with IsNew set.
        /// </summary>
        public List<object> PropiedadesSeleccionadas { get; set; }

        private Dictionary<long, ProductoEmpresaSelectionData> ProductosEmpresaDatas;

        /// <summary>
        /// Management units keyed by ID, built from the shared PrincipalBase list when each
        /// instance is created, before the constructor body runs.
        /// </summary>
        private Dictionary<long, UnidadGestion> _UnidadesGestionLookup = PrincipalBase.SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias.ToDictionary(x => x.ID);

        /// <summary>
        /// Maps a property name to the index of its PROP_ column in PropiedadesData. The five fixed
        /// columns come first and each property also has an original-value column, so the first
        /// selected property is at 5 and the second at 7.
        /// </summary>
        private Dictionary<string, int> _PosColumnas = new Dictionary<string, int>();

        /// <summary>
        /// Prefix shared by the editable table columns and their grid columns; DoSave and
        /// PrepareDataStructures find property columns by this prefix.
        /// </summary>
        private string COLUMN_NAME_NAME_PROP_PREFIX = "PROP_";

        /// <summary>
        /// Field name whose presence in an import format means each imported line carries its own
        /// property name.
        /// </summary>
        private string PROP_NAME = "NombrePropiedad";

        public MtoPropiedadesSKU(IIPointApp app)
            : base(app)
        {
            // Loads the property list from the server and raises a change notification so the
            // bound selector gets it, then initialises the SKU filter control with the facade, the
            // base query helper and the host app.
            InitializeComponent();

            // facade
            this.Propiedades = Facade.GetPropiedadesProductos();
            RaisePropertyChanged(x => x.Propiedades);
            SKUFilterControl.Init(Facade, base._QueryHelper, this.App);
        }

        /// <summary>
        /// Neither a modification container nor a title element is supplied; both overrides return
        /// null.
        /// </summary>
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

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            if (this.PropiedadesData != null)
            {
                // Only rows in Modified state are read. The query accepts all rows after loading,
                // so this returns null when the user has edited nothing.
                var changes = this.PropiedadesData.GetChanges(DataRowState.Modified);
                // With nothing modified the method returns true at once, and the base save is not
                // run.
                if(changes == null)
                    return true;
                var changedRows = changes.AsEnumerable();
                var changedPropiedades = new List<PropiedadSKUEdit>();
                foreach (var row in changedRows)
                {
                    // Every PROP_ column of each modified row is checked, not only the edited
                    // cell, and the property name is the column name after the prefix.
                    foreach (var column in changes.Columns.Cast<DataColumn>().Where(c => c.ColumnName.StartsWith(COLUMN_NAME_NAME_PROP_PREFIX)).ToList())
                    {
                        var propEdit = new PropiedadProductoLOV() { Nombre = column.ColumnName.Substring(COLUMN_NAME_NAME_PROP_PREFIX.Length) };

                        var nuevoValorProp = row.Field<string>(COLUMN_NAME_NAME_PROP_PREFIX + propEdit.Nombre);
                        var valorPropiedadOriginalColumnName = "VALPROPORIGINAL_" + propEdit.Nombre;
                        var valProp = row.Field<string>(valorPropiedadOriginalColumnName);
                        // A cell becomes an edit only if it differs, ignoring case, from its
                        // VALPROPORIGINAL_ copy. For example, "Rojo" changed to "ROJO" sends
                        // nothing, while "Rojo" changed to "Azul" sends one PropiedadSKUEdit for
                        // that SKU and property.
                        if (!StringUtils.EqualsIgnoreCase(nuevoValorProp, valProp))
                        {
                            var skuEmpresaId = row.Field<long>("ID_SKU_EMPRESA");
                            var changed = new PropiedadSKUEdit()
                            {
                                ID_SKUEmpresa = skuEmpresaId,
                                Nombre_Propiedad = propEdit.Nombre,
                                Valor_Propiedad = nuevoValorProp
                            };
                            changedPropiedades.Add(changed);
                        }
                    }
                }

                // Edits go to the server 20 at a time, so 45 edits make three calls of 20, 20 and
                // 5. An exception from a call leaves the method before AcceptChanges, after the
                // earlier batches have already been sent.
                for (var i = 0; i < changedPropiedades.Count; i += 20)
                {
                    var aux = changedPropiedades.Skip(i).Take(20).ToList();
                    Facade.SavePopiedadesSKU(aux);
                }

                // Accepting marks the rows Unchanged, so the next save does not send the same
                // edits again.
                this.PropiedadesData.AcceptChanges();
                GridData.RefreshData();
            }
            return base.DoSave(closing, wait);
        }

        protected override void OnClosed(object sender, System.EventArgs e, WaitCursorHelper wait)
        {
            base.OnClosed(sender, e, wait);
        }

        private void BtnConsultar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    // A query needs at least one selected property; without one, only an
                    // information message is shown.
                    if (PropiedadesSeleccionadas == null || PropiedadesSeleccionadas.Count() == 0)
                    {
                        MessageHandler.ShowInformationMessage(this.ContainerWindow, Labels.MtoPropiedades_SeleccionarPropiedad, waitCursor);
                        return;
                    }


                    // Images are excluded from the SKU query; the grid has no column for them.
                    var filter = this.SKUFilterControl.GetFilter();
                    filter.IncluirImagen = false;

                    var selectedSKUs = Facade.GetSKUsEmpresaByFilter(filter, PrincipalBase.SKUFilterCalidadesHabilitadas, PrincipalBase.SKUFilterUnidadesGestionHabilitadas, false, false, null, false, null, this._QueryHelper, false, false);

                    // Stored values come back keyed by SKU ID, each entry mapping a property name
                    // to its value, limited to the queried SKUs and the selected properties.
                    var propAsignadas = Facade.GetPropiedadesSKUsAsignadas(selectedSKUs.Select(x => x.ID).ToList(), PropiedadesSeleccionadas.Cast<PropiedadProductoLOV>().Select(x => x.Nombre).ToList());

                    // BeginDataUpdate is paired with the EndDataUpdate inside the search delegate
                    // below, and the grid is detached while its table is replaced.
                    GridData.BeginDataUpdate();
                    GridData.ItemsSource = null;

                    // Order matters here. The table must get its five fixed columns before the
                    // property columns are appended, because rows are filled by position and
                    // _PosColumnas is rebuilt from those positions.
                    PrepareDataStructures();
                    _PosColumnas.Clear();

                    foreach (var prop in PropiedadesSeleccionadas)
                    {
                        CreatePropiedadesColumn(prop as PropiedadProductoLOV);
                    }

                    GridControlHelper.HandleSearch(
                        gridControl: GridData,
                        waitCursor: waitCursor,
                        handleSearchAction: delegate(WaitCursorHelper waitCursorDelegate)
                        {
                            foreach (var sku in selectedSKUs)
                            {
                                // Values are placed by index in the order the columns were
                                // created. The internal code goes into the CODIGO_BARRRAS column,
                                // which is also the code that imported barcodes are matched
                                // against.
                                object[] values = new object[PropiedadesData.Columns.Count];

                                values[0] = sku.ID;
                                values[1] = sku.Producto;
                                values[2] = sku.CodigoInterno;
                                values[3] = sku.TalleCodeAux;
                                values[4] = sku.Calidad;

                                // varColumnCount holds the last filled index and is
                                // pre-incremented, so the first property writes indices 5 and 6
                                // and the second writes 7 and 8.
                                int varColumnCount = 4;
                                foreach (var prop in PropiedadesSeleccionadas)
                                {
                                    var prop_lov = prop as PropiedadProductoLOV;

                                    int pos;
                                    // The position is written again for every SKU, always with the
                                    // same value, so the map ends up holding each property's PROP_
                                    // index.
                                    if (!_PosColumnas.TryGetValue(prop_lov.Nombre, out pos))
                                    {
                                        _PosColumnas.Add(prop_lov.Nombre, varColumnCount + 1);
                                    }
                                    else
                                    {
                                        _PosColumnas[prop_lov.Nombre] = varColumnCount + 1;
                                    }

                                    // A property added in this screen has no stored values, so
                                    // both of its cells start as empty strings and only count as a
                                    // change once the user edits them.
                                    if (prop_lov.IsNew)
                                    {
                                        values[++varColumnCount] = "";
                                        values[++varColumnCount] = "";
                                        continue;
                                    }

                                    Dictionary<string, string> propAsignadasDic;
                                    // A stored value fills both the editable cell and its original
                                    // copy, so an unedited cell never counts as a change in
                                    // DoSave.
                                    if (propAsignadas.TryGetValue(sku.ID, out propAsignadasDic))
                                    {
                                        string valueAux = string.Empty;
                                        if (propAsignadasDic.TryGetValue(prop_lov.Nombre, out valueAux))
                                        {
                                            values[++varColumnCount] = valueAux;
                                            values[++varColumnCount] = valueAux;
                                        }
                                        else
                                        {
                                            // The SKU has no value for this property: both cells
                                            // are skipped and stay null.
                                            varColumnCount = varColumnCount + 2;
                                        }
                                    }
                                    else
                                    {
                                        // The SKU has no stored properties at all: the same two
                                        // cells are skipped.
                                        varColumnCount = varColumnCount + 2;
                                    }
                                }

                                PropiedadesData.Rows.Add(values);
                            }

                            // Accepting the new rows makes them Unchanged, so only later user
                            // edits show as Modified when saving.
                            this.PropiedadesData.AcceptChanges();
                            GridData.ItemsSource = this.PropiedadesData;
                            GridData.EndDataUpdate();

                            GridData.RefreshData();
                           
                            // The filter panel is collapsed once the results are shown.
                            this.FilterExpander.IsExpanded = false;
                        }, parentWindow: null);
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void GridData_CustomRowFilter(object sender, DevExpress.Xpf.Grid.RowFilterEventArgs e)
        {

        }

        private void cmbPropiedades_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {

        }

        private void TableView_FocusedRowChanged(object sender, DevExpress.Xpf.Grid.FocusedRowChangedEventArgs e)
        {
        }

        private void bAddProp_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    // Asks for a single required text field holding the new property's name.
                    var window = new MessageInputPopup(Labels.MtoPropiedades_NuevaPropiedad);

                    var lerLovRequired = Labels.MtoPropiedades_Propiedad;
                    window.AddTextField(lerLovRequired, null, true);

                    if (window.ShowWindowDialog(waitCursor) == true)
                    {
                        string NombrePropiedad = window.GetFieldValue(lerLovRequired) as string;
                        // The name is compared trimmed and ignoring case against existing and
                        // selected properties, also with spaces replaced, so "a b" matches "a_b".
                        if (this.Propiedades.Where(x => x.Nombre.EqualsIgnoreCaseTrimmed(NombrePropiedad) || x.Nombre.EqualsIgnoreCaseTrimmed(NombrePropiedad.Trim().Replace(" ", "_"))).Any()
                            || (this.PropiedadesSeleccionadas != null && this.PropiedadesSeleccionadas.OfType<PropiedadProductoLOV>().Any(x => x.Nombre.EqualsIgnoreCaseTrimmed(NombrePropiedad.Trim().Replace(" ", "_")))))
                        {
                            MessageHandler.ShowErrorMessage(this.ContainerWindow, StringUtils.FormatString(Labels.MtoPropiedades_PropiedadExistente, NombrePropiedad.ToUpper()), waitCursor);
                            return;
                        }

                        // The name is stored with outer spaces trimmed and inner spaces turned
                        // into underscores, so " Talla extra " becomes "Talla_extra". IsNew is set
                        // so the query fills its cells with empty strings.
                        var propiedad = new PropiedadProductoLOV();
                        propiedad.Nombre = NombrePropiedad.Trim().Replace(" ", "_");
                        propiedad.IsNew = true;
                        if (this.PropiedadesSeleccionadas == null)
                            this.PropiedadesSeleccionadas = new List<object>();
                        this.PropiedadesSeleccionadas.Add(propiedad);
                        RaisePropertyChanged(x => x.PropiedadesSeleccionadas);

                        // The query runs again so the grid gains the new column. This rebuilds
                        // PropiedadesData, so edits not yet saved in the previous table are no
                        // longer seen by DoSave.
                        BtnConsultar_Click(sender, null);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
        private void bSetValue_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    // Only the grid's selected rows are updated; nothing happens when no row or no
                    // property is selected.
                    var selectedSkus = GridData.SelectedItems.OfType<DataRowView>().ToList();
                    if (selectedSkus == null || selectedSkus.Count == 0 || PropiedadesSeleccionadas == null || PropiedadesSeleccionadas.Count == 0)
                        return;
                    var props = PropiedadesSeleccionadas.Cast<PropiedadProductoLOV>().ToList();
                    var window = new MessageInputPopup(Labels.MtoPropiedades_ActualizacionMasiva);
                    window.AddComboField(Labels.MtoPropiedades_Propiedad, null, true, props, "Nombre");
                    window.AddTextField(Labels.MtoPropiedades_ValorPropiedad, Labels.MtoPropiedades_ValorPropiedad_ToolTip);
                    if (window.ShowWindowDialog(waitCursor) == true)
                    {
                        // The user picks one of the selected properties and types the value to
                        // write into every selected row.
                        var prop = window.GetFieldValue(Labels.MtoPropiedades_Propiedad) as PropiedadProductoLOV;
                        var propValue = window.GetFieldValue(Labels.MtoPropiedades_ValorPropiedad) as string;
                        foreach (var sku in selectedSkus)
                        {
                            var skuRow = sku.Row;
                            int pos = 0;
                            // The value is written straight into the row at the index from
                            // _PosColumnas, so it becomes a user edit that the next DoSave sends
                            // if it differs from the original. A property with no recorded
                            // position raises ErrorDeProgramacionException, which the catch below
                            // handles.
                            if (_PosColumnas.TryGetValue(prop.Nombre, out pos))
                            {
                                skuRow[pos] = propValue;
                            }
                            else
                                throw new ErrorDeProgramacionException("No se encontró la Columna correspondiente a la Propiedad: " + prop.Nombre);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void bImportData_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                // Several .txt or .csv files can be chosen at once; all of them are parsed before
                // anything is saved.
                var openDialog = new OpenFileDialog
                {
                    DefaultExt = ".txt",
                    Multiselect = true,
                    Filter = Labels.ArchivosDeDatos + " (*.txt,*.csv)|*.txt;*.csv"
                };

                var result = openDialog.ShowDialog();
                if (result != true)
                    return;

                using (WaitCursorHelper waitCursor = WaitCursor())
                {
                    var propName = string.Empty;

                    var propiedadDataEdits = new List<PropiedadSKUEdit>();
                    IList<string> listaCodigosBarrasNoEncontrados;
                    try
                    {
                        // Formats are looked up for the property import type. If none is defined,
                        // a functional BusinessException is thrown, which the inner catch passes
                        // on to the outer handler.
                        var imports = Facade.GetAllDataImportFormats(DataImportType.PropiedadesProductos, this._QueryHelper);
                        if (!imports.Any())
                            throw new BusinessException(string.Format(Labels.ImportFile_NoFormatsDefinedOfType, DataImportType.PropiedadesProductos), ExceptionType.Functional);

                        DataImportFormat import = null;
                        // A single format is used without asking. With several, the user chooses
                        // one, and cancelling ends the import.
                        if (imports.Count == 1)
                            import = imports.First();
                        else
                        {
                            var msgInput = new MessageInputPopup(Labels.ImportData_ImportFormat_Title);
                            var importLabel = Labels.ImportData_ImportFormat_Label;
                            msgInput.AddComboField(importLabel, null, true, imports);
                            result = msgInput.ShowWindowDialog(waitCursor);
                            if (result == true)
                                import = (DataImportFormat)msgInput.GetFieldValue(importLabel);
                            else
                                return;
                        }

                        if (import == null)
                            return;


                        // When the format has no property-name field, every imported line goes to
                        // the one selected property, and that item's ToString() text becomes the
                        // name. Zero or several selected properties stop the import with an error.
                        if (!import.Fields.Contains(PROP_NAME))
                        {
                            if (this.PropiedadesSeleccionadas == null || PropiedadesSeleccionadas.Count != 1)
                            {
                                MessageHandler.ShowErrorMessage(this.ContainerWindow, Labels.MtoPropiedades_NombrePropiedadRequerida, null);
                                return;
                            }
                            else
                            propName =  PropiedadesSeleccionadas.First().ToString();
                        }


                        foreach (var fileToProcess in openDialog.FileNames)
                        {
                            // Each file's parsed lines become PropiedadSKUEdit items appended to
                            // one list shared by all files.
                            var imported = Facade.ParseDataFile(fileToProcess, import).Cast<PropiedadProductoEdit>().Cast<PropiedadProductoEdit>();

                            if (imported.Any())
                                propiedadDataEdits.AddRange(imported.Select(item => new PropiedadSKUEdit(item)));
                            // Duplicates are checked over everything read so far, so a key
                            // repeated in a later file is reported against that file and the whole
                            // import stops. The key is barcode plus property name when lines carry
                            // names, otherwise the barcode alone.
                            var duplicates = CheckForDuplicates(propiedadDataEdits, import.Fields.Contains(PROP_NAME));
                            if (duplicates.Any())
                            {
                                MessageHandler.ShowErrorMessage(this.ContainerWindow, StringUtils.FormatString(Labels.MtoPropiedades_DuplicatedValues, fileToProcess, duplicates.Aggregate((x, y) => x + ", " + y)));
                                return;
                            }
                        }
                    }
                    catch (BusinessException)
                    {
                        // Business errors go on to the outer handler; any other failure while
                        // reading is shown as an invalid file, and nothing is saved.
                        throw;
                    }
                    catch (Exception)
                    {
                        MessageHandler.ShowErrorMessage(this.ContainerWindow,
                            Labels.DataImport_InvalidFile);
                        return;
                    }

                    // Every barcode must match an SKU. Any missing codes are listed in a text
                    // viewer and the import ends without saving.
                    listaCodigosBarrasNoEncontrados = CheckSkusExistence(propiedadDataEdits, propName);
                    if (listaCodigosBarrasNoEncontrados.Any())
                    {
                        var title = string.Format("Productos no encontrados: {0}", listaCodigosBarrasNoEncontrados.Count);
                        var cods = "";
                        listaCodigosBarrasNoEncontrados.ToList().ForEach(x => cods += x + Environment.NewLine);
                        var textViewer = new TextViewer(title, cods, false);

                        textViewer.ShowWindowDialog(waitCursor);
                        return;
                    }

                    // Saved in batches of 20, the same as DoSave. The grid's table is not reloaded
                    // here.
                    for (var i = 0; i < propiedadDataEdits.Count; i += 20)
                    {
                        var aux = propiedadDataEdits.Skip(i).Take(20).ToList();
                        Facade.SavePopiedadesSKU(aux);
                    }

                    MessageHandler.ShowInformationMessage(this.ContainerWindow, string.Format(Labels.MtoPropiedad_RegistrosProcesados, propiedadDataEdits.Count), waitCursor);
                    GridData.RefreshData();
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void bDelProp_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    var window = new MessageInputPopup(Labels.MtoPropiedades_EliminarPropiedad);
                    var lerLovRequired = Labels.MtoPropiedades_EliminarPropiedad;
                    // The user chooses from every known property, not only the selected ones.
                    window.AddComboField(lerLovRequired, Labels.MtoPropiedades_EliminarPropiedad, true, this.Propiedades, "Nombre");

                    if (window.ShowWindowDialog(waitCursor) == true)
                    {
                        var prop = window.GetFieldValue(lerLovRequired) as PropiedadProductoLOV;
                        var response = MessageHandler.ShowConfirmationMessageCancel(this.ContainerWindow, StringUtils.FormatString(Labels.MtoPropiedades_ConfirmarEliminarPropiedad, prop.Nombre), waitCursor);
                        if (response == MessageConfirmationResult.Yes)
                        {
                            // After the server deletion the property list is reloaded and the grid
                            // column is removed. The PROP_ and VALPROPORIGINAL_ table columns stay
                            // in PropiedadesData until the next query rebuilds it.
                            Facade.DeletePopiedadesProducto(prop.Nombre);
                            this.Propiedades = Facade.GetPropiedadesProductos();
                            RaisePropertyChanged(x => x.Propiedades);
                            RemovePropiedadesColumn(prop.Nombre);
                            MessageHandler.ShowInformationMessage(this.ContainerWindow, string.Format("Proceso finalizado."), waitCursor);
                            GridData.RefreshData();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void bClearProp_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    // Works on exactly one selected property; none, or more than one, only shows a
                    // message.
                    if (PropiedadesSeleccionadas == null || !PropiedadesSeleccionadas.Any() || PropiedadesSeleccionadas.Count > 1)
                    {
                        MessageHandler.ShowInformationMessage(this.ContainerWindow, Labels.MtoPropiedades_SeleccionarSoloUnaPropiedad, waitCursor);
                        return;
                    }
                        var propName = PropiedadesSeleccionadas.Cast<PropiedadProductoLOV>().First().Nombre;

                        // The server returns groups of assignments for that property, and each
                        // group's key is shown under the SKU Empresa label.
                        var duplicadasPorValor = Facade.GetPropiedadesSKUAsignadasRepetidas(propName);

                        int count = 0;
                        while (duplicadasPorValor.Count > count)
                        {
                            var g = duplicadasPorValor[count];

                            var propList = g.ToList();
                            // If all entries in a group share the same name and value, only the
                            // first entry is deleted, so a group of three identical entries keeps
                            // two. Groups with differing values ask the user which entry to
                            // delete, with a counter such as "2 de 5"; cancelling leaves that
                            // group as it is.
                            var valores = g.GroupBy(x => new { x.Nombre, x.Valor }).Count();
                            if (valores == 1)
                                Facade.DeleteObject(g.First());
                            else
                            {

                                var window = new MessageInputPopup(Labels.MtoPropiedades_EliminarPropiedad);

                                window.AddLabel("Contador", "", string.Format("{0} de {1}", count + 1, duplicadasPorValor.Count));
                                window.AddLabel("SKU Empresa", "", string.Format("{0}", g.Key));
                                window.AddComboField(Labels.MtoPropiedades_EliminarPropiedad, Labels.MtoPropiedades_EliminarPropiedad, true, propList, "Info");
                                if (window.ShowWindowDialog(waitCursor) == true)
                                {
                                    var prop = window.GetFieldValue(Labels.MtoPropiedades_EliminarPropiedad) as PropiedadProducto;
                                    Facade.DeleteObject(prop);
                                }
                            }
                            count++;
                        }
                    }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void PrepareDataStructures()
        {
            // The previous table has its changes accepted, is emptied and disposed, and is
            // detached from the grid before a new one replaces it.
            if (PropiedadesData != null)
            {
                this.PropiedadesData.AcceptChanges();
                this.PropiedadesData.Clear();
                this.PropiedadesData.Dispose();
                this.GridData.ItemsSource = null;
                GridData.RefreshData();
            }

            this.ProductosEmpresaDatas = new Dictionary<long, ProductoEmpresaSelectionData>();
            PropiedadesData = new DataTable();
            var dc = new DataColumn("ID_SKU_EMPRESA", typeof(long));
            PropiedadesData.Columns.Add(dc);
            // ID_SKU_EMPRESA is the primary key, so each SKU can appear once; a repeated ID would
            // make Rows.Add throw a ConstraintException.
            this.PropiedadesData.PrimaryKey = new [] { dc };

            PropiedadesData.Columns.Add("PRODUCTO_NOMBRE", typeof(string));
            PropiedadesData.Columns.Add("CODIGO_BARRRAS", typeof(string));
            PropiedadesData.Columns.Add("TALLE_COD", typeof(string));
            PropiedadesData.Columns.Add("CALIDAD", typeof(string));

            // Every grid column named with the PROP_ prefix is hidden and removed from the column
            // chooser. CreatePropiedadesColumn shows again only the ones for the current
            // selection, so columns from earlier queries stay in the grid but out of sight.
            var cols = this.GridData.Columns.Where(x => x.Name.StartsWith(COLUMN_NAME_NAME_PROP_PREFIX)).ToList();
            cols.ForEach(x =>
            {
                x.Visible = x.ShowInColumnChooser = false;
            });
        }

        private void CreatePropiedadesColumn(PropiedadProductoLOV propiedad, string NombrePropiedad = null)
        {
            // The name comes from the property when one is given, otherwise from NombrePropiedad.
            var nameProp = propiedad != null ? propiedad.Nombre : NombrePropiedad;
            var columnKey = COLUMN_NAME_NAME_PROP_PREFIX + nameProp;
            // Both columns are appended after those already present, which gives each property its
            // PROP_ index followed by its original-value index. Adding the same name twice to one
            // table throws DuplicateNameException.
            PropiedadesData.Columns.Add(columnKey, typeof(string));
            PropiedadesData.Columns.Add("VALPROPORIGINAL_" + nameProp, typeof(string));
            var name = string.Format(COLUMN_NAME_NAME_PROP_PREFIX + "{0}", nameProp);
            // Only the PROP_ column gets a grid column, so the original-value column is never
            // displayed. A grid column with the same name is reused and shown again instead of
            // adding a second one.
            var newColumn = this.GridData.Columns.Where(x => x.Name == name).FirstOrDefault();
            if (newColumn == null)
            {
                newColumn = new DevExpress.Xpf.Grid.GridColumn
                {
                    FieldName = columnKey,
                    Name = name,
                    HeaderToolTip =  nameProp,
                    Header = nameProp,
                    Visible = true,
                    Width = 80,
                    AllowEditing = DevExpress.Utils.DefaultBoolean.True,
                    UnboundType = DevExpress.Data.UnboundColumnType.String,
                    FixedWidth = true
                };

                this.GridData.Columns.Add(newColumn);
            }
            else
            {
                newColumn.Visible = newColumn.ShowInColumnChooser = true;
            }
        }

        /// <summary>
        /// Removes only the grid column with the matching name; the table columns are left as they
        /// are, and a missing grid column is ignored.
        /// </summary>
        private void RemovePropiedadesColumn(string NombrePropiedad)
        {
            var nameProp = NombrePropiedad;
            var columnKey = COLUMN_NAME_NAME_PROP_PREFIX + nameProp;
            var name = string.Format(COLUMN_NAME_NAME_PROP_PREFIX + "{0}", nameProp);
            var newColumn = this.GridData.Columns.Where(x => x.Name == name).FirstOrDefault();
            if (newColumn != null)
            {
                this.GridData.Columns.Remove(newColumn);
            }
        }

        /// <summary>
        /// Returns every key that occurs more than once: barcodes alone when lines carry no
        /// property name, or "barcode - name" pairs when they do. An empty list means no
        /// duplicates.
        /// </summary>
        private static IList<string> CheckForDuplicates(IEnumerable<PropiedadSKUEdit> propiedadSkuEdits, bool containsPropName)
        {
            var duplicates = new List<string>();
            if (!containsPropName)
            {
                var codBarrasGroupped = propiedadSkuEdits.GroupBy(x => x.CodigoBarras).Where(x => x.Count() > 1).ToList();
                if (codBarrasGroupped.Any())
                    duplicates.AddRange(codBarrasGroupped.Select(x => x.Key));
            }
            else
            {
                var codBarrasGroupped =
                    propiedadSkuEdits.GroupBy(x => new {x.CodigoBarras, x.Nombre_Propiedad}).Where(x => x.Count() > 1).ToList();
                if (codBarrasGroupped.Any())
                    duplicates.AddRange(codBarrasGroupped.Select(x => x.Key.CodigoBarras + " - " +  x.Key.Nombre_Propiedad));
            }

            return duplicates;
        }
        private IList<string> CheckSkusExistence(IList<PropiedadSKUEdit> propiedadSkuEdits, string propertyName)
        {
            // Gathers the barcodes that match no SKU; this list is the method's result.
            var duplicates = new List<string>();

            var codBarrasList = propiedadSkuEdits.Select(x => x.CodigoBarras).Distinct().ToList();

            var skusEmpresa = new List<SKUEmpresaSelectionData>();

            // Distinct barcodes are queried 200 at a time, so 450 codes make three calls of 200,
            // 200 and 50.
            for (int i = 0; i < codBarrasList.Count; i += 200)
            {
                var param = new ProductoFilterParam();
                var chunk = codBarrasList.Skip(i).Take(200).ToList();
                param.CodigosBarras = chunk;
                skusEmpresa.AddRange(Facade.GetSKUsEmpresaByFilter(param, PrincipalBase.SKUFilterCalidadesHabilitadas, PrincipalBase.SKUFilterUnidadesGestionHabilitadas, false, false, null, false, null, this._QueryHelper, false, false));
            }
            foreach (var item in propiedadSkuEdits)
            {
                // A match is an SKU whose internal code equals the imported barcode. A matched
                // line gets that SKU's ID written onto the edit itself, which the caller then
                // saves.
                var skuEmp = skusEmpresa.FirstOrDefault(x => x.CodigoInterno == item.CodigoBarras);
                // A barcode with no match is listed once for each line that carries it.
                if (skuEmp == null || duplicates.Contains(item.CodigoBarras))
                    duplicates.Add(item.CodigoBarras);
                else
                    item.ID_SKUEmpresa = skuEmp.ID;

                // Lines without their own property name take propertyName, which stays empty when
                // the format supplies names.
                item.Nombre_Propiedad = item.Nombre_Propiedad ?? propertyName;
            }

            return duplicates;
        }

    }

}
