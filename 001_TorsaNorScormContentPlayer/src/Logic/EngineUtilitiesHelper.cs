/*
 * Handles one HTTP request for package and registration utilities. It first sets a neutral thread
 * culture, disables client caching and checks the ENGINE_UTILITIES_HELPER_PAGE permission,
 * answering 403 on refusal. It then parses the externalConfig parameter and dispatches on the
 * method parameter. Each branch reads its own request parameters, calls ScormEngineManager,
 * PackagePropertyPresetUtils or RegistrationReporter, and yields a string that is either XML or an
 * EngineUtilsResponse JSON body. Request and response live in instance fields set by Process, so
 * the private helpers and the ExternalPackageId property only work after Process has stored them.
 * Any exception inside the dispatch is logged and turned into a 500 JSON error.
 */
using System;
using System.Web;
using System.Xml;
using TorsaNor.ScormContentPlayer;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class EngineUtilitiesHelper
    {
        /// <summary>
        /// One logger shared by all instances, used for the error in Process and the warning about
        /// unwrapped properties XML.
        /// </summary>
        private static readonly ILogger Logger =
            LoggingFacade.GetLogger(typeof (EngineUtilitiesHelper));

        /// <summary>
        /// Both are assigned by Process at the start of each call and read by every helper and by
        /// ExternalPackageId, so they are null until Process runs.
        /// </summary>
        private HttpRequest Request;
        private HttpResponse Response;

        /// <summary>
        /// Parses the externalPkgId parameter anew on every read and returns a fresh object each
        /// time, so changes made to one returned object do not carry over to later reads.
        /// </summary>
        private ExternalPackageId ExternalPackageId
        {
            get
            {
                var externalId = HttpUtil.GetParamValue(Request, "externalPkgId");
                var pkgId = Integration.Implementation.GetExternalPackageIdObject();
                pkgId.ParseFromString(externalId);
                return pkgId;
            }
        }


        public void Process(HttpRequest request, HttpResponse response)
        {
            // Runs before anything else so that all parsing below happens under the neutral
            // culture.
            CultureHelper.SetCurrentThreadToNeutralCuture();

            Request = request;
            Response = response;

            // Done before the permission check, so the 403 response is marked uncacheable as well.
            HttpUtil.DisableClientsideCacheability(Response);

            // A refused request gets 403 and returns before any parameter is read.
            if (!Integration.Implementation.IsAllowed(Request, SecureMethod.ENGINE_UTILITIES_HELPER_PAGE))
            {
                HttpUtilities.RespondWithStatus(Response, 403,
                    "Access denied to Engine Utilities Helper Page (Remote)");
                return;
            }

            // The switch has no default case, so an unrecognised or missing method leaves this
            // empty and an empty body is sent.
            var responseString = "";

            try
            {
                var externalConfigString = HttpUtil.GetParamValue(Request, "externalConfig");
                var externalConfig = Integration.Implementation.GetExternalConfigurationObject();
                // Parsed for every method before dispatch; a bad externalConfig value fails here
                // and ends in the 500 JSON error.
                externalConfig.ParseFromString(externalConfigString, true);

                var method = HttpUtil.GetParamValue(Request, "method");

                switch (method)
                {
                    case "GetPackagePropertiesXml":
                        // The document only serves as the factory for the element; the element's
                        // OuterXml string becomes the response.
                        XmlDocument xmlDoc = XmlSafety.CreateXmlDocumentForWriting();
                        responseString = ScormEngineManager.Implementation
                            .GetPackageProperties(ExternalPackageId, externalConfig).ToXmlElement(xmlDoc).OuterXml;
                        break;

                    case "SetPackagePropertiesXml":
                        var propertyXml = HttpUtil.GetParamValue(Request, "propertyXml");
                        responseString = SetPackagePropertiesXml(externalConfig, ExternalPackageId, propertyXml);
                        break;

                    case "GetPackageLearningStandard":
                        var pkg = ScormEngineManager.Implementation.GetPackage(ExternalPackageId, externalConfig);
                        responseString = pkg.LearningStandard.ToString();
                        break;

                    case "GetPackageTitle":
                        var pkg2 = ScormEngineManager.Implementation
                            .GetPackage(ExternalPackageId, externalConfig);
                        // Takes the title of the first learning object; a package with no learning
                        // objects throws here and ends in the 500 error response.
                        responseString = pkg2.LearningObjects[0].Title;
                        break;

                    case "UpdatePackageLearningStandard":
                        var newLearningStandardString = HttpUtil.GetParamValue(Request, "NewLearningStandardString");
                        responseString = UpdatePackageLearningStandard(externalConfig, ExternalPackageId,
                            newLearningStandardString);
                        break;

                    case "GetPackagePropertiesPresets":
                        responseString = GetPackagePropertiesPresets(externalConfig, ExternalPackageId);
                        break;

                    case "AddPackagePropertiesPreset":
                        var presetTitle = HttpUtil.GetParamValue(Request, "presetTitle");
                        var presetPropertyXml = HttpUtil.GetParamValue(Request, "propertyXml");
                        responseString = AddPackagePropertiesPreset(externalConfig, ExternalPackageId, presetTitle,
                            presetPropertyXml);
                        break;

                    case "DeletePackagePropertiesPreset":
                        var presetId = HttpUtil.GetParamValue(Request, "presetId");
                        // Success is reported whenever the delete call returns without throwing.
                        PackagePropertyPresetUtils.DeletePackagePropertyPreset(presetId, externalConfig);
                        responseString = new EngineUtilsResponse(true).ToJson();
                        break;

                    case "GetActivityReport":
                        var externalRegIdString = HttpUtil.GetParamValue(Request, "externalRegId");
                        var regId = Integration.Implementation.GetExternalRegistrationIdObject();
                        regId.ParseFromString(externalRegIdString, true);

                        var reportType = HttpUtil.GetParamValue(Request, "reporttype");
                        var format = new ReportFormat(reportType);
                        responseString = RegistrationReporter.getRegistrationReportXml(regId, externalConfig, format);
                        break;
                }

                // Every branch, whether it produced XML or EngineUtilsResponse JSON, goes out
                // through the same XML responder.
                SendResponseToClient(responseString);
            }
            catch (Exception e)
            {
                // Only the log receives the exception details; the client sees the fixed message.
                Logger.Error("Error invoking Process method in EngineUtilitiesHelper", e);
                responseString =
                    new EngineUtilsResponse(false,
                        "An unexpected error occurred communicating with the Engine Utilities Helper Page.")
                        .ToJson();
                SendErrorResponseToClient(responseString);
            }
        }

        /// <summary>
        /// Fills in the newest version when the package id carries none, picks the update scope
        /// from updateAllVersions, and saves the properties, returning success JSON.
        /// </summary>
        private string SetPackagePropertiesXml(ExternalConfiguration config, ExternalPackageId pkg, string propertyXml)
        {
            try
            {
                if (!pkg.IsVersionInitialized)
                {
                    // This changes only the object passed in for this call, since
                    // ExternalPackageId builds a new one on every read.
                    pkg.VersionId = ScormEngineManager.Implementation.GetMaxVersionId(pkg, config);
                }
                var updateAllVersionsString = HttpUtil.GetParamValue(Request, "updateAllVersions");
                // The scope becomes ALL when updateAllVersions, lowercased, starts with t, e.g.
                // "true", "T" or "Try"; a missing or empty value, or anything else, keeps the
                // version named on the id.
                Scope scope = Scope.SPECIFIED_ON_EXTERNAL_ID;
                if (!string.IsNullOrEmpty(updateAllVersionsString) &&
                    updateAllVersionsString.ToLowerInvariant().StartsWith("t"))
                {
                    scope = Scope.ALL;
                }
                SetPackagePropertiesFromXml(propertyXml, pkg, scope, config);
                return new EngineUtilsResponse(true).ToJson();
            }
            catch (Exception e)
            {
                // Wraps any failure with the submitted XML in the message; Process's catch logs it
                // and still answers with the generic 500 JSON.
                throw new Exception(
                    "Error in SetPackagePropertiesXml() saving the following property xml: " + propertyXml, e);
            }
        }

        /// <summary>
        /// Only a known SCORM 2004 standard is accepted; an UNKNOWN parse result or any other
        /// standard returns the same failure JSON without touching the package.
        /// </summary>
        private string UpdatePackageLearningStandard(ExternalConfiguration config, ExternalPackageId pkg,
            string NewLearningStandardString)
        {
            var originalLearningStandard = new LearningStandard(NewLearningStandardString);
            if (originalLearningStandard.Value != LearningStandardValue.UNKNOWN)
            {
                if (originalLearningStandard.IsScorm2004())
                {
                    var package = ScormEngineManager.Implementation.GetPackage(pkg, config);
                    // When the stored standard already matches, nothing is saved but success is
                    // still returned.
                    if (package.LearningStandard.Value != originalLearningStandard.Value)
                    {
                        package.LearningStandard = originalLearningStandard;
                        ScormEngineManager.Implementation.UpdateScormPackage(package, "EngineUtilitiesHelper", config);
                        return new EngineUtilsResponse(true).ToJson();
                    }
                    return new EngineUtilsResponse(true).ToJson();
                }
                return
                    new EngineUtilsResponse(false, "not a valid LearningStandard available for update")
                        .ToJson();
            }
            return
                new EngineUtilsResponse(false,
                    "not a valid LearningStandard available for update").ToJson();
        }

        /// <summary>
        /// Returns a propertiespresets element whose first preset, with id "default", holds
        /// computed defaults, followed by one preset element per stored preset, each with its id, a
        /// name child and its properties XML.
        /// </summary>
        private string GetPackagePropertiesPresets(ExternalConfiguration config, ExternalPackageId pkg)
        {
            XmlDocument presetsXmlDoc = XmlSafety.CreateXmlDocumentForWriting();
            XmlElement presetsXmlElement = presetsXmlDoc.CreateElement("propertiespresets");

            Package scormPkg = ScormEngineManager.Implementation.GetPackage(pkg, config);
            // Built only from the package's learning standard and single-SCO flag, so the default
            // entry reflects this package rather than a stored preset.
            PackageProperties defaultProps = new PackageProperties(scormPkg.LearningStandard, scormPkg.IsSingleSco(),
                config);

            XmlElement defaultPresetXml = presetsXmlDoc.CreateElement("preset");
            defaultPresetXml.SetAttribute("id", "default");
            XmlElement defaultPresetNameXml = presetsXmlDoc.CreateElement("name");
            defaultPresetNameXml.InnerText = "Default Settings";
            defaultPresetXml.AppendChild(defaultPresetNameXml);
            defaultPresetXml.AppendChild(defaultProps.ToXmlElement(presetsXmlDoc));
            presetsXmlElement.AppendChild(defaultPresetXml);


            // Appended after the default entry in the order the utility returns them; with no
            // stored presets the result holds only the default.
            PackagePropertiesPreset[] allPackagePropertiesPresets =
                PackagePropertyPresetUtils.GetPackagePropertyPresets(config);
            foreach (PackagePropertiesPreset preset in allPackagePropertiesPresets)
            {
                var presetXml = presetsXmlDoc.CreateElement("preset");
                presetXml.SetAttribute("id", preset.Id);
                var nameXml = presetsXmlDoc.CreateElement("name");
                nameXml.InnerText = preset.Title;
                presetXml.AppendChild(nameXml);
                presetXml.AppendChild(preset.Props.ToXmlElement(presetsXmlDoc));
                presetsXmlElement.AppendChild(presetXml);
            }

            return presetsXmlElement.OuterXml;
        }

        /// <summary>
        /// Parses the XML against the package, so the package must exist, then stores the
        /// properties as a new preset under the given title.
        /// </summary>
        private string AddPackagePropertiesPreset(ExternalConfiguration config, ExternalPackageId pkg,
            string presetTitle,
            string propertyXml)
        {
            PackageProperties pkgProps = CreatePackagePropertiesFromXml(propertyXml, pkg, config);
            PackagePropertyPresetUtils.CreatePackagePropertyPreset(pkgProps, presetTitle, "EngineUtilitiesHelper", config);
            return new EngineUtilsResponse(true).ToJson();
        }

        private string DeletePackagePropertiesPreset(ExternalConfiguration config, string presetId)
        {
            PackagePropertyPresetUtils.DeletePackagePropertyPreset(presetId, config);
            return new EngineUtilsResponse(true).ToJson();
        }

        private void SendResponseToClient(string responseString)
        {
            HttpUtil.RespondWithXml(Response, responseString);
        }

        /// <summary>
        /// Sets status 500 and a JSON content type before writing the body; only Process's catch
        /// block calls this.
        /// </summary>
        private void SendErrorResponseToClient(string responseString)
        {
            Response.StatusCode = 500;
            Response.ContentType = "application/json";
            Response.Write(responseString);
        }

        /// <summary>
        /// Serialized as a whole by JsonConverter. On success Status is "success" and Error stays
        /// null; on failure Error holds the description and Status stays null.
        /// </summary>
        public class EngineUtilsResponse
        {
            public string Status;
            public string Error;

            public EngineUtilsResponse(bool success) : this(success, "")
            {
            }

            public EngineUtilsResponse(bool success, string errorDescription)
            {
                if (success)
                {
                    Status = "success";
                }
                else
                {
                    Error = errorDescription;
                }
            }

            public string ToJson()
            {
                var convert = new JsonConverter();
                return convert.SerializeToJSON(this);
            }
        }

        /// <summary>
        /// Parses the supplied properties XML into package properties for the given package.
        ///
        /// If the XML lacks the "packageProperties" document element, it is wrapped in one.
        /// </summary>
        /// <param name="propertiesXml">The properties XML to parse</param>
        /// <param name="packageId">The package whose learning standard and structure are used</param>
        /// <param name="externalConfig">The external configuration</param>
        /// <returns>A <see cref="PackageProperties"/> based on the supplied properties XML.</returns>
        private static PackageProperties CreatePackagePropertiesFromXml(string propertiesXml, ExternalPackageId packageId,
            ExternalConfiguration externalConfig)
        {
            if (!propertiesXml.Contains("<packageProperties>"))
            {
                Logger.Warning("Encountered package properties XML without document element");
                propertiesXml = "<packageProperties>" + propertiesXml + "</packageProperties>";
            }

            // Parsed through XmlSafety's reader settings; malformed XML throws here and reaches
            // Process's catch.
            XmlDocument propertyXmlDoc = XmlSafety.LoadUntrustedXmlFromString(propertiesXml);
            XmlElement propsXmlElement = propertyXmlDoc.DocumentElement;

            // The package is fetched so that its learning standard and single-SCO flag shape how
            // the properties are read; an unknown package id fails here.
            var pkg = ScormEngineManager.Implementation.GetPackage(packageId, externalConfig);
            return new PackageProperties(propsXmlElement, pkg.LearningStandard, pkg.IsSingleSco(), externalConfig);
        }

        /// <summary>
        /// Parses the XML into properties for the package, then saves them with the given scope;
        /// SetPackagePropertiesXml calls it with the scope chosen from the request.
        /// </summary>
        public static void SetPackagePropertiesFromXml(string propertiesXml, ExternalPackageId packageId, Scope scope,
            ExternalConfiguration externalConfig)
        {
            PackageProperties props = CreatePackagePropertiesFromXml(propertiesXml, packageId, externalConfig);
            ScormEngineManager.Implementation.UpdatePackageProperties(props, packageId, externalConfig, scope);
        }
    }
}
