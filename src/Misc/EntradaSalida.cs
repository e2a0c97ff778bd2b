/*
 * Registers employee check-ins and check-outs at a branch, and marks absences or days off over a
 * date range. Picking a user or a branch runs UpdateUser. It resets the form, works out the
 * employee's position there and loads the latest records into the grid. If the newest record is
 * still open, the form switches to check-out mode. DoSave validates the times, can ask the same
 * user to authenticate, and saves one entry, or one entry per day for an absence. The grid buttons
 * close or delete the focused record and then reload through UpdateUser.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.UI.ValidationRules;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using IPoint.Commons.Properties;
using DevExpress.Xpf.Map;
using E = IPoint.Entities;
using Labels = BeldeVik.Properties.Labels;

namespace BeldeVik.Misc
{
    public partial class EntradaSalida : CasoUso
    {
        #region Atributos y Propiedades

        /// <summary>
        /// Narrows the base facade to ServerFacade; the constructor throws if the cast gives null,
        /// so later members can use it without null checks.
        /// </summary>
        private ServerFacade Facade => base.Facade as ServerFacade;

        public DateTime? HoraEntrada { get; set; }

        public DateTime? HoraSalida { get; set; }

        public Usuario Usuario { get; set; }

        public TipoEmpleado SelectedTipoEmpleado { get; set; }

        public string ComentariosRegistro { get; set; }

        public E.EntradaSalida Actual { get; set; }

        private Sucursal Sucursal { get; set; }

        /// <summary>
        /// At most one of these is set after UpdateUser; the exceptional position takes priority
        /// over the fixed one.
        /// </summary>
        private SucursalEmpleadosFijos PuestoFijo;
        private SucursalEmpleadosVar PuestoExcepcional;

        /// <summary>
        /// Both flags are read once in the constructor from branch parameters and stay false when
        /// the session has no branch.
        /// </summary>
        private bool CargarHoraActualParam;
        private bool PedirAutorizacionControlHorarioParam;
        
        /// <summary>
        /// EsEntrada is false only while the latest record is open; EsFaltaFranco is true while the
        /// absence toggle is on.
        /// </summary>
        private bool EsEntrada;
        private bool EsFaltaFranco;
        #endregion Atributos y Propiedades

        #region Constructores

        public EntradaSalida(IIPointApp app) : base(app)
        {
            // Guards the ServerFacade cast above, since every query in this class goes through it.
            if (Facade == null)
                throw new ErrorDeProgramacionException($"Facade debe ser {nameof(IPoint.Server.BL.ServerFacade)}");

            IsModificationControlEnabled = false;
            CargarHoraActualParam = this.App.SessionManager.Sucursal != null && Facade.GetValorParametro(this.App.SessionManager.Sucursal, ParametrosCodes.CARGAR_HORA_ACTUAL_ENTRADA_SALIDA, true).GetBoolean();
            PedirAutorizacionControlHorarioParam = this.App.SessionManager.Sucursal != null && Facade.GetValorParametro(this.App.SessionManager.Sucursal, ParametrosCodes.PEDIR_AUTORIZACION_CONTROL_HORARIO, true).GetBoolean();

            InitializeComponent();
            BtnEditUsuario.Focus();
            // Raises the user-change handler with a null user so the form starts in its empty
            // state through UpdateUser.
            BtnEditUsuario_EntityChanged(this, new EntityChangeEventArgs(null, null, null));

            (Resources["tipoEmpleadoLookup"] as CollectionViewSource).Source = Facade.GetAllTipoEmpleadosHabilitadosParaControlHorario();
            InitializeControls();

        }

        #endregion Constructores

        #region Funciones
        /// <summary>
        /// Guardamos el registro con sus respetivos valores en la tabla EntradaSalida.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // Runs before authorization, so a missing entry time is reported as a validation
            // exception without prompting for credentials.
            if (!HoraEntrada.HasValue)
                throw new BusinessException(Labels.EntradaSalida_DoSave_HourNotFound, ExceptionType.Validation);

            // With authorization off, saving proceeds directly; with it on, permitir becomes true
            // only if the authenticated user matches the selected one.
            bool permitir = !PedirAutorizacionControlHorarioParam;
            
            if (PedirAutorizacionControlHorarioParam)
            {
                var widow = new AutorizacionWindow(App, ContainerWindow, typeof(EntradaSalida), 0, Labels.EntradaSalida_Autentificacion_Reason, "", null, _QueryHelper, false);
                if (widow.ShowWindowDialog(wait) == true)
                {
                    // The authorizer must be the selected user; any other valid login is rejected
                    // with an error naming the selected employee.
                    if (widow.UsuarioAutorizado.ID == Usuario.ID)
                        permitir = true;
                    else
                        MessageHandler.ShowErrorMessage(ContainerWindow,
                            StringUtils.FormatString(Labels.EntradaSalida_Autentifiacion_WrongUser, Usuario.Empleado.NombreApellido), wait);
                }
            }

            if (permitir)
            {
                EntityID<TipoEmpleado> puesto = IDsHelper.GetEntityID(SelectedTipoEmpleado);

                // A position is required for normal entries but ignored for absences, where it is
                // cleared before saving.
                if (!EsFaltaFranco && puesto == null)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, Labels.EntradaSalida_PuestoNoSeleccionado, wait);
                    return false;
                }

                // Comments are limited to 100 characters; a blank or whitespace-only comment skips
                // the check.
                if (!StringUtils.IsNullOrWhiteSpace(ComentariosRegistro) && ComentariosRegistro.Length > 100)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, Labels.EntradaSalida_DoSave_LargoMaxComentario, wait);
                    return false;
                }
                // Lifted nullable comparison: if HoraSalida is null the result is false, so an
                // entry with no exit time passes this check.
                if (HoraSalida < HoraEntrada)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, Labels.EntradaSalida_FechaSalidaAnteriorEntrada, wait);
                    return false;
                }

                // Only the date part is compared, so a later time today is accepted but tomorrow
                // is rejected; absences may be planned ahead.
                if (HoraEntrada.Value.Date > DateTime.Now.Date && !EsFaltaFranco)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, Labels.EntradaSalida_FechaEntradaPosteriorHoy, wait);
                    return false;
                }

                // With either time null the difference is null and the comparison is false. For
                // example, 08:00 to 09:00 the next day is 25 hours and is rejected.
                if ((HoraSalida - HoraEntrada) > TimeSpan.FromHours(24) && !EsFaltaFranco)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, Labels.EntradaSalida_FechaEntradaSalidaDifDia, wait);
                    return false;
                }

                if (EsFaltaFranco)
                {
                    puesto = null;

                    // In absence mode an end date is required here because .Value is read. For
                    // example, a start on the 10th and an end on the 12th give 2, so the loop
                    // saves three records.
                    var diferenciaDias = (HoraSalida.Value.Date - HoraEntrada.Value.Date).TotalDays;
                    for (int i = 0; i <= diferenciaDias; i++)
                    {
                        // Each day gets its own record, with the start moved one day per pass and
                        // the same end value; HoraEntrada is left advanced after the loop.
                        Facade.SaveEntrada(IDsHelper.GetEntityID(Usuario), IDsHelper.GetEntityID(Sucursal), HoraEntrada.Value, HoraSalida.Value,
                            puesto, ComentariosRegistro);
                        HoraEntrada = HoraEntrada.Value.AddDays(1);
                    }
                }
                else
                {
                    Facade.SaveEntrada(IDsHelper.GetEntityID(Usuario), IDsHelper.GetEntityID(Sucursal), HoraEntrada.Value, HoraSalida,
                       puesto, ComentariosRegistro);
                }
                // Reloads the form and grid from the server so the new record and any open state
                // are shown.
                UpdateUser();
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Opens the exceptional-position popup, prefilled with the entry time, the employee and
        /// the selected position; returns false without a user or if the popup is cancelled.
        /// </summary>
        private bool CrearExcepcion(WaitCursorHelper wait)
        {
            if (Usuario == null) return false;
            EmpleadoVarPopup popup = new EmpleadoVarPopup(App.CreateNew(Facade), null);
            if (HoraEntrada.HasValue)
                popup.SetHoraVigenciaDesde(HoraEntrada.Value);
            popup.SetEmpleado(Usuario.Empleado);
            popup.SetTipoEmpleado(SelectedTipoEmpleado);
            if (popup.ShowPopup(ContainerWindow, wait))
            {
                SucursalEmpleadosVar empleadoVar = popup.EmpleadoVar;
                // A validity start before today only shows a message; the method still returns
                // true whenever the popup was accepted.
                if (empleadoVar.VigenciaDesde < DateTimeUtil.GetDateFloor(DateTime.Today))
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, Labels.ExcepcionesEmpleados_New_VigenciaInvalida, wait);
                }
                return true;
            }
            return false;
        }

        public override FrameworkElement ContentTitleElement => ContentTitle;

        #endregion Funciones

        #region Eventos
        /// <summary>
        /// Evento al modificarse el puDbo publico Usuario que podremos bindear a la vista.
        /// </summary>
        private void BtnEditUsuario_EntityChanged(object sender, EntityChangeEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    // Any non-user value, including null, clears the selection, and UpdateUser
                    // then leaves the form in its reset state.
                    Usuario = e.NewValue as Usuario;
                    UpdateUser();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// Evento al buscar un usuario por su codigo.
        /// Vincula la busqueda por codigo de usuario con la funcion que realiza la busqueda.
        /// </summary>
        private object BtnEditUsuario_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            // Takes only the first match for the code, then reloads the full user with Foto and
            // Empleado, which UpdateUser and the save path read.
            UsuarioSelectionData usuario = Facade.GetUsuariosByFilters(code: code, allRecords: true, queryHelper: _QueryHelper).FirstOrDefault();
            if (usuario == null) return null;
            return Facade.GetEmptyObjectByID<Usuario>(usuario.ID, queryHelper: _QueryHelper, FullLoad: true, x => x.Foto, x => x.Empleado);
        }

        /// <summary>
        /// Evento al buscar un usuario por su popup.
        /// Vincula la busqueda por popup de usuario con la funcion que realiza la busqueda.
        /// </summary>
        private object BtnEditUsuario_SearchButtonClick(WaitCursorHelper wait)
        {
            // Returns null when the picker is cancelled, which the edit control treats as no
            // change.
            var data = this.SelectEntity<Usuario>(wait);
            if (data == null) return null;
            return Facade.GetEmptyObjectByID<Usuario>(data.ID, queryHelper: _QueryHelper, FullLoad: true,
                x => x.Foto, x => x.Empleado);
        }

        /// <summary>
        /// Evento de cuando se modifica el dato de tipo de empleado en el LookUp
        /// </summary>
        private void cmbTipoEmpleado_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // A manual position change offers the exception button, which CargarTipoEmpleado
                // hides again after each reload.
                BtnAgregarExcepcion.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Evento al clickear en el boton Agregar Excepcion que crea una excepcion de empleado si se precisa
        /// </summary>
        private void BtnAgregarExcepcion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    // Its result is ignored; the form is reloaded either way so a newly created
                    // exception can replace the fixed position.
                    CrearExcepcion(wait);
                    RaisePropertyChanged(x => x.Usuario);
                    UpdateUser();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        private void BtnMarcarFalta_Checked(object sender, RoutedEventArgs e)
        {
            MarcarFranco(true);
        }
        private void BtnMarcarFalta_Unchecked(object sender, RoutedEventArgs e)
        {
            MarcarFranco(false);
        }
        /// <summary>
        /// Switches the form between a normal entry and an absence range. Nothing changes while no
        /// user is selected, so the flag stays as InitializeControls left it.
        /// </summary>
        private void MarcarFranco(bool esFranco)
        {
            try
            {
                if (Usuario == null) return;
                EsFaltaFranco = esFranco;

                GroupCmbTipoEmpleado.Visibility = esFranco ? Visibility.Collapsed : Visibility.Visible;
                ItemHoraEntrada.Label = esFranco ? Labels.EntradaSalida_InicioFranco : Labels.EntradaSalida_HoraEntrada;
                ItemHoraSalida.Label = esFranco ? Labels.EntradaSalida_FinFranco : Labels.EntradaSalida_HoraSalida;
                // An absence needs a start date, so it defaults to now when empty; an existing
                // value is kept.
                if (!HoraEntrada.HasValue && esFranco)
                    HoraEntrada = DateTime.Now;
                RaisePropertyChanged(x => x.HoraEntrada);
                // Absences use date-only masks, so the time part of the values is not edited in
                // that mode.
                DtHoraEntrada.Mask = DtHoraSalida.Mask = esFranco ? "dd/MM/yy" : "dd/MM/yy HH:mm";
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion Eventos

        #region Sucursal
        private object SearchSucursalByCode(string code, WaitCursorHelper wait)
        {
            // allRecords: true lets the search find branches the default filter would leave out.
            return Facade.GetObjectByCode<Sucursal>(code, queryHelper: _QueryHelper, allRecords: true);
        }
        private object SearchSucursalClick(WaitCursorHelper wait)
        {
            var entity = this.SelectEntity<Sucursal>(wait);
            if (entity != null)
                return Facade.GetObjectByID<Sucursal>(entity.ID, _QueryHelper, true);
            else
                return null;
        }

        private void SucursalOrigen_EntityChanged(object sender, EntityChangeEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    // Null clears nothing: the previous branch is kept, and only a non-branch
                    // object is treated as a programming error.
                    if (e.NewValue is Sucursal)
                        Sucursal = (Sucursal)e.NewValue;
                    else if (e.NewValue != null)
                        throw new ErrorDeProgramacionException($"EL selected debería ser una {nameof(Sucursal)}");

                    UpdateUser();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion
        /// <summary>
        /// Closes the focused grid record with an exit time and comment from a popup; cancelling
        /// the popup leaves everything as it was.
        /// </summary>
        private void CompleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    MessageInputPopup popup = new MessageInputPopup(Labels.EntradaSalida_Popup_Title);
                    popup.AddDateField(Labels.EntradaSalida_Popup_FieldHoraSalida, _Label: null, _Mandatory: true, "dd/MM/yy HH:mm");
                    popup.AddTextField(Labels.EntradaSalida_Popup_FieldComentarios, _Label: null, _Mandatory: false);

                    if (popup.ShowWindowDialog(wait) == true)
                    {
                        HoraSalida = popup.GetFieldValue(Labels.EntradaSalida_Popup_FieldHoraSalida) as DateTime?;
                        ComentariosRegistro = StringUtils.ToStringOrEmpty(popup.GetFieldValue(Labels.EntradaSalida_Popup_FieldComentarios));
                    }
                    else
                    {
                        return;
                    }

                    // The popup has already overwritten HoraSalida and ComentariosRegistro before
                    // the focused row is read.
                    E.EntradaSalida registro = (E.EntradaSalida)GridData.GetFocusedRow();

                    // The exit time is mandatory in the popup, so .Value is read directly and
                    // compared to the stored entry time of the focused record.
                    if (HoraSalida.Value < registro.Entrada)
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Labels.EntradaSalida_FechaSalidaAnteriorEntrada, wait);
                        return;
                    }

                    // Uses the same 24-hour limit as DoSave, measured from the stored entry of the
                    // focused record.
                    if ((HoraSalida.Value - registro.Entrada) > TimeSpan.FromHours(24) && !EsFaltaFranco)
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Labels.EntradaSalida_FechaEntradaSalidaDifDia, wait);
                        return;
                    }

                    Facade.SaveSalida(IDsHelper.GetEntityID(registro), (DateTime)HoraSalida, ComentariosRegistro);
                    UpdateUser();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    // The focused row is read before confirmation and deleted by its ID only if
                    // the user confirms.
                    E.EntradaSalida registro = (E.EntradaSalida)GridData.GetFocusedRow();
                    if (MessageHandler.ShowConfirmationMessage(ContainerWindow, Labels.EntradaSalida_ConfirmEliminarRegistro, wait))
                    {
                        Facade.EliminarEntradaSalida(IDsHelper.GetEntityID(registro));
                        UpdateUser();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
    #region InitializeControls

    public partial class EntradaSalida : CasoUso
    {
        /// <summary>
        /// Resets every input to entry mode: position selector and absence toggle visible, flags
        /// cleared, times and positions emptied, full date-time masks restored.
        /// </summary>
        private void InitializeControls()
        {
            GroupCmbTipoEmpleado.Visibility = BtnMarcarFalta.Visibility =ItemCmbTipoEmpleado.Visibility = Visibility.Visible;

            // Sets EsEntrada to true and, through the negation, EsFaltaFranco to false in one
            // statement.
            EsFaltaFranco = !(EsEntrada = true);
            BtnMarcarFalta.IsChecked = false;
            LblPuestoFijo.Text = string.Empty;
            ItemPuestoFijo.Label = Labels.EntradaSalida_PuestoFijo;
            CmbTipoEmpleado.Clear();
            Comentarios.Text = string.Empty;
            HoraEntrada = null;
            HoraSalida = null;
            DtHoraEntrada.Mask = DtHoraSalida.Mask= "dd/MM/yy HH:mm";
            PuestoExcepcional= null;
            PuestoFijo= null;
            // Property bindings are not refreshed automatically, so the cleared times are
            // announced explicitly.
            RaisePropertyChanged(x => x.HoraEntrada);
            RaisePropertyChanged(x => x.HoraSalida);
        }
        /// <summary>
        /// Chooses the default position: the exceptional one first, then the fixed one, then the
        /// employee's own type. The new TipoEmpleado is always replaced.
        /// </summary>
        private void CargarTipoEmpleado()
        {
            TipoEmpleado te = new TipoEmpleado();
            if (PuestoExcepcional != null)
                te = PuestoExcepcional.TipoEmpleado;
            else if (PuestoFijo != null)
                te = PuestoFijo.TipoEmpleado;
            else te = Usuario.Empleado.TipoEmpleado;

            SelectedTipoEmpleado = te;
            RaisePropertyChanged(x => x.SelectedTipoEmpleado);
            BtnAgregarExcepcion.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Central refresh called after every change of user, branch or record. It resets the
        /// controls, then works out the position and the grid only when both a user and a branch
        /// are set.
        /// </summary>
        private void UpdateUser()
        {
            InitializeControls();

            //registro no cerrado
            if (Usuario != null)
            {
                if (Sucursal != null) {
                    // The tuple holds the exceptional assignment first and the fixed one second;
                    // the exception is shown with its validity range.
                    Tuple<SucursalEmpleadosVar,SucursalEmpleadosFijos> p = Facade.GetPuestoEmpleadoPorDefectoOExcepcionEnSucursal(Usuario.Empleado.GetEntityID(),Sucursal);
                    if (p.Item1 != null)
                    {
                        PuestoExcepcional = p.Item1;
                        LblPuestoFijo.Text = StringUtils.FormatString("{0} ({1:dd/MM/yy HH:mm} - {2:dd/MM/yy HH:mm})", PuestoExcepcional.TipoEmpleado.Nombre, PuestoExcepcional.VigenciaDesde, PuestoExcepcional.VigenciaHasta);
                        ItemPuestoFijo.Label = Labels.EntradaSalida_PuestoExcepcional;
                    }
                    else if (p.Item2 != null)
                    {
                        PuestoFijo = p.Item2;
                        LblPuestoFijo.Text = PuestoFijo.TipoEmpleado.Nombre;
                        ItemPuestoFijo.Label = Labels.EntradaSalida_PuestoFijo;
                    }
                    CargarTipoEmpleado();

                    // Loads up to 10 records of this user at this branch; the first one returned
                    // is taken as the current record.
                    ListRegistros = Facade.GetUltimosRegistrosEntradaSalida(Usuario.GetEntityID(), Sucursal.GetEntityID(), 10, null);
                    GridData.ItemsSource = ListRegistros;
                    Actual = ListRegistros.FirstOrDefault();

                    if(Actual != null)
                    {
                        // An open record that is not an absence puts the form in exit mode: its
                        // position is fixed and the position, exception and absence controls are
                        // hidden.
                        if (!Actual.Cerrada && !Actual.EsRegistroFalta)
                        {
                            EsEntrada = false;
                            SelectedTipoEmpleado = Actual.TipoEmpleado;
                            if (!Actual.EsRegistroFalta)
                            {
                                ItemPuestoFijo.Label = Labels.EntradaSalida_Puesto;
                                LblPuestoFijo.Text = Actual.TipoEmpleado.Nombre;
                            }
                            ItemCmbTipoEmpleado.Visibility = BtnAgregarExcepcion.Visibility = BtnMarcarFalta.Visibility = Visibility.Collapsed;
                        }                      
                    }
                    // Runs after Actual is chosen, so the placeholder rows it adds never become
                    // the current record.
                    MostrarRegistrosFaltantes();
                }
            }
            RaisePropertyChanged(x => x.Usuario);
        }
    #endregion

        #region Gestion de la grilla
        
        /// <summary>
        /// Holds the records shown in the grid; MostrarRegistrosFaltantes appends placeholder rows
        /// to it, so it can hold more than the 10 loaded.
        /// </summary>
        private List<E.EntradaSalida> ListRegistros { get; set; }

        /// <summary>
        /// Adds one placeholder row for each day with no record between two records, so gaps show
        /// in the grid. Gaps longer than 30 days are left unfilled.
        /// </summary>
        private void MostrarRegistrosFaltantes()
        {
            if (ListRegistros == null) return;
            try
            {
                GridData.BeginDataUpdate();
                List<IPoint.Entities.EntradaSalida> listaOrdenada = ListRegistros;
                // Sorting makes a copy, so rows appended to ListRegistros during the loop are not
                // visited again.
                listaOrdenada = ListRegistros.OrderBy(x => x.Entrada).ToList();
                IPoint.Entities.EntradaSalida ultimaEntrada = listaOrdenada.FirstOrDefault();
                for (int i = 1; i < listaOrdenada.Count; i++)
                {
                    IPoint.Entities.EntradaSalida item = listaOrdenada[i];
                    // Whole-day difference between the dates of consecutive entries, ignoring
                    // times.
                    int diferenciaDias = (item.Entrada.Date - ultimaEntrada.Entrada.Date).Days;

                    if (diferenciaDias <= 30)
                    {
                        // Fills gaps from the far end back. For example, entries on the 1st and
                        // the 4th give 3, so rows for the 3rd and the 2nd are added.
                        while (diferenciaDias > 1)
                        {
                            diferenciaDias--;
                            // Placeholders share the earlier entry's time of day and user and have
                            // equal entry and exit; nothing is saved.
                            ListRegistros.Add(new IPoint.Entities.EntradaSalida()
                            {
                                Entrada = ultimaEntrada.Entrada.AddDays(diferenciaDias),
                                Salida = ultimaEntrada.Entrada.AddDays(diferenciaDias),
                                Usuario = ultimaEntrada.Usuario,
                            });
                        }
                    }
                    ultimaEntrada = item;
                }
                RaisePropertyChanged(x => x.ListRegistros);
                GridData.RefreshData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            finally { GridData.EndDataUpdate(); }
        }

        #endregion Gestion de la grilla
    }
}
