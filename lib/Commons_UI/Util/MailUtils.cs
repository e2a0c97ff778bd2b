using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using IPoint.Common.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.Util
{
    /// <summary>Sends mails through the SMTP account of the parameters (PrincipalBase.MailConfiguration).</summary>
    public static class MailUtils
    {
        /// <summary>Where attachments are copied before sending; emptied when the program closes.</summary>
        public static string MailsFolder => Path.Combine(Path.GetTempPath(), "BeldeVik", "Mails");

        public static MailConfig Config => PrincipalBase.MailConfiguration ?? MailConfig.CreateIPointNotificationsConfig();

        public static void SendMail(MailConfig config, string to, string subject, string body, params string[] attachments)
        {
            config.ValidateConfig();
            if (string.IsNullOrWhiteSpace(to))
                throw new BusinessException("No se indicó el destinatario del correo.", ExceptionType.Warning);
            using (var msg = new MailMessage { From = new MailAddress(config.Address, config.FromDisplayName), Subject = subject, Body = body })
            using (var smtp = new SmtpClient(config.SMTPServer, config.SMTPPort) { EnableSsl = config.SSL, Credentials = new NetworkCredential(config.Address, config.Password) })
            {
                foreach (string a in to.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)) msg.To.Add(a.Trim());
                foreach (string f in attachments.Where(File.Exists)) msg.Attachments.Add(new Attachment(f));
                smtp.Send(msg);
            }
        }

        /// <summary>A copy of the log file in MailsFolder (the log itself stays open for writing).</summary>
        public static string CopyLogFile()
        {
            if (!File.Exists(LogHelper.LogFile)) return null;
            Directory.CreateDirectory(MailsFolder);
            string copy = Path.Combine(MailsFolder, "log_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt");
            File.Copy(LogHelper.LogFile, copy, true);
            return copy;
        }

        public static void SendMailToSupport(string subject, string body, bool attachLog)
        {
            if (string.IsNullOrWhiteSpace(PrincipalBase.CompanySupportMail))
                throw new BusinessException("No está configurado el correo de soporte.", ExceptionType.Warning);
            SendMail(Config, PrincipalBase.CompanySupportMail, subject, body, attachLog ? new[] { CopyLogFile() } : new string[0]);
        }

        public static void LimpiarMailsFolder()
        {
            if (Directory.Exists(MailsFolder)) Directory.Delete(MailsFolder, true);
        }
    }
}
