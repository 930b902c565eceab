using System;
using System.Web;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// The players the delivery code can generate for (compared with and passed as strings).
    /// </summary>
    public static class DeliverPlayer
    {
        public const string modern = "modern";
        public const string legacy = "legacy";
    }

    /// <summary>
    /// Everything DeliverScpRequiredCodeGenerator needs to write the player's start-up code: the
    /// attempt being delivered, the configuration, the request and the display options.
    /// </summary>
    public class DeliverRequest
    {
        public DeliverRequest(ExternalConfiguration externalConfig, PlayerConfigurationSchema playerConfig,
                              ExternalPackageId externalPackage, ExternalRegistrationId externalRegistration,
                              HttpRequest request, HttpResponse response)
        {
            ExternalConfig = externalConfig;
            ExternalPackage = externalPackage;
            ExternalRegistration = externalRegistration;
            Request = request;
            Response = response;
            Player = DeliverPlayer.modern;

            // A registration is delivered for real; a course alone is delivered as a preview.
            if (externalRegistration != null)
            {
                Attempt = Delivery.Implementation.GetAttemptInfo(externalRegistration, externalConfig, true);
            }
            else
            {
                Attempt = Delivery.Implementation.GetAttemptInfoForPreview(externalPackage, externalConfig);
            }
            // A player that passes its launch's parameters (its configuration, or their token) gets the exit address its launch
            // was given (RedirectOnExitUrl), else the integration's; without them the integration's answer stands.
            if (HttpUtil.GetParamValue(request, "configuration") != null || HttpUtil.GetParamValue(request, "jwt") != null)
            {
                Attempt.RedirectOnExitUrl = Delivery.Implementation.GetRedirectOnExitUrl(request, externalRegistration, externalConfig);
            }
            CultureCode = Attempt.CultureCode;
            if (externalPackage != null)
            {
                PackageStr = externalPackage.ToString();
            }
        }

        public AttemptInfo Attempt { get; set; }
        public ExternalConfiguration ExternalConfig { get; set; }
        public ExternalPackageId ExternalPackage { get; set; }
        public ExternalRegistrationId ExternalRegistration { get; set; }
        public HttpRequest Request { get; set; }
        public HttpResponse Response { get; set; }

        /// <summary>One of the DeliverPlayer values.</summary>
        public string Player { get; set; }
        public bool ForOffline { get; set; }
        public bool? ForceReview { get; set; }
        public bool? TrackingEnabled { get; set; }
        public bool? IncludeRegistration { get; set; }
        public string PackageStr { get; set; }
        public string CultureCode { get; set; }
        public string RemoteUrlKey { get; set; }
        public int? Width { get; set; }
        public int? Height { get; set; }
        public int? Top { get; set; }
        public int? Left { get; set; }

        /// <summary>
        /// For AICC the attempt's PathToCourse is the configuration URL, so the content folder is the
        /// package's web path. Null when the package's location isn't known.
        /// </summary>
        public string GetContentFolderPathForAICC(AttemptInfo attempt)
        {
            if (ExternalPackage != null)
            {
                return ScormEngineManager.Implementation.GetWebPathToPackageContent(ExternalPackage, ExternalConfig);
            }
            if (attempt != null && attempt.Reg != null && attempt.Reg.Package != null)
            {
                return attempt.Reg.Package.WebPath;
            }
            return null;
        }
    }
}
