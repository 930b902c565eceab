/*
 * Builds the URLs that launch Tin Can content: a launch page address followed by query parameters
 * for the endpoint, a Basic auth header, the actor, the activity id, the content token and
 * persisted external ids. The launch page is found first among the per-language links that
 * StoreLaunchLinks saves in the object store for the package. If none are stored, the activity's
 * own launch link is used, falling back to a V0.9 lookup when that activity is not found. The
 * result is then passed through Integration.Implementation.TinCanBuildLaunchLink and normalized.
 * GetNoPlayerUrl chooses between a preview link and a registration launch link, and
 * IsPackageLaunchable runs the same lookup once per request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.Caching;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public static class LaunchHelper
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (LaunchHelper));

        /// <summary>
        /// Launches with tracking enabled, so a launch token is created and no process=false
        /// parameter is added.
        /// </summary>
        public static string GenerateLaunchLink(HttpRequest requestContext, ExternalRegistrationId registration, ExternalConfiguration config)
        {
            return GenerateLaunchLink(requestContext, registration, config, false);
        }

        public static string GenerateLaunchLink(HttpRequest requestContext, ExternalRegistrationId registration, ExternalConfiguration config, bool trackingDisabled)
        {
            // Maps the external registration to a SCORM registration id first, then to the Tin Can
            // registration id that goes into the registration parameter.
            string tcRegId = GetTCRegistrationId(registration, config);
            var webPathBase = HttpUtilities.GetAbsoluteUrlPrefix(requestContext);
            var launchLink = GenerateLaunchLink(webPathBase, registration, tcRegId, HttpUtil.GetUserLanguages(requestContext),
                                                trackingDisabled, config);
            // The length is only logged as a warning; the link is returned unchanged whatever its
            // length.
            int launchLinkLength = webPathBase.Length + launchLink.Length;
            if(launchLinkLength>2048)
            {
                Logger.WarningFormat("The length of the generated URL is: {0}. URLs longer than 2048 characters can break in some browsers (e.g. IE).", launchLinkLength);
            }

            return launchLink;
        }

        /// <summary>
        /// Generate the launch link for a Tin Can API registration
        /// </summary>
        /// <param name="absoluteUrlPrefix"></param>
        /// <param name="registration"></param>
        /// <param name="registrationId"></param>
        /// <param name="langPrefs"></param>
        /// <param name="trackingDisabled"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public static string GenerateLaunchLink(string absoluteUrlPrefix, ExternalRegistrationId registration, string registrationId, string[] langPrefs, bool trackingDisabled, ExternalConfiguration config)
        {
            Actor actor = Integration.Implementation.TinCanGetActor(registration, config);
            string activityId = TinCanUtils.GetActivityId(registration, config);

            TCAPIContext ctx = Integration.Implementation.TinCanBuildContext(config, true);
            // Marks the context as one built for a launch link before it is used to look up the
            // launch page and endpoint.
            ctx.LaunchLink = true;
            ctx.ExternalRegistrationId = registration;

            // The package is identified from the package id cached on the registration, not from a
            // separate argument.
            string packageId = Integration.Implementation.GetScormPackageIdFromExternalPackageId(registration.GetCachedExternalPackageId(), config);
            string launchLinkStr = GetActivityLaunchLink(activityId, packageId, langPrefs, ctx);

            string endpoint = Integration.Implementation.TinCanGetEndpointURL(ctx, absoluteUrlPrefix);
            // With tracking disabled the token is empty, so auth becomes Basic followed by the
            // encoding of a lone colon.
            string token = trackingDisabled ? "" : Persist.Implementation.TinCanCreateLaunchToken(registration, config);
            string auth = GetBasicAuthToken(token);
            string contentToken = GetContentToken(ctx, config, registration);
            string contentEndpoint = GetContentEndpoint(ctx, absoluteUrlPrefix);

            // The grouping parameter repeats the activity id, and the external registration and
            // configuration travel in the URL in persisted form.
            IDictionary<string, string> ltiParams = new Dictionary<string, string>
                                                {
                                                    {"endpoint", endpoint},
                                                    {"auth", auth},
                                                    {"actor", GetV09ActorJson(actor)},
                                                    {"registration", registrationId},
                                                    {"activity_id", activityId},
                                                    {"grouping", activityId},
                                                    { "content_token", contentToken },
                                                    { "content_endpoint", contentEndpoint}, 
                                                    { "externalRegistration", registration.PersistToString()},
                                                    { "externalConfiguration", config.PersistToStringTryToMinify(true) }
                                                };
            if (trackingDisabled)
                ltiParams.Add("process", "false");

            var launchLinkBuilder = new System.Text.StringBuilder(launchLinkStr);
            // If the launch page already has a query string, every parameter is joined with an
            // ampersand instead of starting a new query.
            bool isFirstParam = (!launchLinkStr.Contains("?"));
            foreach (var ltiParam in ltiParams)
            {
                // UrlEncode writes a space as + and a literal + as %2b, so the replacement changes
                // only spaces: "a b+c" becomes "a%20b%2bc".
                launchLinkBuilder.Append((isFirstParam ? "?" : "&") + ltiParam.Key + "=" + HttpUtility.UrlEncode(ltiParam.Value).Replace("+", "%20"));
                isFirstParam = false;
            }

            return launchLinkBuilder.ToString();
        }

        /// <summary>
        /// Stores a package's per-language launch links as JSON in the object store, under the
        /// ObjectKeyMapper key that GetPackageLaunchLink reads. With a null package id it returns
        /// without storing anything.
        /// </summary>
        public static void StoreLaunchLinks(LangDictionary launchLinks, string scormPackageId, string packageWebPath, TCAPIContext ctx)
        {
            if (scormPackageId == null)
            {
                return;
            }

            //Converting to completely web paths for the api model
            var launchLinksWebPath = new LangDictionary();
            string webPath;
            foreach (var linkAndLang in launchLinks)
            {
                // The check ignores case and also matches https, so any link beginning with http
                // is kept as given.
                if (linkAndLang.Value.ToLowerInvariant().StartsWith("http"))
                {
                    webPath = linkAndLang.Value;
                }
                else
                {
                    // Relative links are joined to the package web path with exactly one slash:
                    // "/content/pkg" and "index.html" give "/content/pkg/index.html".
                    webPath = packageWebPath + (packageWebPath.EndsWith("/") ? "" : "/") + linkAndLang.Value;
                }
                // If a language key appears again, the later link replaces the earlier one instead
                // of Add throwing.
                if (launchLinksWebPath.ContainsKey(linkAndLang.Key))
                {
                    launchLinksWebPath.Remove(linkAndLang.Key);
                }
                launchLinksWebPath.Add(linkAndLang.Key, webPath);
            }
            string launchLinksJson = TinCanJsonConverter.Instance.SerializeToJSON(launchLinksWebPath);
            
            IObjectStore store = TCAPI.CreateTinCanFacilities(ctx.ExternalConfiguration).ObjectStore;
            var keymapper = new ObjectKeyMapper(ctx);
            store.set(keymapper.LaunchLinkKey(scormPackageId), launchLinksJson);

        }

        /// <summary>
        /// Builds a link that launches a package without a registration. It uses a placeholder
        /// actor, an auth header built from an empty token, a content token tied to the package id,
        /// and process=false. It adds no registration or externalRegistration parameter and logs no
        /// length warning.
        /// </summary>
        public static string GeneratePreviewLink(HttpRequest requestContext, ExternalPackageId externalPackageId, ExternalConfiguration config)
        {
            var webPathBase = HttpUtilities.GetAbsoluteUrlPrefix(requestContext);
            var langs = HttpUtil.GetUserLanguages(requestContext);
            
            string packageId = Integration.Implementation.GetScormPackageIdFromExternalPackageId(externalPackageId, config);
            string activityId = Retrieve.Implementation.GetTinCanActivityId(packageId, config);
            
            TCAPIContext ctx = Integration.Implementation.TinCanBuildContext(config, true);
            ctx.LaunchLink = true;
            string launchLinkStr = GetActivityLaunchLink(activityId, packageId, langs, ctx);

            var endpoint = Integration.Implementation.TinCanGetEndpointURL(ctx, webPathBase);
            
            //This is a gross hack for the moment since the actor should not be included in the launch URL at all for preview links
            //The preview link and actual player implementation should change to maybe to ask the wrapper for an actor if it needs one.
            var actor = new Actor () {
                Name = "Preview Actor",
                Mbox = "mailto:preview@test.com"
            };

            var contentToken = GetContentToken(ctx, config, externalPackageId);
            string contentEndpoint = GetContentEndpoint(ctx, webPathBase);

            IDictionary<string, string> ltiParams = new Dictionary<string, string>
                                                {
                                                    {"endpoint", endpoint},
                                                    {"auth", GetBasicAuthToken("")},
                                                    {"actor", GetV09ActorJson(actor)},
                                                    {"activity_id", activityId },
                                                    {"grouping", activityId},
                                                    { "content_token", contentToken },
                                                    { "content_endpoint", contentEndpoint}, 
                                                    {"externalConfiguration", config.PersistToStringTryToMinify(true)},
                                                    {"process", "false" }
                                                };

            var launchLinkBuilder = new System.Text.StringBuilder(launchLinkStr);
            bool isFirstParam = (!launchLinkStr.Contains("?"));
            foreach (var ltiParam in ltiParams)
            {
                launchLinkBuilder.Append((isFirstParam ? "?" : "&") + ltiParam.Key + "=" + HttpUtility.UrlEncode(ltiParam.Value).Replace("+", "%20"));
                isFirstParam = false;
            }

            return launchLinkBuilder.ToString();
        }

        private static string GetContentEndpoint(TCAPIContext ctx, string absoluteUrlPrefix)
        {
            return TCAPIProcessorBase.GetContentEndpoint(ctx, absoluteUrlPrefix);
        }

        /// <summary>
        /// Creates a content token only when the context marks the content as protected; otherwise
        /// the content_token parameter is an empty string.
        /// </summary>
        private static string GetContentToken(TCAPIContext ctx, ExternalConfiguration config, ExternalId externalId)
        {
            return ctx.IsContentProtected ? Persist.Implementation.TinCanCreateContentToken(externalId, config) : "";
        }

        /// <summary>
        /// If the generated link is relative and the remote launch page URL is absolute, the link
        /// is prefixed with that URL's absolute prefix. Otherwise the link is returned as
        /// generated.
        /// </summary>
        public static string GetNoPlayerUrl(ExternalRegistrationId externalRegistration, ExternalPackageId externalPackage, ExternalConfiguration externalConfig, HttpRequest request, bool isTracking)
        {
            string noPlayerLaunchUrl = GetTinCanLaunchUrl(externalRegistration, externalPackage, externalConfig, request, isTracking);

            if (!noPlayerLaunchUrl.ToLowerInvariant().StartsWith("http"))
            {
                // if external wrapper launch page is specified, but isn't returning absolute URL, context root is needed
                string webPath = Integration.Implementation.GetUrlToRemoteLaunchPage(externalRegistration, externalPackage, request, externalConfig);
                if (webPath.ToLowerInvariant().StartsWith("http"))
                {
                    return HttpUtilities.GetAbsoluteUrlPrefix(webPath) + noPlayerLaunchUrl;
                }
            }
            return noPlayerLaunchUrl;
        }

        private static string GetTinCanLaunchUrl(ExternalRegistrationId externalRegistration, ExternalPackageId externalPackage, ExternalConfiguration externalConfig, HttpRequest request, bool isTracking)
        {
            string launchUrl = null;

            // A preview link is built only when there is a package but no registration; in every
            // other case a registration launch is built, with tracking disabled when isTracking is
            // false.
            if (externalRegistration == null && externalPackage != null)
            {
                launchUrl = GeneratePreviewLink(request, externalPackage, externalConfig);
            }
            else
            {
                bool trackingDisabled = !isTracking;
                launchUrl = GenerateLaunchLink(request, externalRegistration, externalConfig, trackingDisabled);
            }

            return launchUrl;
        }

        /// <summary>
        /// Returns null when nothing is stored for the package. Otherwise it returns the stored
        /// link that best matches the language preferences.
        /// </summary>
        private static string GetPackageLaunchLink(string scormPackageId, string[] langPrefs, TCAPIContext ctx)
        {
            string launchLinkStr = null;
            IObjectStore store = TCAPI.CreateTinCanFacilities(ctx.ExternalConfiguration).ObjectStore;
            var keymapper = new ObjectKeyMapper(ctx);
            var launchLinksJson = (string)store.get(keymapper.LaunchLinkKey(scormPackageId));
            if(!string.IsNullOrEmpty(launchLinksJson))
            {
                var launchLinks = (LangDictionary)TinCanJsonConverter.Instance.DeserializeJSON(launchLinksJson, typeof(LangDictionary));
                launchLinkStr = launchLinks.GetBestLanguageMatch(langPrefs, true).ToString();
            }
            return launchLinkStr;
        }

        private static string GetActivityLaunchLink(string activityId, string scormPackageId, string[] langPrefs, TCAPIContext ctx)
        {
            string launchLinkStr = GetPackageLaunchLink(scormPackageId, langPrefs, ctx);
            // Only when no stored link exists does the lookup fall back to the activity
            // definition. A NotFoundException from the current model triggers a second lookup
            // through the V0.9 model with a wrapped context.
            if (launchLinkStr == null)
            {
                try
                {
                    launchLinkStr = TinCanActivity.GetLaunchLink(activityId, langPrefs, ctx);
                }
                catch (NotFoundException)
                {
                    launchLinkStr = V09.TinCanActivity.GetLaunchLink(activityId, langPrefs, new V09.TCAPIContext(ctx));
                }
                
            }
            // Both stored and activity links pass through the integration hook and path
            // normalization, so every caller gets the same final form.
            launchLinkStr = Integration.Implementation.TinCanBuildLaunchLink(ctx, launchLinkStr);
            return launchLinkStr.NormalizeWebPath(ctx.ExternalConfiguration);
        }

		/// <summary>
		/// Packages that are not Tin Can always count as launchable. For Tin Can packages, the
		/// answer is whether a launch link can be found, with no language preferences given.
		/// </summary>
		public static bool IsPackageLaunchable(Package pkg, ExternalPackageId pkgId, ExternalConfiguration config)
		{
			if (!pkg.LearningStandard.IsTinCan())
			{
				return true;
			}
			ICache<string, object> requestChache = RequestCache.GetCache();
            // The key is per package id in the request cache, so each package is checked at most
            // once per request, and a false result is cached as well.
            string launchableCacheKey = "launchable_cache_" + pkg.Id;
            bool? launchable = (bool?)requestChache[launchableCacheKey];
            if (!launchable.HasValue)
			{
                string activityId = Retrieve.Implementation.GetTinCanActivityId(pkg.Id, config);
                string launchLink = null;
                try
                {
                    launchLink = GetActivityLaunchLink(activityId, pkg.Id, null, Integration.Implementation.TinCanBuildContext(config, false));
                }
                catch (Exception e)
                {
                    // Any exception while finding the link leaves it null, which makes the package
                    // count as not launchable.
                    Logger.Debug("IsPackageLaunchable exception getting launch link, expected to happen for un-launchable packages", e);
                }
                
                launchable = !string.IsNullOrEmpty(launchLink);
                requestChache[launchableCacheKey] = launchable;
			}
			return launchable.Value;
		}

        private static string GetV09ActorJson(Actor actor)
        {
            // Actors are always sent in the V0.9 model, serialized with the non-strict converter.
            var actor095 = new V09.Actor(actor);
            return V09.Json.TinCanJsonConverter.NonStrictInstance.SerializeToJSON(actor095);
        }

        private static string GetTCRegistrationId(ExternalRegistrationId reg, ExternalConfiguration config)
        {
            string scormRegId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(reg, config);
            return Retrieve.Implementation.GetTinCanRegistrationId(scormRegId, config);
        }

        /// <summary>
        /// Builds a Basic credential with an empty user name and the token as password: token "abc"
        /// gives Basic plus the encoding of ":abc".
        /// </summary>
        private static string GetBasicAuthToken(string token)
        {
            return "Basic " + HttpUtil.Base64Encode(":" + token);
        }
    }
}
