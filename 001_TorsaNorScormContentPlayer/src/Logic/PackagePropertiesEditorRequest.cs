/*
 * Serves an HTML page that loads the package properties editor script for one package. The
 * constructor reads the configuration, package and CSS URL parameters, reduces the package id to
 * its versionless form, and records argument or forbidden errors in Valid and Error instead of
 * throwing. Process then writes either that error text or the generated page. Values placed in
 * inline script go through JavaScript.Write, and script URLs are attribute-encoded.
 */
using System;
using System.Web;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic {
	public class PackagePropertiesEditorRequest
	{
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(PackagePropertiesEditorRequest));

		/// <summary>
		/// Starts true and is cleared only by the catch blocks in the constructor, which also set
		/// Error.
		/// </summary>
		private bool valid = true;
		public bool Valid() { return valid; }
		public string Error { get; private set; }
		public string CssURL { get; private set; }
		public string CourseId { get; private set; }
		public string Configuration { get; private set; }

		private PackagePropertiesEditorRequest(HttpRequest request)
		{
			try {
				ParameterHelper parameters = ParameterHelperFactory.Create(request, false, true);

				Configuration = parameters.GetParamValue(HttpParameters.CONFIGURATION);

				// We'll just grab the package and remove the version, so that we can use this Id in the
				// details requests
                String packageStringId = parameters.GetParamValue(HttpParameters.PACKAGE);

                ExternalPackageId externalPackageId = Integration.Implementation.GetExternalPackageIdObject();

                // A missing or empty package parameter throws a plain Exception, which neither
                // catch clause below handles, so it leaves the constructor and Process rather than
                // marking the request invalid.
                if (!string.IsNullOrEmpty(packageStringId)) {
                    externalPackageId.ParseFromString(packageStringId);
                } else {
                    throw new Exception("No " + HttpParam.GetValue(HttpParameters.PACKAGE) + " was supplied");
                }

                // We just want the versionless course id
                CourseId = externalPackageId.CreateVersionlessCopy().PersistToString(true);

				// Now process the other parameters
				CssURL = parameters.GetParamValue(HttpParameters.CSS_URL);
			} catch(ArgumentException e) {
				// Only ArgumentException and ForbiddenException become an invalid request; Error
				// keeps the exception message for Process to send back.
				valid = false;
				Error = e.Message;
			} catch (TorsaNor.ScormContentPlayer.Util.Exceptions.ForbiddenException e) {
				valid = false;
				Error = e.Message;
			}
		}

		/// <summary>
		/// Assembles the editor page from settings and the values read in the constructor; the
		/// heuristics flag reaches the script as the string form of the bool, "True" or "False".
		/// </summary>
		private string GenerateResponse()
		{
			IBaseSettings baseSettings = ConfigurationManager.GetBaseSettings();
			bool heuristicsEnabled = baseSettings.HeuristicPackagePropertiesEnabled;
			String heuristicsTabVisible = heuristicsEnabled.ToString();

			String contentAPIBaseUrl = Integration.Implementation.GetScormEngineUrl("EngineUtilsHelper");

		    String baseSharedScriptsPath = Integration.Implementation.ScormEngineScriptsUrl;
		    // Both script paths are built by appending fixed relative paths to the engine's shared
		    // scripts URL.
		    String jqueryPath = baseSharedScriptsPath + "/thirdparty/jquery-1.9.1.min.js";
            String propertiesEditorPath = baseSharedScriptsPath + "/EngineUtils/PropertiesEditor.js";

			string csslink = "";
			// The styles variable is written only when a CSS URL was supplied; otherwise
			// PropertiesEditorStylesUrl is not defined in the page at all.
			if (!String.IsNullOrEmpty(CssURL))
				csslink =
					"var PropertiesEditorStylesUrl = " + JavaScript.Write(CssURL) + ";";

            // The inline variables come before the jQuery and PropertiesEditor.js tags because
            // browsers run script tags in order, so those scripts find the variables already
            // defined.
            String resultHtml =
                "\n            <html xmlns='http://www.w3.org/1999/xhtml'>" +
                "\n            <head><title>TorsaNor Engine :: Properties Editor</title>" +

                "\n            <style type='text/css'>" +
                "\n\t        H3 { MARGIN-BOTTOM: 0px; FONT-FAMILY: Arial }" +
                "\n\t        a:hover {" +
                "\n\t\t    color: blue;" +
                "\n\t\t    font-weight: normal;" +
                "\n\t\t    cursor: pointer;" +
                "\n \t        }" +
                "\n            </style>" +

                "\n            </head>" +
                "\n            <body>" +

                "\n            <script type='text/javascript'>" +

				csslink +

                    "\n            var PropsEditorHelperUrl = " + JavaScript.Write(contentAPIBaseUrl) + ";" +
                    "\n            var ScormEngineScriptsUrl = " + JavaScript.Write(baseSharedScriptsPath) + ";" +
                    "\n            var packageId = " + JavaScript.Write(CourseId) + ";" +
                    "\n            var externalConfig = " + JavaScript.Write(Configuration) + ";" +
                    "\n            var languageCode = 'default';" +
                    "\n            var isReportageHeuristicsTabVisible = " + JavaScript.Write(heuristicsTabVisible) + ";" +
                    "\n            </script>" +

                    "\n            <script src='" + HttpUtility.HtmlAttributeEncode(jqueryPath) + "' type='text/javascript'></script>" +

                    "\n            <script type='text/javascript' src='" + HttpUtility.HtmlAttributeEncode(propertiesEditorPath) +"'></script>" +

                    "\n            <div id='PropertiesControl'>" +
                    "\n            </div>" +
                "\n            </body>" +
                "\n            </html>";

			return resultHtml;
		}
		
		public static void Process(HttpRequest request, HttpResponse response)
		{
            PackagePropertiesEditorRequest logicHandler = new PackagePropertiesEditorRequest(request);

            // An invalid request is still answered with status 200, with the error message as the
            // body and not an HTML page.
            if (!logicHandler.Valid())
            {
				HttpUtilities.RespondWithStatus(response, 200, logicHandler.Error);
                return;
            }

            // A valid request gets the generated page with the text/html content type.
            HttpUtilities.RespondWithStatus(response, 200, logicHandler.GenerateResponse(), "text/html");
        }
	}
}
