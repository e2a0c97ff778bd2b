using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Mail;
using IPoint.Common.Utils;

namespace IPoint.Commons.Utils
{
    public static partial class MailUtils
    {
        public delegate void AsyncMailSendCompleted(AsyncCompletedEventArgs e);

        /// <summary>
        /// Sends one mail to the addresses (';'-separated), with the files attached, in the background; copiarRemitente
        /// adds the sender in blind copy. The callback gets the outcome.
        /// </summary>
        public static void SendMailWithMultipleAttachments(MailConfig config, string destinatarios, string asunto, string texto, bool copiarRemitente,
            List<string> adjuntos, AsyncMailSendCompleted completed)
        {
            config.ValidateConfig();
            var mail = new MailMessage { From = new MailAddress(config.Address, config.FromDisplayName), Subject = asunto, Body = texto, IsBodyHtml = texto != null && texto.Contains("<html") };
            foreach (var d in destinatarios.Split(';')) if (!string.IsNullOrWhiteSpace(d)) mail.To.Add(d.Trim());
            if (copiarRemitente) mail.Bcc.Add(config.Address);
            foreach (var a in adjuntos ?? new List<string>()) mail.Attachments.Add(new Attachment(a));
            var smtp = new SmtpClient(config.SMTPServer, config.SMTPPort) { EnableSsl = config.SSL, Credentials = new NetworkCredential(config.Address, config.Password) };
            smtp.SendCompleted += (s, e) => { mail.Dispose(); smtp.Dispose(); completed?.Invoke(e); };
            smtp.SendAsync(mail, null);
        }
    }
}
