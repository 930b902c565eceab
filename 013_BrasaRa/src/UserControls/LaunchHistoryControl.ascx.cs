/*
 * Server control that renders the launch history of one external registration. It resolves the
 * registration and configuration from ViewState or request parameters and works out resource and
 * script URLs from configuration. CreateChildControls then emits a header div with a stylesheet,
 * jQuery, the report script and two JavaScript globals, followed by an empty details div.
 * mkLaunchLinks fetches the launches, sorts them by start time and writes one numbered block per
 * launch into that div. mkJavaScriptCall lets the browser format durations through fmtDuration.
 * Resolved values are cached in private fields for the rest of the request.
 */
#region Using Directives

using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;

#endregion Using Directives

namespace BrasaRa.UserControls
{
    /// <summary>
    /// Provides a control which displays the launch history of an external registration.
    /// </summary>
    public class LaunchHistoryControl : WebControl, INamingContainer
    {
        /// <summary>
        /// Backing fields for the two lazily resolved properties; once non-null, ViewState and the
        /// request are not read again.
        /// </summary>
        private ExternalRegistrationId _externalRegistration;
        private ExternalConfiguration _externalConfiguration;
        /// <summary>
        /// Created in CreateChildControls before mkLaunchLinks runs, because that method writes all
        /// launch markup into its InnerHtml.
        /// </summary>
        private HtmlGenericControl historyDetails;
        /// <summary>
        /// Null until ScormEngineScriptsUrl first builds it, then reused.
        /// </summary>
        private String scriptsUrlPrefix;

        /// <summary>
        /// Gets or sets the external registration to return the launch history of.
        /// </summary>
        /// <value>The external registration.<remarks/></value>
        public ExternalRegistrationId ExternalRegistration
        {
            get
            {
                // Resolution order is the persisted string in ViewState, then the 'registration'
                // request parameter. If neither is present the property stays null and the lookup
                // is retried on the next read.
                if (_externalRegistration == null)
                {
                    if (ViewState["ExternalRegistration"] != null)
                    {
                        _externalRegistration = Integration.Implementation.GetExternalRegistrationIdObject();
                        _externalRegistration.ParseFromString((string)ViewState["ExternalRegistration"]);
                    }
                    else if (HttpContext.Current != null)
                    {
                        var request = HttpContext.Current.Request;
                        if (!String.IsNullOrEmpty(request["registration"]))
                        {
                            _externalRegistration = Integration.Implementation.GetExternalRegistrationIdObject();
                            _externalRegistration.ParseFromString(request["registration"]);
                        }
                    }
                }
                return _externalRegistration;
            }

            set
            {
                // Stored as its persisted string so a postback can rebuild the object through
                // ParseFromString; assigning null throws here.
                ViewState["ExternalRegistration"] = value.PersistToString();
                _externalRegistration = value;
            }
        }

        /// <summary>
        /// Gets or sets the external configuration to return the resulting external registrations from.
        /// </summary>
        /// <value>The external registrations.<remarks/></value>
        public ExternalConfiguration ExternalConfiguration
        {
            get
            {
                // Unlike ExternalRegistration, an object is created even when neither ViewState
                // nor the 'configuration' parameter supplies a string; it is then left unparsed
                // rather than null.
                if (_externalConfiguration == null)
                {
                    _externalConfiguration = Integration.Implementation.GetExternalConfigurationObject();
                    if (ViewState["ExternalConfiguration"] != null)
                        _externalConfiguration.ParseFromString((string)ViewState["ExternalConfiguration"]);
                    else if (HttpContext.Current != null)
                    {
                        var request = HttpContext.Current.Request;
                        if (!String.IsNullOrEmpty(request["configuration"]))
                            _externalConfiguration.ParseFromString(request["configuration"]);
                    }
                }
                return _externalConfiguration;
            }
            set
            {
                ViewState["ExternalConfiguration"] = value.PersistToString();
                _externalConfiguration = value;
            }
        }

        protected virtual String ScormEngineScriptsUrl
        {
            get
            {
                // Precedence is CyririoEngineScriptsUrl with one trailing slash trimmed, else
                // CyririoEngineUrl plus 'scripts', else '../scripts'. E.g. an empty scripts
                // setting and an engine URL of '/engine' give '/engine/scripts'. Callers append
                // '/thirdparty/...', so the prefix is kept without a trailing slash.
                if (scriptsUrlPrefix == null)
                {
                    String defaultPath = "../scripts";

                    scriptsUrlPrefix = ConfigurationManager.GetBaseSettings().CyririoEngineScriptsUrl;
                    if (scriptsUrlPrefix.Length == 0)
                    {
                        scriptsUrlPrefix = ConfigurationManager.GetBaseSettings().CyririoEngineUrl;
                        if (scriptsUrlPrefix.Length == 0)
                        {
                            scriptsUrlPrefix = defaultPath;
                        }
                        else
                        {
                            if (!scriptsUrlPrefix.EndsWith("/"))
                                scriptsUrlPrefix += "/";

                            scriptsUrlPrefix += "scripts";
                        }
                    }
                    else if (scriptsUrlPrefix.EndsWith("/"))
                        scriptsUrlPrefix = scriptsUrlPrefix.Substring(0, scriptsUrlPrefix.Length - 1);

                    // The '_src' suffix applies after every branch, including the default:
                    // '/engine/scripts' becomes '/engine/scripts_src' when compressed JavaScript
                    // is off.
                    if (!ConfigurationManager.GetSystemSettings().UseCompressedJavascript)
                        scriptsUrlPrefix += "_src";
                }

                return scriptsUrlPrefix;
            }
        }

        /// <summary>
        /// Creates all of the required child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            HttpContext.Current.Request.ToString();

            // An InstanceId of -1 is replaced with the highest instance the engine reports, before
            // the history is queried with it.
            if (ExternalRegistration != null && ExternalRegistration.InstanceId == -1)
            {
                ExternalRegistration.InstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(ExternalRegistration, ExternalConfiguration);
            }

            HtmlGenericControl headerWrapper = new HtmlGenericControl("div");
            StringBuilder html = new StringBuilder();

            // Given a trailing slash so the relative 'styles/...' and 'scripts/...' paths below
            // can be appended directly.
            String urlToResources = Integration.Implementation.GetConfigurationSetting("UrlToLaunchHistoryControlResources");

            if (!urlToResources.EndsWith("/"))
                urlToResources += "/";

            String reportsHelperUrl = Integration.Implementation.GetConfigurationSetting("ReportsHelperPageUrl", "");
            // Falls back to CyririoEngineUrl plus 'reportsHelper.aspx', adding the separating
            // slash only when missing: '/engine' and '/engine/' both give
            // '/engine/reportsHelper.aspx'. With neither setting the control throws and nothing is
            // rendered.
            if (reportsHelperUrl == "")
            {
                reportsHelperUrl = ConfigurationManager.GetBaseSettings().CyririoEngineUrl;
                if (reportsHelperUrl == "")  //if they didn't put either in, throw an exception
                    throw new TorsaNor.ScormContentPlayer.Logic.ScormContentPlayerApplicationException("Could not find the 'ReportsHelperPageUrl' configuration setting or the generic 'CyririoEngineUrl' setting.  Check that at least one of those settings exists in all required web.config files.");

                if (!reportsHelperUrl.EndsWith("/"))
                    reportsHelperUrl += "/reportsHelper.aspx";
                else
                    reportsHelperUrl += "reportsHelper.aspx";
            }

            html.Append("<link href=\"" + urlToResources + "styles/LaunchHistoryReport.css\" type=\"text/css\" rel=\"stylesheet\"/>\n");
            // jQuery is loaded from the engine scripts folder, while the stylesheet and report
            // script come from the resources URL.
            html.Append("<script type=\"text/javascript\" src=\"" + ScormEngineScriptsUrl + "/thirdparty/jquery-1.9.1.min.js\"></script>\n");
            html.Append("<script type=\"text/javascript\" src=\"" + urlToResources + "scripts/LaunchHistoryReport.js\"></script>\n");

            html.Append("<script type=\"text/javascript\">\n");
            // Exposes the persisted configuration and the helper page URL to client script as
            // page-level JavaScript variables inside double quotes.
            html.Append(" var extConfigurationString = \"" + ExternalConfiguration.PersistToString() + "\";\n");
            html.Append(" var reportsHelperUrl = \"" + reportsHelperUrl + "\";\n");
            html.Append("</script>\n");

            headerWrapper.InnerHtml = html.ToString();

            Controls.Add(headerWrapper);

            // Must be added to Controls before mkLaunchLinks, which only sets this div's InnerHtml
            // and never adds it.
            historyDetails = new HtmlGenericControl("div");
            historyDetails.Attributes.Add("id", "historyDetails");
            historyDetails.Attributes.Add("class", "history_details");
            historyDetails.Attributes.Add("runat", "server");

            Controls.Add(historyDetails);

            mkLaunchLinks(ExternalRegistration, ExternalConfiguration);
        }

        /// <summary>
        /// Builds an inline script that document.writes the function's result, joining args by
        /// their ToString text without quoting. E.g. ("fmtDuration", 1500000.0) gives
        /// '&lt;script&gt; document.write(fmtDuration(1500000)); &lt;/script&gt;'. With no args the
        /// removal of the trailing ', ' is skipped, giving 'f()'.
        /// </summary>
        private String mkJavaScriptCall(string function, params object[] args)
        {
            StringBuilder result = new StringBuilder();
            result.Append("<script> document.write(");
            result.Append(function);
            result.Append("(");
            foreach (object arg in args)
            {
                result.Append(arg + ", ");
            }
            if (args.Length > 0)
                result.Remove(result.Length - 2, 2);
            result.Append(")); </script>");

            return result.ToString();
        }

        private void mkLaunchLinks(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
        {

            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            var result = new StringBuilder();

            //get launch history

            LaunchInfo[] launchHistory = ScormEngineManager.Implementation.GetLaunchHistory(externalReg, externalConfig).OrderBy(i => i.LaunchTime).ToArray();

            // Ascending LaunchTime order drives the 1-based numbering below. With no launches the
            // message is written and the launch_list div is still emitted, empty.
            if (launchHistory.Length == 0)
            {
                result.Append("    <div class='noLaunchMessage'> There are no launches recorded for this registration.</div>\n");
            }

            int launchCount = 1;

            result.Append("  <div class='launch_list'>\n");
            foreach (LaunchInfo launchInfo in launchHistory)
            {
                string launchInfoId = launchInfo.Id;
                DateTime launchTime = launchInfo.LaunchTime;
                DateTime exitTime = launchInfo.ExitTime;
                DateTime lastUpdate = launchInfo.LastUpdated;
                // A launch with no recorded exit (Constants.NullDateTime) is measured to its last
                // update instead. Started 10:00, last update 10:25 and no exit give 25 minutes,
                // passed as 1500000 ms to fmtDuration.
                DateTime effectiveExitTime = exitTime == Constants.NullDateTime ? lastUpdate : exitTime;
                TimeSpan launchDuration = effectiveExitTime.Subtract(launchTime);
                String userAgent = "not available";
                // The browser comes from the 'browser' attribute of the log's root element. A log
                // without that attribute yields null, rendered as an empty cell. A log that is not
                // well-formed XML makes LoadXml throw out of CreateChildControls.
                if (!string.IsNullOrWhiteSpace(launchInfo.Log))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(launchInfo.Log);
                    userAgent = xmlDoc.DocumentElement?.Attributes["browser"]?.Value;
                }

                // Each block gets id 'launch_' plus the launch Id; the inner hide_show_div holds
                // the summary table, followed by the activity list div.
                result.Append("    <div class='LaunchPlaceHolder' id='launch_" + launchInfoId + "' >\n");

                // Make a div that can be hidden and shown when the user clicks on "prefix button"
                result.Append(" <div class='hide_show_div'>\n");

                result.Append(" <table class=\"table table-hover table_launch_info\"><tr valign='top'>\n");
                result.Append("          <td class='launch_listPrefix'>+</td>\n");
                result.Append("           <td class='launch_index'>" + launchCount.ToString() + ".</td>\n");
                result.Append("           <td><table class=\"table table-condensed launch_details\"><tr>\n");
                // An unclean exit adds a warning row, and the Exit Time and Total Time Tracked
                // rows then show warning text instead of values.
                if (exitTime == Constants.NullDateTime)
                    result.Append("         <tr><td colspan=2 align=center><span class=\"launch_warning\">WARNING: Launch did not exit cleanly</span></td></tr>");
                result.Append("             <tr><td class='launch_time_label'>Start Time</td><td>" + launchTime.ToString() + "</td></tr>");
                result.Append("             <tr><td class='launch_time_label'>Last Update</td><td>" + lastUpdate.ToString() + "</td></tr>");
                result.Append("             <tr><td class='launch_time_label'>Exit Time</td><td>" 
                    + (exitTime == Constants.NullDateTime ? "<span class=\"launch_warning\">Unknown (did not exit cleanly)</span>" : exitTime.ToString()) + " </td></tr>");
                result.Append("             <tr><td class='launch_time_label'>Elapsed Time</td><td>" + mkJavaScriptCall("fmtDuration", launchDuration.TotalMilliseconds) + "</td></tr>");
                result.Append("             <tr><td class='launch_time_label'>Total Time Tracked</td><td>" + (exitTime == Constants.NullDateTime
                    ? "<span class=\"launch_warning\">Unreliable  (did not exit cleanly)</span>"
                    : mkJavaScriptCall("fmtDuration", launchInfo.ExperiencedDurationTracked * 10)) + "</td></tr>");
                result.Append("             <tr><td class='launch_time_label'>Browser's User Agent</td><td>" + HttpUtility.HtmlEncode(userAgent) + "</td></tr>");

                result.Append("          </tr></table></td>\n");
                result.Append(" </tr></table>\n");

                result.Append(" </div>\n"); // end of hide_show_div

                result.Append("       <div class='launch_activity_list'><div id='receiver' class='div_receiver'></div></div>\n");
                result.Append("    </div>\n");

                launchCount++;

            }
            result.Append("  </div>\n");

            // Replaces any earlier content of the details div with the whole list in one
            // assignment.
            historyDetails.InnerHtml = result.ToString();
        }
    }
}
