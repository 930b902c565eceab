/*
 * Shows the current log4net file log to administrators or local visitors. Page_Load starts logging
 * and refuses other callers with 403. It then finds the first file appender on the root logger and
 * streams that file line by line through ReadLines into the litLog literal. The reset button stops
 * and restarts logging, then reloads the page.
 */
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using BrasaRa.App_Start;
using BrasaRa.DataObjects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BrasaRa.Log
{
    public partial class Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //Ensure logging is turned on.
            Logging.Start();

            //Don't allow non-admin non-local users to access this page.
            if (!Request.IsLocal && !UserRole.userIsAdministrator())
            {
                Response.Status = "403 This page is reserved for admins unless accessed locally.";
                Response.StatusCode = 403;
                // Response.End ends the request here, so refused callers never reach the log
                // reading below.
                Response.End();
            }

            //Get log file.
            FileAppender fileAppender = ((Hierarchy)LogManager.GetRepository()).Root.Appenders.OfType<FileAppender>().FirstOrDefault();
            // If the root logger has no file appender, the page renders without log content.
            if (fileAppender == null) return;

            Response.Clear();
            foreach (string line in ReadLines(fileAppender.File))
            {
                // Lines ending in this page's own paths are skipped, so requests for the log view
                // do not pad the log it shows.
                if (!line.ToLower().EndsWith("/log/") && !line.ToLower().EndsWith("/log") && !line.ToLower().EndsWith("/log/default.aspx"))
                {
                    // Shortens one prefix and turns one specific character into a hyphen. Each
                    // kept line is followed by a line break tag.
                    litLog.Text += line.Replace("US.SyncEventExecutionStep.System.Web.HttpApplication.IExecutionStep.Execute: ", "US.Global.")
                                        .Replace("�", "-");
                    litLog.Text += "<br>";
                }
            }
        }

        //Helps us read the log file line-by-line, since it is continuously being written...
        public IEnumerable<string> ReadLines(String filename)
        {
            // FileShare.ReadWrite lets the file open while the appender still holds it for
            // writing. The reader disposes the stream when enumeration finishes or is abandoned.
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using (StreamReader logFileReader = new StreamReader(fs))
            {
                while (!logFileReader.EndOfStream)
                {
                    yield return logFileReader.ReadLine();
                }
            }
        }

        protected void btnReset_Click(object sender, EventArgs e)
        {
            Logging.Stop();
            Logging.Start();
            // Redirects to the log page so that it reloads and reads the file again.
            Response.Redirect("../log");
        }
    }
}
