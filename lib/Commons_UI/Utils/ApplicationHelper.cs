using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using IPoint.Commons.UI;
using IPoint.Entities;

namespace IPoint.Commons.Utils
{
    /// <summary>Process-wide facts of the running application: which one it is and who is logged in.</summary>
    public static class ApplicationHelper
    {
        public const int MinResolutionWidth = 1024, MinResolutionHeight = 768;

        public static ApplicationID CurrentApplication { get; private set; }
        public static Usuario LoggedUser { get; private set; }
        public static Empresa LoggedEmpresa { get; private set; }
        public static Sucursal LoggedSucursal { get; private set; }
        public static long? LoggedPOS { get; private set; }

        public static void SetCurrentApplication(ApplicationID id) => CurrentApplication = id;
        public static void SetLoggedUser(Usuario usuario) => LoggedUser = usuario;
        public static void SetLoggedEmpresa(Empresa empresa) => LoggedEmpresa = empresa;
        public static void SetLoggedSucursal(Sucursal sucursal) => LoggedSucursal = sucursal;
        public static void SetLoggedPOS(long? idPOS) => LoggedPOS = idPOS;

        // A developer's machine is one running the program under the debugger.
        public static bool EsPCDesarrollo() => Debugger.IsAttached;

        public static bool EsPCDesarrolloOTesting() => EsPCDesarrollo();

        /// <summary>Warns when the screen is smaller than the windows are laid out for.</summary>
        public static void CheckResolution(Window owner, WaitCursorHelper wait)
        {
            if (SystemParameters.PrimaryScreenWidth < MinResolutionWidth || SystemParameters.PrimaryScreenHeight < MinResolutionHeight)
                MessageHandler.ShowWarningMessage(owner, string.Format(UI.Properties.Labels.ApplicationHelper_LowResolution, MinResolutionWidth, MinResolutionHeight), wait);
        }

        /// <summary>Folder where documents waiting to be mailed are written.</summary>
        public static string GetMailsToSendFolder()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BeldeVik", "MailsToSend");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
