// Stand-in for Sailbot: the WhatsApp service can't be reached here, so each message is queued as a line in an outbox file.
using System;
using System.IO;

namespace Sailbot
{
    public class SailbotClient
    {
        readonly string _outbox;

        public SailbotClient(string outboxFolder = null)
        {
            _outbox = outboxFolder ?? Path.Combine(Path.GetTempPath(), "SailbotOutbox");
        }

        /// <summary>Queues the template message for the phone under the campaign; returns the message's id.</summary>
        public string SendTemplate(string campaign, string template, string phone)
        {
            Directory.CreateDirectory(_outbox);
            var id = Guid.NewGuid().ToString("N");
            File.AppendAllText(Path.Combine(_outbox, "outbox.txt"),
                string.Join("\t", id, DateTime.Now.ToString("s"), campaign, template, phone) + Environment.NewLine);
            return id;
        }
    }
}
