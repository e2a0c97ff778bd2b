/*
 * Edits the database connection settings in a dialog, starting from an existing Entity Framework
 * connection string, and builds a new one from whatever the user enters. The constructor parses
 * the incoming string into the server, catalog, security and credential properties, then binds the
 * window to itself. Accept, Test and auto-configure all check the result through TryConnection,
 * which uses a short-timeout variant of the string; only a successful check on Accept closes the
 * dialog with a true result. Auto-configure fills the same properties from a lookup by company
 * alias, raises change notifications so the bound controls refresh, and saves the alias to a local
 * file.
 */
#region Using Directives

using DevExpress.Xpf.Layout.Core;
using IPoint.Common.BL;
using IPoint.Commons.Utils;
using BeldeVik.Properties;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using LocP = IPoint.Commons.Utils.StringUtils;

#endregion Using Directives

namespace BeldeVik.Misc
{
    /// <summary>
    /// Lógica de interacción para ConfiguracionApp.xaml
    /// </summary>
    public partial class ConfiguracionApp : Window, INotifyPropertyChanged
    {
        #region Consts

        /// <summary>
        /// Entity Framework metadata resources placed before the provider section in every string
        /// built here, so both properties yield an entity connection string rather than a plain SQL
        /// one.
        /// </summary>
        private const string CONNECTION_STRING_METADATA = "res://*/EFModel.csdl|res://*/EFModel.ssdl|res://*/EFModel.msl";
        private const string CONNECTION_STRING_PROVIDER = "System.Data.SqlClient";
        /// <summary>
        /// Timeout in seconds for the saved connection string; ConnectionStringForTry uses 10
        /// instead.
        /// </summary>
        private const string CONNECTION_STRING_TIMEOUT = "60";
        private const string CONNECTION_STRING_MULTIPLE_ACTIVE_RESULTS = "True";

        #endregion Consts

        #region Public Properties.

        /// <summary>
        /// These auto-properties raise no change notification when set, so code that changes them
        /// after binding must call RaisePropertyChanged itself, as AutoConfiguere does.
        /// </summary>
        public string DataSource { get; set; }
        public string InitialCatalog { get; set; }
        public bool IntegratedSecurity { get; set; }
        public string SecurityUserName { get; set; }
        public string SecurityPassword { get; set; }

        /// <summary>
        /// When IntegratedSecurity is true the user id and password are left out entirely;
        /// otherwise both go into the string as they are, even if null or empty.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                if (IntegratedSecurity)
                {
                    return string.Format
                    (
                        "metadata={0};provider={1};provider connection string=\"Data Source={2};Initial Catalog={3};Integrated Security=True;Connection Timeout={4};MultipleActiveResultSets={5}\"",
                        CONNECTION_STRING_METADATA,
                        CONNECTION_STRING_PROVIDER,
                        DataSource,
                        InitialCatalog,
                        CONNECTION_STRING_TIMEOUT,
                        CONNECTION_STRING_MULTIPLE_ACTIVE_RESULTS
                    );
                }
                else
                {
                    return string.Format
                    (
                        "metadata={0};provider={1};provider connection string=\"Data Source={2};Initial Catalog={3};Integrated Security=False;User id={4};Password={5};Connection Timeout={6};MultipleActiveResultSets={7}\"",
                        CONNECTION_STRING_METADATA,
                        CONNECTION_STRING_PROVIDER,
                        DataSource,
                        InitialCatalog,
                        SecurityUserName,
                        SecurityPassword,
                        CONNECTION_STRING_TIMEOUT,
                        CONNECTION_STRING_MULTIPLE_ACTIVE_RESULTS
                    );
                }
            }
        }

        /// <summary>
        /// Same layout as ConnectionString but with a 10-second connection timeout, so a test
        /// against an unreachable server fails faster than with the 60 seconds used for real work.
        /// </summary>
        public string ConnectionStringForTry
        {
            get
            {
                if (IntegratedSecurity)
                {
                    return string.Format
                    (
                        "metadata={0};provider={1};provider connection string=\"Data Source={2};Initial Catalog={3};Integrated Security=True;Connection Timeout={4};MultipleActiveResultSets={5}\"",
                        CONNECTION_STRING_METADATA,
                        CONNECTION_STRING_PROVIDER,
                        DataSource,
                        InitialCatalog,
                        "10",
                        CONNECTION_STRING_MULTIPLE_ACTIVE_RESULTS
                    );
                }
                else
                {
                    return string.Format
                    (
                        "metadata={0};provider={1};provider connection string=\"Data Source={2};Initial Catalog={3};Integrated Security=False;User id={4};Password={5};Connection Timeout={6};MultipleActiveResultSets={7}\"",
                        CONNECTION_STRING_METADATA,
                        CONNECTION_STRING_PROVIDER,
                        DataSource,
                        InitialCatalog,
                        SecurityUserName,
                        SecurityPassword,
                        "10",
                        CONNECTION_STRING_MULTIPLE_ACTIVE_RESULTS
                    );
                }
            }
        }

        #endregion Public Properties.

        #region Constructors

        /// <summary>
        /// Expects the provider portion of the string to use exactly the keys "Data Source",
        /// "Initial Catalog", "User id", "Password" and "Integrated Security", the same spellings
        /// the getters write.
        /// </summary>
        public ConfiguracionApp(string connectionStr)
        {
            DataSource = LocP.GetItemFromConnectionString(connectionStr, "Data Source");
            InitialCatalog = LocP.GetItemFromConnectionString(connectionStr, "Initial Catalog");
            SecurityUserName = LocP.GetItemFromConnectionString(connectionStr, "User id");
            SecurityPassword = LocP.GetItemFromConnectionString(connectionStr, "Password");
            var valor2 = LocP.GetItemFromConnectionString(connectionStr, "Integrated Security");

            // Integrated security is the default: if the value is missing or not "True"/"False",
            // TryParse fails and the true set here stays, even though TryParse has set val to
            // false.
            IntegratedSecurity = true;
            bool val = true;
            if (Boolean.TryParse(valor2, out val))
                IntegratedSecurity = val;

            // An empty or blank input overrides whatever was parsed above with localhost, the
            // IPoint catalog and integrated security.
            if (string.IsNullOrWhiteSpace(connectionStr))
            {
                DataSource = "localhost";
                InitialCatalog = "IPoint";
                IntegratedSecurity = true;
            }

            // The properties are filled before InitializeComponent so the named controls exist
            // only after this point and the following lines can use them.
            InitializeComponent();

            // A PasswordBox password cannot be data-bound, so it is copied in here and copied back
            // in TxtSecurityPassword_PasswordChanged.
            TxtSecurityPassword.Password = SecurityPassword;

            // Called directly with null arguments to set the initial visibility of the credential
            // fields to match IntegratedSecurity; the handler ignores its arguments.
            ChkIntegratedSecurity_Checked(null, null);

            // Set after the properties are assigned, so the bindings read the parsed values on
            // first evaluation.
            DataContext = this;

            TxtDataSource.Focus();
        }

        #endregion Constructors

        #region Event Handlers

        #region Click Event Handlers

        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = new WaitCursorHelper(this))
                {
                    // A failed check leaves the dialog open; TryConnection has already shown the
                    // error, so nothing more is needed here.
                    if (TryConnection(false, wait))
                        DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogResult = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnTestConnection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = new WaitCursorHelper(this))
                {
                    // The wait helper is passed through so message boxes can be shown while it is
                    // active.
                    TryConnection(true, wait); //true to show the message when success too
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ChkIntegratedSecurity_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // For example, with IntegratedSecurity true the user and password labels and
                // inputs are collapsed; with false they are shown.
                var val = IntegratedSecurity ? Visibility.Collapsed : Visibility.Visible;

                //if integrated security is checked we need to hide the user and password input.
                TxtSecurityUserName.Visibility = val;
                LblSecurityUserName.Visibility = val;
                TxtSecurityPassword.Visibility = val;
                LblSecurityPassword.Visibility = val;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TxtSecurityPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                SecurityPassword = TxtSecurityPassword.Password;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnAutoConfigure_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var button = sender as Button;
            try
            {
                // Disabled for the duration of the lookup so a second click cannot start another
                // one; the finally block re-enables it even if AutoConfiguere throws.
                button.IsEnabled = false;
                AutoConfiguere();
            }
            finally
            {
                button.IsEnabled = true;
            }
        }

        #endregion Click Event Handlers

        #endregion Event Handlers

        #region Methods

        // returns true if successful connection
        private bool TryConnection(bool showSuccessMessage, WaitCursorHelper wait)
        {
            string resultMessage;
            // The test always uses the 10-second variant; on failure the provider's message is
            // appended to the error label and shown, whatever showSuccessMessage says.
            if (CommonFacade.TryConnectionString(ConnectionStringForTry, out resultMessage))
            {
                if (showSuccessMessage)
                    MessageHandler.ShowInformationMessage(this, Labels.ConfiguracionApp_ConnectionOK, wait);
                return true;
            }
            else
            {
                MessageHandler.ShowInformationMessage(this, Labels.ConfiguracionApp_ConnectionError + Environment.NewLine + resultMessage, wait);
                return false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string property)
        {
            // Checking for null avoids invoking the event when no binding has subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// The alias is remembered between runs in a text file so the prompt can be pre-filled next
        /// time.
        /// </summary>
        private void AutoConfiguere()
        {
            var pathPersistent = @"C:\iPoint_Files\CompanyID_Config.txt";

            string CompanyID = null;

            if (System.IO.File.Exists(pathPersistent))
            {
                // The stored alias is lowercased before use, so the comparison at the end of this
                // method sees it in lowercase.
                CompanyID = StringUtils.RemoveEscapeCharacters(System.IO.File.ReadAllText(pathPersistent).ToLowerInvariant());
            }

            using (var wait = new WaitCursorHelper(this))
            {
                var message = new IPoint.Commons.UI.Controls.MessageInputPopup("Auto Configuracion", isEditable: true, forPassword: true);

                const string labelText = "Código de Empresa";
                // The company code field is required and pre-filled with the saved alias, or left
                // empty when there is no file.
                message.AddTextField(labelText, "Alias de su empresa, puede pedirlo a Brilania", isRequired: true, mask: null, unmaskedchar: null, value: CompanyID, forPassword: false);

                if(message.ShowWindowDialog(wait) == true)
                {
                    
                    // A missing field value becomes an empty string rather than null before the
                    // lookup.
                    string alias = message.GetFieldValue(labelText)?.ToString() ?? "";
                    var configINFO = CommonFacade.GetConnectionINFOFromAPI(alias);
                    // If the lookup returns null nothing is changed, no message is shown, and the
                    // saved alias is not touched.
                    if(configINFO != null)
                    {
                        DataSource = configINFO.Server;
                        InitialCatalog = configINFO.DataBase;
                        // The looked-up settings always use SQL credentials, so integrated
                        // security is switched off along with them.
                        IntegratedSecurity = false;
                        SecurityUserName = configINFO.UserName;
                        SecurityPassword = configINFO.Password;

                        RaisePropertyChanged(nameof(DataSource)); 
                        RaisePropertyChanged(nameof(InitialCatalog));
                        RaisePropertyChanged(nameof(IntegratedSecurity));
                        RaisePropertyChanged(nameof(SecurityUserName));
                        RaisePropertyChanged(nameof(SecurityPassword));

                        // The PasswordBox is not bound, so the new password is copied into it by
                        // hand as in the constructor.
                        TxtSecurityPassword.Password = SecurityPassword;

                        // The result is ignored: the new values stay in the form even if the
                        // connection fails, and only the error message tells the user.
                        TryConnection(false, wait);

                        //winodws persistent
                        try
                        {

                            // The saved value is lowercase while alias is kept as typed, so an
                            // alias entered with capitals differs and the file is rewritten. If no
                            // file existed, CompanyID is null and only the creation below runs.
                            if (CompanyID != null && CompanyID != alias)
                                System.IO.File.Delete(pathPersistent);

                            // When the saved alias equals the typed one, the file still exists and
                            // is left as it is.
                            if (!System.IO.File.Exists(pathPersistent))
                            {
                                // File errors in this block are swallowed by the empty catch, so
                                // failing to save the alias never undoes the settings applied
                                // above.
                                System.IO.StreamWriter SWriter = System.IO.File.CreateText(pathPersistent);
                                SWriter.Write(alias);
                                SWriter.Flush();
                                SWriter.Close();
                            }
                        }
                        catch { }
                       
                    }
                }

            }

             
        }
        #endregion Methods
    }
}
