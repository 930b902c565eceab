using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.OAuth;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.Lti {
    /// <summary>
    /// Helper class to add launch parameters to a HTTP request to launch an LTI course
    /// </summary>
    public class Lti11LaunchRequestHelper {
        #region FIELDS

        //IMSLTI PARAMETERS TO ADD FOR LEARNER - DATA FROM LIRS
        private const string CONSUMER_KEY = "key";
        /// <summary>
        /// Keys of the stored course parameters that hold OAuth credentials and target URL; they
        /// are removed from the launch parameters before signing.
        /// </summary>
        private const string SHARED_SECERT = "shared_secret";
        private const string TOOL_PROVIDER_URL = "url";

        //IMSLTI PARAMETERS
        private const string LTI_VERSION = "lti_version";
        private const string LTI_1p0 = "LTI-1p0";
        private const string LTI_MESSAGE_TYPE = "lti_message_type";
        private const string BASIC_LTI_LAUNCH_REQUEST = "basic-lti-launch-request";
        private const string RESOURCE_LINK_ID = "resource_link_id";

        //IMSLTI PARAMETERS TO ADD FOR LEARNER	
        private const string LEARNER_FIRST_NAME = "lis_person_name_given";
        private const string LEARNER_LAST_NAME = "lis_person_name_family";
        private const string LEARNER_FULL_NAME = "lis_person_name_full";
        private const string LEARNER_EMAIL = "lis_person_contact_email_primary";
        private const string LEARNER_ID = "user_id";

        //IMSLTI PARAMETERS TO ADD FOR CONSUMER
        private const string PRODUCT_FAMILY_CODE = "tool_consumer_info_product_family_code";
        private const string VERSION = "tool_consumer_info_version";
        private const string DESCRIPTION = "tool_consumer_instance_description";
        private const string URL = "tool_consumer_instance_url";
        private const string EMAIL = "tool_consumer_instance_contact_email";
        private const string IDENTIFIER = "tool_consumer_instance_guid";
        private const string NAME = "tool_consumer_instance_name";

        //IMSLTI PARAMETERS TO ADD FOR OUTCOMES
        private const string SOURCED_ID = "lis_result_sourcedid";
        private const string OUTCOMES_URL = "lis_outcome_service_url";

        //IMSLTI PARAMETERS TO ADD FOR COURSE
        private const string RETURN_URL = "launch_presentation_return_url";

        //OTHER IMSLTI PARAMS
        private const string ROLES = "roles";
        private const string CULTURE_CODE = "launch_presentation_locale";

        /// <summary>
        /// Registration and registration settings stay null in preview mode, so code must check
        /// isCoursePreview before using them.
        /// </summary>
        private ExternalRegistrationId ExtReg;
        private ExternalConfiguration ExtCfg;
        private ExternalPackageId ExtPkg;
        private ITenantSettings tenantSettings;
        private IRegistrationSettings registrationSettings;

        public LearningStandard learningStandard = new LearningStandard(LearningStandardValue.LTI_11);


        //OAUTH PARAMETER VALUES
        private string OAUTH_KEY;
        private string OAUTH_SECRET;
        private string OAUTH_URL;

        //OTHER PARAMETER VALUES            
        private string ResourceLinkId;
        private string CultureCode;
        private IDictionary LaunchParameters;

        private bool isCoursePreview;


        #endregion
        #region CONSTRUCTORS
        public Lti11LaunchRequestHelper(string regId, string config, string package, string resourceLinkId, string cultureCode) {

            //initialize external configuration object for our Lti11LaunchRequestHelper
            ExtCfg = Integration.Implementation.GetExternalConfigurationObject();
            ExtCfg.ParseFromString(config);

            // Preview mode needs both no registration id and a non-null package; an empty regId
            // with a null package still takes the registration path.
            isCoursePreview = String.IsNullOrEmpty(regId) && package != null;

            if (isCoursePreview) {
                // initialize external package object 
                ExtPkg = Integration.Implementation.GetExternalPackageIdObject();
                ExtPkg.ParseFromString(package);

            } else {
                //initialize external registration object
                ExtReg = Integration.Implementation.GetExternalRegistrationIdObject();
                ExtReg.ParseFromString(regId);

                // initialize the instance id if it isn't already initialized. Else we don't have
                // a way to track launches/progress across a given courses registrations.
                if (!ExtReg.IsInstanceInitialized) {
                    ExtReg.InstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(ExtReg, ExtCfg);
                }

                ExtPkg = ExtReg.GetExternalPackageId(ExtCfg);

                //get registration and tenant settings for our external registration
                registrationSettings = ExtReg.GetSettings(ExtCfg);
            }


            //initialize other values needed to launch lti
            ResourceLinkId = resourceLinkId;
            CultureCode = cultureCode;

            //get tenant settings for our external configuration
            tenantSettings = ExtCfg.Settings;

            // Keys are unique; Add throws if a stored custom parameter repeats a name the launch
            // adds later, such as user_id.
            LaunchParameters = new Dictionary<string, string>();
        }
        #endregion
        #region METHODS

        #region PUBLIC METHODS
        public void CreateAndSignRequest() {
            // Parameters must be complete before signing, since the signature covers them and
            // signing replaces the dictionary.
            AddLaunchParameters();
            OauthSignRequest();
        }

        #endregion

        #region PRIVATE METHODS
        private void AddLaunchParameters() {
            // Runs first because it also loads the OAuth key, secret and URL used later by
            // OauthSignRequest and ConstructFormToPost.
            AddImportedLaunchParameters();

            //get learner and consumer information
            Learner learner;
            if (!isCoursePreview) {
                learner = Integration.Implementation.GetLearnerInformation(ExtReg, ExtCfg);
                switch (registrationSettings.Lti11PrivacySettings) {
                    case Lti11PrivacySettingValue.LEARNER_NAME_ONLY:
                        LaunchParameters.Add(LEARNER_FIRST_NAME, learner.FirstName);
                        LaunchParameters.Add(LEARNER_LAST_NAME, learner.LastName);
                        LaunchParameters.Add(LEARNER_FULL_NAME, learner.FirstName + " " + learner.LastName);
                        break;
                    case Lti11PrivacySettingValue.LEARNER_NAME_AND_EMAIL:
                        LaunchParameters.Add(LEARNER_FIRST_NAME, learner.FirstName);
                        LaunchParameters.Add(LEARNER_LAST_NAME, learner.LastName);
                        LaunchParameters.Add(LEARNER_FULL_NAME, learner.FirstName + " " + learner.LastName);
                        // The email field is filled from learner.Id, so it is only an email when
                        // the learner id is one.
                        LaunchParameters.Add(LEARNER_EMAIL, learner.Id);
                        break;
                    case Lti11PrivacySettingValue.NO_LEARNER_INFO:
                        break;
                    default:
                        throw new InvalidOperationException(String.Format("The value '{0}' is not a valid {1}.",
                            registrationSettings.Lti11PrivacySettings, "Lti11PrivacySettingValue"));
                }
                string scormRegId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(ExtReg, ExtCfg);
                // user_id format "scormRegId||tenantName" matches GetSubjectIdentifier in
                // AssignmentAndGradesCommon.
                LaunchParameters.Add(LEARNER_ID, string.Format("{0}||{1}", scormRegId, ExtCfg.EngineTenantName));
            } else {
                learner = Integration.Implementation.GetLearnerInfoForPreview(ExtCfg);
                LaunchParameters.Add(LEARNER_ID, string.Format("{0}||{1}", learner.Id, ExtCfg.EngineTenantName));

            }

            // build parameter name-value collection
            LaunchParameters.Add(RESOURCE_LINK_ID, ResourceLinkId);
            LaunchParameters.Add(LTI_VERSION, LTI_1p0);
            LaunchParameters.Add(LTI_MESSAGE_TYPE, BASIC_LTI_LAUNCH_REQUEST);

            // Only a null culture code is skipped; an empty string is still sent.
            if (CultureCode != null)
                LaunchParameters.Add(CULTURE_CODE, CultureCode);


            if (!String.IsNullOrEmpty(tenantSettings.LtiConsumerProductFamily))
                LaunchParameters.Add(PRODUCT_FAMILY_CODE, tenantSettings.LtiConsumerProductFamily);

            if (!String.IsNullOrEmpty(tenantSettings.LtiConsumerVersion))
                LaunchParameters.Add(VERSION, tenantSettings.LtiConsumerVersion);

            // Added even when empty, unlike the other consumer fields, which are skipped when null
            // or empty.
            LaunchParameters.Add(IDENTIFIER, tenantSettings.LtiConsumerIdentifier);


            if (!String.IsNullOrEmpty(tenantSettings.LtiConsumerName))
                LaunchParameters.Add(NAME, tenantSettings.LtiConsumerName);

            if (!String.IsNullOrEmpty(tenantSettings.LtiConsumerUrl))
                LaunchParameters.Add(URL, tenantSettings.LtiConsumerUrl);

            if (!String.IsNullOrEmpty(tenantSettings.LtiConsumerEmail))
                LaunchParameters.Add(EMAIL, tenantSettings.LtiConsumerEmail);

            if (!isCoursePreview) {
                LaunchParameters.Add(ROLES, registrationSettings.Lti11Roles);
            }

            HttpRequest request = HttpUtil.GetCurrentRequest();

            string uiRedirectUrl;
            if (isCoursePreview) {
                // The preview method doesn't have a package id prior to inserting it,
                // so override the regular method to get the right behavior
                uiRedirectUrl = Integration.Implementation.GetRedirectOnExitUrl(ExtCfg);

                // Replaces the registration id template with a fixed placeholder, because preview
                // has no registration id to fill in.
                if (uiRedirectUrl.Contains("defaultredirect")) {
                    // If we're using the fallback URL in Moodle, the custom URL parameter won't get interpolated correctly
                    const string PRE_TEMPLATE_REGISTRATION_ID = "${RegistrationId}";
                    const string POST_TEMPLATE_REGISTRATION_ID = "___rscpunknown___";
                    uiRedirectUrl = uiRedirectUrl.Replace(PRE_TEMPLATE_REGISTRATION_ID, POST_TEMPLATE_REGISTRATION_ID);
                }
            } else {
                uiRedirectUrl = Integration.Implementation.GetRedirectOnExitUrl(ExtReg, ExtCfg);
            }

            // The return URL must be absolute, since it is followed from the tool provider's site.
            Uri returnUrl = HttpUtilities.MakeUrlAbsolute(request, uiRedirectUrl);
            LaunchParameters.Add(RETURN_URL, returnUrl.ToString());

            // add outcomes url
            string lisOutcomeUrl = GetLtiBasicOutcomesEndpoint();
            LaunchParameters.Add(OUTCOMES_URL, lisOutcomeUrl);


            // add result sourceid (LTI 1.1 Only)
            // (can't add for preview because we don't know register id or tenant info)
            if (!isCoursePreview) {
                // Sourced id format is "registration||configuration", both persisted strings, so
                // the outcomes service can rebuild them from a grade callback.
                LaunchParameters.Add(SOURCED_ID, String.Format("{0}||{1}", ExtReg.PersistToString(), ExtCfg.PersistToString()));
            }
        }

        /// <summary>
        /// Gets the full URL to be used for the LTI-006 POX service, removing a trailing
        /// / from the base URL if one is present
        /// </summary>
        private string GetLtiBasicOutcomesEndpoint() {
            string baseURL = tenantSettings.LtiBaseUrl;
            if (baseURL.EndsWith("/")) {
                baseURL = baseURL.Substring(0, baseURL.Length - 1);
            }

            return baseURL + "/v2/registrations/ltiBasicOutcomes";
        }


        /// <summary>
        /// Valid OAuth signing of launch parameters using vendor-provided consumer secret
        /// </summary>
        private void OauthSignRequest() {
            OAuthRequest signingRequest = new OAuthRequest("POST", OAUTH_URL, new Accessor(new Consumer("about:blank#OAuth+CallBack+NotUsed", null, true, OAUTH_KEY, OAUTH_SECRET, null, null)));
            foreach (string key in LaunchParameters.Keys) {
                // Each launch parameter becomes an OAuth parameter, so it is part of the signed
                // base string.
                signingRequest.Parameters.Add(key, LaunchParameters[key].ToString());
            }

            signingRequest.Parameters.Add("oauth_callback", "about:blank");

            // overwrite LaunchParameters with oauth headers we just signed the request with
            LaunchParameters = OAuthUtil.ReturnOauthParams(signingRequest);
        }

        /// <summary>
        /// Parses and adds any passed through launch parameters included as
        /// custom parameters
        /// </summary>
        private void AddImportedLaunchParameters() {
            IDictionary launchParameters = RetrieveAndparseImportedLaunchParams();
            foreach (string key in launchParameters.Keys) {
                LaunchParameters.Add(key, launchParameters[key].ToString());
            }
        }

        private IDictionary RetrieveAndparseImportedLaunchParams() {
            IDictionary launchParams = LtiLinkStorage.RetrieveParametersForLtiCourse(ExtPkg, ExtCfg, learningStandard);
            // Throws if the stored course parameters lack key, shared_secret or url.
            OAUTH_KEY = launchParams[CONSUMER_KEY].ToString();
            OAUTH_SECRET = launchParams[SHARED_SECERT].ToString();
            OAUTH_URL = launchParams[TOOL_PROVIDER_URL].ToString();

            launchParams.Remove(CONSUMER_KEY);
            launchParams.Remove(SHARED_SECERT);
            launchParams.Remove(TOOL_PROVIDER_URL);

            return launchParams;
        }


        public string ConstructFormToPost() {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("<!DOCTYPE html>");
            sb.AppendLine("<html>");
            sb.AppendLine("<head><title></title></head>");
            sb.AppendLine("<body>");
            // The action URL and every name and value are HTML-encoded so parameter content cannot
            // break out of the attributes.
            sb.AppendFormat("<form method='post' action='{0}' id='form'>", HttpUtility.HtmlEncode(OAUTH_URL)).AppendLine();
            foreach (string key in LaunchParameters.Keys) {
                //build the hidden form parameter name-value pairs
                sb.AppendFormat("<input type=\"hidden\" name=\"{0}\" value=\"{1}\" />", HttpUtility.HtmlEncode(key), HttpUtility.HtmlEncode(LaunchParameters[key].ToString()));
            }
            sb.AppendLine("</form>");
            sb.AppendLine("<script>");
            // Submits the form as soon as the page loads, so the browser posts the signed launch
            // without user action.
            sb.AppendLine(" document.getElementById('form').submit();");
            sb.AppendLine("</script>");
            sb.AppendLine("</body>");
            sb.AppendLine("</html>");

            return sb.ToString();
        }

        #endregion

        #endregion
    }
}
