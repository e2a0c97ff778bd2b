/*
 * Shows log entries for one interface over a date range. The constructor that takes the app sets
 * the range to the last day and fills Interfaces from Facade.GetInterfacesLog, using each item's
 * ToString as the name. The search button passes FechaDesde, FechaHasta and the selected name to
 * Facade.GetLogsInterfaz, shows the result in GridData and fits the columns. When the grid
 * generates its columns, the LOG_DATE column gets a date editor with a fixed display format.
 */
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Misc
{
    /// <summary>
    /// One interface name for the selection list, filled from the ToString text of a facade item.
    /// </summary>
    public class Interfaz
    {
        #region Propiedades

        public string Nombre { get; set; }
        #endregion
        #region Constructor

        public Interfaz()
        {
        }
        #endregion

    }
    /// <summary>
    /// Interaction logic for LogsInterfaces.xaml
    /// </summary>
    public partial class LogsInterfaces : CasoUso
    {
        #region Propiedades

        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }

        public List<Interfaz> Interfaces { get; set; }
        public Interfaz Interfaz { get; set; }

        private ServerFacade Facade { get { return base.Facade as ServerFacade; } }
        #endregion

        #region Constructor

        /// <summary>
        /// This constructor does not call the facade, so Interfaces stays null and both dates keep
        /// their default values.
        /// </summary>
        public LogsInterfaces()
        {
            IsModificationControlEnabled = false;
            InitializeComponent();
        }

        public LogsInterfaces(IIPointApp app) : base(app)
        {
            IsModificationControlEnabled = false;
            // Opened at 10:00, the range runs from 10:00 the day before to 10:00 now. The two
            // DateTime.Now reads are separate, so the ends can differ by a few milliseconds.
            FechaDesde = DateTime.Now.AddDays(-1);
            FechaHasta = DateTime.Now;
            Interfaces = new List<Interfaz>();
            var lista = Facade.GetInterfacesLog();
            foreach (var item in lista)
            {
                var linea = new Interfaz()
                {
                    Nombre = item.ToString()
                };
                Interfaces.Add(linea);
            }
            InitializeComponent();
        }
        #endregion

        #region Eventos

        private void Expander_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MinHeight == 0)
                    MinHeight = (sender as Expander).ActualHeight + 150;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    // With no interface selected, a null name is passed along with the two dates.
                    GridData.ItemsSource = Facade.GetLogsInterfaz(FechaDesde, FechaHasta, Interfaz?.Nombre);
                    GridData.RefreshData();
                    (GridData.View as TableView).BestFitColumns();
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        private void GridData_AutoGeneratingColumn_1(object sender, AutoGeneratingColumnEventArgs e)
        {
            // Matches on the exact caption text LOG_DATE; every other column keeps the editor the
            // grid generated for it.
            if (e.Column.ActualColumnChooserHeaderCaption.ToString() == "LOG_DATE")
            {
                var column = e.Column as GridColumn;
                column.EditSettings = new DevExpress.Xpf.Editors.Settings.DateEditSettings();
                // Shows day, month and four-digit year, then 24-hour time with seconds.
                column.EditSettings.DisplayFormat = "dd/MM/yyyy HH:mm:ss";
            }

        }
    }
}
