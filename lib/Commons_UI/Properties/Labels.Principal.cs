/*
 * Main-window texts: the login connection-error message and its retry, configure-connection and
 * close buttons, plus captions for updating invoice costs, the start page of the VAT subledger,
 * and the output folder, with its tip, used when generating entries from a cash count.
 */
namespace IPoint.Commons.UI.Properties
{
    public static partial class Labels
    {
        public static string Login_ErrorConnection => Get(nameof(Login_ErrorConnection));
        public static string Login_BtnReintentar => Get(nameof(Login_BtnReintentar));
        public static string Login_BtnConfigurarConn => Get(nameof(Login_BtnConfigurarConn));
        public static string Login_BtnCerrar => Get(nameof(Login_BtnCerrar));
        public static string ActualizarCostoFacturas => Get(nameof(ActualizarCostoFacturas));
        public static string SubdiarioIVA_StartPage => Get(nameof(SubdiarioIVA_StartPage));
        public static string ArqueoSelection_GenAsientos_DirectorioSalida => Get(nameof(ArqueoSelection_GenAsientos_DirectorioSalida));
        public static string ArqueoSelection_GenAsientos_DirectorioSalida_Tip => Get(nameof(ArqueoSelection_GenAsientos_DirectorioSalida_Tip));
    }
}
