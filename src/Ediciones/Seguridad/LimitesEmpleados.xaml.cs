/*
 * Edits each enabled employee's monthly purchase limits, both as an overall amount and unit count
 * and as unit counts per first-level management unit. The constructor loads the employees, starts
 * their tracking, wraps each in a Linea and builds one EmpleadoLimitesUG row per employee and
 * unit, creating zero-limit rows where none exist. Grid edits, the manual reset and the file
 * import only change these in-memory objects and mark the screen modified; DoSave later sends both
 * collections to the ServerFacade. The automatic reset day is the exception: it is written to the
 * server as soon as it is chosen.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using IPoint.Commons.UI.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using IPoint.Commons.UI.Interfaces;

namespace BeldeVik.Ediciones.Seguridad
{
    /// <summary>
    /// Interaction logic for LimitesEmpleados.xaml
    /// </summary>
    public partial class LimitesEmpleados : CasoUso
    {
        /// <summary>
        /// Pairs an employee with a copy of its four limit values taken when the row is built, so
        /// the copies keep the loaded values while the grid edits Empleado.
        /// </summary>
        public class Linea
        {
            public Empleado Empleado { get; set; } 

            public decimal LimiteMesMontoOriginal { get; set; }
            public decimal MontoRestanteMesOriginal { get; set; }
            public int LimiteMesUnidadesOriginal { get; set; }
            public double UnidadesRestantesMesOriginal { get; set; }

            public Linea(Empleado e)
            {
                this.Empleado = e;

                LimiteMesMontoOriginal = e.LimiteMesMonto;
                MontoRestanteMesOriginal = e.MontoRestanteMes;
                LimiteMesUnidadesOriginal = e.LimiteMesUnidades;
                UnidadesRestantesMesOriginal = e.UnidadesRestantesMes;
            }

        }

        /// <summary>
        /// Bound text for the reset day: the day number, or the "not set" label when the server
        /// returns no day.
        /// </summary>
        public string DiaRestablecimientoAutomatico { get; set; }
        
        public ObservableCollection<Linea> Lineas { get; set; }
        public ObservableCollection<EmpleadoLimitesUG> LineasLimiteUG { get; set; }

        public LimitesEmpleados(IIPointApp app) : base(app)
        {
            // The rest of the class casts Facade with "as ServerFacade" and calls it directly,
            // relying on this check made up front.
            if (!(Facade is ServerFacade)) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            Lineas = new ObservableCollection<Linea>();
            LineasLimiteUG = new ObservableCollection<EmpleadoLimitesUG>();

            var diaReseteo = (Facade as ServerFacade).GetDiaReseteoLimitesCompraEmpleados();
            DiaRestablecimientoAutomatico = diaReseteo == null
                ? Properties.Labels.LimitesEmpleados_LimiteNoEstablecido
                : diaReseteo.Value.ToString();

            InitializeComponent();

            // Only level-1 units are used, both as the combo choices and as the columns of the
            // per-unit grid built below.
            var ug = PrincipalBase.SKUFilterUnidadesGestionAll.Where(x => x.Nivel == 1).ToList();
            cmbUnidadGestion.ItemsSource = ug;

            // The employees are fetched first and then filtered in memory, so only those with
            // EmpleadoHabilitado set get rows.
            List<Empleado> detalles = Facade.GetAllObject<Empleado>(null, true, x => x.EMPLEADO_LIMITES_UG[0].Empleado,
                x => x.EMPLEADO_LIMITES_UG[0].UnidadGestion)
                .Where(x => x.EmpleadoHabilitado).ToList();

            var unidadGestionActualUsuario = Facade.GetAllObject<UnidadGestion>(null, true).FirstOrDefault();
            
            foreach (var empleado in detalles)
            {
                // Tracking starts before any Linea or grid row exists, so every later edit through
                // the grids happens after it.
                empleado.StartNulleableTracking();
                empleado.EMPLEADO_LIMITES_UG.StartCollectionTrackings();

                Lineas.Add(new Linea(empleado));
                foreach (var u in ug)
                {
                    // For units A and B and an employee with only an A entry, the existing A entry
                    // is reused and a new B row with zero limits is created. The new row goes only
                    // into LineasLimiteUG, not into the employee's own EMPLEADO_LIMITES_UG
                    // collection.
                    if (empleado.EMPLEADO_LIMITES_UG.Where(x=>x.IDUnidadGestion == u.IDUnidadGestion).Any())
                    {
                        LineasLimiteUG.Add(empleado.EMPLEADO_LIMITES_UG.Where(x => x.IDUnidadGestion == u.IDUnidadGestion).First());
                    }
                    else
                    {
                        LineasLimiteUG.Add(new EmpleadoLimitesUG
                        {
                            IDUnidadGestion = u.IDUnidadGestion,
                            UnidadGestion = u,
                            IDEmpleado = empleado.IDCliente,
                            Empleado = empleado,
                            LimiteMesUnidades = 0,                            
                            UnidadesRestantesMes = 0
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Saves every employee and every per-unit row together, the zero-limit rows created at
        /// load included. When the save is not part of closing, the window closes itself. It always
        /// reports success, so any failure must come from the facade as an exception.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            (Facade as ServerFacade).SaveEmpleadoList(Lineas.Select(x => x.Empleado).ToList(),LineasLimiteUG.ToList());
            if (!closing)
                Close(wait);
            return true;
        }

        /// <summary>
        /// Returns the title element defined in the XAML.
        /// </summary>
        public override FrameworkElement ContentTitleElement { get { return this.ContentTitle; } }

        /// <summary>
        /// Marks the screen modified on any cell change. The overload further down does the same
        /// for the other event-args type.
        /// </summary>
        private void TableView_CellValueChanged(object sender, CellValueEventArgs e)
        {
            try
            {
                SetModified(GrdData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bResetLimits_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                TableView tableView = this.GrdData.View as TableView;
                // Commits any cell still being edited, so its value reaches the entity before the
                // reset overwrites the remaining amounts.
                tableView.CloseEditor();

                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                {

                    if (MessageHandler.ShowConfirmationMessage(this.ContainerWindow, Properties.Labels.LimitesEmpleados_ResetLimits_Confirm, wait))
                    {
                        foreach (var linea in Lineas)
                        {
                            linea.Empleado.MontoRestanteMes = linea.Empleado.LimiteMesMonto;
                            linea.Empleado.UnidadesRestantesMes = linea.Empleado.LimiteMesUnidades;
                            // Walks the employee's own collection, so rows that exist only in
                            // LineasLimiteUG are not reset here. Those rows are created with zero
                            // remaining units.
                            foreach (EmpleadoLimitesUG lUG in linea.Empleado.EMPLEADO_LIMITES_UG)
                            {
                                lUG.UnidadesRestantesMes = lUG.LimiteMesUnidades;
                            }
                        }
                        
                    }
                    // Runs whether or not the user confirmed, so a declined reset still marks the
                    // screen modified.
                    SetModified(GrdData);
                    GrdData.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bResetLimitsDay_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                {
                    var diaActual = (Facade as ServerFacade).GetDiaReseteoLimitesCompraEmpleados();

                    var popup = new MessageInputPopup(Properties.Labels.LimitesEmpleados_SeleccionarDia, null, true, true);
                    // Numeric field prefilled with the current reset day, or 1 when none is set.
                    popup.AddTextField(Properties.Labels.LimitesEmpleados_Dia, null, true, MaskType.Numeric, "#0;", (diaActual ?? 1), false, null);

                    if (popup.ShowWindowDialog(wait) == true)
                    {
                        // An empty field fails in int.Parse and the exception reaches the outer
                        // handler.
                        var dia = int.Parse(StringUtils.ToStringOrEmpty(popup.GetFieldValue(Properties.Labels.LimitesEmpleados_Dia)));

                        // Accepts only 1 to 29. For example, 30 shows the range error and leaves
                        // the stored day unchanged.
                        if (dia < 1 || dia > 29)
                            MessageHandler.ShowErrorMessage(this.ContainerWindow, Properties.Labels.LimitesEmpleados_RangoInvalido, wait);
                        else
                        {
                            (Facade as ServerFacade).SetDiaReseteoLimitesCompraEmpleados(dia);
                            DiaRestablecimientoAutomatico = dia.ToString();
                            // Raised by hand because the property has a plain setter with no
                            // change notification.
                            base.RaisePropertyChanged("DiaRestablecimientoAutomatico");
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void DXTabControl_SelectionChanging(object sender, DevExpress.Xpf.Core.TabControlSelectionChangingEventArgs e)
        {
            
        }

        private void DXTabControl_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
        {
            
        }
        #region TableView_CellValueChanged

        /// <summary>
        /// Same handling as the earlier overload, for CellValueChangedEventArgs.
        /// </summary>
        private void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                SetModified(GrdData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion
        /// <summary>
        /// With no unit selected the per-unit grid shows every row. Selecting unit A shows only A's
        /// rows, one per employee.
        /// </summary>
        private void cmbUnidadGestion_SelectedItemChanged(object sender, SelectedItemChangeEventArgs e)
        {
            UnidadGestion unidadGestion = cmbUnidadGestion.SelectedItem as UnidadGestion;
            var lineas = unidadGestion == null ? LineasLimiteUG.ToList()
                : LineasLimiteUG.Where(x => x.IDUnidadGestion == unidadGestion.IDUnidadGestion).ToList();

            GrdDataLimiteUG.ItemsSource = lineas;

            GrdData.RefreshData();
        }

        private void bImportData_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.DefaultExt = ".txt";
                dlg.Multiselect = true;
                // Several .txt or .csv files can be chosen; they all use the one import format
                // picked next.
                dlg.Filter = IPoint.Commons.UI.Properties.Labels.ArchivosDeDatos + " (*.txt,*.csv)|*.txt;*.csv";

                bool? result = dlg.ShowDialog();

                if (result == true)
                {
                    using (WaitCursorHelper wait = WaitCursor())
                    {
                        List<LimitesEmpleadoDTO> data = new List<LimitesEmpleadoDTO>();
                        DataImportFormat importFormat = null;

                        try
                        {
                            // Only formats of the PlanEmpleados type are offered. If there are
                            // none, the BusinessException is rethrown below and reported by the
                            // outer handler.
                            List<DataImportFormat> formats = Facade.GetAllDataImportFormats(DataImportType.PlanEmpleados, _QueryHelper);
                            if (!formats.Any())
                            {
                                throw new BusinessException(string.Format(IPoint.Commons.UI.Properties.Labels.ImportFile_NoFormatsDefinedOfType, DataImportType.PlanEmpleados), ExceptionType.Common);
                            }

                            MessageInputPopup window = new MessageInputPopup(IPoint.Commons.UI.Properties.Labels.ImportData_ImportFormat_Title, null, true, true);

                            string label = IPoint.Commons.UI.Properties.Labels.ImportData_ImportFormat_Label;
                            window.AddComboField(label, null, true, formats, null, null);
                           

                            if (window.ShowWindowDialog(wait) == true)
                            {
                                importFormat = (DataImportFormat)window.GetFieldValue(label);
                            }
                            else
                            {
                                // Cancelling the format choice ends the import without changing
                                // anything.
                                return;
                            }

                            if (importFormat == null)
                                return;

                            // Rows from all selected files are put into one list in file order
                            // before any employee is updated.
                            foreach (string fileName in dlg.FileNames)
                                data.AddRange(Facade.ParseDataFile(fileName, importFormat, false).Cast<LimitesEmpleadoDTO>());
                            // filtro empl
                            var filtro = data.Where(x => !Lineas.Select(y => y.Empleado.NumeroEmpleado).Contains(x.NroEmpleado));
                            // mensaje de confirmacion                           
                            string mensaje = "El archivo contiene Numero de Empleados que no se encuentran en el archivo: " +
                                                      string.Join("\n", filtro.Select(x => x.NroEmpleado.ToString())) +
                                                      " \n ¿Desea procesear el archivo de todas formas?";

                            // Counts file rows applied, not distinct employees. Two rows for the
                            // same employee count twice, and the later row's values win.
                            var updatedLines = 0;

                            // Asks for confirmation only when some file rows name employee numbers
                            // with no line on screen. Those rows are then skipped in the loop
                            // below.
                            if (filtro.Count() > 0 ? MessageHandler.ShowConfirmationMessage(this.ContainerWindow, mensaje, wait) : true)
                            {
                                foreach (var datacsv in data)
                                {
                                    // Matches on employee number and uses the first line found.
                                    var empleado = Lineas.Where(x => x.Empleado.NumeroEmpleado == datacsv.NroEmpleado).FirstOrDefault();
                                    if (empleado != null)
                                    {
                                        empleado.Empleado.LimiteMesMonto = datacsv.LimiteMesMonto;
                                        // The explicit int cast drops any fractional part; for
                                        // example, 12.7 becomes 12.
                                        empleado.Empleado.LimiteMesUnidades = (int)datacsv.LimiteMesUnidades;
                                        updatedLines++;
                                    }
                                }
                                MessageHandler.ShowInformationMessage(this.ContainerWindow, $"Actualizadas {updatedLines} filas", wait);
                            }

                            // Also runs after the unknown-number prompt is declined, so the screen
                            // is marked modified even though no limits changed.
                            SetModified(GrdData);
                            GrdData.RefreshData();
                        }
                        catch (BusinessException)
                        {
                             // Lets business errors through to the outer handler instead of
                             // turning them into the generic invalid-file message.
                             throw;
                        }
                        catch (Exception)
                        {
                            // Any other failure while parsing or applying the files is reported as
                            // an invalid file. Limits already assigned in the loop stay changed.
                            MessageHandler.ShowErrorMessage(this.ContainerWindow, IPoint.Commons.UI.Properties.Labels.DataImport_InvalidFile);
                            return;
                        }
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
