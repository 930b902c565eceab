using System;
using System.Configuration;
using System.Linq;
using System.Net.Mail;

namespace BrasaRa.DataObjects
{
    /// <summary>Sends the site's HTML e-mails through the SMTP server of the settings (appSetting "SmtpServer", this machine by default).</summary>
    public class Email
    {
        /// <summary>Sends to each address of the list (separated by ';' or ','); "{~URL~}" in the body becomes the site's address.</summary>
        public void Send(string from, string toList, string subject, string body)
        {
            string[] recipients = (toList ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).Where(a => a.Length > 0).ToArray();
            if (recipients.Length == 0)
            {
                return;
            }
            string sender = string.IsNullOrWhiteSpace(from) ? (ConfigurationManager.AppSettings?["MailFrom"] ?? "lms@localhost") : from;
            using (var message = new MailMessage())
            {
                message.From = new MailAddress(sender);
                foreach (string recipient in recipients)
                {
                    message.To.Add(recipient);
                }
                message.Subject = subject;
                message.Body = (body ?? "").Replace("{~URL~}", Paths.ApplicationRootUrl(true));
                message.IsBodyHtml = true;
                using (SmtpClient client = CreateClient())
                {
                    client.Send(message);
                }
            }
        }

        private static SmtpClient CreateClient()
        {
            string server = ConfigurationManager.AppSettings?["SmtpServer"] ?? "127.0.0.1";
            int port = (ConfigurationManager.AppSettings?["SmtpPort"]).ToInt(25);
            return new SmtpClient(server, port);
        }
    }
}
