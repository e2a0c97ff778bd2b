/*
 * Runs the login window. The constructor calls TryConnection, which checks the stored connection
 * string. If one is set, a background thread fetches the GrupoComercial and then hands control
 * back to EnableLogin on the UI thread, which runs the startup checks, fills the Empresa combo and
 * enables the login button. If the connection is missing or fails, a dialog lets the user retry,
 * edit the connection, or quit. btnLogin_Click checks the password in up to three forms, closes
 * any earlier session, logs in with the form that matched, stores the chosen Empresa/Sucursal IDs
 * and opens Principal2. ClickOnLoginEnabled carries an Enter press made before login was enabled
 * over to EnableLogin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.Utils;
using IPoint.Common.BL;
using IPoint.Entities;
using IPoint.Commons.Properties;
using System.Timers;
using IPoint.Server.BL;
using IPoint.Commons.Exceptions;
using System.Diagnostics;
using BeldeVik.Misc;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using PropertiesUI = IPoint.Commons.UI.Properties;

namespace BeldeVik
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Window
    {
        public Sucursal SelectedSucursal { get; set; }

        /// <summary>
        /// Set by loginInput_KeyUp when Enter is pressed while btnLogin is still disabled.
        /// EnableLogin reads it and calls btnLogin_Click as soon as the connection has loaded.
        /// </summary>
        private bool ClickOnLoginEnabled = false;
        
        
        public Login()
        {
            ApplicationHelper.SetCurrentApplication(ApplicationID.BELDEVIK);

            InitializeComponent();

            // Prefills the user and password fields when ApplicationHelper reports a development
            // PC.
            if (ApplicationHelper.EsPCDesarrollo())
            {
                txtUsr.Text = "Admin";
                txtPass.Password = "Test";
            }

            txtUsr.Focus();
            chkGrupoComercial.IsChecked = false;
            // Disabling the container also disables btnLogin, because WPF IsEnabled is inherited.
            // It stays disabled until EnableLogin runs after a successful connection check.
            BtnLoginContainer.IsEnabled = false;
            // Runs inside the constructor, so the connection dialog or the shutdown can happen
            // before the window is first shown.
            TryConnection();
        }


        /// <summary>
        /// Records which password form CheckUser accepted, so that SessionManager.Login is sent the
        /// same form.
        /// </summary>
        private enum PasswordType
        {
            EncryptMD5_Normal = 0,
            CLEAR,
            EncryptMD5_With_Special_Char
        }




        private void Login_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                {
                    // Collects the other running instances of this executable that are in the same
                    // Windows session.
                    Process proc = Process.GetCurrentProcess();
                    var processesInSessions = Process
                       .GetProcessesByName(proc.ProcessName)
                       .Where(x => x.Id != proc.Id && x.SessionId == proc.SessionId)
                       .ToList();
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Switches this window's composition target to software rendering.
        /// PresentationSource.FromVisual returns null until the window has an HWND, so calling this
        /// before the window is sourced fails on the cast or the dereference.
        /// </summary>
        private void DisableHardwareAcceleratorRendering()
        {
            // Get this window's handle
            HwndSource hwndSource = (HwndSource)PresentationSource.FromVisual(this);
            // Get the hwnd target corresponding to this window
            HwndTarget hwndTarget = hwndSource.CompositionTarget;
            // Set it to RenderMode's "SoftwareOnly", using the property
            hwndTarget.RenderMode = RenderMode.SoftwareOnly;
        }

        /// <summary>
        /// Also handles Unchecked. The combo is editable only when logging into a single Empresa
        /// rather than the grupo comercial.
        /// </summary>
        private void chkGrupoComercial_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                cmbEmpresas.IsEnabled = !chkGrupoComercial.IsChecked.Value;
                // Reruns cmbEmpresas_Validate so that its "empty Empresa" error appears or clears
                // as the checkbox state changes.
                UIHelper.ForceValidation(cmbEmpresas);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }



        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            PasswordType passType = PasswordType.EncryptMD5_Normal;
            Empresa empresa = null;
            Sucursal sucursal = null;

            try
            {

                // In grupo comercial mode, empresa and sucursal stay null and are passed to Login
                // as null.
                if (!chkGrupoComercial.IsChecked.Value)
                {
                    // A direct cast: a null selection stays null, but an item of another type
                    // would throw. The Sucursal uses "as" and yields null instead.
                    empresa = (Empresa)cmbEmpresas.SelectedItem;
                    sucursal = lookUpSucursales.SelectedItem as Sucursal;
                }

                string clavenuevaMd5 = null;
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                {
                    //check if user is ok

                    try
                    {
                        // First attempt uses the MD5 of the upper-cased password. A
                        // BusinessRulesViolatedException is treated as "not this form" and moves
                        // on to the next form; any other exception type is rethrown.
                        SessionManager.GetInstance().CheckUser(txtUsr.Text, StringUtils.EncryptMD5(txtPass.Password.ToUpper()));
                    }
                    catch (BusinessException brex)
                    {
                        if (brex.ExceptionType == ExceptionType.BusinessRulesViolatedException)
                        {
                            try
                            {
                                // Second attempt sends the upper-cased password as plain text. For
                                // example, if the stored value matches this form, passType becomes
                                // CLEAR and clavenuevaMd5 holds the upper-cased text.
                                SessionManager.GetInstance().CheckUser(txtUsr.Text, txtPass.Password.ToUpper());
                                passType = PasswordType.CLEAR;
                                clavenuevaMd5 = txtPass.Password.ToUpper();
                            }
                            catch (BusinessException brex2)
                            {
                                if (brex2.ExceptionType == ExceptionType.BusinessRulesViolatedException)
                                {
                                    // Third attempt calls EncryptMD5 with false as its second
                                    // argument. If this also fails, the exception reaches the
                                    // outer catch and its message is shown in txtMsg.
                                    SessionManager.GetInstance().CheckUser(txtUsr.Text, StringUtils.EncryptMD5(txtPass.Password.ToUpper(), false));
                                    passType = PasswordType.EncryptMD5_With_Special_Char;
                                    clavenuevaMd5 = txtPass.Password.ToUpper();
                                }
                                else throw;
                            }
                        }
                        else throw;
                    }

                    // When a session already exists, every other window is closed before the new
                    // login. If any window refuses to close, an error is shown and this login
                    // window closes too.
                    if (SessionManager.IsCreated)
                        if (!Logout())
                        {
                            MessageHandler.ShowErrorMessage(this, Properties.Labels.Login_Error, wait);
                            Close();
                            return;
                        }

                    // Sends the password in the same form that CheckUser accepted, so the two
                    // calls agree.
                    switch(passType)
                    {
                        case PasswordType.EncryptMD5_Normal:
                            SessionManager.GetInstance().Login(txtUsr.Text, StringUtils.EncryptMD5(txtPass.Password.ToUpper()), empresa, sucursal);
                            break;
                        case PasswordType.EncryptMD5_With_Special_Char:
                            SessionManager.GetInstance().Login(txtUsr.Text, StringUtils.EncryptMD5(txtPass.Password.ToUpper(),false), empresa, sucursal);
                            break;
                        case PasswordType.CLEAR:
                            SessionManager.GetInstance().Login(txtUsr.Text, txtPass.Password.ToUpper(), empresa, sucursal);
                            break;
                    }

                    // clavenuevaMd5 is set only when the CLEAR or the special-character form
                    // matched. The default MD5 path skips this call; otherwise the upper-cased
                    // password is passed as both arguments.
                    if (!StringUtils.IsNullOrEmpty(clavenuevaMd5))
                    {
                        SessionManager.GetInstance().Facade.CambiarClaveUsr(clavenuevaMd5, clavenuevaMd5);
                    }

                    // Grupo comercial logins leave the stored EmpresaID and SucursalID unchanged.
                    if (!chkGrupoComercial.IsChecked.Value)
                        SaveLastEmpresaAndSucursal(empresa, sucursal);

                    Principal2 principal = new Principal2(!ApplicationHelper.EsPCDesarrollo());
                    
                    // MainWindow is moved to the new window before this one closes. Under
                    // ShutdownMode.OnMainWindowClose, closing the login window while it was still
                    // MainWindow would end the application.
                    Application.Current.MainWindow = principal;
                    ApplicationHelper.CheckResolution(this, wait);
                    principal.Show();
                    Close();

                }
            }
            catch (BusinessException brex)
            {
                // Rule violations, such as credentials rejected in all three forms, are shown
                // inline. Other business exceptions go to the general handler.
                if (brex.ExceptionType == ExceptionType.BusinessRulesViolatedException)
                {
                    this.txtMsg.Text = brex.Message;
                }
                else
                    ExceptionHandler.HandleException(brex, this);
                
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void loginInput_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Any key other than Return or Tab clears the previous error message.
                if (e.Key != System.Windows.Input.Key.Return && e.Key != System.Windows.Input.Key.Tab)
                    this.txtMsg.Text = "";

                if (e.Key == System.Windows.Input.Key.Return)
                {

                    // Enter in the user box while the password is still blank moves focus to the
                    // password instead of submitting.
                    if (sender == txtUsr && StringUtils.IsNullOrWhiteSpace(txtPass.Password))
                        txtPass.Focus();
                    else
                        if (btnLogin.IsEnabled)
                            btnLogin_Click(btnLogin, null);
                        else
                            ClickOnLoginEnabled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void chkGrupoComercial_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                chkGrupoComercial_Checked(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// Clearing the Sucursal selection and rebinding the lookup to the new Empresa's Sucursales
        /// keeps a branch from another Empresa from staying selected.
        /// </summary>
        private void cmbEmpresas_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                Empresa empresa = (Empresa)cmbEmpresas.SelectedItem;
                lookUpSucursales.SelectedItem = null;
                if (empresa != null)
                    lookUpSucursales.ItemsSource = empresa.Sucursales;
                else
                    lookUpSucursales.ItemsSource = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void cmbEmpresas_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            try
            {
                // Only an error when no Empresa is chosen and the grupo comercial checkbox is
                // unchecked.
                if (e.Value == null && !chkGrupoComercial.IsChecked.Value)
                    e.SetError(StringUtils.FormatString(Messages.Validation_Empty, EntitiesFields.Entity_Empresa), DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }



        /// <summary>
        /// Restores the last Empresa the user logged into. An empty or "0" EmpresaID means nothing
        /// was saved, and the first Empresa is selected.
        /// </summary>
        private void loadEmpresas()
        {
            List<Empresa> empresas = CommonFacade.GetAllEmpresas();
                cmbEmpresas.ItemsSource = empresas;

            // With no Empresas, the combo is bound to an empty list and nothing is selected.
            if (empresas.Count > 0)
            { 
                string lastEmpresa = PropertiesManager.GetApplicationProperty("EmpresaID");

                long lastEmpresaId = 0;
                // long.Parse throws on a non-numeric stored value. EnableLogin's catch then
                // handles it before the login button is enabled.
                if (!String.IsNullOrWhiteSpace(lastEmpresa))
                    lastEmpresaId = long.Parse(lastEmpresa);

                // If the saved ID is no longer in the list, FirstOrDefault gives null and the
                // later branch falls back. For example, saved "7" with Empresas 3 and 5 loaded
                // selects Empresa 3.
                if (lastEmpresaId != 0)
                    cmbEmpresas.SelectedItem = empresas.Where(x => x.IDEmpresa == lastEmpresaId).FirstOrDefault();
                else
                    cmbEmpresas.SelectedItem = empresas[0];

                if (cmbEmpresas.SelectedItem != null)
                {
                    lookUpSucursales.ItemsSource = (cmbEmpresas.SelectedItem as Empresa).Sucursales.ToList();
                }
                else
                {
                    cmbEmpresas.SelectedItem = empresas[0];
                }

                lookUpSucursales.IsEnabled = false;
            }
        }

        /// <summary>
        /// Closes every window except this one and returns false as soon as a Close throws or a
        /// window stays visible, for example when its Closing handler cancels. Principal2 is held
        /// back and closed last, after the other windows.
        /// </summary>
        private bool Logout()
        {
            Window principal = null;
            foreach (Window window in Application.Current.Windows)
            {
                if (window == this)
                    continue;

                if (window.GetType() == typeof(Principal2))
                {
                    principal = window;
                    continue;
                }

                try
                {
                    window.Close();
                }
                catch(Exception ex)
                {
                    return false;
                }

                if (window.IsVisible)
                    return false;
            }

            if (principal != null)
            {
                principal.Close();
                if (principal.IsVisible)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// A null Empresa or Sucursal is stored as "0", which loadEmpresas reads as "nothing
        /// saved".
        /// </summary>
        private void SaveLastEmpresaAndSucursal(Empresa empresa, Sucursal sucursal)
        {
            long lastEmpresaId = 0;
            if (empresa != null)
                lastEmpresaId = empresa.IDEmpresa;

            PropertiesManager.SaveApplicationProperty("EmpresaID", lastEmpresaId.ToString());

            long lastSucursalId = 0;
            if (sucursal != null)
                lastSucursalId = sucursal.IDSucursal;

            PropertiesManager.SaveApplicationProperty("SucursalID", lastSucursalId.ToString());
        }

        /// <summary>
        /// Asks how to handle a failed or missing connection. A No result kills the application.
        /// Item1 is true only when Yes led to a non-empty connection string being saved. Item2 is
        /// true only when the result is Retry, which callers use to check again.
        /// </summary>
        private Tuple< bool, bool> ConfigureAppAndLoadData()
        {
             MessageConfirmation options = new MessageConfirmation(PropertiesUI.Labels.Login_ErrorConnection, MessageConfirmationType.YesNoCancel, this, PropertiesUI.Labels.Login_BtnReintentar, 
                PropertiesUI.Labels.Login_BtnConfigurarConn, PropertiesUI.Labels.Login_BtnCerrar);
            options.ShowWindowDialog();
            if (options.Result == MessageConfirmationResult.No)
                ExceptionHandler.KillApplication();
            else if (options.Result == MessageConfirmationResult.Yes)
            {
                ConfiguracionApp configApp = ConfigurarAplicacion(null);
                if (configApp != null)
                {
                    if (!String.IsNullOrWhiteSpace(configApp.ConnectionString))
                    {
                        PropertiesManager.SaveApplicationProperty("ConnectionString", configApp.ConnectionString);
                        // The result on this path is Yes, so Item2 is false here.
                        return new Tuple<bool,bool>(true, options.Result == MessageConfirmationResult.Retry);
                    }

                }
            }

            return new Tuple<bool, bool>(false, options.Result == MessageConfirmationResult.Retry);
        }

        /// <summary>
        /// Returns true or false when the configuration dialog ran without starting a connection
        /// check. Returns null once a background connection check has started; its result then
        /// arrives later through EnableLogin or the retry dialog.
        /// </summary>
        private bool? CheckAppPropertiesAndConnection()
        {
            string connection = PropertiesManager.GetConnectionString();
            if (String.IsNullOrWhiteSpace(connection))
            {
                Tuple<bool,bool> result = ConfigureAppAndLoadData();
                // Retry calls this method again, so each Retry shows the dialog again until
                // another option is chosen.
                if (result.Item2)
                    return CheckAppPropertiesAndConnection();
                else
                    return result.Item1;
            }
            else
            {
                try
                {
                    // GetGrupoComercial runs off the UI thread. Its outcome is posted back through
                    // the Dispatcher because EnableLogin and the dialogs touch WPF controls.
                    Thread connectionTH = new Thread(new ThreadStart(() => { 
                        try
                        {
                            GrupoComercial gc = ServerFacade.GetGrupoComercial();
                            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => EnableLogin(gc)));
                        }
                        catch (Exception ex)
                        {
                            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { 
                                // After Retry, or after a new connection string has been saved,
                                // the whole check runs again. Any other choice shuts the
                                // application down.
                                Tuple<bool, bool> result = ConfigureAppAndLoadData();
                                if (result.Item2)
                                     CheckAppPropertiesAndConnection();
                                else if( result.Item1)
                                    CheckAppPropertiesAndConnection();
                                else
                                    Application.Current.Shutdown(); 
                            })); 
                        }
                    }));
                    // As a background thread, it does not keep the process alive if the
                    // application exits while the server call is still pending.
                    connectionTH.IsBackground = true;
                    connectionTH.Priority = ThreadPriority.BelowNormal;
                    connectionTH.Start();

                    return null;
                }
                catch (Exception ex)
                {
                    // Covers failures in creating or starting the thread itself, and uses the same
                    // retry and configure rules as the empty-connection branch.
                    Tuple<bool, bool> result = ConfigureAppAndLoadData();
                    if (result.Item2)
                        return CheckAppPropertiesAndConnection();
                    else
                        return result.Item1;
                }
            }
        }

        /// <summary>
        /// Opens ConfiguracionApp prefilled with the current connection string. Returns the dialog
        /// only when it was confirmed with a non-empty string, which has then been saved; otherwise
        /// returns null. Being static and internal, it can be called without a Login instance.
        /// </summary>
        internal static ConfiguracionApp ConfigurarAplicacion(WaitCursorHelper wait)
        {
            ConfiguracionApp configApp = new ConfiguracionApp(PropertiesManager.GetConnectionString());
            if (configApp.ShowWindowDialog(wait) == true)
            {
                if (!String.IsNullOrWhiteSpace(configApp.ConnectionString))
                {
                    PropertiesManager.SaveApplicationProperty("ConnectionString", configApp.ConnectionString);
                    return configApp;
                }
            }

            return null;
        }

        private void TryConnection()
        {
            bool? result = CheckAppPropertiesAndConnection();
            // False means no usable connection was configured. ShutdownMode is set to
            // OnExplicitShutdown before Shutdown is called.
            if (result == false)
            {
                MessageHandler.ShowErrorMessage(this, Properties.Labels.Login_BadAppConfiguration);
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                Application.Current.Shutdown();
            }
            else if (result == true)
                CheckAppPropertiesAndConnection();               
        }

        /// <summary>
        /// Runs on the UI thread once the GrupoComercial has been read. Three gates each close the
        /// window: maintenance mode, an invalid licence (which closes without a message), and a
        /// database for which EsSucursalDB returns true.
        /// </summary>
        private void EnableLogin(GrupoComercial gc)
        {
            try
            {
                if (!ServerFacade.CanStartUpApp())
                {
                    MessageHandler.ShowInformationMessage(this, "La aplicación está momentáneamente fuera de servicio debido a tareas de mantenimiento.");
                    Close();
                    return;
                }
                //If not OK... Close()
                if (!CommonFacade.IsLicenceValid("BeldeVik"))
                {
                    Close();
                    return;
                }
                if (CommonFacade.EsSucursalDB())
                {
                    MessageHandler.ShowInformationMessage(this, "No se puede iniciar beldeVik en una Base de Datos de iPoint Sales.");
                    Close();
                    return;
                }
           

                // The Empresa combo is filled only after all gates pass. The checkbox caption then
                // includes the group name.
                loadEmpresas();
                chkGrupoComercial.Content = String.Format(Properties.Labels.LoginToGrupoComercial, gc.Nombre);

                LblLoading.Visibility = Visibility.Hidden;
                BtnLoginContainer.IsEnabled = true;

                // Replays an Enter that was pressed while the connection was still loading.
                if (ClickOnLoginEnabled)
                    btnLogin_Click(btnLogin, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private bool CheckLicence()
        {
            return false;
        }
    }
}
