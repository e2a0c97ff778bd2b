/*
 * Holds one SMTP sending account and checks that it is usable. ValidateConfig rejects a blank or
 * @-less address, a blank server or an out-of-range port with warning-level BusinessExceptions.
 * CreateIPointNotificationsConfig fills an account from application properties and does not
 * validate it. Callers validate it themselves, because a missing or unparsable port becomes 0 and
 * is caught only there.
 */
using System;
using IPoint.Commons.Exceptions;

namespace IPoint.Common.Utils
{
    /// <summary>The SMTP account the program sends its mails from.</summary>
    public partial class MailConfig
    {
        public string Address { get; set; }
        public string FromDisplayName { get; set; }
        public string Password { get; set; }
        public string SMTPServer { get; set; }
        public int SMTPPort { get; set; }
        public bool SSL { get; set; }

        /// <summary>Throws when the account can't be used to send.</summary>
        public void ValidateConfig()
        {
            // The address test only looks for an @, so "a@" passes while "ventas" fails.
            if (string.IsNullOrWhiteSpace(Address) || !Address.Contains("@"))
                throw new BusinessException("La dirección de correo no es válida: " + Address, ExceptionType.Warning);
            if (string.IsNullOrWhiteSpace(SMTPServer))
                throw new BusinessException("No se indicó el servidor SMTP.", ExceptionType.Warning);
            // The accepted range is 1 to 65535, so a port of 0 left by a failed parse stops here.
            if (SMTPPort <= 0 || SMTPPort > 65535)
                throw new BusinessException("El puerto SMTP no es válido: " + SMTPPort, ExceptionType.Warning);
        }

        /// <summary>The notifications account of this machine's settings file (keys NotificationsMail*).</summary>
        public static MailConfig CreateIPointNotificationsConfig()
        {
            // When the property is missing or not numeric, TryParse leaves port at 0, which
            // ValidateConfig later rejects.
            int.TryParse(Commons.Utils.PropertiesManager.GetApplicationProperty("NotificationsMailSMTPPort"), out int port);
            // A missing or unparsable value leaves ssl false, so the account is then used without
            // SSL.
            bool.TryParse(Commons.Utils.PropertiesManager.GetApplicationProperty("NotificationsMailSSL"), out bool ssl);
            return new MailConfig
            {
                Address = Commons.Utils.PropertiesManager.GetApplicationProperty("NotificationsMailAddress"),
                FromDisplayName = Commons.Utils.PropertiesManager.GetApplicationProperty("NotificationsMailFromDisplayName"),
                Password = Commons.Utils.PropertiesManager.GetApplicationProperty("NotificationsMailPassword"),
                SMTPServer = Commons.Utils.PropertiesManager.GetApplicationProperty("NotificationsMailSMTPServer"),
                SMTPPort = port,
                SSL = ssl
            };
        }
    }
}
