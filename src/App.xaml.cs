/*
 * Sets up the WPF application before any window opens. It hooks a last-resort handler for
 * UI-dispatcher exceptions and applies the Office2007Blue theme. It then copies a pending
 * last.config over the user config and sets the thread cultures from settings. Errors while
 * restoring or reading settings are swallowed, so startup continues with defaults.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using DevExpress.Xpf.Core;
using IPoint;
using IPoint.Commons.UI;
using IPoint.Commons.Utils;
using System.Globalization;
using System.Threading;
using System.Windows.Threading;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Entities;
using IPoint.BL;

namespace BeldeVik
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            System.Console.WriteLine("**********INICIANDO I-POINT MANAGER*****************");

            Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            ThemeManager.ApplicationThemeName = "Office2007Blue";

            // Runs before any setting is read, so a restored config applies from this session on.
            try{ RestoreSettings(); }
            catch { }

            // These are the fallbacks used if reading the Culture setting throws. The UI culture
            // is the part before the hyphen: a setting of "es-CL" gives "es", and "en" is used as
            // is.
            string cultureName = "es-AR";
            string uiCultureName = "es";
            try
            {
                cultureName = BeldeVik.Properties.Settings.Default.Culture;
                uiCultureName = cultureName;
                if (cultureName.IndexOf("-") != -1)
                    uiCultureName = cultureName.Substring(0, cultureName.IndexOf("-"));
            }
            catch { }

            CultureInfo defaultCulture = Thread.CurrentThread.CurrentCulture;
            CultureInfo defaultUICulture = Thread.CurrentThread.CurrentUICulture;
            // An OS culture of es-UY or es-AR overrides the setting for formatting only. The UI
            // culture keeps what the setting produced.
            if (defaultCulture.Name.Equals("es-UY") || defaultCulture.Name.Equals("es-AR"))
                cultureName = defaultCulture.Name;

            Thread.CurrentThread.CurrentCulture = new CultureInfo(cultureName);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(uiCultureName);
            // These are freshly created CultureInfo objects, so their formats can be changed. The
            // currency symbol becomes "$" whatever the region.
            Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol = "$";
            Thread.CurrentThread.CurrentUICulture.NumberFormat.CurrencySymbol = "$";
            Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek = DayOfWeek.Monday;

            ShutdownMode = ShutdownMode.OnLastWindowClose;
        }

        /// <summary>
        /// Copies last.config from the folder above the executable's directory over the per-user
        /// roaming-and-local config, then deletes it so it applies once. Creating the folder,
        /// copying and deleting each swallow their own errors, so one failed step does not stop the
        /// next.
        /// </summary>
        private void RestoreSettings()
        {
            string currentConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
            string restoreConfig = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\..\last.config";

            if (!File.Exists(restoreConfig))
                return;

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(currentConfig));
            }
            catch (Exception)
            {
            }

            try
            {
                File.Copy(restoreConfig, currentConfig, true);
            }
            catch (Exception)
            {
            }

            try
            {
                File.Delete(restoreConfig);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Logs the stack trace, then hands the exception to ExceptionHandler. If that handling
        /// throws, the second exception is logged instead. Because the event is then marked
        /// handled, the application keeps running after a UI-thread exception.
        /// </summary>
        void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                LogHelper.LogMessage("*!*!*!*!*!*!*!*!*!*! No se hizo el catch de la exception en: " + e.Exception.StackTrace);
                ExceptionHandler.HandleException(e.Exception, null);
            }
            catch (Exception exx)
            {
                    LogHelper.LogUnhandledException(exx, null);
            }

            // Prevent default unhandled exception processing
            e.Handled = true;
        }

    }
}
