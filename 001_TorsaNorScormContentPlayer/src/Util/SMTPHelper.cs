/*
 * Wraps one SmtpClient that is configured once in the constructor. Send passes messages straight
 * to it and Dispose releases it.
 */
using System;
using System.Net;
using System.Net.Mail;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// Sends mail through the SMTP server named by the SMTP_* settings.
    /// </summary>
    public class SMTPHelper : IDisposable
    {
        private readonly SmtpClient client;

        public SMTPHelper(string host, int port, string user, string password, bool secure)
        {
            // A port of zero or less leaves the client on its default port.
            client = port > 0 ? new SmtpClient(host, port) : new SmtpClient(host);
            client.EnableSsl = secure;
            // With no user name, no credentials are set on the client.
            if (!string.IsNullOrEmpty(user))
            {
                client.Credentials = new NetworkCredential(user, password);
            }
        }

        public void Send(MailMessage message)
        {
            client.Send(message);
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
