using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using IPoint.Common.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;

namespace IPoint.Commons.Utils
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

        /// <summary>Sends one mail in the background, with the file attached when adjuntar; the callback gets the outcome.</summary>
        public static void SendMail(MailConfig config, string to, string subject, string body, bool adjuntar, string path, AsyncMailSendCompleted completed, object userState)
            => SendMailWithMultipleAttachments(config, to, subject, body, false, adjuntar && path != null ? new List<string> { path } : null, completed, userState);

        public delegate void AsyncMailSendCompleted(AsyncCompletedEventArgs e);

        /// <summary>
        /// Sends one mail to the addresses (';'-separated), with the files attached, in the background; copiarRemitente
        /// adds the sender in blind copy. The callback gets the outcome.
        /// </summary>
        public static void SendMailWithMultipleAttachments(MailConfig config, string destinatarios, string asunto, string texto, bool copiarRemitente,
            List<string> adjuntos, AsyncMailSendCompleted completed, object userState = null)
        {
            config.ValidateConfig();
            var mail = new MailMessage { From = new MailAddress(config.Address, config.FromDisplayName), Subject = asunto, Body = texto, IsBodyHtml = texto != null && texto.Contains("<html") };
            foreach (var d in destinatarios.Split(';')) if (!string.IsNullOrWhiteSpace(d)) mail.To.Add(d.Trim());
            if (copiarRemitente) mail.Bcc.Add(config.Address);
            foreach (var a in adjuntos ?? new List<string>()) mail.Attachments.Add(new Attachment(a));
            var smtp = new SmtpClient(config.SMTPServer, config.SMTPPort) { EnableSsl = config.SSL, Credentials = new NetworkCredential(config.Address, config.Password) };
            smtp.SendCompleted += (s, e) => { mail.Dispose(); smtp.Dispose(); completed?.Invoke(e); };
            smtp.SendAsync(mail, userState);
        }
    }
}
