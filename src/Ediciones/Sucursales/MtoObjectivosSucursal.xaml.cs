/*
 * Loads branch sales objectives, keeps only those of the session's company and branch, and splits
 * them into monthly and period collections that the grids show. Two click handlers fill in missing
 * objectives. One adds twelve monthly entries per branch for the chosen year. The other adds one
 * period entry per branch for the typed code and date range. Existing entries are matched first,
 * so running generation again adds only the gaps. Saving passes both collections to the server
 * facade in one call and then closes the window.
 */
namespace BeldeVik.Ediciones.Sucursales
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Grid;
    using IPoint.Commons.UI.BaseWindows;
    using IPoint.Commons.UI.Interfaces;
    using IPoint.Commons.Utils;
    using IPoint.Entities;
    using IPoint.Server.BL;
    using BeldeVik.Properties;

    public partial class MtoObjectivosSucursal : CasoUso
    {
        /// <summary>
        /// Branches that both generators loop over, filtered like the objectives so new entries
        /// only target branches allowed by the session.
        /// </summary>
        private List<Sucursal> Sucursales;

        /// <summary>
        /// Initializes a new instance of the MtoObjectivosSucursal class.
        /// </summary>
        public MtoObjectivosSucursal(IIPointApp app)
            : base(app)
        {
            // Objectives are narrowed by company first, then by branch; with neither set in the
            // session, every loaded objective is kept.
            var objetivos = Facade.GetAllObject<ObjetivoSucursal>(_QueryHelper);
            if (app.SessionManager.Empresa != null)
                objetivos = objetivos.Where(x => x.Sucursal.IDEmpresa == app.SessionManager.Empresa.ID)
                                            .ToList();
            if (app.SessionManager.Sucursal != null)
                objetivos = objetivos.Where(x => x.IDSucursal == app.SessionManager.Sucursal.ID)
                                            .ToList();

            // Tracking is started on the filtered list before it is split, so both collections
            // hold the same entry objects.
            objetivos.StartCollectionTrackings();

            // Entries whose Tipo is neither Mes nor Periodo land in neither collection and so
            // appear in no grid.
            ObjetivosMensuales = new ObservableCollection<ObjetivoSucursal>(
                objetivos.Where(x => x.Tipo == TipoObjetivo.Mes));

            ObjetivosPeriodo = new ObservableCollection<ObjetivoSucursal>(
                objetivos.Where(x => x.Tipo == TipoObjetivo.Periodo));

            // The branch list is filtered the same way, but on the branch's own IDEmpresa and
            // IDSucursal rather than through an objective.
            Sucursales = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper);
            if (app.SessionManager.Empresa != null)
                Sucursales = Sucursales.Where(x => x.IDEmpresa == app.SessionManager.Empresa.ID)
                                            .ToList();
            if (app.SessionManager.Sucursal != null)
                Sucursales = Sucursales.Where(x => x.IDSucursal == app.SessionManager.Sucursal.ID)
                                            .ToList();
            // Set before InitializeComponent so the period start begins at today; PeriodoHasta
            // stays null until the user picks an end date.
            PeriodoDesde = DateTime.Today;
            InitializeComponent();

            // Year choices run from 2000 through 2099, 100 entries in all, stored as strings.
            List<String> Dias = new List<String>();
            for (int i = 2000; i < 2100; i++)
            {
                Dias.Add(i.ToString());
            }
            CmbAno.ItemsSource = Dias;
            // The selection is a string so it matches one of the string items.
            CmbAno.SelectedItem = DateTime.Now.Year.ToString();
        }
        public ObservableCollection<ObjetivoSucursal> ObjetivosMensuales { get; set; }
        public ObservableCollection<ObjetivoSucursal> ObjetivosPeriodo { get; set; }

        public DateTime PeriodoDesde { get; set; }
        public DateTime? PeriodoHasta { get; set; }
        public bool checkIvaInc { get; set; }

        public override System.Windows.FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        /// <summary>
        /// Both collections go to the server in a single call, then the window closes; the method
        /// returns true whatever the call did, unless it throws.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            (Facade as ServerFacade).SaveObjetivosSucursal(ObjetivosMensuales.ToList(), ObjetivosPeriodo.ToList());
            Close(wait);
            return true;
        }

        public override void SetModified(FrameworkElement sender)
        {
            // Changing the year, period code or period dates only sets up generation, so these
            // controls do not flag the window as having unsaved changes.
            if (sender != this.CmbAno && sender != this.TxtPeriodo && sender != this.DTxtPeriodoDesde && sender != this.DTxtPeriodoHasta)
                base.SetModified(sender);
        }

        /// <summary>
        /// Fills the unbound Ano column with the year of VigenciaDesde, so an entry starting on 1
        /// March 2024 shows 2024. The row is looked up by index in ObjetivosMensuales, so the
        /// grid's list source must be that collection in the same order.
        /// </summary>
        private void GrdDataMensual_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            try
            {
                if (e.IsGetData)
                {
                    switch (e.Column.FieldName)
                    {
                        case "Ano":
                            ObjetivoSucursal item = ObjetivosMensuales[e.ListSourceRowIndex];
                            if (null != item)
                                e.Value = item.VigenciaDesde.Year;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are passed to the handler instead of escaping the grid event.
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void CmbGenerarMensual_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // Generation needs a selected, non-blank year; otherwise only an error message
                    // is shown.
                    if (CmbAno.SelectedItem != null && !string.IsNullOrWhiteSpace(CmbAno.SelectedItem.ToString()))
                    {
                        var year = int.Parse(CmbAno.SelectedItem.ToString());

                        foreach (var sucursal in Sucursales)
                        {
                            for (int i = 0; i < 12; i++)
                            {
                                // Index i gives the Mes value and the month label, while i + 1
                                // gives the calendar month used for the dates.
                                var mes = (Mes)i;
                                var mesStr = new MesLabelConverter().Convert(mes, null, null, null).ToString();

                                // An existing entry is recognised by branch, start year and month
                                // label stored in Codigo, so months that are already there are not
                                // added twice.
                                ObjetivoSucursal objetivo = ObjetivosMensuales.Where(x => x.Tipo == TipoObjetivo.Mes
                                                                                        && x.Sucursal.ID == sucursal.ID
                                                                                        && x.VigenciaDesde.Year == year
                                                                                        && x.Codigo == mesStr)
                                                                                .FirstOrDefault();

                                if (objetivo == null)
                                {
                                    // For example, year 2024 and i = 1 give 1 February 2024 to 1
                                    // March 2024 with 29 sale days. The end date is the first day
                                    // of the next month.
                                    DateTime fechaDesde = new DateTime(year: year, month: i + 1, day: 1);
                                    DateTime fechaHasta = fechaDesde.AddMonths(1);

                                    ObjetivosMensuales.Add(new ObjetivoSucursal()
                                    {
                                        CantidadDiasVenta = DateTime.DaysInMonth(year: year, month: i + 1),
                                        Codigo = mesStr,
                                        Dato1 = (checkIvaInc == true ? 1 : 0),
                                        Descripcion = year.ToString(),
                                        Sucursal = sucursal,
                                        Tipo = TipoObjetivo.Mes,
                                        VigenciaDesde = fechaDesde,
                                        VigenciaHasta = fechaHasta,
                                        ObjetivoUnidades = 0,
                                        ObjetivoMonto = 0
                                    });
                                }
                            }
                        }

                        // Groups are expanded so the new rows are visible without manual
                        // expanding.
                        GrdDataMensual.ExpandAllGroups();

                    }
                    else
                        MessageHandler.ShowErrorMessage(ContainerWindow, Labels.MtoObjetivosSucursal_EmptyAno, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void CmbGenerarPeriodo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // A non-blank period code is required. The error shown reuses the empty-year
                    // label.
                    if (!string.IsNullOrWhiteSpace(TxtPeriodo.Text))
                    {
                        var periodo = TxtPeriodo.Text;

                        foreach (var sucursal in Sucursales)
                        {
                            // An existing period is matched by branch, code and the floored start
                            // date. The end date is not compared, so the same code and start date
                            // with a different end counts as already present.
                            ObjetivoSucursal objetivo = ObjetivosPeriodo.Where(x => x.Tipo == TipoObjetivo.Periodo
                                                                                    && x.Sucursal.ID == sucursal.ID
                                                                                    && x.VigenciaDesde.GetDateFloor() == PeriodoDesde.GetDateFloor()
                                                                                    && x.Codigo == periodo)
                                                                            .FirstOrDefault();

                            if (objetivo == null)
                            {
                                // Whole days between the two dates, with any fraction dropped: 1
                                // March to 31 March gives 30. With no end date the count is 0.
                                int dias = PeriodoHasta != null ? (int)(PeriodoHasta.Value - PeriodoDesde).TotalDays : 0;
                                // Descripcion takes today's year, not the year of PeriodoDesde,
                                // and Dato1 stores the IVA-included checkbox as 1 or 0.
                                ObjetivosPeriodo.Add(new ObjetivoSucursal()
                                {

                                    CantidadDiasVenta = dias,
                                    Codigo = periodo,
                                    Dato1 = (checkIvaInc == true ? 1 : 0),
                                    Descripcion = DateTime.Today.Year.ToString(),
                                    Sucursal = sucursal,
                                    Tipo = TipoObjetivo.Periodo,
                                    VigenciaDesde = this.PeriodoDesde,
                                    VigenciaHasta = this.PeriodoHasta,
                                    ObjetivoUnidades = 0,
                                    ObjetivoMonto = 0
                                });
                            }
                        }

                        // Groups are expanded so the newly added period rows show.
                        GrdDataPeriodo.ExpandAllGroups();

                    }
                    else
                        MessageHandler.ShowErrorMessage(ContainerWindow, Labels.MtoObjetivosSucursal_EmptyAno, wait);
                }
            }
            catch (Exception ex)
            {
                // Any error during generation is reported through the handler. Entries added
                // before the error stay in the collection.
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
