/*
 * A dialog for loading "plan diario" data from a .txt or .csv file. The constructor loads the
 * available import formats from the facade. The user picks a format and imports a file, which the
 * facade parses into ImportLines. The preview then shows those lines with column mappings, and
 * processing closes the dialog with a true result. ImportLines is the state that import and
 * preview share. The preview and process buttons are enabled only after a parse succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using IPoint.Common.BL.Utils;
using IPoint.Entities;
using IPoint.Entities.Utils.DataImportFormatTypes;
using IPoint.Server.BL;
using IPoint.Commons.Utils;
using test = IPoint.Commons.UI.Properties.Labels;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for PlanDiarioImportHelper.xaml
    /// </summary>
    public partial class PlanDiarioImportHelper : Window
    {
        public List<ImportPlanDiarioSelectionData> ImportLines { get; set; }
        public List<DataImportFormat> LoadPlanDiarioImportFormats { get; set; }
        public DataImportFormat SelectedFormat { get; set; }
        public int TamanioLote { get; set; }

        private ServerFacade Facade;
        private QueryHelper _QueryHelper;

        public PlanDiarioImportHelper(ServerFacade facade, QueryHelper queryHelper)
        {
            // Defaults the batch size to 500; nothing in this window changes it later.
            this.TamanioLote = 500;
            this.Facade = facade;
            this._QueryHelper = queryHelper;

            // The check runs before the first facade call, so a missing facade fails with a clear
            // error instead of a NullReferenceException on the next line.
            if (Facade == null) throw new IPoint.Commons.Exceptions.ErrorDeProgramacionException("Facade debe ser ServerFacade");

            LoadPlanDiarioImportFormats = Facade.GetAllDataImportFormats(IPoint.Commons.Utils.DataImportType.PlanDiario, _QueryHelper);
            this.InitializeComponent();
            // A format is preselected only when exactly one exists; with zero or several, the user
            // must choose, and import refuses while SelectedFormat is null.
            if (LoadPlanDiarioImportFormats != null && LoadPlanDiarioImportFormats.Count == 1)
                this.CmbFormato.SelectedItem = LoadPlanDiarioImportFormats[0];

        }

        private void ButtonPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wch = new WaitCursorHelper(this))
                {
                    // Returning here leaves the using block, so the wait cursor is still disposed
                    // when nothing has been imported yet.
                    if (ImportLines == null) return;
                    var seleccion = IPoint.Commons.UI.BaseWindows.PrincipalBase.AllCategoriasProducto;
                    // The mappings come from a format type built over every product category, not
                    // from SelectedFormat.
                    DataImportFormatType type = new PlanDiarioDataImportFormat(seleccion);

                    Dictionary<string, string> dataMappings = MtoDataImportFormat.GetDataMappingsForPreview(type);
                    // The preview takes the base selection type, so the typed lines are cast back
                    // to EntitySelectionData.
                    var importData = ImportLines.Cast<EntitySelectionData>().ToList();
                    MtoDataImportFormatPreview preview = new MtoDataImportFormatPreview(importData, dataMappings);
                    preview.WindowState = WindowState.Maximized;
                    preview.ShowWindowDialog(wch);
                }
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        private void ButtonImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SelectedFormat == null)
                {
                    MessageHandler.ShowInformationMessage(this, IPoint.Commons.UI.Properties.Labels.ImportFile_DataImportFormatNotSelected);
                    return;
                }

                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

                dlg.DefaultExt = ".txt";
                dlg.Multiselect = false;
                dlg.Filter = test.ArchivosDeDatos + " (*.txt,*.csv)|*.txt;*.csv";

                Nullable<bool> result = dlg.ShowDialog();

                if (result == true)
                {
                    try
                    {
                        // Clearing first means a failed parse or cast leaves ImportLines null, so
                        // the finally block hides the line-count panel rather than showing the
                        // previous file's count.
                        ImportLines = null;

                        List<EntitySelectionData> data = Facade.ParseDataFile(dlg.FileName, SelectedFormat, false);
                        using (new WaitCursorHelper(this))
                        {
                            // Cast throws InvalidCastException if any parsed item is not
                            // ImportPlanDiarioSelectionData; the catch then disables both buttons
                            // and ImportLines stays null.
                            ImportLines = data.Cast<ImportPlanDiarioSelectionData>().ToList();
                        }
                        ButtonPreview.IsEnabled = true;
                        BtnProcesar.IsEnabled = true;
                    }
                    catch (Exception ex)
                    {
                        ButtonPreview.IsEnabled = false;
                        BtnProcesar.IsEnabled = false;
                        MessageHandler.ShowErrorMessage(this, IPoint.Commons.UI.Properties.Labels.DataImport_InvalidFile + Environment.NewLine + ex.Message);
                    }
                    finally
                    {
                        // For example, a file parsed into 120 lines shows "120". An empty
                        // successful parse collapses the panel, while both buttons stay enabled.
                        if (ImportLines != null && ImportLines.Count > 0)
                        {
                            TxtLineas.Text = ImportLines.Count.ToString();
                            StkPanInfoLineasLeidas.Visibility = Visibility.Visible;
                        }
                        else StkPanInfoLineasLeidas.Visibility = Visibility.Collapsed;
                        RaisePropertyChanged("ImportLines");
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        private void ButtonProcess_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true to the
            // opener.
            DialogResult = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event is raised only when a handler is attached.
        /// </summary>
        private void RaisePropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
