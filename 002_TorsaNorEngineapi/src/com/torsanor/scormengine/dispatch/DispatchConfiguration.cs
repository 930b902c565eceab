/*
 * Builds the root URL, version string and two launch URLs that a dispatch package needs for one
 * tenant and one dispatch. The root comes from system settings, and both launch URLs point at the
 * request processor URL, with the tenant, the dispatch's API id and its launch secret in the query
 * string.
 */
using System;

using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using com.torsanor.scormengine.dispatch.model;

using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;


namespace com.torsanor.scormengine.dispatch
{
    public class DispatchConfiguration
    {
        public DispatchConfiguration(string tenantName, Dispatch dispatch)
        {
            ISystemSettings systemSettings = ConfigurationManager.GetSystemSettings();
            // A trailing slash is always appended, so DispatchRoot ends in "/" even if the setting
            // already does.
            DispatchRoot = systemSettings.DispatchBaseUrl + "/";
            string url = DispatchRequestProcessor.Url;

            int version = dispatch.DispatchVersion;
            DispatchVersion = version.ToString();

            // The learner, pipe and redirect values are written as literal upper-case tokens
            // rather than real values.
            ContentUrl = String.Format("{0}?methodName=Launch&tenant={1}&dispatchid={2}&launchsecret={3}&learnerid=LEARNER_ID&fname=LEARNER_FNAME&lname=LEARNER_LNAME&pipeurl=PIPE_URL&redirecturl=REDIRECT_URL_REGISTRATION_ARGUMENT", url, tenantName, dispatch.ApiId, dispatch.LaunchSecret);
            PreLaunchConfigurationUrl = String.Format("{0}?methodName=PreLaunchConfiguration&tenant={1}&dispatchid={2}&launchsecret={3}", url, tenantName, dispatch.ApiId, dispatch.LaunchSecret);
        }

        public string DispatchRoot { get; set; }

        public string DispatchVersion { get; set; }

        public string ContentUrl { get; set; }

        public string PreLaunchConfigurationUrl { get; set; }
    }
}
