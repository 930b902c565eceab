/*
 * Builds the launch URL for one cmi5 assignable unit and records the launch on the learning record
 * store. LaunchAu loads the actor, package and registration-to-AU map, and abandons and deletes
 * any session already stored for the registration. It then creates a pre-launch session with a
 * fetch token and launch mode, and saves the AU's launch data as a state document. After storing a
 * Launched statement, it returns the AU address with endpoint, actor, registration, activityId and
 * fetch query parameters, where fetch is built by GetFetchUrl. Media-file AUs are redirected to
 * the player's cmi5 media page, and relative AU addresses are made absolute against the remote
 * delivery base.
 */
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Documents;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic;
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.Engine;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    /// <summary>
    /// Stateless helper; the only static state is the logger used when abandoning sessions.
    /// </summary>
    public static class Cmi5LaunchHelper
    {
        #region Methods

        /// <summary>
        /// auId must be a key of the package's AllLearningObjects, and a map record must exist for
        /// the registration and that object's database id, or InvalidOperationException is thrown.
        /// Statements and the launch-data document are written before the URL is returned, so a
        /// failure in any later step can leave them stored without a URL reaching the caller.
        /// </summary>
        public static String LaunchAu(String auId, String launchHistoryId, String centralAbsoluteUrlPrefix, String remoteAbsoluteUrlPrefix, String returnURL, String remoteUrlKey, Boolean forceReview, Boolean forceBrowse, ExternalRegistrationId extReg, ExternalConfiguration extCfg)
        {
            // Get the user and course
            Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(extReg, extCfg);
            Actor actor = Integration.Implementation.TinCanGetActor(extReg, extCfg);

            Package pkg = extReg.GetPackage(extCfg);
            TCAPIContext launchContext = Integration.Implementation.TinCanBuildContext(extCfg);
            launchContext.ExternalRegistrationId = extReg;

            LearningObject lo = (LearningObject)pkg.AllLearningObjects[auId];
            // Runs before the new pre-launch session is created, so any session stored for this
            // registration is closed with an Abandoned statement and deleted first.
            AbandonAnyExistingSession(extReg, actor, extCfg);

            Cmi5RegistrationToAu map = Cmi5RegistrationToAu.Load(extReg, lo.DatabaseIdentifier, extCfg);
            if (map == null)
            {
                throw new InvalidOperationException("Unable to load Cmi5RegistrationToAu map record for registration = " + extReg + " and scormObjectId = " + lo.DatabaseIdentifier);
            }

            Session session = Session.CreatePreLaunchSession(map, extCfg);
            session.LaunchHistoryId = launchHistoryId;
            session.LastRequestTime = DateTime.UtcNow;

            launchContext.Cmi5Session = session;

            // determine launch mode
            LaunchModeValue launchMode = LaunchModeValue.NORMAL;
            // Precedence is browse, then review, then normal: forceBrowse=true with
            // forceReview=true gives BROWSE, and forceBrowse=false with credit already recorded
            // gives REVIEW.
            if (forceBrowse)
            {
                launchMode = LaunchModeValue.BROWSE;
            }
            else if (forceReview || map.CreditRecorded(launchContext))
            {
                launchMode = LaunchModeValue.REVIEW;
            }

            String fetchToken = Persist.Implementation.TinCanCreateLaunchToken(extReg, extCfg);

            // The fetch token and the chosen mode are held on the session; the launch data below
            // reads the mode back from the session rather than from the local variable.
            session.SetLaunchDetails(fetchToken, launchMode);

            // Starts from the launch data stored for the AU at import time, then overlays the
            // registration-specific values held on the map record.
            LaunchData launchData = Retrieve.Implementation.GetCmi5AuLaunchData(lo.DatabaseIdentifier, extCfg);

            // We want to update some values not stored on the AU record itself
            // moveOn
            launchData.MoveOn = map.MoveOn;
            
            // masteryScore
            if (map.MasteryScore != Double.MinValue)
            {
                launchData.MasteryScore = new NullableDouble(map.MasteryScore);
            }

            // launchParameters
            // LaunchMethod won't alert differently here for forceReview/forceBrowse
            if (map.LaunchParameters != null)
            {
                launchData.LaunchParameters = map.LaunchParameters;
            }
            launchData.LaunchMode = session.LaunchMode;

            // Context Activities
            V10_ContextActivities contextActivities = new V10_ContextActivities();
            // The grouping activity is built from the learning object's ResourceIdentifier;
            // PopulateContextActivities then fills in the rest from the package tree.
            contextActivities.Grouping = new ContextActivityGroup(new TinCanActivity(lo.ResourceIdentifier));
            Helpers.PopulateContextActivities(contextActivities, pkg, lo.ItemIdentifier, true, extCfg);

            launchData.ContextTemplate = new Context();
            launchData.ContextTemplate.ContextActivities = contextActivities;
            launchData.ContextTemplate.Extensions = new Dictionary<string, Object>();
            // The context template carries the new session id under the cmi5 sessionid extension.
            launchData.ContextTemplate.Extensions.Add("https://w3id.org/xapi/cmi5/context/extensions/sessionid", session.Id);

            // Return URL
            launchData.ReturnURL = returnURL;

            // Entitlement Key Alternate
            String entitlementKeyAlternate = extReg.GetSettings(extCfg).Cmi5EntitlementKeyAlternate;
            // The alternate key is applied only when the registration setting is non-empty; an
            // existing EntitlementKey keeps its other fields, and one is created only when none is
            // present.
            if (!String.IsNullOrEmpty(entitlementKeyAlternate))
            {
                if (launchData.EntitlementKey == null)
                {
                    launchData.EntitlementKey = new EntitlementKey();
                }
                launchData.EntitlementKey.Alternate = entitlementKeyAlternate;
            }

            // Get URL stuff
            String endpoint = Integration.Implementation.TinCanGetEndpointURL(launchContext, centralAbsoluteUrlPrefix);
            String actorJson = TinCanJsonConverter.Instance.SerializeToJSON(actor);
            String registrationId = session.TinCanRegistrationId;
            String activityId = map.ActivityId;
            // The engine fetch URL can be relative; any address not starting with "http"
            // (case-insensitive, so "https" also passes) gets the central prefix, e.g.
            // "/cmi5Fetch?session=s1" becomes prefix + "/cmi5Fetch?session=s1".
            String fetchUrl = GetFetchUrl(session, extCfg);
            if (!fetchUrl.ToLowerInvariant().StartsWith("http"))
            {
                fetchUrl = centralAbsoluteUrlPrefix + fetchUrl;
            }

            IRegistrationSettings regCfg = extReg.GetSettings(extCfg);
            var packagePathTemp = Integration.Implementation.GetPathToPackage(extReg, extCfg);
            if (packagePathTemp == null)
                packagePathTemp = pkg.WebPath;

            String launchUrl = lo.Href;

            String placeholder = ImportHelper.GetMediaContentAUPlaceholder(extCfg);
            Boolean isCmi5MediaFile = false;
            // A media-file AU is detected by its Href starting with the placeholder's text before
            // its first '/'. The remainder after that slash position becomes the path segment. For
            // example, with placeholder "P/x" and Href "P/2", the segment is "2" and the launch
            // URL is the player directory + "cmi5-au/2/html/cmi5-mediaFile.html".
            if (launchUrl.StartsWith(placeholder.Substring(0, placeholder.IndexOf('/'))))
            {
                var mediaWebPath = launchUrl.Substring(placeholder.IndexOf('/') + 1);
                launchUrl = GetPlayerDirectory(extCfg) + GetMediaContentAUPath(mediaWebPath);
                isCmi5MediaFile = true;
            }

            // Only non-absolute addresses are rebased; an absolute AU URL is used as it stands.
            if (!AbsoluteUri.IsValid(launchUrl))
            {
                String newRelativeAddr = DefaultIntegration.DetermineRemoteDeliverUrl(regCfg.RemoteDeliverPageUrl, regCfg.RemoteDeliverPageUrlMap, remoteUrlKey);
                String newAbsPathBase = "";
                Regex fullyQualifiedUri = new Regex("^\\w+:\\/\\/", RegexOptions.IgnoreCase);
                if (!String.IsNullOrEmpty(newRelativeAddr) && fullyQualifiedUri.IsMatch(newRelativeAddr))
                {
                    newAbsPathBase = HttpUtilities.GetAbsoluteUrlPrefix(newRelativeAddr);
                }
                else
                {
                    newAbsPathBase = remoteAbsoluteUrlPrefix;
                }

                string resolvedPackagePath = "";
                // Media-file AUs keep an empty package path, because their launch URL already
                // starts with the player directory.
                if (!isCmi5MediaFile)
                    resolvedPackagePath = ContentVaultHelper.CreateContentVaultPathIfNecessary(regCfg, packagePathTemp, HttpUtil.GetCurrentRequest(), extCfg);

                var resolvedPackagePathFixed = resolvedPackagePath.ToLowerInvariant().StartsWith("http") ? "" : newAbsPathBase;
                launchUrl = resolvedPackagePathFixed + resolvedPackagePath + (resolvedPackagePath.EndsWith("/") ? "" : "/") + launchUrl.TrimStart(new char[] {'/'});
            }

            if (isCmi5MediaFile)
            {
                // create JSON object
                var converter = new JsonConverter(new JsonConverterConfiguration());
                // LaunchParameters must parse as a JSON object. IDictionary.Add rejects an
                // existing key, so the parameters must not already contain tracks,
                // qualityLevelSources or contentTitle when those are added.
                IDictionary launchParametersObject = converter.DeserializeJSONToMap(launchData.LaunchParameters);

                var contentLangToUrl = extReg.GetSettings(extCfg).ContentLangToUrl;
                if (contentLangToUrl != null)
                {
                    launchParametersObject.Add("tracks", contentLangToUrl);
                }

                if (extReg.GetSettings(extCfg).AudioVideoPlayer == AudioVideoPlayerValue.VideoJS)
                {
                    var qualityLevelSources = extReg.GetSettings(extCfg).AudioVideoPlayerQualitySourceList;
                    // Quality sources are added only for the VideoJS player and only when the list
                    // is non-empty.
                    if (qualityLevelSources.Length > 0)
                    {
                        launchParametersObject.Add("qualityLevelSources", qualityLevelSources);
                    }
                }

                // always add content title
                launchParametersObject.Add("contentTitle", pkg.LearningObjects[0].Title);

                // Only a present, non-empty contentPath is rewritten: first normalized, then
                // optionally regex-replaced with the package's public path, and finally passed
                // through the content vault resolution.
                if (launchParametersObject.Contains("contentPath") && !String.IsNullOrEmpty(launchParametersObject["contentPath"].ToString()))
                {
                    launchParametersObject["contentPath"] = CommonFunctions.NormalizeWebPath(launchParametersObject["contentPath"].ToString(), extCfg);

                    // massage the content path for self contained content by using
                    // the launch URL if the content path matches the pattern
                    Regex contentPathPattern = extReg.GetSettings(extCfg).MediaContentPathReplacementRegex;
                    if (!String.IsNullOrEmpty(contentPathPattern.ToString()) && contentPathPattern.IsMatch(launchParametersObject["contentPath"].ToString()))
                    {
                        // Uses the integration's package path, falling back to the package WebPath
                        // when that is null.
                        string publicPath = Integration.Implementation.GetPathToPackage(extReg, extCfg) ?? pkg.WebPath;

                        string massagedContentPath = contentPathPattern.Replace(launchParametersObject["contentPath"].ToString(), publicPath);

                        launchParametersObject["contentPath"] = massagedContentPath;
                    }

                    // we need to replace the url for content the content vault is configured for
                    String contentVaultLocationContentPath = ContentVaultHelper.CreateContentVaultPathIfNecessary(regCfg, packagePathTemp, launchParametersObject["contentPath"].ToString(), HttpUtil.GetCurrentRequest(), extCfg);
                    launchParametersObject["contentPath"] = contentVaultLocationContentPath;
                }

                // serialize back to launch parameters string
                launchData.LaunchParameters = converter.SerializeToJSON(launchParametersObject);
            }

            // The launch data is stored as the "LMS.LaunchData" state document under the map's
            // activity id, the actor and the session's registration, which are the same three
            // values passed on the query string.
            TinCan.Documents.DocumentContext documentContext = new StateContext(activityId, actor, registrationId);
            TinCan.Documents.Document document = new TinCan.Documents.Document();
            document.Context = documentContext;
            document.Id = "LMS.LaunchData";
            document.ContentType = "application/json";
            document.Contents = HttpUtil.StringToBytes(launchData.ToJSONString());
            launchContext.TinCanImplementation.SaveDocument(launchContext, document, null, false);

            // The Launched statement references the final launch URL, so it is prepared only after
            // all rewriting above.
            TinCan.Statement initializeStatement = StatementType.Launched.PrepareStatement(actor, session, launchUrl);
            launchContext.TinCanImplementation.StoreStatements(launchContext, new TinCan.Statement[] { initializeStatement });

            IDictionary<String, String> queryParams = new Dictionary<String, String>();
            queryParams.Add("endpoint", endpoint);
            queryParams.Add("actor", actorJson);
            queryParams.Add("registration", registrationId);
            queryParams.Add("activityId", activityId);
            queryParams.Add("fetch", fetchUrl);

            StringBuilder url = new StringBuilder(launchUrl);
            // The first parameter uses '?' unless the launch URL already has a query, in which
            // case every parameter uses '&'.
            Boolean isFirst = !launchUrl.Contains("?");
            foreach (KeyValuePair<String, String> param in queryParams)
            {
                // UrlEncode turns spaces into '+', which is then replaced with "%20", e.g. "a b" →
                // "a+b" → "a%20b".
                url.Append((isFirst ? "?" : "&") + param.Key + "=" + HttpUtility.UrlEncode(param.Value).Replace("+", "%20"));
                isFirst = false;
            }

            return url.ToString();
        }
        /// <summary>
        /// Does nothing when no session is stored for the registration. Otherwise it flags the
        /// session as abandoned, stores an Abandoned statement in a context carrying that session,
        /// and then deletes the session record.
        /// </summary>
        private static void AbandonAnyExistingSession(ExternalRegistrationId extReg, Actor actor, ExternalConfiguration extCfg)
        {
            Session session = Retrieve.Implementation.GetCmi5Session(extReg, extCfg);
            if (session != null)
            {
                Logger.DebugFormat("Abandoning cmi5 session {0} with registration {1} for new launch.", session.Id, extReg);
                TCAPIContext abandonContext = Integration.Implementation.TinCanBuildContext(extCfg);
                abandonContext.ExternalRegistrationId = extReg;
                abandonContext.Cmi5Session = session;
                TinCan.Statement abandonStatement = StatementType.Abandoned.PrepareStatement(actor, session);
                session.Abandoned = true;
                abandonContext.TinCanImplementation.StoreStatements(abandonContext, new TinCan.Statement[] { abandonStatement });
                Persist.Implementation.DeleteCmi5Session(session, extCfg);
            }
        }

        /// <summary>
        /// Appends the session id and the persisted form of extCfg to the engine's cmi5Fetch URL,
        /// using the same '?'/'&amp;' and %20 encoding as LaunchAu. The result may be relative, and
        /// LaunchAu prefixes it.
        /// </summary>
        private static String GetFetchUrl(Session session, ExternalConfiguration extCfg)
        {
            String baseUrl = Integration.Implementation.GetScormEngineUrl("cmi5Fetch");

            IDictionary<String, String> queryParams = new Dictionary<String, String>();
            queryParams.Add("session", session.Id);
            queryParams.Add("extCfg", extCfg.PersistToString());

            StringBuilder url = new StringBuilder(baseUrl);
            Boolean isFirst = !baseUrl.Contains("?");
            foreach (KeyValuePair<String, String> param in queryParams)
            {
                url.Append((isFirst ? "?" : "&") + param.Key + "=" + HttpUtility.UrlEncode(param.Value).Replace("+", "%20"));
                isFirst = false;
            }

            return url.ToString();
        }

        /// <summary>
        /// The argument is the segment taken from the AU Href after the placeholder, e.g. "2" gives
        /// "cmi5-au/2/html/cmi5-mediaFile.html".
        /// </summary>
        private static String GetMediaContentAUPath(string version)
        {
            return "cmi5-au/" + version + "/html/cmi5-mediaFile.html";
        }

        private static String GetPlayerDirectory(ExternalConfiguration extCfg)
        {
            IRegistrationSettings regCfg = ConfigurationManager.GetLaunchSettings(null, null, extCfg);

            String scormEngineRemoteDirectory = regCfg.RemoteDeliverPageUrl;
            if (String.IsNullOrEmpty(scormEngineRemoteDirectory))
            {
                scormEngineRemoteDirectory = Integration.Implementation.GetScormEngineUrl("RemoteLaunchPageUrl", "defaultui/player/");
            }

            if (!scormEngineRemoteDirectory.EndsWith("/"))
            {
                scormEngineRemoteDirectory += "/";
            }

            return scormEngineRemoteDirectory;
        }
        #endregion

        #region Properties

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(Cmi5LaunchHelper));

        #endregion
    }
}
