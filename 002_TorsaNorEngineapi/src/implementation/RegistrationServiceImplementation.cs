/*
 * Implements the registration endpoints of the API: creating registrations and new instances,
 * deleting registrations, instances, progress, global data and settings, reading and writing
 * per-instance configuration, and reporting progress, launch history and xAPI statements, as well
 * as listing registrations in pages and building launch links. Most public methods parse the
 * incoming id string with ExternalIdHelper. The registration-level variants look up the highest
 * instance id and delegate to the matching instance-level method. Listing goes through
 * getRegistrationData, which builds a tenant-scoped WHERE clause, then getRegistrationRows, which
 * fetches ids first and full rows second, and then buildRegistrationObject, which turns each row
 * into a report. Paging uses a more token built from the last row's update time and registration
 * id, which matches the query's sort order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using NodaTime;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Lti;
using static TorsaNor.ScormContentPlayer.Logic.Retrieve;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using NonNullReason = TorsaNor.Engine.api.NonNullReason;
using Integration = TorsaNor.ScormContentPlayer.Logic.Integration;
using ScormEngineManager = TorsaNor.ScormContentPlayer.Logic.ScormEngineManager;
using Retrieve = TorsaNor.ScormContentPlayer.Logic.Retrieve;
using Persist = TorsaNor.ScormContentPlayer.Logic.Persist;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.v2;
using TorsaNor.Engine.api.implementation.Conversion;
using TorsaNor.ScormContentPlayer.Logic.Json;


namespace TorsaNor.Engine.api.implementation
{
#pragma warning disable CS1591
    /// <summary>
    /// Serves both the RegistrationsApiService interface and the v2 RegistrationService module
    /// interface from one set of methods. Apart from one constant, it declares no fields of its
    /// own, so each call works from its arguments and the configuration passed in.
    /// </summary>
    public class RegistrationServiceImplementation : ApiBaseImplementation, RegistrationsApiService, v2.Modules.RegistrationService
    {
        /// <summary>
        /// Recorded as the updater in two places: when doCreateRegistration creates the
        /// registration row, and when CreateRegistration saves initial runtime data.
        /// </summary>
        private const string createRegistrationUpdateBy = "api.CreateRegistration";

        /// <summary>
        /// Parameters collect in launchLinkParamaters: configuration, registration, an optional
        /// redirect and start SCO, and a tracking flag only when tracking is off. With
        /// X_EnableSkipLaunchPage and X_SkipLaunchPage both set, the outcome depends on the
        /// learning standard. Tin Can courses return a direct content link at once, cmi5 courses
        /// get a signed link to the remote player page, and any other standard throws. Otherwise
        /// the link is LaunchPageUrl plus the query string, which holds only a jwt entry and any
        /// unrecognised extra values once signing is on.
        /// </summary>
        public LaunchLinkSchema BuildRegistrationLaunchLink(ExternalConfiguration configuration, string registrationId, LaunchLinkRequestSchema launchLinkRequest)
        {
            // Throws exception if registration is not found for the given registrationId
            GetRegistration(configuration, registrationId);

            var settings = configuration.Settings;
            var launchLinkObj = new LaunchLinkSchema();

            IDictionary<string, string> launchLinkParamaters = new Dictionary<string, string>();


            // Whether or not to track this attempt from within the player; Default to true.
            var tracking = launchLinkRequest.Tracking.GetValue("tracking", NonNullReason.HasDefault);

            // The expiry for signed launch links. Default to 120 seconds.
            var expiry = launchLinkRequest.Expiry.GetValue("expiry", NonNullReason.HasDefault);

            // shouldn't be empty or null, but if particular organization's setup needs it, then we can eliminate this.
            var configurationParam = configuration.PersistToString(true);
            // The configuration parameter is left out entirely when it serializes to null or
            // empty, rather than being sent as an empty value.
            if (!string.IsNullOrEmpty(configurationParam))
            {
                launchLinkParamaters.Add("configuration", configurationParam);
            }

            // Parsed in Create mode with no explicit instance. This object supplies the
            // registration parameter, and through CreateMaxInstanceCopy it also supplies the
            // instance-specific copy used for the tracking and skip-launch checks.
            var regWithMax = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Create);

            var registrationParm = regWithMax.PersistToString(true);
            launchLinkParamaters.Add("registration", registrationParm);

            if (!String.IsNullOrEmpty(launchLinkRequest.RedirectOnExitUrl))
            {
                launchLinkParamaters.Add("RedirectOnExitUrl", launchLinkRequest.RedirectOnExitUrl);
            }

            if (!String.IsNullOrEmpty(launchLinkRequest.StartSco))
            {
                launchLinkParamaters.Add("startSco", launchLinkRequest.StartSco);
            }

            ExternalRegistrationId regToUse = null;
            // Only a false tracking flag is written to the link, so a tracked launch carries no
            // tracking parameter at all. The max-instance copy made here is reused by the
            // skip-launch block below instead of being created a second time. A cmi5 registration
            // rejects tracking off with an ArgumentException before the parameter is added.
            if (tracking == false)
            {
                regToUse = regWithMax.CreateMaxInstanceCopy(configuration);

                if (regToUse.GetLearningStandard(configuration).IsCmi5()) {
                    throw new ArgumentException("You cannot disallow tracking in a cmi5 launch link request");
                }

                launchLinkParamaters.Add("tracking", tracking.ToString());
            }

            // If X_SkipLaunchPage is set at the registration level and X_EnableSkipLaunchPage is enabled,
            //   or if it's at the package level
            //   then this registration supports X_SkipLaunchPage.  In that case, as it will be done as a signed launch link, disallow other query string
            //   parameters other than accepted ones.
            bool isRedirectSignedLaunchLink = false;
            // The skip-launch path needs two things: the configuration-wide X_EnableSkipLaunchPage
            // flag, and X_SkipLaunchPage in the settings resolved for the max-instance
            // registration. If either is false, the method falls through to the ordinary launch
            // page.
            if(settings.X_EnableSkipLaunchPage) {
                if(regToUse == null){
                    regToUse = regWithMax.CreateMaxInstanceCopy(configuration);
                }
                if(regToUse.GetSettings(configuration).X_SkipLaunchPage) {
                    isRedirectSignedLaunchLink = true;

                    string launchLink;

                    var learningStandard = regToUse.GetLearningStandard(configuration);
                    // Only Tin Can and cmi5 are accepted here. Any other learning standard with
                    // X_SkipLaunchPage set makes the whole request throw rather than fall back to
                    // the normal launch page.
                    if(!learningStandard.IsTinCan() && !learningStandard.IsCmi5()) {
                        throw new ArgumentException("Enabling X_SkipLaunchPage is only supported for cmi5 and Tin Can courses, but this registration has a learning standard of "+learningStandard.ToString());
                    }

                    if(learningStandard.IsTinCan()) {
                        var tinCanRegistrationId = Retrieve.Implementation.GetTinCanRegistrationId(regToUse.GetScormRegistrationId(configuration), configuration);
                        // The Tin Can registration id is looked up from the engine's registration
                        // id, and the inverse of tracking is passed to GenerateLaunchLink. This
                        // branch returns straight away, so no signing, extra parameters or expiry
                        // checks apply to it.
                        launchLink = LaunchHelper.GenerateLaunchLink("", regToUse, tinCanRegistrationId, null, !tracking, configuration);
                        Logger.DebugFormat("Using X_SkipLaunchPage to set launch url to {0} for Tin Can course.", launchLink);
                        launchLinkObj.LaunchLink = launchLink;
                        return launchLinkObj;
                    }
                    
                    // It's a cmi5 course, so we can still run in the api player with the registrationInstance
                    launchLinkParamaters["registration"] = regToUse.PersistToString();
                }
            }

            // Add extra params and sign
            AddExtraParametersAndSignLaunchLink(launchLinkParamaters, launchLinkRequest.AdditionalValues, configuration, expiry);

            // Signing has already happened by this point, so cache, playerConfUrl and the
            // modern.html path are added outside the jwt. Example of the join: a
            // RemoteLaunchPageUrl of defaultui/player/ gives defaultui/player/modern.html?..., and
            // a value without the trailing slash gets one inserted before modern.html.
            if(isRedirectSignedLaunchLink) {
                // Create the `remotelaunchpage` URL based on passed-in or calculated cache buster, plus any other `params`
                launchLinkParamaters.Add("cache", VersionHelper.GetScormContentPlayerVersion());
                launchLinkParamaters.Add("playerConfUrl", Integration.Implementation.GetScormEngineUrl("PlayerConfiguration"));

                string qsParams = "modern.html?" + UrlUtilities.MakeQueryString(launchLinkParamaters);

                // Return whole URL
                string remotelaunchpageurl = Integration.Implementation.GetScormEngineUrl("RemoteLaunchPageUrl", "defaultui/player/");

                launchLinkObj.LaunchLink = remotelaunchpageurl.EndsWith("/") ? (remotelaunchpageurl + qsParams) : (remotelaunchpageurl + "/" + qsParams);
            } else {
                launchLinkObj.LaunchLink = settings.LaunchPageUrl + "?" + UrlUtilities.MakeQueryString(launchLinkParamaters);
            }
            return launchLinkObj;
        }

        /// <summary>
        /// Order matters here. First, recognised launch parameters from additionalValues are added.
        /// Then, when ApiUseSignedLaunchLinks is on, every collected parameter is moved into an
        /// ApiToken and replaced by a single jwt entry. Unrecognised values are added only
        /// afterwards, so they stay as plain query parameters. A null configuration throws
        /// ArgumentNullException before the dictionary is touched.
        /// </summary>
        public static void AddExtraParametersAndSignLaunchLink(IDictionary<string, string> parameters, IList<ItemValuePairSchema> additionalValues, ExternalConfiguration configuration, long expiry)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            // Important to do this before calling sign. Some parameters, such as 'jwt', are not accepted query parameters.
            AddExtraLaunchParameters(parameters, additionalValues, toBeSigned: true);

            if (configuration.Settings.ApiUseSignedLaunchLinks)
            {
                var apiToken = new ApiToken(configuration);

                // If not specified, expiry time will default to 120 seconds after token is built.
                if (expiry > 0)
                {
                    // Converts the current time to epoch seconds and adds expiry. Example: at
                    // 5,000,000 ms since the epoch with expiry 300, the token expires at second
                    // 5,300. An expiry of 0 or below leaves the token's own expiry as it was.
                    apiToken.Expiry = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow) / 1000 + expiry;
                }

                // Every parameter collected so far, including configuration and registration, is
                // copied into the token. Clear then removes them all, so only jwt remains in the
                // dictionary.
                foreach (var paramKey in parameters.Keys)
                {
                    apiToken.SetValue(paramKey, parameters[paramKey]);
                }

                parameters.Clear();
                parameters.Add("jwt", apiToken.BuildToken());
            }
            else
            {
                // Without signing, expiry cannot be applied, so only the values 120 and 0 pass.
                // For example, an expiry of 300 throws InvalidArgumentException, and it does so
                // before the unrecognised extra values are added.
                if (expiry != 120 && expiry != 0)
                {
                    throw new InvalidArgumentException("Expiry parameter should only be specified if the setting 'ApiUseSignedLaunchLinks' is configured with a value of 'true'.");
                }
            }

            // Add the extra values that do NOT need to be signed after the initial query string params are signed
            AddExtraLaunchParameters(parameters, additionalValues, toBeSigned: false);
        }

        /// <summary>
        /// Adds the entries whose recognised-launch-parameter status equals toBeSigned: true picks
        /// names HttpParam recognises, false picks the rest. The two calls in
        /// AddExtraParametersAndSignLaunchLink therefore add each value exactly once between them.
        /// A null list adds nothing. Adding a name that is already present throws, as
        /// IDictionary.Add does on duplicate keys.
        /// </summary>
        private static void AddExtraLaunchParameters(IDictionary<string, string> parameters, IList<ItemValuePairSchema> additionalValues, bool toBeSigned)
        {
            if (additionalValues != null)
            {
                foreach (var param in additionalValues)
                {
                    if (HttpParam.IsExpectedLaunchParameter(param.Item) == toBeSigned)
                    {
                        parameters.Add(param.Item, param.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a registration in three stages, each with different failure handling. If
        /// creation itself fails under API integration, the learner mapping for the new id is
        /// removed. If post-processing (postback settings and initial runtime state) throws, the
        /// new registration is deleted. The final InitialSettings write has no rollback. Required
        /// fields are checked before any id parsing, and the existence and xAPI UUID checks run
        /// before SetLearnerInformation writes anything.
        /// </summary>
        public void CreateRegistration(ExternalConfiguration configuration, CreateRegistrationSchema registration, int? courseVersion)
        {
            if (registration == null)
            {
                throw new InvalidArgumentException("Body of request is empty.");
            }
            if (registration.RegistrationId == null)
            {
                throw new InvalidArgumentException("RegistrationId is required.");
            }
            if (registration.CourseId == null)
            {
                throw new InvalidArgumentException("CourseId is required.");
            }
            if (registration.Learner == null)
            {
                throw new InvalidArgumentException("Learner is required.");
            }

            // The registration is parsed with instance 0 and the course with -1.
            // doCreateRegistration later fixes the course version with
            // ExternalIdHelper.SetVersion, and it throws if the parsed course id already has a
            // version initialised.
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registration.RegistrationId, configuration, ExternalIdHelper.Mode.Create, 0);

            var pkg = ExternalIdHelper.ParseExternalPackageId(registration.CourseId, configuration, ExternalIdHelper.Mode.Other, -1);

            if (Integration.Implementation.DoesRegistrationExist(reg, configuration))
            {
                throw new InvalidArgumentException("This RegistrationId is already in use.");
            }

            // The xAPI registration id is optional. When given, it must pass IsValidUUID,
            // otherwise the request fails before any learner or registration data is written.
            if (registration.XapiRegistrationId != null && !ValidationHelper.IsValidUUID(registration.XapiRegistrationId))
            {
                throw new InvalidArgumentException("xAPIRegistrationId should be a UUID.");
            }

            var learner = new ScormContentPlayer.Logic.Learner();
            learner.Id = registration.Learner.Id;
            learner.FirstName = registration.Learner.FirstName;
            learner.LastName = registration.Learner.LastName;

            var forCredit = registration.ForCredit.GetValue("forCredit", NonNullReason.HasDefault);

            // Learner information is stored before the registration exists, which is why the catch
            // below cleans up the API learner mapping when creation fails.
            Integration.Implementation.SetLearnerInformation(learner, reg, configuration);

            try
            {
                doCreateRegistration(configuration, courseVersion, forCredit, pkg, reg, registration.XapiRegistrationId);
            }
            catch (Exception)
            {
                // The mapping is removed only under API integration, using the ApiRegistrationId
                // from a cast of reg to ApiExternalRegistrationId. The bare throw rethrows the
                // original exception with its stack trace intact.
                if (Integration.Implementation.IsApiIntegration())
                {
                    var regRepo = new ApiLearnerRepository(configuration);
                    regRepo.DeleteOrphanedRegToLearner(((ApiExternalRegistrationId)reg).ApiRegistrationId);
                }
                throw;
            }

            try
            {
                // Postback details are not written directly. They are turned into
                // ApiRollupRegistration settings and merged into registration.InitialSettings,
                // which the block at the end of the method applies.
                if (registration.PostBack != null)
                {
                    var settings = pkg.GetSettings(configuration);

                    var scope = new RegistrationConfigurationScope(reg, configuration);
                    var xmlGenerator = new ConfigurationWriter(scope);

                    var initialSettings = new List<KeyValuePair<string, string>>();

                    // An enum value of UNDEFINED is treated as unset, so the package-level
                    // ApiRollupRegistrationAuthType is used instead. The results format below
                    // falls back the same way to ApiRollupRegistrationFormat.
                    var rollupAuthType = registration.PostBack.AuthType.ToString();

                    if (rollupAuthType == "UNDEFINED")
                    {
                        rollupAuthType = settings.ApiRollupRegistrationAuthType;
                    }

                    var rollupFormat = registration.PostBack.ResultsFormat.ToString();

                    if (rollupFormat == "UNDEFINED")
                    {
                        rollupFormat = settings.ApiRollupRegistrationFormat;
                    }

                    initialSettings.Add(new KeyValuePair<string, string>("ApiRollupRegistrationAuthType", rollupAuthType));
                    initialSettings.Add(new KeyValuePair<string, string>("ApiRollupRegistrationFormat", rollupFormat));
                    // Url, UserName and Password may be null or empty.
                    // AddSettingsToInitialSettings drops such entries instead of storing empty
                    // settings.
                    initialSettings.Add(new KeyValuePair<string, string>("ApiRollupRegistrationPostBackUrl", registration.PostBack.Url));
                    initialSettings.Add(new KeyValuePair<string, string>("ApiRollupRegistrationAuthUser", registration.PostBack.UserName));
                    initialSettings.Add(new KeyValuePair<string, string>("ApiRollupRegistrationAuthPassword", registration.PostBack.Password));

                    AddSettingsToInitialSettings(registration, initialSettings);
                }
                if (registration.InitialRegistrationState != null)
                {
                    if (Logger.IsDebugEnabled) {
                        Logger.Debug("Adding initial registration state for "+reg+" : "+new JsonConverter().SerializeToJSON(registration.InitialRegistrationState));
                    }

                    // A missing ActivityDetails throws InvalidArgumentException. Because this is
                    // inside the post-processing try, the freshly created registration is then
                    // deleted.
                    if (registration.InitialRegistrationState.ActivityDetails == null) {
                        throw new InvalidArgumentException("This API resource expects the InitialRegistrationState to include ActivityDetails.");
                    }

                    // Loads the just-created registration, applies the converted summary to it,
                    // and saves its runtime XML tagged with createRegistrationUpdateBy.
                    var regV1 = ScormEngineManager.Implementation.GetRegistration(reg, configuration);
                    regV1.Update(RegistrationSummarySchemaConversionHelper.ToV1(configuration, pkg, registration.InitialRegistrationState));
                    
                    Persist.Implementation.UpdateRunTimeData(regV1.GetRuntimeXml(), createRegistrationUpdateBy, configuration);
                }
            }
            catch (Exception)
            {
                // The rollback deletes with Scope.SPECIFIED_ON_EXTERNAL_ID. If the delete itself
                // fails, that failure is logged and swallowed, so the caller still sees the
                // original post-processing exception.
                try
                {
                    Logger.Info("Post processing failed for new registration. Deleting registration: " + reg);
                    ScormEngineManager.Implementation.DeleteRegistration(reg, configuration, Scope.SPECIFIED_ON_EXTERNAL_ID);
                }
                catch (Exception e)
                {
                    Logger.Error("Failed to delete registration after post processing failure during registration creation. RegistrationId: " + reg, e);
                }
                throw;
            }

            // Runs after the rollback block, so an error while applying settings propagates with
            // the registration left in place. Settings are resolved from reg and passed to
            // applyConfigurationChanges together with a ConfigurationWriter over the registration
            // scope and ConfigurationPermissionLevel.
            if (registration.InitialSettings != null && registration.InitialSettings.Settings.Count > 0)
            {
                var scope = new RegistrationConfigurationScope(reg, configuration);
                var xmlGenerator = new ConfigurationWriter(scope);

                var settings = reg.GetSettings(configuration) as ConfigurationSettings;
                applyConfigurationChanges(xmlGenerator, settings, SettingsPostSchemaConversionHelper.ToV1(registration.InitialSettings), ConfigurationPermissionLevel);
            }
        }

        /// <summary>
        /// Merges the postback-derived pairs into registration.InitialSettings, creating the schema
        /// and its list if absent. Ids already present in the request take precedence, compared
        /// without regard to case. Example: if InitialSettings already holds
        /// apirollupregistrationformat, the derived ApiRollupRegistrationFormat is skipped. A null
        /// UserName is skipped as empty. Every entry added here is marked Explicit = false.
        /// </summary>
        private void AddSettingsToInitialSettings(CreateRegistrationSchema registration, List<KeyValuePair<string, string>> settings)
        {
            if (registration.InitialSettings == null)
            {
                registration.InitialSettings = new SettingsPostSchema();
            }
            // ensure list is not null
            if (registration.InitialSettings.Settings == null)
            {
                registration.InitialSettings.Settings = new List<SettingsIndividualSchema>();
            }

            // Create hash of settings provided in the initialSettings already.
            // Later, Settings provided in the initialSettings will take precedence over
            // attribute provided in the createRegistration request.
            ICollection<string> initialSettingsIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var setting in registration.InitialSettings.Settings)
            {
                initialSettingsIds.Add(setting.SettingId);
            }

            // add the other settings to the registration configuration
            foreach (var setting in settings)
            {
                var value = setting.Value;

                // do not create settings with null or empty values or
                // overwrite existing settings provided in the intial settings array
                if (!String.IsNullOrEmpty(value) && !initialSettingsIds.Contains(setting.Key))
                {
                    var tmp = new SettingsIndividualSchema();
                    tmp.SettingId = setting.Key;
                    tmp.Value = value;
                    tmp.Explicit = false;

                    registration.InitialSettings.Settings.Add(tmp);
                }
            }
        }

        /// <summary>
        /// Chooses the course version and creates the registration. A given courseVersion is used
        /// as is, except -1, which is treated like a missing value and selects GetMaxVersionId.
        /// Example: with versions 1 to 3, null or -1 gives 3, and 2 gives 2. Any exception from the
        /// engine's CreateRegistration is wrapped in an ArgumentException naming the registration,
        /// with the cause kept as the inner exception.
        /// </summary>
        private void doCreateRegistration(ExternalConfiguration cfg, int? courseVersion, bool forCredit, ExternalPackageId pkg, ExternalRegistrationId reg, string xApiRegistrationId)
        {
            // A course id that already carries a version is rejected, because SetVersion below
            // decides the version. CreateNewRegistrationInstance passes CreateVersionlessCopy to
            // meet this rule.
            if (pkg != null && pkg.IsVersionInitialized)
            {
                throw new InvalidArgumentException(Integration.Implementation.GetString("Version found in CourseId when none is required (CourseId '{0}')", pkg.PersistToString(false)));
            }

            int version = 0;
            if (courseVersion.HasValue)
            {
                version = Convert.ToInt32(courseVersion.Value);
            }
            else
            {
                version = ScormEngineManager.Implementation.GetMaxVersionId(pkg, cfg);
            }

            if (!courseVersion.HasValue || version == -1)
            {
                // -- get the latest / highest version
                version = ScormEngineManager.Implementation.GetMaxVersionId(pkg, cfg);
            }
            ExternalIdHelper.SetVersion(pkg, cfg, version);

            try
            {
                ScormEngineManager.Implementation.CreateRegistration(forCredit, reg, xApiRegistrationId, pkg, cfg, createRegistrationUpdateBy);
            }
            catch (Exception e)
            {
                throw new ArgumentException("Error: Exception encountered when creating registration "
                        + reg + ".", e);
            }
        }

        /// <summary>
        /// Deletes with Scope.ALL. DeleteRegistrationInstance and the CreateRegistration rollback
        /// use SPECIFIED_ON_EXTERNAL_ID instead.
        /// </summary>
        public void DeleteRegistration(ExternalConfiguration configuration, string registrationId)
        {
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, -1);
            ScormEngineManager.Implementation.DeleteRegistration(reg, configuration, Scope.ALL);
        }

        public void DeleteRegistrationConfigurationSetting(ExternalConfiguration configuration, string registrationId, string settingId)
        {
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, -1);
            // Registration-level setting operations act on the highest instance. The max instance
            // id is looked up here and passed to the instance-level method, which parses the id
            // string again with that instance.
            var maxInstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(reg, configuration);
            DeleteRegistrationInstanceConfigurationSetting(configuration, registrationId, maxInstanceId, settingId);
        }

        public void DeleteRegistrationInstanceConfigurationSetting(ExternalConfiguration configuration, string registrationId, int? instanceId, string settingId)
        {
            // The instance is given both to the parser and to SetInstance before the setting is
            // removed at the registration configuration scope.
            var instance = instanceId.GetValue("instanceId", NonNullReason.IsRequired);
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, instance);
            ExternalIdHelper.SetInstance(reg, instance);
            DeleteSettingAtScopeLevel(new RegistrationConfigurationScope(reg, configuration),
                                    settingId, ConfigurationPermissionLevel);
        }

        public void DeleteRegistrationGlobalData(ExternalConfiguration configuration, string registrationId)
        {
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, -1);
            // Global data reset and progress clearing both target the highest instance, which is
            // set on reg after parsing it with -1.
            reg.InstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(reg, configuration);
            ScormEngineManager.Implementation.ResetGlobalDataForRegistration(reg, configuration, Scope.SPECIFIED_ON_EXTERNAL_ID);
        }

        public void DeleteRegistrationProgress(ExternalConfiguration configuration, string registrationId)
        {
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, -1);
            reg.InstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(reg, configuration);

            ScormEngineManager.Implementation.ClearRegistration(reg, configuration);
        }

        /// <summary>
        /// Used as an existence guard: it returns nothing and throws NotFoundException when the
        /// registration is absent. BuildRegistrationLaunchLink calls it first for exactly this
        /// check.
        /// </summary>
        public void GetRegistration(ExternalConfiguration configuration, string registrationId)
        {
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, -1);
            bool exists = GetRegistrationExists(configuration, reg);
            if (!exists)
            {
                // This method doesn't need to return a registration resource.
                // This 404 is thrown in order to be consistent with addRegistrationInstance.
                throw new NotFoundException(string.Format("Registration '{0}' not found.", reg.PersistToString(false)));
            }
        }

        /// <summary>
        /// When an instance is given, SetInstance is applied to registrationId before
        /// DoesRegistrationExist, so the check targets that instance. With null, the id is checked
        /// as passed.
        /// </summary>
        public bool GetRegistrationExists(ExternalConfiguration configuration, ExternalRegistrationId registrationId, int? instance = null)
        {
            if (instance != null && instance.HasValue)
            {
                ExternalIdHelper.SetInstance(registrationId, instance.Value);
            }
            // This method is also used by addRegistrationInstance in a way that doesn't allow that method to call the other for this state.
            return Integration.Implementation.DoesRegistrationExist(registrationId, configuration);
        }

        public SettingListSchema GetRegistrationConfiguration(ExternalConfiguration configuration, string registrationId, bool? includeMetadata, bool? includeHiddenSettings, bool? includeSecretSettings, bool? processReplacementTokens)
        {
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, -1);
            var maxInstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(reg, configuration);
            return GetRegistrationInstanceConfiguration(configuration, registrationId, maxInstanceId, includeMetadata, includeHiddenSettings, includeSecretSettings, processReplacementTokens);
        }

        /// <summary>
        /// The instance is required, and the four flags are read with NonNullReason.HasDefault.
        /// Settings come from the instance-scoped id and go through getSettingList, which handles
        /// metadata, hidden and secret settings and optional replacement-token processing.
        /// </summary>
        public SettingListSchema GetRegistrationInstanceConfiguration(ExternalConfiguration configuration, string registrationId, int? instance, bool? includeMetadata, bool? includeHiddenSettings, bool? includeSecretSettings, bool? processReplacementTokens)
		{
            var instanceValue = instance.GetValue("instance", NonNullReason.IsRequired);
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, instanceValue);
			var inclMetadata = includeMetadata.GetValue("includeMetadata", NonNullReason.HasDefault);
			var inclHiddenSettings = includeHiddenSettings.GetValue("includeHiddenSettings", NonNullReason.HasDefault);
			var inclSecretSettings = includeSecretSettings.GetValue("includeSecretSettings", NonNullReason.HasDefault);
			var processTokens = processReplacementTokens.GetValue("processReplacementTokens", NonNullReason.HasDefault);

			var regSettings = reg.GetSettings(configuration);
			return getSettingList(regSettings, inclMetadata, inclHiddenSettings, inclSecretSettings, processTokens, ConfigurationPermissionLevel);
		}

        public RegistrationSchema GetRegistrationInstanceProgress(ExternalConfiguration configuration, string registrationId, int? instanceId, bool? includeChildResults, bool? includeInteractionsAndObjectives, bool? includeRuntime, bool? createXapiRegistrationIdIfAbsent)
		{
            var instance = instanceId.GetValue("instanceId", NonNullReason.IsRequired);
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, instance);

			var includeChild = includeChildResults.GetValue("includeChildResults", NonNullReason.HasDefault);
			var includeInteractions = includeInteractionsAndObjectives.GetValue("includeInteractionsAndObjectives", NonNullReason.HasDefault);
			var includeRunt = includeRuntime.GetValue("includeRuntime", NonNullReason.HasDefault);
			var createXapiIfAbsent = createXapiRegistrationIdIfAbsent.GetValue("createXapiRegistrationIdIfAbsent", NonNullReason.HasDefault);

            // DoesRegistrationExist just determines existence, it doesn't alter state for reg, so the instance value remains from the request.
            bool exists = Integration.Implementation.DoesRegistrationExist(reg, configuration);
			if (!exists)
			{
				throw new NotFoundException("Registration Not Found: " + reg.ToString());
			}

			// EnsureInstanceInitialized fills in the max instance only when the parsed id has
			// none, so an explicitly requested instance is the one reported. createXapiIfAbsent is
			// passed on to the reporter.
			return ApiRegistrationReporter.GetRegistrationReport(EnsureInstanceInitialized(reg, configuration),
                                                                    configuration, includeChild, includeInteractions,
                                                                    includeRunt, createXapiIfAbsent);
		}

		public RegistrationListSchema GetRegistrationInstances(ExternalConfiguration configuration, string registrationId, ZonedDateTime? since, ZonedDateTime? until, string more, bool? includeChildResults, bool? includeInteractionsAndObjectives, bool? includeRuntime)
		{
            // Purposefully pass in an invalid instance value, even if managed via api.properties.
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Other, -1);

			// Lists the rows for one registration. reg filters the query with InstanceId in its
			// name list, course and learner are null, and onlyIncludeMaxInstances is false. since
			// and until become ISO strings here and are parsed back into UTC dates in
			// getRegistrationList.
			string dts = SwaggerDateHelper.GetIsoDateTime(since);
			string dtu = SwaggerDateHelper.GetIsoDateTime(until);

			bool includeChild = includeChildResults.GetValue("includeChildResults", NonNullReason.HasDefault);
			bool includeInteractions = includeInteractionsAndObjectives.GetValue("includeInteractionsAndObjectives", NonNullReason.HasDefault);
			bool includeRunt = includeRuntime.GetValue("includeRuntime", NonNullReason.HasDefault);

			return getRegistrationList(configuration, null, reg, null, more, dts, dtu, includeChild, includeInteractions, includeRunt, false);
		}

        public void CreateNewRegistrationInstance(ExternalConfiguration configuration, string registrationId)
		{
            // Initializing this variable to an invalid value, even if the version is configured via api.properties.
	        var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Other, -1);

            // Reads the current highest instance and the package's highest version.
            // CreatedForCredit is then carried over from that instance, defaulting to true when
            // unset.
            reg.InstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(reg, configuration);

			var pkg = Integration.Implementation.GetExternalPackageIdFromExternalRegId(reg, configuration, true);
            pkg.VersionId = ScormEngineManager.Implementation.GetMaxVersionId(pkg, configuration);

			var currInstance = ScormEngineManager.Implementation.GetRegistration(reg, configuration);
			var forCredit = NullableBoolean.Default(currInstance.CreatedForCredit, true);

			// The version travels as courseVersion while pkg is stripped of it, which satisfies
			// the version check in doCreateRegistration. reg is passed as an instanceless copy,
			// and no xAPI registration id is supplied.
			doCreateRegistration(configuration, pkg.VersionId, forCredit, pkg.CreateVersionlessCopy(), reg.CreateInstancelessCopy(),null);
		}

		public RegistrationSchema GetRegistrationProgress(ExternalConfiguration configuration, string registrationId, bool? includeChildResults, bool? includeInteractionsAndObjectives, bool? includeRuntime, bool? createXapiRegistrationIdIfAbsent)
		{
			var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, -1);
			var maxInstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(reg, configuration);
			return GetRegistrationInstanceProgress(configuration, registrationId, maxInstanceId, includeChildResults, includeInteractionsAndObjectives, includeRuntime, createXapiRegistrationIdIfAbsent);
		}

		public RegistrationListSchema GetRegistrations(ExternalConfiguration configuration, string courseId, string learnerId, ZonedDateTime? since, ZonedDateTime? until, string more, bool? includeChildResults, bool? includeInteractionsAndObjectives, bool? includeRuntime)
		{

			// This public overload always restricts results to each registration's highest
			// instance.
			return GetRegistrations(configuration, courseId, learnerId, since, until, more, includeChildResults, includeInteractionsAndObjectives, includeRuntime, true);
		}

        public RegistrationListSchema GetRegistrations(ExternalConfiguration configuration, string courseId, string learnerId, ZonedDateTime? since, ZonedDateTime? until, string more, bool? includeChildResults, bool? includeInteractionsAndObjectives, bool? includeRuntime, bool onlyIncludeMaxInstances)
		{
			// Purposefully pass in an invalid instance value, even if managed via api.properties.
			var course = ExternalIdHelper.ParseExternalPackageId(courseId, configuration, ExternalIdHelper.Mode.Other, -1);

			// The course is parsed with -1 and the learner is optional. A learnerId works only
			// under API integration, which getRegistrationData enforces.
			string dts = SwaggerDateHelper.GetIsoDateTime(since);
			string dtu = SwaggerDateHelper.GetIsoDateTime(until);

			bool includeChild = includeChildResults.GetValue("includeChildResults", NonNullReason.HasDefault);
			bool includeInteractions = includeInteractionsAndObjectives.GetValue("includeInteractionsAndObjectives", NonNullReason.HasDefault);
			bool includeRunt = includeRuntime.GetValue("includeRuntime", NonNullReason.HasDefault);

			return getRegistrationList(configuration, course, null, learnerId, more, dts, dtu, includeChild, includeInteractions, includeRunt, onlyIncludeMaxInstances);
		}

        public void SetRegistrationConfiguration(ExternalConfiguration configuration, string registrationId, SettingsPostSchema configurationSettings)
        {
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, -1);
            var maxInstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(reg, configuration);
            SetRegistrationInstanceConfiguration(configuration, registrationId, maxInstanceId, configurationSettings);
        }

        public void SetRegistrationInstanceConfiguration(ExternalConfiguration configuration, string registrationId, int? instanceId, SettingsPostSchema configurationSettings)
        {
            var instance = instanceId.GetValue("instanceId", NonNullReason.IsRequired);
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, instance);

	        // The body must contain at least one setting. A null body or an empty or missing
	        // Settings list is rejected instead of being applied as a no-op.
	        if (configurationSettings == null)
			        {
				        throw new InvalidArgumentException("Body of request is empty.");
			        }
			        if (configurationSettings.Settings == null || configurationSettings.Settings.Count < 1)
			        {
				        throw new InvalidArgumentException("The property \"Settings\" must be an array of settings.");
			        }

			        var scope = new RegistrationConfigurationScope(reg, configuration);
			        var xmlGenerator = new ConfigurationWriter(scope);
			        var settings = reg.GetSettings(configuration) as ConfigurationSettings;
			        applyConfigurationChanges(xmlGenerator, settings, SettingsPostSchemaConversionHelper.ToV1(configurationSettings), ConfigurationPermissionLevel);
        }

        public LaunchHistoryListSchema GetRegistrationLaunchHistory(ExternalConfiguration configuration, string registrationId, bool? includeHistoryLog)
        {
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, -1);
            var instance = ScormEngineManager.Implementation.GetMaxInstanceId(reg, configuration);

            // Unlike the other flags in this class, includeHistoryLog is read with
            // NonNullReason.IsRequired rather than HasDefault.
            var includeHistLog = includeHistoryLog.GetValue("includeHistoryLog", NonNullReason.IsRequired);

            // The max instance is resolved here and handed to GetLaunchHistory explicitly, so its
            // -1 fallback is not needed on this path.
            return GetLaunchHistory(reg, instance, includeHistLog, true, configuration);
        }

        public LaunchHistoryListSchema GetRegistrationInstanceLaunchHistory(ExternalConfiguration configuration, string registrationId, int? instanceId, bool? includeHistoryLog)
        {
            var instance = instanceId.GetValue("instanceId", NonNullReason.IsRequired);
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, instance);

            var includeHistLog = includeHistoryLog.GetValue("includeHistoryLog", NonNullReason.IsRequired);

            return GetLaunchHistory(reg, instance, includeHistLog, true, configuration);
        }

        #region Implementation

        /// <summary>
        /// Gets a list of registration results, in order from oldest to newest.
        /// </summary>
        /// <param name="externalConfig"> external configuration object of the client </param>
        /// <param name="course">The course to retrieve a list of registrations from</param>
        /// <param name="registration">The registration to retrieve it for. If this registration, only registration information
        /// for the exact registration given. If null, or specifies just an id, it will be for all registrations for the given course
        /// optionally for a specific user.</param>
        /// <param name="learnerId">The id of the user to get registration information for for the specified course.</param>
        /// <param name="more">A token used to continue a query starting where it left off. This is only used with the
        /// since and until parameters. This parameter must only be included to retrieve subsequent pages.</param>
        /// <param name="since">If this parameter is supplied, the query will only return records that were updated
        /// at or after the given UTC date.</param>
        /// <param name="until">If this parameter is supplied, the query will only return records that were updated
        /// at or before the given UTC date</param>
        /// <param name="includeChild">Specifies whether child results are included.</param>
        /// <param name="includeInteractions">Specifies whether interaction and objectives are included.</param>
        /// <param name="includeRuntime">Specifies whether runtime data is included.</param>
        /// <param name="onlyIncludeMaxInstances">Specifies whether only the results for the max instance for the registrations that meet the criteria are included.</param>
        private RegistrationListSchema getRegistrationList(ExternalConfiguration externalConfig, ExternalPackageId course, ExternalRegistrationId registration, string learnerId, string more, string since, string until, bool includeChild, bool includeInteractions, bool includeRuntime, bool onlyIncludeMaxInstances)
        {
            var list = new RegistrationListSchema();
            list.Registrations = new List<RegistrationSchema>();

            IDataHelper dataHelper = externalConfig.CreateDataHelper();

            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            int item = 0;
            int limit = externalConfig.Settings.ApiResultLimitSinceNotSpecified;
            NullableDateTime sinceDt = null;
            NullableDateTime untilDt = null;

            if (!String.IsNullOrEmpty(since))
            {
                // Dates arrive as ISO strings and are parsed as UTC. An empty or null string
                // leaves that bound unset.
                sinceDt = new NullableDateTime(ParserUtil.GetDateTimeFromString(since, /* utcTimeZone */ true));
            }

            if (!String.IsNullOrEmpty(until))
            {
                untilDt = new NullableDateTime(ParserUtil.GetDateTimeFromString(until, /* utcTimeZone */ true));
            }

            // If since or until is specified then it could take a long time to do a query without a limit, so ignore
            // a request to allow more than ApiResultLimit results.
            var usingTimeStampQuery = sinceDt != null || untilDt != null;
            if (usingTimeStampQuery)
            {
                limit = externalConfig.Settings.ApiResultLimit;
            }


            // getRegistrationData fetches up to one row beyond limit. That extra row is never
            // built into the result; its presence is the only signal that another page exists.
            DbRow[] rows = getRegistrationData(externalConfig, course, registration, learnerId, more, sinceDt, untilDt, onlyIncludeMaxInstances, limit, false);

            foreach (DbRow row in rows)
            {
                if (++item > limit)
                {
                    break;
                }

                list.Registrations.Add(buildRegistrationObject(dataHelper, schemaPrefix, row, externalConfig, includeChild, includeInteractions, includeRuntime));
            }

            // Example: with a limit of 100 and 101 rows fetched, 100 registrations are built and
            // the more token comes from rows[99], the last one returned. The next request then
            // resumes strictly after that row's update time and registration id.
            if (rows.Length > limit)
            {
                DbRow lastRow = rows[limit - 1];
                string nextMoreToken = new MoreToken(lastRow.GetDateTime("update_dt_utc"), lastRow.GetString("scorm_registration_id")).Serialize();
                list.More = nextMoreToken;
            }

            return list;
        }

        /// <summary>
        /// Pages through registrations for one exact course version, including interactions and
        /// runtime but not child results. The page size is ApiResultLimit, lowered by
        /// specifiedLimit: 500 against a limit of 100 yields 100, while 20 yields 20. There is no
        /// date range or learner filter, onlyIncludeMaxInstances is false, and the more token is
        /// built as in getRegistrationList.
        /// </summary>
        public RegistrationListSchema getRegistrationListForAssignmentAndGrades(ExternalConfiguration externalConfig, ExternalPackageId course, ExternalRegistrationId registration, string more, int? specifiedLimit)
        {
            RegistrationListSchema list = new RegistrationListSchema();
            list.Registrations = new List<RegistrationSchema>();

            IDataHelper dataHelper = externalConfig.CreateDataHelper();

            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            int item = 0;
            int registrationLimit = externalConfig.Settings.ApiResultLimit;

            int limit = registrationLimit;
            if (specifiedLimit != null && specifiedLimit.HasValue)
            {
                limit = Math.Min(specifiedLimit.Value, registrationLimit);
            }

            DbRow[] rows = getRegistrationData(externalConfig, course, registration, /* learnerId */ null, more,
                /* sinceDt */ null, /* untilDt */ null, /* onlyIncludeMaxInstances */ false, limit, true);

            foreach (DbRow row in rows)
            {
                if (++item > limit)
                {
                    break;
                }

                list.Registrations.Add(buildRegistrationObject(dataHelper, schemaPrefix, row, externalConfig, false, true, true));
            }

            // More token
            if (rows.Length > limit)
            {
                DbRow lastRow = rows[limit - 1];
                string nextMoreToken = new MoreToken(lastRow.GetDateTime("update_dt_utc"), lastRow.GetString("scorm_registration_id")).Serialize();
                list.More = nextMoreToken;
            }

            return list;
        }

        /// <summary>
        /// Builds the id query for one page. The tenant parameter is always first, and every clause
        /// is appended with AND. The more token, since and until narrow on update_dt_utc. Course
        /// and registration add clauses from their own BuildWhereClause, learnerId adds a join, and
        /// onlyIncludeMaxInstances excludes rows that have a higher-instance sibling.
        /// getRegistrationRows is then asked for limit + 1 rows.
        /// </summary>
        private DbRow[] getRegistrationData(
            ExternalConfiguration configuration,
            ExternalPackageId course,
            ExternalRegistrationId registration,
            String learnerId,
            string more,
            NullableDateTime sinceDt,
            NullableDateTime untilDt,
            bool onlyIncludeMaxInstances,
            int limit,
            bool exactCourseVersion)
        {
            IDataHelper dataHelper = configuration.CreateDataHelper();

            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            ArrayList sqlParams = new ArrayList();
            SPParam tenantParam = new EngineSPParam("@engine_tenant_id", configuration.EngineTenant.Id);
            sqlParams.Add(tenantParam);

            string joins = "";
            string additionalWhere = "";

            if (!string.IsNullOrEmpty(more))
            {
                //Add where clause based on what's in the token
                MoreToken token = new MoreToken(more);

                // Keyset paging: the token holds the last row's timestamp and id. The timestamp is
                // bound under a renamed parameter, as since and until are, because all three come
                // from the same update_dt_utc column.
                sqlParams.Add(new EngineSPParam("scorm_registration_id", token.PrimaryKey));
                sqlParams.Add(EngineSPParam.CreateRenamedParameter("update_dt_utc", "more_token_boundary", token.TimeStampUTC));

                //The boundary of the more token is the updateDtUtc property combined with the registration id
                //to keep the results in a consistent order and make sure we don't return the same results and result in an infinite loop
                additionalWhere += " AND (sr.update_dt_utc > @more_token_boundary OR (sr.update_dt_utc = @more_token_boundary AND sr.scorm_registration_id > @scorm_registration_id))";
            }

            //Also filter on what's in "since" and "until" parameters
            if (sinceDt != null)
            {
                sqlParams.Add(EngineSPParam.CreateRenamedParameter("update_dt_utc", "since_dt_utc", sinceDt.Value));
                additionalWhere += " AND sr.update_dt_utc >= @since_dt_utc";
            }

            if (untilDt != null)
            {
                sqlParams.Add(EngineSPParam.CreateRenamedParameter("update_dt_utc", "until_dt_utc", untilDt.Value));
                additionalWhere += " AND sr.update_dt_utc <= @until_dt_utc";
            }

            if (course != null)
            {
                ArrayList paramNames = new ArrayList();
                // VersionId goes into the name list only when exactCourseVersion is false. The
                // same list is passed to both BuildWhereClause and BuildSPParams, so the clause
                // and its parameters agree.
                if (!exactCourseVersion)
                {
                    paramNames.Add("VersionId");
                }
                additionalWhere += " AND sr.scorm_package_id IN (SELECT scorm_package_id FROM ScormPackage sp WHERE sp.engine_tenant_id = @engine_tenant_id AND " + course.BuildWhereClause("sp", paramNames) + ")";
                sqlParams.AddRange(course.BuildSPParams(paramNames));
            }

            if (registration != null)
            {
                ArrayList paramNames = new ArrayList();
                paramNames.Add("InstanceId");
                additionalWhere += " AND " + registration.BuildWhereClause("sr", paramNames);
                sqlParams.AddRange(registration.BuildSPParams(paramNames));
            }

            if (!String.IsNullOrEmpty(learnerId))
            {
                // learnerId depends on the ScormApiRegToLearner mapping table, so with any other
                // integration it throws an ArgumentException naming learnerId.
                if (!(Integration.Implementation is ApiIntegration))
                {
                    throw new ArgumentException("learnerId may only be specified when ApiIntegration is being used.", "learnerId");
                }

                joins += String.Format(" INNER JOIN {0}ScormApiRegToLearner srl ON srl.engine_tenant_id = sr.engine_tenant_id AND srl.api_registration_id = sr.api_registration_id", schemaPrefix);
                additionalWhere += " AND srl.api_learner_id = @api_learner_id";


                sqlParams.Add(new EngineSPParam("api_learner_id", learnerId));
            }

            if (onlyIncludeMaxInstances)
            {
                var exReg = Integration.Implementation.GetExternalRegistrationIdObject();

                IList paramNames = new ArrayList();
                paramNames.Add("InstanceId");
                string subSelectJoin = exReg.BuildJoinClause("subSelect", "sr", paramNames);
                // Keeps a row only when no row in the same tenant, matched to it by
                // BuildJoinClause, has a larger instance_id. Example: instances 0, 1 and 2 of one
                // registration leave only instance 2.
                additionalWhere += string.Format(" AND NOT EXISTS( SELECT * FROM ScormRegistration subSelect WHERE subSelect.engine_tenant_id = @engine_tenant_id AND {0} AND subSelect.instance_id > sr.instance_id)", subSelectJoin);
            }

            string idSql = buildSqlIDsStatement(schemaPrefix, additionalWhere, joins);
            DbRow[] rows = getRegistrationRows(dataHelper, idSql, sqlParams, limit + 1);

	        return rows;
        }

        /// <summary>
        /// Returns only ids. The ORDER BY pair of update_dt_utc then scorm_registration_id is the
        /// same pair the more-token clause compares, which keeps page boundaries consistent from
        /// one request to the next.
        /// </summary>
        private string buildSqlIDsStatement(string schemaPrefix, string additionalWhere, string joins)
        {
            // Pages are ordered by update date ascending, with the id as a secondary sort.
            string id_sql = string.Format(@"
                SELECT sr.scorm_registration_id
                FROM
                    {0}ScormRegistration sr
                    {1}
                WHERE
                    sr.engine_tenant_id = @engine_tenant_id
                    {2}
                ORDER BY sr.engine_tenant_id, sr.update_dt_utc, sr.scorm_registration_id
            ",
            schemaPrefix, joins, additionalWhere);
            return id_sql;
        }

        private DbRow[] getRegistrationRows(IDataHelper dh, string idSql, ArrayList idQueryParams, int? limit)
        {
            // First select just the ids so the join into the learner table doesn't multiply rows in the last select.
            DbRow[] idRecords = dh.ExecuteSQLReturnDbRows(idSql, idQueryParams, limit.HasValue ? limit.Value + 1 : 0, 1);

            StringBuilder regIdParams = new StringBuilder();
            ArrayList rowsParams = new ArrayList();

            // Create comma separated params from the result.
            if (idRecords.Length > 0)
            {
                for (int item = 0; item < idRecords.Length; item++)
                {
                    string currentParamName = "@id_" + item;
                    regIdParams.Append((item == 0 ? "" : ",") + currentParamName);
                    rowsParams.Add(new EngineSPParam("scorm_registration_id", idRecords[item].GetString(0)).GetRenamedCopy(currentParamName));
                }

                // Carry the tenant id over from the id query.
                foreach (SPParam param in idQueryParams)
                {
                    // Parameter base names are compared here without regard to case.
                    if (string.Equals(param.ParamBaseName, "engine_tenant_id", StringComparison.OrdinalIgnoreCase))
                    {
                        rowsParams.Add(param);
                    }
                }
            }
            else
            {
                // No records found, return empty.
                return new DbRow[0];
            }

            // The second query sorts the same way as the first, so full rows come back in the
            // order the ids were chosen.
            string rowSql = @"
                SELECT sr.*" + (Integration.Implementation.IsApiIntegration() ? ", rl.api_learner_id" : "") + @"
                FROM ScormRegistration sr {0}
                WHERE sr.engine_tenant_id = @engine_tenant_id AND sr.scorm_registration_id IN({1})
                ORDER BY sr.engine_tenant_id, sr.update_dt_utc, sr.scorm_registration_id
            ";
            string rowJoins = "";
            if (Integration.Implementation.IsApiIntegration())
            {
                rowJoins = "INNER JOIN ScormApiRegToLearner rl ON rl.engine_tenant_id = sr.engine_tenant_id AND rl.api_registration_id = sr.api_registration_id";
            }

            return dh.ExecuteSQLReturnDbRows(string.Format(rowSql, rowJoins, regIdParams), rowsParams);
        }

        /// <summary>
        /// Delegates entirely to ApiRegistrationReporter with a RegistrationRow wrapping the
        /// database row. The final argument is false where the instance-level progress call passes
        /// createXapiIfAbsent.
        /// </summary>
        private RegistrationSchema buildRegistrationObject(IDataHelper dh, string schemaPrefix, DbRow row, ExternalConfiguration externalConfig, bool includeChild, bool includeInteractions, bool includeRuntime)
        {
            return ApiRegistrationReporter.GetRegistrationReport(externalConfig, new RegistrationRow(row), includeChild, includeInteractions, includeRuntime, false);
        }

        /// <summary>
        /// An instance of -1 is replaced by the highest instance, and the instance is then set on
        /// registrationId before the launch records are read. Each record is mapped with
        /// buildLaunchHistoryItem in the order the engine returns them.
        /// </summary>
        private LaunchHistoryListSchema GetLaunchHistory(ExternalRegistrationId registrationId, int instance, bool includeHistoryLog, bool useUtc, ExternalConfiguration externalConfig)
        {
            if (instance == -1)
            {
                instance = ScormEngineManager.Implementation.GetMaxInstanceId(registrationId, externalConfig);
            }
            ExternalIdHelper.SetInstance(registrationId, instance);

            Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(registrationId, externalConfig);

            var launchHistories = ScormEngineManager.Implementation.GetLaunchHistory(registrationId, externalConfig);

            var retVal = new LaunchHistoryListSchema();
            retVal.LaunchHistory = new List<LaunchHistorySchema>();
            foreach (var launch in launchHistories)
            {
                var launchInfo = buildLaunchHistoryItem(launch, registrationId, instance, includeHistoryLog);
                retVal.LaunchHistory.Add(launchInfo);
            }
            return retVal;
        }

        /// <summary>
        /// Maps one LaunchInfo to the API schema. Id is the registration id without an instance,
        /// and the instance is reported separately in Instance.
        /// </summary>
        private LaunchHistorySchema buildLaunchHistoryItem(LaunchInfo launchInfo, ExternalRegistrationId registrationId, long instance, bool includeHistoryLog)
        {
            var priorAttempt = registrationId.CreateInstancelessCopy();
            var launchRecord = new LaunchHistorySchema();

            launchRecord.Id = priorAttempt.PersistToString(false);
            launchRecord.Instance = (int)instance;
            // Dividing by 100 turns the tracked duration into seconds; for example, 4500 gives 45.
            launchRecord.TotalSecondsTracked = (double)(launchInfo.ExperiencedDurationTracked / 100);
            if (!string.IsNullOrEmpty(launchInfo.Completion))
            {
                // A completion of complete, in any letter case, is rewritten to Completed before
                // SetEnum maps it onto CompletionStatus. This also changes the LaunchInfo object
                // that was passed in.
                if (launchInfo.Completion.ToLower().Equals("complete"))
                {
                    launchInfo.Completion = "Completed";
                }

                EnumUtilities.SetEnum(launchRecord, "CompletionStatus", launchInfo.Completion);
            }
            if (!string.IsNullOrEmpty(launchInfo.Satisfaction))
            {
                EnumUtilities.SetEnum(launchRecord, "SuccessStatus", launchInfo.Satisfaction);
            }
            if (includeHistoryLog)
            {
                launchRecord.HistoryLog = (launchInfo.Log);
            }
            // A score is reported only when MeasureStatus is true. The normalized measure is
            // multiplied by 100, so 0.85 becomes 85.
            if (launchInfo.MeasureStatus != null && launchInfo.MeasureStatus.Value)
            {
                launchRecord.Score = new ScoreSchema();
                launchRecord.Score.Scaled = launchInfo.NormalizedMeasure * 100;
            }

            // The stored launch, exit and update times go through GetApiDateTimeFromLocal to
            // become API date-times.
            launchRecord.ExitTime = SwaggerDateHelper.GetApiDateTimeFromLocal(launchInfo.ExitTime);
            launchRecord.LastRuntimeUpdate = SwaggerDateHelper.GetApiDateTimeFromLocal(launchInfo.LastUpdated);
            launchRecord.LaunchTime = SwaggerDateHelper.GetApiDateTimeFromLocal(launchInfo.LaunchTime);
            launchRecord.LaunchHistoryId = launchInfo.Id;

            return launchRecord;
        }
        #endregion

        /// <summary>
        /// Checks that the requested instance exists, then fills a statement query with the Tin Can
        /// registration id and the engine's registration id. since, until and more are passed
        /// through to XapiStatementsHelper for paging.
        /// </summary>
        public XapiStatementResult GetRegistrationInstanceStatements(ExternalConfiguration configuration, string registrationId, int? instanceId, ZonedDateTime? since, ZonedDateTime? until, string more)
        {
            var instance = instanceId.GetValue("instanceId", NonNullReason.IsRequired);
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, instance);

            if (!Integration.Implementation.DoesRegistrationExist(reg, configuration))
            {
                throw new NotFoundException("Registration Not Found: " + reg.ToString());
            }

            StatementQueryObject qo = XapiStatementsHelper.GetInitialStatementQueryObject(configuration);

            qo.Registration = ScormEngineManager.Implementation.GetTinCanRegistrationIdFromExternalRegistrationId(reg, configuration, true);
            qo.ScormRegistrationId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(reg, configuration);

            return XapiStatementsHelper.GetStatements(configuration, qo, since, until, more);
        }

        public XapiStatementResult GetRegistrationStatements(ExternalConfiguration configuration, string registrationId, ZonedDateTime? since, ZonedDateTime? until, string more)
        {
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, -1);
            var maxInstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(reg, configuration);
            // Statements for a registration are those of its highest instance.
            return GetRegistrationInstanceStatements(configuration, registrationId, maxInstanceId, since, until, more);
        }

        /// <summary>
        /// Returns registrations in the order of idList.Ids, each at its highest instance.
        /// getRegistrationsData throws when the returned row count differs from the number of ids,
        /// which catches both a missing id and a repeated one. When the id list is empty,
        /// Registrations stays unset instead of becoming an empty list.
        /// </summary>
        public RegistrationListSchema GetRegistrationsById(ExternalConfiguration configuration, IdListSchema idList, bool? includeChildResults, bool? includeInteractionsAndObjectives, bool? includeRuntime)
        {
            if (idList == null || idList.Ids == null)
            {
                throw new InvalidArgumentException("Required parameter: 'idList' is missing at 'getRegistrationsById'");
            }

            bool includeChild = includeChildResults.GetValue("includeChildResults", NonNullReason.HasDefault);
            bool includeInteractions = includeInteractionsAndObjectives.GetValue("includeInteractionsAndObjectives", NonNullReason.HasDefault);
            bool includeRunt = includeRuntime.GetValue("includeRuntime", NonNullReason.HasDefault);

            RegistrationListSchema regSchema = new RegistrationListSchema();

            IDictionary<string, DbRow> rows = this.getRegistrationsData(configuration, idList.Ids);
            if (rows.Count > 0)
            {
                IDataHelper dataHelper = configuration.CreateDataHelper();
                regSchema.Registrations = new List<RegistrationSchema>();

                // Must call to build registration object last in order to preserve order of provided ids.
                foreach (string id in idList.Ids)
                {
                    regSchema.Registrations.Add(this.buildRegistrationObject(dataHelper, "", rows[id], configuration, includeChild, includeInteractions, includeRunt));
                }
            }

            return regSchema;
        }

        /// <summary>
        /// Looks up the highest-instance row for each api_registration_id. The join restricts sr to
        /// the maximum instance of its api id within the tenant and also requires a matching
        /// package row. Results are keyed by api_registration_id without regard to case. An empty
        /// id list returns an empty dictionary without querying.
        /// </summary>
        private IDictionary<string, DbRow> getRegistrationsData(ExternalConfiguration configuration, IList<string> ids)
        {
            IDataHelper dh = configuration.CreateDataHelper();
            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            IDictionary<string, DbRow> registrations = new Dictionary<string, DbRow>(StringComparer.OrdinalIgnoreCase);

            ArrayList sqlParams = new ArrayList();
            SPParam tenantParam = new EngineSPParam("@engine_tenant_id", configuration.EngineTenant.Id);
            sqlParams.Add(tenantParam);

            string additionalWhere = "";

            // add the ids
            if (ids.Count > 0)
            {
                additionalWhere += "AND sr.api_registration_id IN (";
                for (int item = 0; item < ids.Count; item++)
                {
                    string currentParamName = "@id_" + item;
                    additionalWhere += (item == 0 ? "" : ",") + currentParamName;
                    // Ids are bound as NVARCHAR parameters @id_0, @id_1 and so on, never written
                    // into the SQL text.
                    sqlParams.Add(new SPParam(currentParamName, ids[item], SPParamType.NVARCHAR));
                }
                additionalWhere += ")";
            }
            else
            {
                return registrations;
            }

            string joins = "INNER JOIN ScormPackage sp ON sp.engine_tenant_id = sr.engine_tenant_id AND sp.scorm_package_id = sr.scorm_package_id AND sr.instance_id = (SELECT MAX(sr2.instance_id) FROM ScormRegistration sr2 WHERE sr2.api_registration_id=sr.api_registration_id AND sr2.engine_tenant_id=@engine_tenant_id)";
            string idSql = buildSqlIDsStatement(schemaPrefix, additionalWhere, joins);

            DbRow[] results = this.getRegistrationRows(dh, idSql, sqlParams, null);

            // Any count mismatch ends in ThrowDetailedListError, which always throws, so the loop
            // below runs only when every id matched exactly one row.
            if (results.Length != ids.Count)
            {
                this.ThrowDetailedListError(results, ids);
            }

            foreach (DbRow result in results)
            {
                registrations.Add(result.GetString("api_registration_id"), result);
            }

            return registrations;
        }

        /// <summary>
        /// Builds an error naming both counts and each repeated id. When fewer rows came back than
        /// ids were sent, it also names each sent id absent from the result. Example: ids a, b, a
        /// with rows for a and b gives sizes 3 and 2 plus Duplicate provided id: a. Both ids were
        /// found, so no not-returned text is added.
        /// </summary>
        private void ThrowDetailedListError(DbRow[] retrieved, IList<string> providedIds)
        {
            ISet<string> ids = new HashSet<string>();
            IList<string> apiRegistrationIds = new List<string>();

            string dups = "";

            foreach (DbRow row in retrieved)
            {
                apiRegistrationIds.Add(row.GetString("api_registration_id"));
            }

            var exceptionMessage = string.Format("The provided list of identifiers (size: {0}) and the retrieved list of registration ids (size: {1}) have different counts. ", providedIds.Count, apiRegistrationIds.Count);

            foreach (string id in providedIds)
            {
                var hasExisted = !ids.Add(id);
                if (hasExisted)
                {
                    dups += string.Format("Duplicate provided id: {0}. ", id);
                }
            }

            if (providedIds.Count > apiRegistrationIds.Count)
            {
                foreach (string id in providedIds)
                {
                    if (!apiRegistrationIds.Contains(id))
                    {
                        dups += string.Format("Provided id {0} not returned by Engine.", id);
                    }
                }
            }

            throw new InvalidArgumentException(exceptionMessage + dups);
        }

        /// <summary>
        /// Fills in the highest instance only when the id has none initialised, changing and
        /// returning the same object.
        /// </summary>
        private ExternalRegistrationId EnsureInstanceInitialized(ExternalRegistrationId regId, ExternalConfiguration config)
        {
            if (!regId.IsInstanceInitialized)
            {
                regId.InstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(regId, config);
            }
            return regId;
        }

        /// <summary>
        /// Requires an instance and checks that exact instance before deleting it with
        /// Scope.SPECIFIED_ON_EXTERNAL_ID. The not-found message echoes the raw registrationId
        /// string, not the parsed id.
        /// </summary>
        public void DeleteRegistrationInstance(ExternalConfiguration configuration, string registrationId, int? instanceId)
        {
            var instance = instanceId.GetValue("instanceId", NonNullReason.IsRequired);
            var reg = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource, instance);

            if (!Integration.Implementation.DoesRegistrationExist(reg, configuration))
            {
                var exceptionMessage = string.Format("Instance '{0}' of registration '{1}' not found.", instance, registrationId);
                throw new NotFoundException(exceptionMessage);
            }

            ScormEngineManager.Implementation.DeleteRegistration(reg, configuration, Scope.SPECIFIED_ON_EXTERNAL_ID);
        }

        /// <summary>
        /// Hands the LTI Basic Outcomes request text to LtiBasicOutcomesHelper and returns its XML
        /// response reformatted by XmlUtils.
        /// </summary>
        public string LtiBasicOutcomes(string outcomesRequest)
        {
            string sourcedIdXmlResponse = new LtiBasicOutcomesHelper().ProcessLtiBasicOutcomesRequest(outcomesRequest.ToString());

            return XmlUtils.GetFormattedXmlString(sourcedIdXmlResponse);
        }

        /// <summary>
        /// Creates the registration and then builds its launch link from the same request, with
        /// createRequest.LaunchLink supplying tracking, expiry and the other link options. If
        /// building the link throws, the registration stays created.
        /// </summary>
        public LaunchLinkSchema CreateRegistrationWithLaunchLink(ExternalConfiguration configuration, CreateRegistrationWithLaunchLinkSchema createRequest, int? courseVersion)
        {
            CreateRegistration(configuration, createRequest.Registration, courseVersion);
            return BuildRegistrationLaunchLink(configuration, createRequest.Registration.RegistrationId, createRequest.LaunchLink);
        }
    }
#pragma warning restore CS1591
}
