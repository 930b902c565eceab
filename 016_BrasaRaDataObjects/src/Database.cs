/*
 * Holds the settings of the LMS database and its host: the connection string that every
 * DataContext takes through GetVelreVioConnectionString, the Data folder, whether the site is
 * production, and the mailing of logged errors to developers. A connection string given to the
 * setter wins over configuration for all later calls.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace BrasaRa.DataObjects
{
    public partial class Database
    {
        private static string _connectionString;

        /// <summary>The LMS database's connection string: the appSetting "ConnectionString" unless set here.</summary>
        public static string ConnectionString
        {
            // A value set here lives in a static field, so it applies to the whole process;
            // setting null falls back to the appSetting again.
            get { return _connectionString ?? ConfigurationManager.AppSettings?["ConnectionString"]; }
            set { _connectionString = value; }
        }

        public static string GetVelreVioConnectionString()
        {
            return ConnectionString;
        }

        public static Entities.DataContext DataContext()
        {
            return new Entities.DataContext(GetVelreVioConnectionString());
        }

        /// <summary>The site's ~/Data folder.</summary>
        public static string DataDirectory
        {
            get
            {
                // Outside a hosted ASP.NET application the physical path is null, so the folder is
                // placed under the process's base directory.
                string root = HostingEnvironment.ApplicationPhysicalPath ?? AppDomain.CurrentDomain.BaseDirectory;
                return Path.Combine(root, "Data");
            }
        }

        public static bool IsProductionSite
        {
            // The site is production unless appSetting IsDevelopmentSite converts to true; ToBool
            // is given false as its default.
            get { return !(ConfigurationManager.AppSettings?["IsDevelopmentSite"]).ToBool(false); }
        }

        /// <summary>
        /// Logger.DoAfterLog handler: mails an error or fatal entry to the developers (appSetting DeveloperEmailAddresses,
        /// comma separated) through the SMTP server of appSetting SmtpServer (default 127.0.0.1) on production sites.
        /// Failures to send are ignored: logging must not fail.
        /// </summary>
        public static void SendEmailToDevelopers(string level, string message, Exception exception)
        {
            string to = ConfigurationManager.AppSettings["DeveloperEmailAddresses"];
            // Nothing is sent without recipients or on a development site.
            if (string.IsNullOrWhiteSpace(to) || !IsProductionSite)
            {
                return;
            }
            try
            {
                using (var mail = new System.Net.Mail.MailMessage())
                using (var smtp = new System.Net.Mail.SmtpClient(ConfigurationManager.AppSettings["SmtpServer"] ?? "127.0.0.1"))
                {
                    mail.From = new System.Net.Mail.MailAddress(ConfigurationManager.AppSettings["SmtpFrom"] ?? "noreply@learning-portal.example");
                    foreach (string address in to.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        mail.To.Add(address.Trim());
                    }
                    // The subject keeps at most the first 100 characters of the message, so a
                    // 250-character message is cut to 100 after the level prefix.
                    mail.Subject = level + ": " + (message.Length > 100 ? message.Substring(0, 100) : message);
                    mail.Body = message + (exception == null ? string.Empty : Environment.NewLine + Environment.NewLine + exception);
                    smtp.Send(mail);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
