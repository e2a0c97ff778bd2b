/*
 * Searches and deletes daily sales-plan records, and imports new lines in batches on a background
 * thread. The constructor loads the branches and sets a default date range. It also builds one
 * pivot row field per configured plan category and wires a BackgroundWorker to this instance. The
 * import button gets lines and a batch size from a helper dialog, then ImportData shows a progress
 * window and starts the worker. The worker saves the lines batch by batch and shares the
 * LineasProcesadas counter with the progress handler. After a successful import, the search
 * results are cleared; after a delete, the search runs again.
 */
using DevExpress.Xpf.PivotGrid;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;


namespace BeldeVik.Misc
{
    /// <summary>
    /// Lógica de interacción para ImportPlanDiario.xaml
    /// </summary>
    public partial class ImportPlanDiario : CasoUso
    {
        /// <summary>
        /// Progress window for the current import. It is created in ImportData and closed in
        /// bw_RunWorkerCompleted when the import succeeds.
        /// </summary>
        private BkgTaskStatus bkgTaskStatusWnd;
        ServerFacade Facade => base.Facade as ServerFacade;
        public List<Sucursal> Sucursales { get; set; }
        public List<ImportPlanDiarioSelectionData> ImportLines { set; get; }
        public List<ImportPlanDiarioSelectionData> LinesToImport { set; get; }
        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
        public Sucursal Sucursal { get; set; }
        /// <summary>
        /// Written on the worker thread in bw_DoWork and read on the UI thread in
        /// bw_ProgressChanged. It is reset to zero at the start of each import.
        /// </summary>
        private int LineasProcesadas = 0;
        /// <summary>
        /// Number of lines sent in each save call. bImport_ItemClick replaces the default with the
        /// value from the helper dialog.
        /// </summary>
        private int TamanioLote = 100;
        private BackgroundWorker _backgroundWorker;

        public ImportPlanDiario():base()
        {
            InitializeComponent();
        }

        public ImportPlanDiario(IIPointApp app) : base(app)
        {
            base.IsModificationControlEnabled = false;
            // Every facade call here needs the server facade, so a different facade fails at once.
            if (Facade == null)
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
            Sucursales = Facade.GetAllObject<Sucursal>(null, true);
            // The range runs from day 1 of the previous month to the last day of the current
            // month. In month 3 that is day 1 of month 2 to the last day of month 3. In month 1,
            // AddMonths gives month 12 of the year before.
            DateTime mesAnterior = DateTime.Now.AddMonths(-1);
            FechaDesde = new DateTime(mesAnterior.Year, mesAnterior.Month, 1);
            FechaHasta = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTimeUtil.GetLastDayOfMonth(DateTime.Now).Day);
            RaisePropertyChanged("Empresas");
            RaisePropertyChanged(nameof(FechaDesde));
            RaisePropertyChanged(nameof(FechaHasta));
            InitializeComponent();
            // Each instance owns its worker, whose handlers point to this instance.
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += bw_DoWork;
            _backgroundWorker.WorkerReportsProgress = true;
            _backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.ProgressChanged += bw_ProgressChanged;
            _backgroundWorker.RunWorkerCompleted += bw_RunWorkerCompleted;
            PreparePivotRows();
        }

        private void PreparePivotRows()
        {
            try
            {
                // Each config row adds a pivot row field named VAL_CAT_PLAN_ followed by its
                // Orden, with the product category name as caption. The field names must therefore
                // match the columns of the bound data.
                List<PlanVentaDiariaConfig> config = Facade.GetPlanVentaDiarioConfig(base._QueryHelper);
                if (config.IsEmpty())
                {
                    // Thrown inside the try, so the handler below reports it and the window still
                    // opens with no category rows.
                    throw new BusinessException("No se configuró el Plan Diario en la base de datos. Configure la tabla PLAN_VENTA_DIARIA_CONFIG");
                }
                foreach (PlanVentaDiariaConfig catPlan in config)
                {
                    PivotGridField feld = new PivotGridField("VAL_CAT_PLAN_" + catPlan.Orden, FieldArea.RowArea);
                    feld.Caption = catPlan.Categoria_Producto.Nombre;
                    PvtPlanDiario.Fields.Add(feld);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // Returns false, since this window saves through the import and delete actions rather
            // than through DoSave.
            return false;
        }

        public override System.Windows.FrameworkElement ContentTitleElement => ContentTitle;



        private void ImportData()
        {

            // With no lines, no progress window is shown and the worker is not started.
            if (LinesToImport == null || LinesToImport.Count == 0)
                return;
            LineasProcesadas = 0;
            bkgTaskStatusWnd = new BkgTaskStatus(Labels.ImportPlanDiarioHelper_Tittle, Labels.ImportPlanDiario_LineasProcesadas, Labels.ImportPlanDiario_ProcesandoLineas, LinesToImport.Count, false, true);
            bkgTaskStatusWnd.Show();
            // This throws if this window's worker is still busy with a previous import.
            _backgroundWorker.RunWorkerAsync();
        }
        // Run the background operation
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // The lines are split into batches of TamanioLote. For 250 lines and a batch size of
            // 100, the batches are 100, 100 and 50, and the reported percentages are 40, 80 and
            // 100. An exception from SavePlanVentaDiaria ends the loop, and the worker hands it to
            // bw_RunWorkerCompleted as e.Error. Batches already saved stay saved.
            for (int start = 0; start < LinesToImport.Count(); start += this.TamanioLote)
            {
                int rowsToCalc = start + TamanioLote > LinesToImport.Count() ? LinesToImport.Count() - start : TamanioLote;
                List<ImportPlanDiarioSelectionData> linestoPick = LinesToImport.GetRange(start, rowsToCalc);
                Facade.SavePlanVentaDiaria(linestoPick);
                LineasProcesadas += rowsToCalc;
                _backgroundWorker.ReportProgress(LineasProcesadas * 100 / LinesToImport.Count());

            }
        }


        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Shows the absolute count of processed lines rather than e.ProgressPercentage,
            // because the progress window was created with the total line count.
            bkgTaskStatusWnd.ReportProcess(LineasProcesadas);
        }

        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On success, the progress window is closed, the search results are cleared and the
            // imported count is shown. On error, only a message box is shown.
            if (!e.Cancelled && e.Error == null && this.bkgTaskStatusWnd != null)
            {
                bkgTaskStatusWnd.Close();
                if (ImportLines != null)
                    ImportLines.Clear();
                RaisePropertyChanged(nameof(ImportLines));
                MessageHandler.ShowInformationMessage(this.ContainerWindow, string.Format(Labels.ImportPlanDiario_RegistrosImportados, LinesToImport.Count.ToString()));

            }
            else if (e.Error != null)
            {
                MessageBox.Show("Error: " + e.Error.ToString());
            }
        }


        #region event_handlers
        private void bSearch_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                // This is a trick to force a control to raise change event
                MoveFocus(new System.Windows.Input.TraversalRequest(FocusNavigationDirection.Next));
                MoveFocus(new System.Windows.Input.TraversalRequest(FocusNavigationDirection.Previous));
                using (WaitCursor())
                {
                    // The list is cleared first so that an exception in the query leaves no stale
                    // results behind.
                    ImportLines = null;
                    // A null branch ID means the search is not filtered by branch.
                    EntityID<Sucursal> sucursalID = Sucursal == null ? null : Sucursal.GetEntityID();
                    ImportLines = Facade.GetPlanesVentaByFilter(FechaDesde, FechaHasta, sucursalID);
                    // The search group is collapsed after a search so the results get the space.
                    LayGrpSearch.IsCollapsed = true;
                    RaisePropertyChanged(nameof(ImportLines));
                }
            } 
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bImport_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                PlanDiarioImportHelper wnd = new PlanDiarioImportHelper(Facade, this._QueryHelper);
                var res = wnd.ShowWindowDialog();
                // Only a dialog result of true starts an import. The helper's lines and batch size
                // replace the current ones.
                if (res == true)
                {
                    LinesToImport = wnd.ImportLines;
                    TamanioLote = wnd.TamanioLote;
                    ImportData();
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bDeleteImport_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    // The branches are loaded here, sorted by name, only when the constructor has
                    // not already filled the list.
                    if (Sucursales == null)
                    {
                        Sucursales = Facade.GetAllEmptyObject<Sucursal>(this._QueryHelper, true);
                        Sucursales = Sucursales.OrderBy(s => s.Nombre).ToList();
                    }

                    MessageInputPopup wnd = new MessageInputPopup(Labels.ImportPlanDiario_DeleteImport);
                    wnd.AddDateField(EntitiesFields.Property_FechaDesde);
                    wnd.AddDateField(EntitiesFields.Property_FechaHasta);
                    // The branch combo is built from the same Sucursales list and shows each
                    // branch's Nombre.
                    wnd.AddComboField(EntitiesFields.Property_Sucursal, null, false, Sucursales, "Nombre");
                    var res = wnd.ShowWindowDialog(wait);
                    if (res == true)
                    {
                        DateTime from = (DateTime)wnd.GetFieldValue(EntitiesFields.Property_FechaDesde);
                        DateTime to = (DateTime)wnd.GetFieldValue(EntitiesFields.Property_FechaHasta);
                        Sucursal suc = (Sucursal)wnd.GetFieldValue(EntitiesFields.Property_Sucursal);
                        // Deletes the plan rows in the chosen date range and branch, and returns
                        // the number of rows removed, which is then shown to the user.
                        int cte = Facade.DeletePlanDiario(from, to, suc.GetEntityID());
                        MessageHandler.ShowInformationMessage(this.ContainerWindow, string.Format(Labels.ImportPlanDiario_RegistrosEliminados,cte.ToString()));
                        // Runs the search again with the current filters so the grid no longer
                        // shows the deleted rows.
                        bSearch_ItemClick(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }
        #endregion

    }
}
