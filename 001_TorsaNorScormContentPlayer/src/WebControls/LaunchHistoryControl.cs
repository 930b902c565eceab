/*
 * Renders the launch history of one registration. The registration and configuration properties
 * load lazily from ViewState, or failing that from the request's values. CreateChildControls uses
 * them to emit stylesheet and script tags, two JavaScript variables, and a history div whose
 * contents mkLaunchLinks fills with one collapsible entry per launch. Durations are computed on
 * the server but formatted by a client-side fmtDuration call.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.WebControls {
	public class LaunchHistoryControl : WebControl, INamingContainer
	{
		private ExternalRegistrationId                _externalRegistration;
		private ExternalConfiguration		          _externalConfiguration;
		private HtmlGenericControl                    historyDetails;
		private string                                scriptsUrlPrefix;
		
		public ExternalRegistrationId ExternalRegistration
		{
			get {
				// Lookup order is ViewState, then the 'registration' request value; if neither is
				// present the getter returns null, and that null is not cached, so later calls
				// check again.
				if (_externalRegistration == null) {
					if (ViewState["ExternalRegistration"] != null) {
						_externalRegistration = Integration.Implementation
								.GetExternalRegistrationIdObject();
						_externalRegistration.ParseFromString(
								(string)ViewState["ExternalRegistration"]);
				    } else if (HttpContext.Current != null) {
				    	HttpRequest request = HttpContext.Current.Request;
				    	if (! String.IsNullOrEmpty(request["registration"])) {
				    		_externalRegistration = Integration.Implementation
				    				.GetExternalRegistrationIdObject();
							_externalRegistration.ParseFromString(
									(string)request["registration"]);
				    	}
				    }
			    }
			    return _externalRegistration;
			}
			set {
				// Stored as its persisted string so it survives postbacks and can be reparsed by
				// the getter.
				ViewState["ExternalRegistration"] = value.PersistToString();
			    _externalRegistration = value;
			}
		}
		
		public ExternalConfiguration ExternalConfiguration
		{
			get {
				if (_externalConfiguration == null) {
					// Unlike ExternalRegistration, a configuration object is always created, so
					// this getter does not return null; with no ViewState or 'configuration' value
					// the object stays unparsed.
					_externalConfiguration = Integration.Implementation
							.GetExternalConfigurationObject();
					if (ViewState["ExternalConfiguration"] != null) {
						_externalConfiguration.ParseFromString(
								(string)ViewState["ExternalConfiguration"]);
				    } else if (HttpContext.Current != null) {
				    	HttpRequest request = HttpContext.Current.Request;
				    	if (! String.IsNullOrEmpty(request["configuration"])) {
							_externalConfiguration.ParseFromString(
									(string)request["configuration"]);
				    	}
				    }
			    }
			    return _externalConfiguration;
			}
			set {
				ViewState["ExternalConfiguration"] = value.PersistToString();
			    _externalConfiguration = value;
			}
		}
		
		protected virtual string ScormEngineScriptsUrl
		{
			get{
				if (scriptsUrlPrefix == null) {
					scriptsUrlPrefix = ConfigurationManager.GetBaseSettings()
							.CyririoEngineScriptsUrl;
					if (scriptsUrlPrefix.Length == 0) {
						scriptsUrlPrefix = ConfigurationManager.GetBaseSettings()
								.CyririoEngineUrl;
						if (scriptsUrlPrefix.Length == 0) {
							scriptsUrlPrefix = "../scripts";
						} else {
							//"http://localhost/SsisWeb" + "/" + "scripts" 
							if (!scriptsUrlPrefix.EndsWith("/")) {
							   scriptsUrlPrefix = scriptsUrlPrefix + "/";
							}
							scriptsUrlPrefix = scriptsUrlPrefix + "scripts";
						}
				    } else if (scriptsUrlPrefix.EndsWith("/")) {
				    	scriptsUrlPrefix = scriptsUrlPrefix
				    			.Substring(0, scriptsUrlPrefix.Length - 1);
				    }
				
				    // Check to see if there are compressed javascript sources
				    if (! ConfigurationManager.GetSystemSettings()
				    		.UseCompressedJavascript) {
				    		scriptsUrlPrefix = scriptsUrlPrefix + "_src";
				    }
				}
			    return scriptsUrlPrefix;
			}
		}
		
		
		protected override void CreateChildControls() 
		{
			base.CreateChildControls();
			
			HttpRequest request = HttpContext.Current.Request;
			
			// An InstanceId of -1 is replaced by the value GetMaxInstanceId returns, and this
			// happens before mkLaunchLinks reads the launch history.
			if (ExternalRegistration != null && ExternalRegistration.InstanceId == -1) {
				ExternalRegistration.InstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(
						ExternalRegistration, ExternalConfiguration);
			}
			
			HtmlGenericControl script = new HtmlGenericControl("div");
			
			StringBuilder javascriptBuf = new StringBuilder();
			
			string launchHistoryResourcesUrl = Integration.Implementation
					.GetConfigurationSetting( "UrlToLaunchHistoryControlResources");
			// Normalized to end with '/' because resource paths such as 'styles/...' are appended
			// directly.
			if (!launchHistoryResourcesUrl.EndsWith("/")) {
				launchHistoryResourcesUrl += "/";
			}
			
			string reportsHelperUrl = Integration.Implementation
					.GetConfigurationSetting("ReportsHelperPageUrl", "");
			if (reportsHelperUrl == "") {
				reportsHelperUrl = ConfigurationManager.GetBaseSettings().CyririoEngineUrl;
				if (reportsHelperUrl == "") {
					throw new ScormContentPlayerApplicationException(
							"Could not find the 'ReportsHelperPageUrl' configuration " +
							"setting or the generic 'CyririoEngineUrl' setting.  Check that at least " +
							"one of those settings exists in all required web.config files.");
				}
				
				//Turn the engine url into the url of its reportsHelper.aspx page
				if (!reportsHelperUrl.EndsWith("/")) {
					reportsHelperUrl = reportsHelperUrl + "/reportsHelper.aspx";
				} else {
					reportsHelperUrl = reportsHelperUrl + "reportsHelper.aspx";
				}
			}
			
			//make sure our output path reffers to right scripts directory
			javascriptBuf.Append("<link href=\"" + launchHistoryResourcesUrl
					+ "styles/LaunchHistoryReport.css\" type=\"text/css\" rel=\"stylesheet\"/>\n");
			javascriptBuf.Append("<script type=\"text/javascript\" src=\""
					+ ScormEngineScriptsUrl
					+ "/thirdparty/jquery-1.9.1.min.js\"></script>\n");
			javascriptBuf.Append("<script type=\"text/javascript\" src=\""
					+ launchHistoryResourcesUrl
					+ "scripts/LaunchHistoryReport.js\"></script>\n");
			
			//get the js ready for output
			javascriptBuf.Append("<script type=\"text/javascript\">\n");
			// Emitted as global JavaScript string variables, with the values inserted as they are
			// between double quotes.
			javascriptBuf.Append(" var extConfigurationString = \"" 
					+ ExternalConfiguration.PersistToString() + "\";\n");
			javascriptBuf.Append(" var reportsHelperUrl = \"" 
					+ reportsHelperUrl + "\";\n");
			javascriptBuf.Append("</script>\n");
			
			script.InnerHtml = javascriptBuf.ToString();
			this.Controls.Add(script);
			
			//build the divs that will shuffle the content around
			historyDetails = new HtmlGenericControl("div");
			historyDetails.Attributes.Add("id", "historyDetails");
			historyDetails.Attributes.Add("class", "history_details");
			historyDetails.Attributes.Add("runat", "server");
			this.Controls.Add(historyDetails);
			
			mkLaunchLinks(ExternalRegistration, ExternalConfiguration);
		}
		
		// This is a helper method that returns the correct string handling delimiters and commas
		private string mkJavaScriptCall(string function, params object[] args) {
			// Joins the args with ', ' inside a document.write call:
			// mkJavaScriptCall("fmtDuration", 90000.0) gives '<script>
			// document.write(fmtDuration(90000)); </script>'. Each arg goes in through ToString,
			// so strings are not quoted.
			StringBuilder sb = new StringBuilder();
			
			sb.Append("<script> document.write(");
			sb.Append(function);
			sb.Append("(");

			foreach (object o in args) {
				sb.Append(o.ToString() + ", ");
			}
			
			// With no args nothing was appended, so there is no trailing ', ' to remove.
			if (args.Length > 0) {
				sb.Remove(sb.Length - 2, 2); // Remove the last ", "
			}
			
			sb.Append(")); </script>");
			
			return sb.ToString();
		}
		
		/// <summary>
		/// Writes one LaunchPlaceHolder block per launch into historyDetails, in the order
		/// GetLaunchHistory returns them; an empty history gets the message plus an empty
		/// launch_list div.
		/// </summary>
		private void mkLaunchLinks(ExternalRegistrationId externalReg, 
				ExternalConfiguration externalConfig) 
		{
			string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
			
			StringBuilder sb = new StringBuilder();
			LaunchInfo[] liArray = ScormEngineManager.Implementation.GetLaunchHistory(externalReg, 
					externalConfig);
			if (liArray.Length == 0) {
				sb.Append("    <div class='noLaunchMessage'> "
				        + "There are no launches recorded for this registration.</div>\n");
			}
			int launchNum=1;
			
			sb.Append("  <div class='launch_list'>\n");
			
			foreach(LaunchInfo l in liArray) {
				string launchId = l.Id;
				DateTime launchTime = l.LaunchTime;
				DateTime exitTime = l.ExitTime;
				DateTime lastUpdated = l.LastUpdated;
				
				// A launch with no recorded exit, meaning ExitTime equals Constants.NullDateTime,
				// is measured to its last update instead: launched at 10:00:00 and last updated at
				// 10:01:30 gives 90000 ms.
				DateTime exitTimeOrLastUpdated = (exitTime==Constants.NullDateTime ? lastUpdated : exitTime);
				TimeSpan timeDuration = exitTimeOrLastUpdated.Subtract(launchTime);
				
				sb.Append("    <div class='LaunchPlaceHolder' id='launch_" + launchId + "' >\n");
				
				
				//toggle expand/contract table
				sb.Append(" <div class='hide_show_div'>\n");
				sb.Append(" <table><tr>\n");
				sb.Append("          <td class='launch_listPrefix'>+</td>\n");
				// launchNum is a 1-based display index, separate from the launch id used in the
				// placeholder's element id.
				sb.Append("          <td class='launch_index'>"       + launchNum.ToString() + ".</td>\n");
				// Concatenation formats launchTime with DateTime.ToString under the current
				// culture.
				sb.Append("          <td class='launch_time'>"        + launchTime             +"</td>\n");
				sb.Append("          <td class='launch_duration'>"    
				        + mkJavaScriptCall("fmtDuration", timeDuration.TotalMilliseconds)
				        + " </td>\n");
				sb.Append(" </tr></table>\n");
				sb.Append(" </div>\n");
				
				//the following is where the ajax xml return content will be placed
				sb.Append("       <div class='launch_activity_list'><div id='receiver' class='div_receiver'></div></div>\n");
				
				sb.Append("    </div>\n");
				launchNum++;
			}
			sb.Append("  </div>\n");
			historyDetails.InnerHtml = sb.ToString();
		}
	}
}
