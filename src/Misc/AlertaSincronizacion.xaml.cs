/*
 * Shows the synchronization alert settings in a grid and lets support users change, validate,
 * delete and rename synchronizations. The constructor fetches two per-branch status dictionaries,
 * starts a 60-second timer that refreshes one of them, and then binds the grid through LoadData.
 * The grid fills its valStatus and spStatus columns on demand by looking up each row's description
 * in those dictionaries. Saving sends the changed DataTable to the facade and reloads it.
 * ColorConverter turns those status strings into a boolean, true for a large size or a "DIFF"
 * text.
 */
using DevExpress.Xpf.Bars;
using IPoint.Common.BL;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for AlertaSincronizacion.xaml
    /// </summary>
    public partial class AlertaSincronizacion : CasoUso
    {
        /// <summary>
        /// Table bound to the grid; LoadData replaces it each time, so DoSave checks changes on the
        /// instance loaded most recently.
        /// </summary>
        DataTable _dtSincronizaciones;

        /// <summary>
        /// Casts the base facade; if that facade is not a ServerFacade this is null and every
        /// facade call in the screen throws.
        /// </summary>
        protected ServerFacade Facade => base.Facade as ServerFacade;

        /// <summary>
        /// Validation status text keyed by branch description; the timer tick replaces the whole
        /// dictionary, and ValidateData_Click edits single entries.
        /// </summary>
        private Dictionary<string, string> ValidationData { get; set; }

        /// <summary>
        /// Space figures keyed by branch description, read once in the constructor; no code here
        /// refreshes it later.
        /// </summary>
        private Dictionary<string, string> SpaceData { get; set; }

        private DispatcherTimer ValidationTimer { get; set; }

        public AlertaSincronizacion(IIPointApp app)
            : base(app)
        {

            // Se puede pedir directamente por facade, sin preocuparnos por qué thread se usa,
            // pues no depende necesariamente del usuario logueado
            ValidationData = Facade.GetCurrentSincroControlStatus();
            // Both dictionaries must exist before LoadData binds the grid, because the
            // unbound-column handler reads them through lookups that do not check for null.
            SpaceData = Facade.GetCurrentSpaceData();

            // The timer is created here so that OnClosing can stop it; otherwise it would keep
            // calling the facade after the screen closes.
            StartBGSincroControlStatus();

            InitializeComponent();
            LoadData();

        }

        public override FrameworkElement ContentTitleElement => this.ContentTitle;

        protected override void OnClosing(object sender, System.ComponentModel.CancelEventArgs e, WaitCursorHelper wait)
        {
            ValidationTimer?.Stop();
            base.OnClosing(sender, e, wait);
        }

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // GetChanges returns null when no row was added, modified or deleted since the last
            // AcceptChanges. Defaults written by LoadData also count as modifications.
            if (_dtSincronizaciones.GetChanges() != null)
            {
                Facade.SaveConfiguracionAlertasSincronizacion(_dtSincronizaciones);
                // Reloading replaces the table with fresh server data, so the rows that were saved
                // no longer count as changes.
                LoadData();
                return true;
            }
            {
                MessageHandler.ShowInformationMessage(this.ContainerWindow, Labels.AlertaSincronizacion_NoExistenCambios, wait);
                return false;
            }
        }

        private void bRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            LoadData();
        }

        private void LoadData()
        {
            try
            {
                using (WaitCursor())
                {
                    _dtSincronizaciones = Facade.GetAlertasSincronizacion();
                    foreach (DataRow r in _dtSincronizaciones.Rows)
                    {
                        // Assigning a default changes the row state. Rows that came back with null
                        // times therefore show up in GetChanges and are sent on the next save with
                        // 10:00–22:00 full hours and 10:00–18:00 partial hours.
                        if (r.IsNull("Horario_Completo_Apertura"))
                            r["Horario_Completo_Apertura"] = new TimeSpan(10, 0, 0);

                        if (r.IsNull("Horario_Completo_Cierre"))
                            r["Horario_Completo_Cierre"] = new TimeSpan(22, 0, 0);

                        if (r.IsNull("Horario_Parcial_Apertura"))
                            r["Horario_Parcial_Apertura"] = new TimeSpan(10, 0, 0);

                        if (r.IsNull("Horario_Parcial_Cierre"))
                            r["Horario_Parcial_Cierre"] = new TimeSpan(18, 0, 0);
                    }

                    GridData.ItemsSource = _dtSincronizaciones;

                    GridData.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }// LoadData

        /// <summary>
        /// Supplies values for the unbound columns: only reads (IsGetData) are answered, and the
        /// row's "description" field is the key into both dictionaries.
        /// </summary>
        private void GridData_ValidationData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "valStatus" && e.IsGetData)
            {
                string description = e.GetListSourceFieldValue("description") as string;
                string validation = GetValidationStatus(description);

                if (e.Column.FieldName == "valStatus")
                {
                    e.Value = validation;
                }
            }

            if (e.Column.FieldName == "spStatus" && e.IsGetData)
            {
                string description = e.GetListSourceFieldValue("description") as string;
                string space = GetSpaceStatus(description);

                // A known branch with value "1500" displays "1500 MB"; an unknown branch gets ""
                // and shows blank instead of a bare " MB".
                if (space != "")
                {
                    e.Value = space + " MB";
                }
                else
                {
                    e.Value = space;
                }
                
            }
        }// GridData_ValidationData


        /// <summary>
        /// A null description or one missing from the dictionary yields "", which the converter
        /// treats as false.
        /// </summary>
        private string GetValidationStatus(string branch)
        {
            // A row whose description is null has no status.
            if (branch != null && ValidationData.ContainsKey(branch))
            {
                return ValidationData[branch];
            }
            else
            {
                return "";
            }
        } // GetValidationStatus


        private string GetSpaceStatus(string branch)
        {
            if (branch != null && SpaceData.ContainsKey(branch))
            {
                return SpaceData[branch];
            }
            else
            {
                return "";
            }
        } // GetSpaceStatus

        private void StartBGSincroControlStatus()
        {
            ValidationTimer = new DispatcherTimer();
            ValidationTimer.Tick += SincroControlStatusBG_Tick;
            // DispatcherTimer raises Tick on the dispatcher's thread, so the handler can touch
            // GridData directly, but the facade call blocks that thread while it runs.
            ValidationTimer.Interval = new TimeSpan(0, 0, 60);
            ValidationTimer.Start();
        } // StartBGSincroControlStatus

        private void ValidateData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Se obtiene la fila seleccionada
                string description = GridData.GetFocusedRowCellValue(DescriptionColumn) as string;
                // Se envía a procesar a los servidores; sin sucursal el facade avisa
                string table = Facade.SendSincroControlRequest(description);
                // Se actualiza el estado y el grid
                ValidationData[description] = "Validacion Solicitada";
                GridData.RefreshData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        } // ValidateData_Click


        private void SincroControlStatusBG_Tick(object sender, EventArgs e)
        {
            try
            {
                // Only names the thread if it has no name yet, because a thread's name can be set
                // only once.
                if (Thread.CurrentThread.Name == null)
                    Thread.CurrentThread.Name = "SincroControlStatusBG";
                // Pedir los resultados
                var statusTable = Facade.GetCurrentSincroControlStatus();
                // Actualizar el estado
                this.ValidationData = statusTable;
                // Actualizar el grid
                GridData.RefreshData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Label_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string cont = (sender as Label).Content.ToString();

                // Only labels whose text contains "DIFF" open the query window; every other click
                // returns without any facade call.
                if (!cont.Contains("DIFF"))
                {
                    return;
                }

                using (var wait = WaitCursor())
                {

                    // Loads a stored SQL query by its internal identifier and opens it in a
                    // ConsultasSQL window next to this screen.
                    var consulta = Facade.GetConsultaSQLByIDInternoSYVAZO(60L);

                    var wnd = new ConsultasSQL(base.App, consulta.GetEntityID(), null);


                    wnd.ShowNonModalPopup(this.ContainerWindow, wait);

                    // Wait for the popup animation to start otherwise Focus() fails
                    Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)delegate ()
                    {
                        wnd.Focusable = true;
                        wnd.Focus();
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }


        private void btnValidate_ItemClick(object sender, ItemClickEventArgs e)
        {
            // ValidateData_Click ignores its event args, so passing null is enough to reuse it
            // from the toolbar button.
            ValidateData_Click(sender, null);


        }

        private void btnDelete_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {

                    var wndPass = new MessageInputPopup("Autorización soporte iPoint");
                    wndPass.AddTextField("Password", "Clave de soporte IPoint");

                    var dialogResult = wndPass.ShowWindowDialog(wait);
                    // If the password dialog is cancelled, nothing is deleted and the grid is not
                    // reloaded.
                    if (dialogResult.Value)
                    {
                        var pass = wndPass.GetFieldValue("Password") as string;
                        // The comparison uses EqualsIgnoreCase. A mismatch throws
                        // BusinessException, which the catch below passes to ExceptionHandler, so
                        // the delete never runs.
                        if (!pass.EqualsIgnoreCase("<SUPPORT_PASSWORD>"))
                            throw new BusinessException("Funcionalidad habilitada solo para soporte de ipoint");


                        string publicacion = GridData.GetFocusedRowCellValue(PubNameColumn) as string;
                        // The publication name is required. Subscriber and database are passed on
                        // even when the focused row gives null for them.
                        if (publicacion.IsNullOrEmpty())
                            throw new ErrorDeProgramacionException("El nombre de la publicacion fue nulo");

                        string subscriber = GridData.GetFocusedRowCellValue(SubServerColumn) as string;
                        string db = GridData.GetFocusedRowCellValue(DbNameColumn) as string;

                        this.Facade.ExecuteDeleteSincroQuery(publicacion, subscriber, db);
                        // Reloading replaces the table so that the deleted synchronization no
                        // longer shows.
                        LoadData();
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void btnRenameDesc_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // The dialog field starts with the current description; the subscriber server and
                // database identify which synchronization gets renamed.
                string descripcion = GridData.GetFocusedRowCellValue(DescriptionColumn) as string;
                string db = GridData.GetFocusedRowCellValue(DbNameColumn) as string;
                string subserver = GridData.GetFocusedRowCellValue(SubServerColumn) as string;
                MessageInputPopup wndRename = new MessageInputPopup("Renombrar");

                wndRename.AddTextField("Sucursal", "Sucursal", true, initValue: descripcion);
                // ShowDialog returns a nullable bool, so comparing with true treats both cancel
                // and null as "do not rename".
                if (wndRename.ShowDialog() == true)
                {
                    string Sucursal = wndRename.GetFieldValue("Sucursal") as string;
                    
                    this.Facade.RenameSincronizacion(Sucursal,subserver,db);
                    // After the reload, rows show the new description, and status lookups use it
                    // as the key; entries stored under the old name no longer match.
                    LoadData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }// Class


    /// <summary>
    /// Maps a status string to a bool: null gives false, a number above 9000 after removing " MB"
    /// gives true, and any other text is true only if it contains "DIFF".
    /// </summary>
    public class ColorConverter : System.Windows.Data.IValueConverter
    {
        // Converts the incoming property value used by the binding to the form that should be displayed by the target
        // In this case you convert a string type to a Boolean type
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var inputString = (string)value;

            if(inputString == null)
            {
                return false;
            }

            inputString = inputString.Replace(" MB", "");

            // decimal.TryParse uses the current culture. For example, in a culture whose decimal
            // separator is a comma, "9500.5 MB" becomes "9500,5" and parses as 9500.5, which gives
            // true.
            inputString = inputString.Replace(".", ",");

            decimal size = -1;

            if (decimal.TryParse(inputString, out size))
            {
                // Return true if the size is over the limit
                return size > 9000;
            }
            else
            {
                // Check if the string reports a difference
                return ((string)value).Contains("DIFF");
            }

        } // Convert()

        // If a two-way binding is used this method converts a "transformed" value back to its original value
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported; a binding that writes back would throw here.
            throw new NotSupportedException();
        } // ConvertBack()
    }  // class
}
