/*
 * Builds the JavaScript source that a player page runs before starting: a `Debugger` instance and
 * an `RSCP_CFG` object literal, followed by property assignments chosen by delivery mode, player
 * type and learning standard. The constructor reads the launch settings once to decide whether the
 * remote deliver page URL is absolute, and `PrepareDeliverUrl` uses that flag to make server URLs
 * absolute. `GenerateScpRequiredCode` pulls results, LTI, cmi5 and debug-log URLs from private
 * properties, some of which pack their query values into a signed `ApiToken` instead of plain
 * parameters. The method also writes into `DeliverRequest.Attempt` and its package (launch href,
 * launch types, LTI parameters) before serializing the registration at the end, so those writes
 * must stay ahead of that final step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Keeps one `DeliverRequest` and a remote-deliver flag fixed at construction, so each instance
    /// serves the request it was built with.
    /// </summary>
    public class DeliverScpRequiredCodeGenerator
    {
        // Placeholder string that DeliverScormPage and DeliverAiccPage use; Exporter will replace this with the correct relative path to the course
        static readonly string OFFLINE_PATH_PLACEHOLDER = "{rscpRelativePathToCourseFromPlayer}";

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(DeliverScpRequiredCodeGenerator));
        /// <summary>
        /// Every member reads from this request, and `GenerateScpRequiredCode` also writes back
        /// into its `Attempt` and package properties.
        /// </summary>
        private DeliverRequest DeliverRequest { get; set; }
        /// <summary>
        /// True only when a remote deliver page URL was resolved and `AbsoluteUri.IsValid` accepts
        /// it; while true, `PrepareDeliverUrl` prefixes relative URLs with the request's absolute
        /// URL prefix.
        /// </summary>
        private readonly bool isAbsoluteRemoteDeliver;

        /// <summary>
        /// Resolves the remote deliver page URL from the launch settings, using either the single
        /// configured URL or the map entry selected by `dr.RemoteUrlKey`, and reduces it to the
        /// `isAbsoluteRemoteDeliver` flag.
        /// </summary>
        public DeliverScpRequiredCodeGenerator(DeliverRequest dr)
        {
            DeliverRequest = dr;
            IRegistrationSettings launchSettings = ConfigurationManager.GetLaunchSettings(
                DeliverRequest.ExternalRegistration, DeliverRequest.ExternalConfig);
            var remoteDeliverPageUrl = DefaultIntegration.DetermineRemoteDeliverUrl(launchSettings.RemoteDeliverPageUrl,
                launchSettings.RemoteDeliverPageUrlMap, dr.RemoteUrlKey);
            // A null or empty resolved URL counts as not remote, so the absolute flag stays false
            // without checking the URL's form.
            var isRemoteDeliver = !string.IsNullOrEmpty(remoteDeliverPageUrl);
            isAbsoluteRemoteDeliver = isRemoteDeliver && AbsoluteUri.IsValid(remoteDeliverPageUrl);
        }

        /// <summary>
        /// Returns the script with CRLF line endings, assembled in a fixed order. Content-vault
        /// path handling comes first, then the `Debugger` call and the `RSCP_CFG` literal, then
        /// assignments that depend on mode, player and standard. The serialized registration is
        /// appended last. Calling it also changes the attempt and its package in memory, so calling
        /// it twice on the same request sees the earlier changes.
        /// </summary>
        public string GenerateScpRequiredCode()
        {
            // capture the content.
            StringBuilder result = new StringBuilder();

            // Same arguments as in the constructor, so this yields the same settings the
            // remote-deliver flag was derived from.
            IRegistrationSettings registrationSettings = ConfigurationManager.GetLaunchSettings(
                DeliverRequest.ExternalRegistration, DeliverRequest.ExternalConfig);
            // Local copy; the content-vault branch replaces only this variable, which later
            // becomes `RSCP_CFG.pathToCourse` for online deliveries.
            string pathToCourse = DeliverRequest.Attempt.PathToCourse;

            LearningStandard learningStandard = DeliverRequest.Attempt.Reg.Package.LearningStandard;

            // Content-vault rewriting applies only to online deliveries, because offline output
            // gets a placeholder path instead of a server path.
            if (registrationSettings.ContentVaultEnabled && !DeliverRequest.ForOffline)
            {
                // check for RSP CV integration
                if (learningStandard.IsAICC() || learningStandard.IsTinCan())
                {
                    // get default base URL for contentVault
                    string protectedContentPathPrefix = pathToCourse;

                    // for AICC packages, override the pathToCourse with "protectedContentPathPrefix" since
                    // for AICC pathToCourse points to config.url
                    if (learningStandard.IsAICC())
                    {
                        // The AICC prefix comes from the content folder, which can be null; null
                        // skips the rewrite and leaves the launch href as it was.
                        protectedContentPathPrefix =
                            DeliverRequest.GetContentFolderPathForAICC(DeliverRequest.Attempt);
                    }

                    // The new href is built from the prefix plus the original launch href and
                    // stored back on the attempt, so the serialized registration at the end
                    // carries it.
                    if (protectedContentPathPrefix != null)
                    {
                        // we still need to add in the original launch href
                        string originalLaunchHref = DeliverRequest.Attempt.GetPackageLaunchHref();

                        // call RSP CV integration method to get new launch Href.
                        string newLaunchHref =
                            ContentVaultHelper.CreateContentVaultPathIfNecessary(registrationSettings,
                                protectedContentPathPrefix, originalLaunchHref, DeliverRequest.Request,
                                DeliverRequest.ExternalConfig);

                        // update the content path so that links to it are correct
                        DeliverRequest.Attempt.SetPackageLaunchHref(newLaunchHref);
                    }
                }
                else
                {
                    // handle base URL by manipulating the pathToCourse for non-AICC
                    if (pathToCourse != null)
                    {
                        // For the remaining standards the whole course path is replaced by the
                        // path the helper returns, and only the local `pathToCourse` changes.
                        string contentVaultPath =
                            ContentVaultHelper.CreateContentVaultPathIfNecessary(registrationSettings, pathToCourse,
                                DeliverRequest.Request, DeliverRequest.ExternalConfig);
                        pathToCourse = contentVaultPath;
                    }
                }
            }

            // Capture debug logging.
            result.Append("var Debug = new Debugger(\r\n");
            // These arguments are positional, so their order here is the order the client-side
            // `Debugger` receives: nine capture flags, the player version, then
            // `IncludeTimestamps`, which alone has no trailing comma.
            result.Append("  " + JavaScript.Write(DeliverRequest.Attempt.DebugInfoToCapture.ControlAudit) + ",\r\n");
            result.Append("  " + JavaScript.Write(DeliverRequest.Attempt.DebugInfoToCapture.ControlDetailed) + ",\r\n");
            result.Append("  " + JavaScript.Write(DeliverRequest.Attempt.DebugInfoToCapture.RteAudit) + ",\r\n");
            result.Append("  " + JavaScript.Write(DeliverRequest.Attempt.DebugInfoToCapture.RteDetailed) + ",\r\n");
            result.Append("  " + JavaScript.Write(DeliverRequest.Attempt.DebugInfoToCapture.SequencingAudit) + ",\r\n");
            result.Append("  " + JavaScript.Write(DeliverRequest.Attempt.DebugInfoToCapture.SequencingDetailed) +
                          ",\r\n");
            result.Append("  " + JavaScript.Write(DeliverRequest.Attempt.DebugInfoToCapture.SequencingSimple) + ",\r\n");
            result.Append("  " + JavaScript.Write(DeliverRequest.Attempt.DebugInfoToCapture.LookAheadAudit) + ",\r\n");
            result.Append("  " + JavaScript.Write(DeliverRequest.Attempt.DebugInfoToCapture.LookAheadDetailed) +
                          ",\r\n");
            result.Append("  " +
                          JavaScript.Write(VersionHelper.GetScormContentPlayerVersion()) + ",\r\n");
            result.Append("  " + JavaScript.Write(DeliverRequest.Attempt.DebugInfoToCapture.IncludeTimestamps) + "\r\n");
            result.Append(");\r\n");

            // Capture scorm player configuration
            result.Append("var RSCP_CFG = {\r\n");
            // Every member of this literal ends in ",\r\n" except `clientDebuggerEnabled`, the
            // last one; a member added after it needs the comma moved.
            result.Append("  learningStandard: " + 
                          JavaScript.Write(DeliverRequest.Attempt.Reg.Package.LearningStandard.ToCodeString()) + ",\r\n");
            result.Append("  version: " +
                          JavaScript.Write(VersionHelper.GetScormContentPlayerVersion()) + ",\r\n");
            // The direction comes from the current thread's culture code: "rtl" when
            // `IsCultureRTL` reports a right-to-left culture, otherwise "ltr".
            result.Append("  langDirection: " +
                          JavaScript.Write(CommonFunctions.IsCultureRTL(CultureHelper.GetCurrentThreadCultureCode())
                              ? "rtl"
                              : "ltr") + ",\r\n");
            // Passed through `PrepareDeliverUrl`, so it becomes absolute when the remote deliver
            // URL is absolute; the debug-log and support-form URLs below get the same treatment.
            result.Append("  serverLoggerPage: " +
                          JavaScript.Write(
                              PrepareDeliverUrl(Integration.Implementation.GetUrlToServerLoggerPage(
                                  DeliverRequest.ExternalRegistration, DeliverRequest.Request,
                                  DeliverRequest.ExternalConfig))) + ",\r\n");
            result.Append("  debugLogPersistPage: " + JavaScript.Write(PrepareDeliverUrl(DebugLogPersistPage)) +
                          ",\r\n");
            result.Append("  errorReportFormUrl: " + JavaScript.Write(PrepareDeliverUrl(
                                                       Integration.Implementation.GetUrlToSupportForm(
                                                           DeliverRequest.ExternalRegistration,
                                                           DeliverRequest.Request, DeliverRequest.ExternalConfig))) +
                          ",\r\n");
            // Offline output points exit at the fixed relative page "offline-results.html" instead
            // of the attempt's redirect URL.
            result.Append("  redirectOnExitUrl: " +
                          JavaScript.Write(DeliverRequest.ForOffline
                              ? "offline-results.html"
                              : DeliverRequest.Attempt.RedirectOnExitUrl) + ",\r\n");
            result.Append("  redirectOnRefreshUrl: " + JavaScript.Write(registrationSettings.RedirectOnRefreshUrl) +
                          ",\r\n");
            result.Append("  privacyPolicyUrl: " + JavaScript.Write(registrationSettings.PrivacyPolicyUrl) + ",\r\n");
            // Booleans are written as `ToString().ToLowerInvariant()`, so `True` becomes the bare
            // JS literal `true` rather than going through `JavaScript.Write`.
            result.Append("  shouldSaveClientDebugLogs: " +
                          DeliverRequest.Attempt.ShouldSaveClientDebugLogs.ToString().ToLowerInvariant() + ",\r\n");
            result.Append("  sendDebugLogsAsJson: " +
                          DeliverRequest.Attempt.StoreDebugLogsInFileSystem.ToString().ToLowerInvariant() + ",\r\n");
            result.Append("  shouldPromptOnClose: " +
                          DeliverRequest.Attempt.ShouldPromptOnClose.ToString().ToLowerInvariant() + ",\r\n");
            result.Append("  preferSendBeacon: " +
                          DeliverRequest.Attempt.PreferSendBeacon.ToString().ToLowerInvariant() + ",\r\n");
            result.Append("  launchHistoryId: " + JavaScript.Write(DeliverRequest.Attempt.LaunchHistoryId) + ",\r\n");
            // Both values come from the serialization helpers at the bottom; AICC packages get the
            // minimal config string.
            result.Append("  extCfg: " + JavaScript.Write(SerializedExternalConfig) + ",\r\n");
            result.Append("  extRegId: " + JavaScript.Write(SerializedExternalRegistrationId) + ",\r\n");
            // Offline output gets `OFFLINE_PATH_PLACEHOLDER`; online output gets the path, which
            // may have been rewritten by the content vault above.
            result.Append("  pathToCourse: " +
                          JavaScript.Write(DeliverRequest.ForOffline ? OFFLINE_PATH_PLACEHOLDER : pathToCourse) +
                          ",\r\n");
            result.Append("  learnerName: " +
                          JavaScript.Write(DeliverRequest.Attempt.LearnerInfo.LastFirst()) + ",\r\n");
            result.Append("  learnerId: " + JavaScript.Write(DeliverRequest.Attempt.LearnerInfo.Id) + ",\r\n");
            // `ToJavaScriptObject("")` yields an object literal that is inserted raw, not quoted.
            result.Append("  intermediatePage: " +
                          DeliverRequest.Attempt.CosmeticInfo.IntermediatePage.ToJavaScriptObject("") + ",\r\n");
            result.Append("  intermediatePageLoadAtStart: " +
                          DeliverRequest.Attempt.IntermediatePageLoadAtStart.ToString().ToLowerInvariant() + ",\r\n");
            result.Append("  popupLauncherPage: " +
                          DeliverRequest.Attempt.CosmeticInfo.PopupLauncherPage.ToJavaScriptObject("") + ",\r\n");
            result.Append("  compressRecordResultsPayload: " +
                          registrationSettings.CompressRecordResultsPayload.ToString().ToLowerInvariant() + ",\r\n");
            result.Append("  useDeltaRecordResultsPayload: " +
                          registrationSettings.UseDeltaRecordResultsPayload.ToString().ToLowerInvariant() + ",\r\n");
            result.Append("  rollupOnTerminate: " +
                          registrationSettings.X_RollupOnTerminate.ToString().ToLowerInvariant() + ",\r\n");
            result.Append("  exitPlayerOnSingleScoClose: " +
                          registrationSettings.ExitPlayerOnSingleScoClose.ToString().ToLowerInvariant() + ",\r\n");
            // The enum name is lowercased first and then written as a string.
            result.Append(
                "  audioVideoPlayer: " + JavaScript.Write(registrationSettings.AudioVideoPlayer.ToString().ToLowerInvariant()) + ",\r\n");
            result.Append(
                "  seekForward: " + JavaScript.Write(registrationSettings.AudioVideoPlayerSeekForward) + ",\r\n");
            result.Append(
                "  seekBackward: " + JavaScript.Write(registrationSettings.AudioVideoPlayerSeekBackward) + ",\r\n");
            // The playback rates collection is written as a JS array literal with tab indentation.
            result.Append("  playbackRates: " +
                JavaScript.WriteCollectionAsArray(registrationSettings.AudioVideoPlayerPlaybackRates, "\t") + ",\r\n");
                
            // The `wrapScoWithApiPage` member exists only when the package's
            // `WrapScoWindowWithApi` property converts to true; otherwise it is absent from
            // `RSCP_CFG`.
            if (DeliverRequest.Attempt.Reg.Package.Properties.WrapScoWindowWithApi.ToBoolean())
            {
                result.Append("  wrapScoWithApiPage: " +
                              DeliverRequest.Attempt.CosmeticInfo.WrapScoWithApiPage.ToJavaScriptObject("") +
                              ",\r\n");
            }

            // The last member of the literal has no trailing comma before the closing brace.
            result.Append("  clientDebuggerEnabled: " +
                          registrationSettings.EnableClientDebugger.ToString().ToLowerInvariant() + "\r\n");
            result.Append("};\r\n");
            // All four of `Width`, `Height`, `Left` and `Top` must be non-null; if any one is
            // missing, none of the resize and move values are written.
            if (DeliverRequest.Width != null && DeliverRequest.Height != null && DeliverRequest.Left != null &&
                DeliverRequest.Top != null)
            {
                result.Append("\r\n");
                result.Append("RSCP_CFG.resizeToWidth = " + JavaScript.Write(DeliverRequest.Width.Value) + ";\r\n");
                result.Append("RSCP_CFG.resizeToHeight = " + JavaScript.Write(DeliverRequest.Height.Value) + ";\r\n");
                result.Append("RSCP_CFG.moveToLeft = " + JavaScript.Write(DeliverRequest.Left.Value) + ";\r\n");
                result.Append("RSCP_CFG.moveToTop = " + JavaScript.Write(DeliverRequest.Top.Value) + ";\r\n");
                result.Append("\r\n");
            }

            // Starts an empty object so that `WriteNameValuesAsObject` can add the attempt's
            // additions to it under this name.
            result.Append("RSCP_CFG.querystringAdditions = {};\r\n");
            result.Append(JavaScript.WriteNameValuesAsObject(DeliverRequest.Attempt.GetQuerystringAdditions,
                "RSCP_CFG.querystringAdditions", "\t\t"));

            // Auth cookie injection
            if (!DeliverRequest.ForOffline && DeliverRequest.Attempt.ContentAuthCookies.Length > 0)
            {
                // Cookies are written as a JSON array; offline deliveries and an empty cookie list
                // both take the other branch, which writes an empty array.
                result.Append("RSCP_CFG.contentAuthCookies = " +
                              JsonConverterHelper.DefaultInstance.SerializeToJSON(
                                  DeliverRequest.Attempt.ContentAuthCookies) + ";\r\n");
            }
            else
            {
                result.Append("RSCP_CFG.contentAuthCookies = [];\r\n");
            }

            result.Append("\r\n");
            // `topParams` is filled from the parameter string of the first `OtherPages` entry.
            result.Append("RSCP_CFG.topParams = {\r\n");

            // Split general parameters from top iFrame and add it to the result
            var generalParameters = DeliverRequest.Attempt.CosmeticInfo.OtherPages[0].Parameters.Replace("?", "");
            if (!string.IsNullOrEmpty(generalParameters))
            {
                // Collects the entries with ",\r\n" placed only between them, so the last entry
                // has no trailing comma.
                var topParamsString = "";

                // Split on '&' then on the first '='. An entry with no '=' has no [1] element and
                // will throw unless it is one of the special names below.
                var paramArray = generalParameters.Split(new char[] {'&'});
                foreach (var entry in paramArray)
                {
                    // A count of 2 splits only on the first '='; for example "a=b=c" gives the
                    // name "a" and the value "b=c".
                    var parameterNameValue = entry.Split(new char[] {'='}, 2);
                    var name = parameterNameValue[0];
                    string value;

                    // The name is compared case-insensitively, so "CC" matches as well; the value
                    // in the string is ignored.
                    if (string.Equals(name, "cc", StringComparison.OrdinalIgnoreCase))
                    {
                        // Special case for culture, since it can change locations and we want to check it last
                        value = Integration.Implementation.GetString("culture", DeliverRequest.ExternalConfig);

                        // The integration returns "default" when no specific culture applies, and
                        // that is passed on as an empty value.
                        if (value == "default")
                        {
                            value = "";
                        }
                    }
                    else if (DeliverRequest.ForOffline &&
                             string.Equals(name, "showFinish", StringComparison.OrdinalIgnoreCase))
                    {
                        value = "False"; // There is no backend to post to on offline courses, so hide the finish button
                    }
                    else
                    {
                        value = parameterNameValue[1];
                    }
                    if (!string.IsNullOrEmpty(topParamsString))
                        topParamsString += ",\r\n";
                    // The name goes between single quotes as it stands, while the value is
                    // URL-decoded before `JavaScript.Write`; for example "a%20b" becomes "a b".
                    topParamsString += "    '" + name + "': " + JavaScript.Write(HttpUtility.UrlDecode(value));
                }

                result.Append(topParamsString);
            }

            // The closing brace is written even when no parameters exist, which leaves `topParams`
            // as an empty object.
            result.Append("\r\n};\r\n");

            // For offline packages, course-level customizations are looked up first and then
            // any-level ones. Each found customization is then replaced by a fixed export file
            // name. Course-level names go under the placeholder path, while player-level names are
            // bare and relative to the player.
            if (DeliverRequest.ForOffline)
            {
                // Never use remote CSS/JS for offline packages
                var courseScriptCustomization =
                    Exporter.GetCustomizationAtLevel(CustomizationType.SCRIPT, CustomizationConfigLevel.COURSE,
                        DeliverRequest.Player, registrationSettings);
                var courseStylesheetCustomization =
                    Exporter.GetCustomizationAtLevel(CustomizationType.STYLESHEET, CustomizationConfigLevel.COURSE,
                        DeliverRequest.Player, registrationSettings);
                var courseLogoCustomization = Exporter.GetCustomizationAtLevel(CustomizationType.LOGO,
                    CustomizationConfigLevel.COURSE, DeliverRequest.Player, registrationSettings);

                // Use the player-level logo by default if no course logo customization
                var defaultLogoCustomization = Exporter.GetCustomizationAtLevel(CustomizationType.LOGO,
                    CustomizationConfigLevel.ANY, DeliverRequest.Player, registrationSettings);

                // Use the player-level customizations if no customization for the course
                string defaultScriptCustomization = Exporter.GetCustomizationAtLevel(CustomizationType.SCRIPT,
                    CustomizationConfigLevel.ANY, DeliverRequest.Player, registrationSettings);
                string defaultStylesheetCustomization = Exporter.GetCustomizationAtLevel(CustomizationType.STYLESHEET,
                    CustomizationConfigLevel.ANY, DeliverRequest.Player, registrationSettings);

                // Place JS customization files in specific locations
                if (!string.IsNullOrEmpty(courseScriptCustomization))
                {
                    // A course-level customization takes precedence over the player-level one;
                    // when neither exists, the variable keeps whatever `GetCustomizationAtLevel`
                    // returned at the ANY level.
                    defaultScriptCustomization = OFFLINE_PATH_PLACEHOLDER + "/" +
                                                 Exporter.COURSE_LEVEL_JS_CUSTOMIZATION_FILENAME;
                }
                else if (!string.IsNullOrEmpty(defaultScriptCustomization))
                {
                    defaultScriptCustomization = Exporter.PLAYER_LEVEL_JS_CUSTOMIZATION_FILENAME;
                }

                if (!string.IsNullOrEmpty(courseLogoCustomization))
                {
                    // The extension is taken from the last '.'; for example "logo.png" gives
                    // ".png". A name with no '.' makes `LastIndexOf` return -1, and `Substring`
                    // then throws.
                    string extension = courseLogoCustomization.Substring(courseLogoCustomization.LastIndexOf('.'));
                    defaultLogoCustomization = OFFLINE_PATH_PLACEHOLDER + "/" +
                                               Exporter.COURSE_LEVEL_LOGO_CUSTOMIZATION_FILENAME + extension;
                }
                else if (!string.IsNullOrEmpty(defaultLogoCustomization))
                {
                    // Same extension rule for the player-level logo, which is mapped to the
                    // player-level logo file name with that extension.
                    string extension = defaultLogoCustomization.Substring(defaultLogoCustomization.LastIndexOf('.'));
                    defaultLogoCustomization = Exporter.PLAYER_LEVEL_LOGO_CUSTOMIZATION_FILENAME + extension;
                }

                //CSS customization files
                if (!string.IsNullOrEmpty(courseStylesheetCustomization))
                {
                    defaultStylesheetCustomization = OFFLINE_PATH_PLACEHOLDER + "/" +
                                                     Exporter.COURSE_LEVEL_CSS_CUSTOMIZATION_FILENAME;
                }
                else if (!string.IsNullOrEmpty(defaultStylesheetCustomization))
                {
                    defaultStylesheetCustomization = Exporter.PLAYER_LEVEL_CSS_CUSTOMIZATION_FILENAME;
                }

                // All three customization values are written for offline output, including null or
                // empty ones when no customization was found at any level.
                result.Append("RSCP_CFG.clientCustomizationScript = " +
                              JavaScript.Write(defaultScriptCustomization) + ";\r\n");
                result.Append("RSCP_CFG.clientCustomizationStylesheet = " +
                              JavaScript.Write(defaultStylesheetCustomization) + ";\r\n");
                result.Append("RSCP_CFG.modernLogo = " +
                              JavaScript.Write(defaultLogoCustomization) + ";\r\n");
            }
            else if (DeliverRequest.Player == DeliverPlayer.modern)
            {
                // Use Modern Player customizations of any level (configured courses will still get appropriate files)
                result.Append("RSCP_CFG.clientCustomizationScript = " +
                              JavaScript.Write(registrationSettings.ModernPlayerCustomizationScriptUrl) + ";\r\n");
                // For the modern player the customization script, stylesheet and logo values come
                // straight from the registration settings, with none of the offline branch's
                // file-name mapping.
                result.Append("RSCP_CFG.clientCustomizationStylesheet = " +
                              JavaScript.Write(registrationSettings.ModernPlayerCustomizationStylesheetUrl) + ";\r\n");
                result.Append("RSCP_CFG.modernLogo = " +
                              JavaScript.Write(registrationSettings.ModernPlayerCustomizationLogo) + ";\r\n");
            }
            else if (DeliverRequest.Player == DeliverPlayer.legacy)
            {
                // For the legacy player a non-empty integration stylesheet URL is written alone,
                // and the legacy customization script and stylesheet are then not emitted.
                var cssUrl = Integration.Implementation.GetUrlToStyleSheet(DeliverRequest.Request);
                if (cssUrl != "")
                {
                    result.Append("RSCP_CFG.legacyStylesheetUrl = " + JavaScript.Write(cssUrl) +
                      ";\r\n");
                }
                else
                {
                    result.Append("RSCP_CFG.clientCustomizationScript = " +
                      JavaScript.Write(registrationSettings.LegacyPlayerCustomizationScriptUrl) + ";\r\n");
                    result.Append("RSCP_CFG.clientCustomizationStylesheet = " +
                      JavaScript.Write(registrationSettings.LegacyPlayerCustomizationStylesheetUrl) + ";\r\n");
                }
               
            }

            // This check is separate from the chain above, so a legacy offline delivery also gets
            // the support frames and help page. It reads `OtherPages[0]` to `[2]` as the top, left
            // and exit frames, so it needs at least three entries.
            if (DeliverRequest.Player == DeliverPlayer.legacy)
            {
                result.Append("RSCP_CFG.legacySupportFrames = {\r\n");
                result.Append("  top: " + DeliverRequest.Attempt.CosmeticInfo.OtherPages[0].ToJavaScriptObject("  ") +
                              ",\r\n");
                result.Append("  left: " + DeliverRequest.Attempt.CosmeticInfo.OtherPages[1].ToJavaScriptObject("  ") +
                              ",\r\n");
                result.Append("  exit: " + DeliverRequest.Attempt.CosmeticInfo.OtherPages[2].ToJavaScriptObject("  ") +
                              "\r\n");
                result.Append("};\r\n");

                result.Append("RSCP_CFG.helpPage = " + DeliverRequest.Attempt.CosmeticInfo.HelpPage.ToJavaScriptObject("") + ";\r\n");
            }

            result.Append("\r\n");
            result.Append("RSCP_CFG.mediaContentStylesheet = " +
                          JavaScript.Write(registrationSettings.MediaContentStylesheetPath) + ";\r\n");
            result.Append("RSCP_CFG.pdfContentStylesheet = " +
                          JavaScript.Write(registrationSettings.PDFContentStylesheetPath) + ";\r\n");
            result.Append("RSCP_CFG.audioVideoContentStylesheet = " +
                          JavaScript.Write(registrationSettings.AudioVideoContentStylesheetPath) + ";\r\n");
            result.Append("RSCP_CFG.mediaContentCompletionThreshold = " +
                          JavaScript.Write(registrationSettings.MediaContentCompletionThreshold) + ";\r\n");
            result.Append("RSCP_CFG.webContentForceNewWindow = " +
                          JavaScript.Write(registrationSettings.WebContentForceNewWindow) + ";\r\n");
            result.Append("RSCP_CFG.pdfPageViewThreshold = " +
                          JavaScript.Write(registrationSettings.PDFContentPageDurationThreshold) + ";\r\n");
            result.Append("RSCP_CFG.pdfDownloadButton = " +
                          JavaScript.Write(registrationSettings.PDFDownloadButton) + ";\r\n");
            // The enum name has underscores turned into hyphens and is lowercased; for example a
            // name "A_B" is written as "a-b".
            result.Append("RSCP_CFG.pdfContentScaling = " +
                          JavaScript.Write(registrationSettings.PDFContentScaling.ToString().Replace("_", "-")
                              .ToLowerInvariant()) + ";\r\n");

            // The enum name is lowercased and written as a string.
            result.Append("RSCP_CFG.dispatchStatusAuthoritativeSource = " +
                          JavaScript.Write(
                              registrationSettings.DispatchStatusAuthoritativeSource.ToString().ToLowerInvariant()) +
                          ";\r\n");

            // The origin trial tokens are written as a JS array literal.
            result.Append("RSCP_CFG.originTrialTokens = " +
                          JavaScript.WriteCollectionAsArray(registrationSettings.OriginTrialTokens, "") + ";\r\n");

            // At most one of these standard-specific blocks runs, checked in the order SCORM,
            // AICC, cmi5, LTI 1.1, LTI 1.3; any other standard adds nothing here.
            if (DeliverRequest.Attempt.Reg.Package.LearningStandard.IsScorm())
            {
                // The results page URL is built by the `ResultsPage` property and made absolute
                // only under the remote-deliver flag.
                result.Append("RSCP_CFG.scormResultsPage = " + JavaScript.Write(PrepareDeliverUrl(ResultsPage)) + ";\r\n");
                // Each flag is read as text through `GetConfigurationSetting` and converted by
                // `ConvertStringToBoolean`. The second argument handed over with each key is
                // "true" for 2004Enabled and "false" for the other two.
                result.Append("RSCP_CFG.is2004Enabled = " +
                              JavaScript.Write(
                                  CommonFunctions.ConvertStringToBoolean(
                                      Integration.Implementation.GetConfigurationSetting(
                                          "2004Enabled",
                                          "true"))) + ";\r\n");
                result.Append("RSCP_CFG.prerequisiteSkipBlocked = " +
                              JavaScript.Write(
                                  CommonFunctions.ConvertStringToBoolean(
                                      Integration.Implementation.GetConfigurationSetting(
                                          "PREREQUISITE_SKIP_BLOCKED",
                                          "false"))) +
                              ";\r\n");
                result.Append("RSCP_CFG.scormImmediateSyncCommit = " +
                              JavaScript.Write(
                                  CommonFunctions.ConvertStringToBoolean(
                                      Integration.Implementation.GetConfigurationSetting(
                                          "SCORMImmediateSyncCommit",
                                          "false"))) + ";\r\n");

                // Shared state storage is enabled only for SCORM 2004 packages, and only when the
                // system setting allows it.
                if (DeliverRequest.Attempt.Reg.Package.LearningStandard.IsScorm2004() && ConfigurationManager.GetSystemSettings().SSPEnabled)
                {
                    result.Append("RSCP_CFG.sspEnabled = true;\r\n");
                    // The storage limit is written from its string form, so the client receives it
                    // through `JavaScript.Write` of a string.
                    result.Append("RSCP_CFG.maxSspStorage = " +
                                  JavaScript.Write(DeliverRequest.Attempt.MaxSSPStorage.ToString()) + ";\r\n");
                }
            }
            else if (DeliverRequest.Attempt.Reg.Package.LearningStandard.IsAICC())
            {
                // The AICC results URL is always made absolute, because `forceAbsoluteUrls` is
                // true whatever the remote-deliver flag says.
                result.Append("RSCP_CFG.aiccResultsPage = " + JavaScript.Write(PrepareDeliverUrl(GetAiccResultsPage(), true)) + ";\r\n");
            } 
            else if (DeliverRequest.Attempt.Reg.Package.LearningStandard.IsCmi5()) {
                // cmi5 gets the launch template URL plus the AU data, which is already serialized
                // JSON and is inserted without further writing.
                result.Append("RSCP_CFG.cmi5LaunchTemplate = " + JavaScript.Write(PrepareDeliverUrl(Cmi5LaunchTemplate)) + ";\r\n");
                result.Append("RSCP_CFG.cmi5Aus = " + Cmi5AuData + ";\r\n");
            }
            else if (DeliverRequest.Attempt.Reg.Package.LearningStandard.IsLti11())
            {
                result.Append("RSCP_CFG.ltiLaunchTemplate = " +
                              JavaScript.Write(PrepareDeliverUrl(LtiLaunchTemplate)) +
                              ";\r\n");
            } else if (DeliverRequest.Attempt.Reg.Package.LearningStandard.IsLti13()) {
                // The connector returns already serialized parameters, which are inserted raw as
                // the value.
                result.Append("RSCP_CFG.oidcLoginParams = " +
                              Lti13OidcLoginInitiationTemplate + ";\r\n");
            }

            // Header additions are written only when they are not the empty string.
            if (DeliverRequest.Attempt.CosmeticInfo.HeaderAdditions != "")
            {
                result.Append("RSCP_CFG.headerAdditions = " +
                              JavaScript.Write(DeliverRequest.Attempt.CosmeticInfo.HeaderAdditions) + ";\r\n");
            }

            // Offline output is marked here, and both launch types are forced to frameset on the
            // package properties; this happens before the registration is serialized below, so the
            // serialized copy carries frameset.
            if (DeliverRequest.ForOffline)
            {
                result.Append("RSCP_CFG.isOffline = true;\r\n");
                DeliverRequest.Attempt.Reg.Package.Properties.PlayerLaunchType =
                    new LaunchType(LaunchTypeValue.FRAMESET);
                DeliverRequest.Attempt.Reg.Package.Properties.ScoLaunchType = new LaunchType(LaunchTypeValue.FRAMESET);
            }

            // `IncludeRegistration` is nullable, and null is treated the same as false.
            if (DeliverRequest.IncludeRegistration != null && DeliverRequest.IncludeRegistration.Value)
            {
                // We don't want to send parameters in the
                // <learningStandard>.<resourceIdentifier> element for LTI launches.
                if (DeliverRequest.Attempt.Reg.Package.LearningStandard.IsLti())
                {
                    // Only the first learning object's parameters are cleared, and only in memory,
                    // before serialization.
                    DeliverRequest.Attempt.Reg.Package.LearningObjects[0].Parameters = "";
                }

                // The registration is serialized last so that it reflects the changes made above:
                // the content-vault launch href, the offline launch types and the cleared LTI
                // parameters.
                result.Append("RSCP_CFG.registrationToDeliver = " +
                              DeliverRequest.Attempt.Reg.ToJavaScriptObject("  ") + ";\r\n");
            }

            return result.ToString();
        }

        /// <summary>
        /// Convenience overload that makes a URL absolute only when the remote-deliver flag is set.
        /// </summary>
        private string PrepareDeliverUrl(string page)
        {
            return PrepareDeliverUrl(page, false);
        }
        /// <summary>
        /// Returns `page` unchanged unless the flag or `forceAbsoluteUrls` is true. Null, empty and
        /// already absolute pages are also returned as given. Otherwise the request's absolute
        /// prefix is prepended, so "logger.aspx" becomes `GetAbsoluteUrlPrefix(request) +
        /// "logger.aspx"`.
        /// </summary>
        private string PrepareDeliverUrl(string page, bool forceAbsoluteUrls)
        {
            if (isAbsoluteRemoteDeliver || forceAbsoluteUrls)
            {
                if (!string.IsNullOrEmpty(page) && !AbsoluteUri.IsValid(page))
                {
                    return HttpUtilities.GetAbsoluteUrlPrefix(DeliverRequest.Request) + page;
                }
            }

            return page;
        }

        /// <summary>
        /// The SCORM results processor URL followed by a querystring that starts with '?'. With
        /// signed launch links, the plain configuration and registration values are replaced by a
        /// single jwt parameter that carries the same two values.
        /// </summary>
        private string ResultsPage
        {
            get
            {
                string restQuerystring = "?configuration=" + HttpUtility.UrlEncode(SerializedExternalConfig) +
                                      "&registration=" + HttpUtility.UrlEncode(SerializedExternalRegistrationId);

                if (DeliverRequest.ExternalConfig.Settings.ApiUseSignedLaunchLinks)
                {
                    ApiToken token = new ApiToken(DeliverRequest.ExternalConfig);
                    token.SetValue("registration", 
                        SerializedExternalRegistrationId);
                    token.SetValue("configuration", 
                        SerializedExternalConfig);

                    Int32 tokenPostbackValidHours = DeliverRequest.ExternalConfig.Settings.ApiTokenPostbackValidHours;
                    // The expiry is in seconds since the epoch: the current milliseconds divided
                    // by 1000, plus the hours times 3600. For example, 24 valid hours adds 86400
                    // seconds.
                    token.Expiry = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow) / 1000 + 
                                   tokenPostbackValidHours * 60 * 60; // reported in seconds since epoch

                    // The token replaces the whole plain querystring built above.
                    restQuerystring = "?jwt=" + token.BuildToken();
                }

                return Integration.Implementation.GetUrlToScormResultsProcessor(DeliverRequest.ExternalRegistration,
                    DeliverRequest.Request, DeliverRequest.ExternalConfig) + restQuerystring;
            }
        }

        /// <summary>
        /// Chooses '?' or '&amp;' depending on whether the processor URL already has a query, then
        /// appends the tracking and force-review flags when they are set. For example, "proc.aspx"
        /// with tracking true and forceReview false gives
        /// "proc.aspx?tracking=True&amp;forceReview=False". With neither set, only the bare
        /// separator is appended.
        /// </summary>
        private string GetAiccResultsPage()
        {
            string page = Integration.Implementation.GetUrlToAiccRequestProcessor(
                DeliverRequest.ExternalRegistration,
                DeliverRequest.Request, DeliverRequest.ExternalConfig);
            string parms = (!page.Contains("?")) ? "?" : "&";
            if (DeliverRequest.TrackingEnabled != null)
            {
                parms += "tracking=" + DeliverRequest.TrackingEnabled.Value;
            }

            if (DeliverRequest.ForceReview != null)
            {
                // A length above 1 means tracking was already added after the leading separator.
                // With a URL that already has '?' and only force-review set, the result is
                // "&forceReview=False".
                if (parms.Length > 1)
                {
                    parms += "&"; // not the first parameter
                }

                parms += "forceReview=" + DeliverRequest.ForceReview.Value;
            }

            // The processor URL is requested again with the same arguments as above, and the
            // collected parameters are appended to it.
            return Integration.Implementation.GetUrlToAiccRequestProcessor(DeliverRequest.ExternalRegistration,
                                                                             DeliverRequest.Request,
                                                                             DeliverRequest.ExternalConfig) + parms;
        }

        /// <summary>
        /// Builds the LTI 1.1 launch URL for the first learning object. The culture code, when
        /// present, is always a plain parameter. In signed mode the remaining values travel inside
        /// a jwt; otherwise they are plain parameters.
        /// </summary>
        private string LtiLaunchTemplate
        {
            get
            {
                var ltiEndpoint = Integration.Implementation.GetScormEngineUrl("LtiLaunch");
                IDictionary<string, string> queryParams = new Dictionary<string, string>();

                LearningObject learningObject = DeliverRequest.Attempt.Reg.Package.LearningObjects[0];
                if (DeliverRequest.CultureCode != null)
                {
                    // The culture code is added outside the token in both modes.
                    queryParams.Add(HttpParam.GetValue(HttpParameters.CC), DeliverRequest.CultureCode);
                }

                if (DeliverRequest.ExternalConfig.Settings.ApiUseSignedLaunchLinks)
                {
                    ApiToken token = new ApiToken(DeliverRequest.ExternalConfig);
                    token.SetValue(HttpParam.GetValue(HttpParameters.REGISTRATION), SerializedExternalRegistrationId);
                    
                    int tokenPostbackValidHours = DeliverRequest.ExternalConfig.Settings.ApiTokenPostbackValidHours;
                    token.Expiry = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow) / 1000 + 
                                   tokenPostbackValidHours * 60 * 60; // reported in seconds since epoch
                    // In signed mode the launch history id is set in the token even when null,
                    // whereas the plain branch below adds it only when it is non-null.
                    token.SetValue(HttpParam.GetValue(HttpParameters.LH), DeliverRequest.Attempt.LaunchHistoryId);
                    token.SetValue(HttpParam.GetValue(HttpParameters.RESOURCE_LINK_ID), 
                        learningObject.DatabaseIdentifier);
                    if (DeliverRequest.PackageStr != null)
                    {
                       token.SetValue(HttpParam.GetValue(HttpParameters.PACKAGE), DeliverRequest.PackageStr);   
                    }
                    
                    queryParams.Add("jwt", token.BuildToken());
                }
                else
                {
                    // Configuration is a plain parameter only in unsigned mode; the token itself
                    // is constructed from `ExternalConfig`.
                    queryParams.Add(HttpParam.GetValue(HttpParameters.CONFIGURATION),
                        SerializedExternalConfig);
                    queryParams.Add(HttpParam.GetValue(HttpParameters.REGISTRATION),
                        SerializedExternalRegistrationId);
                    queryParams.Add(HttpParam.GetValue(HttpParameters.RESOURCE_LINK_ID),
                        learningObject.DatabaseIdentifier);
                    if (DeliverRequest.Attempt.LaunchHistoryId != null)
                    {
                        queryParams.Add(HttpParam.GetValue(HttpParameters.LH), DeliverRequest.Attempt.LaunchHistoryId);
                    }
                    if (DeliverRequest.PackageStr != null)
                    {
                        queryParams.Add(HttpParam.GetValue(HttpParameters.PACKAGE), DeliverRequest.PackageStr);
                    }
                }
                

                StringBuilder builder = new StringBuilder(ltiEndpoint);
                // The first parameter gets '?' unless the endpoint already has one. `UrlEncode`
                // turns spaces into '+' and a literal '+' into "%2b", so the `Replace` changes
                // only spaces, e.g. "a b" becomes "a+b" and then "a%20b".
                bool addQmark = !ltiEndpoint.Contains("?");
                foreach (KeyValuePair<string, string> keyVal in queryParams)
                {
                    builder.Append((addQmark ? "?" : "&") + keyVal.Key + "=" +
                                   HttpUtility.UrlEncode(keyVal.Value).Replace("+", "%20"));
                    addQmark = false;
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Gets the LTI credentials connector plugin chosen by the package's `ConnectorId` and
        /// returns its serialized OIDC login parameters, which the caller inserts into the script
        /// as they are.
        /// </summary>
        private string Lti13OidcLoginInitiationTemplate
        {
            get
            {
                ILtiCredentialsContentConnector credentialsConnector = EnginePluginManager.GetPluginInstance
                                                                       <ILtiCredentialsContentConnector>(typeof(ILtiCredentialsContentConnector), 
                                                                           new PluginConfigurationRepository(DeliverRequest.ExternalConfig),
                                                                           DeliverRequest.Attempt.Reg.Package.ConnectorId,
                                                                           DeliverRequest.ExternalConfig);

                return credentialsConnector.GetSerializedOidcParameters(DeliverRequest.ExternalRegistration, 
                                                                        DeliverRequest.ExternalConfig);
            }
        }

        /// <summary>
        /// Builds the cmi5 AU launch URL from the registration plus, when present, launch history,
        /// force review and remote URL key. In signed mode all of these go into the token and only
        /// jwt appears in the URL. Otherwise configuration and each value appear as plain
        /// parameters.
        /// </summary>
        private string Cmi5LaunchTemplate
        {
            get
            {
                var cmi5AuLaunch = Integration.Implementation.GetScormEngineUrl("cmi5AuLaunch");
                IDictionary<HttpParameters, string> queryParams = new Dictionary<HttpParameters, string>();

                queryParams.Add(HttpParameters.REGISTRATION, SerializedExternalRegistrationId);

                if (DeliverRequest.Attempt.LaunchHistoryId != null)
                {
                    queryParams.Add(HttpParameters.LH, DeliverRequest.Attempt.LaunchHistoryId);
                }
                
                // Force review is written as its `bool.ToString` form, "True" or "False".
                if (DeliverRequest.ForceReview != null)
                {
                    queryParams.Add(HttpParameters.FORCE_REVIEW, 
                        DeliverRequest.ForceReview.Value.ToString());
                }

                if (!string.IsNullOrEmpty(DeliverRequest.RemoteUrlKey))
                {
                    queryParams.Add(HttpParameters.REMOTE_URL_KEY, 
                        DeliverRequest.RemoteUrlKey);
                }

                IDictionary<string, string> htmlParams = new Dictionary<string, string>();
                if (DeliverRequest.ExternalConfig.Settings.ApiUseSignedLaunchLinks)
                {
                    ApiToken token = new ApiToken(DeliverRequest.ExternalConfig);
                    
                    int tokenPostbackValidHours = DeliverRequest.ExternalConfig.Settings.ApiTokenPostbackValidHours;
                    token.Expiry = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow) / 1000 + 
                                   tokenPostbackValidHours * 60 * 60; // reported in seconds since epoch
                    
                    // Every collected value goes into the token under its `HttpParam` name, so
                    // none of them appears in plain text.
                    foreach (KeyValuePair<HttpParameters, string> keyVal in queryParams)
                    {
                        token.SetValue(HttpParam.GetValue(keyVal.Key), keyVal.Value);
                    }
                    
                    htmlParams.Add("jwt", token.BuildToken());
                }
                else
                {
                    htmlParams.Add("configuration", SerializedExternalConfig);
                    foreach (KeyValuePair<HttpParameters, string> keyVal in queryParams)
                    {
                        htmlParams.Add(HttpParam.GetValue(keyVal.Key), keyVal.Value);
                    }
                }

                StringBuilder builder = new StringBuilder(cmi5AuLaunch);
                bool addQmark = !cmi5AuLaunch.Contains("?");
                foreach (KeyValuePair<string, string> keyVal in htmlParams)
                {
                    // The same separator and encoding rule as the LTI template: '?' first unless
                    // the base URL already has one, and spaces become "%20".
                    builder.Append((addQmark ? "?" : "&") + keyVal.Key + "=" + HttpUtility.UrlEncode(keyVal.Value).Replace("+", "%20"));
                    addQmark = false;
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Loads the launch data for every AU in the package by package id and serializes it as
        /// JSON for direct insertion into `RSCP_CFG.cmi5Aus`.
        /// </summary>
        private string Cmi5AuData
        {
            get
            {
                var cmi5AusData = Retrieve.Implementation.GetAllCmi5AuLaunchData(DeliverRequest.Attempt.Reg.Package.Id, DeliverRequest.ExternalConfig);
                JsonConverter converter = JsonConverterHelper.DefaultInstance;

                return converter.SerializeToJSON(cmi5AusData, true);
            }
        }

        /// <summary>
        /// Appends the registration, configuration and package id, each URL-encoded, choosing
        /// '&amp;' when the URL already has a query and '?' otherwise.
        /// </summary>
        private string DebugLogPersistPage
        {
            get
            {
                string url = Integration.Implementation.GetUrlToDebugLogPersistPage(DeliverRequest.ExternalRegistration,
                    DeliverRequest.Request, DeliverRequest.ExternalConfig);
                string separator = url.Contains("?") ? "&" : "?";
                url += separator + "registration=" + HttpUtility.UrlEncode(SerializedExternalRegistrationId) +
                       "&configuration=" + HttpUtility.UrlEncode(SerializedExternalConfig) + "&packageId=" +
                       HttpUtility.UrlEncode(DeliverRequest.Attempt.Reg.Package.Id);
                return url;
            }
        }

        /// <summary>
        /// AICC packages use the minimal persisted config string and all others use the full one;
        /// the querystrings and tokens in this class read it from here.
        /// </summary>
        private string SerializedExternalConfig
        {
            get
            {
                return DeliverRequest.Attempt.Reg.Package.LearningStandard.IsAICC()
                           ? DeliverRequest.ExternalConfig.PersistToMinimalStringForAicc()
                           : DeliverRequest.ExternalConfig.PersistToString();
            }
        }

        /// <summary>
        /// Yields an empty string when there is no external registration, so querystrings then
        /// carry "registration=" with no value.
        /// </summary>
        private string SerializedExternalRegistrationId
        {
            get
            {
                return (DeliverRequest.ExternalRegistration != null)
                           ? DeliverRequest.ExternalRegistration.PersistToString()
                           : "";
            }
        }
    }
}
