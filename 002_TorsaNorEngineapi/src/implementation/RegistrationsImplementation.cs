/*
 * Serves the version-one registration endpoints by checking request input, translating external
 * registration and package ids, and handing the work to the engine manager, the integration layer,
 * the configuration writer or a version-two registration service. Creation runs in stages:
 * validate the body, store learner details, create the registration, then apply optional postback
 * settings and an initial runtime state, deleting what was created when a later stage throws. Read
 * and delete calls mostly pin an instance on the id first, with -1 or an unset instance meaning
 * the latest one. Several methods change the InstanceId of the id object passed in. List and
 * launch-link results are fetched in version-two form and converted back to version-one schemas,
 * with paging links rebuilt.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using System.Collections;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using System.Web;
using TorsaNor.ScormContentPlayer.Util;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;

namespace TorsaNor.Engine.api.implementation
{
    /// <summary>
    /// Many methods change the InstanceId or VersionId of the id objects they receive, so callers
    /// that reuse an id after a call will see the instance or version chosen here.
    /// </summary>
    public class RegistrationsImplementation : ApiBaseImplementation, IRegistrations
    {
        /// <summary>
        /// Shared by the delete, existence, launch-link, list and configuration calls; each one
        /// first turns its external id into the version-two string form with IdAsStringForV2Api.
        /// </summary>
        private RegistrationServiceImplementation v2Implementation = new RegistrationServiceImplementation();
        /// <summary>
        /// Recorded as the updater for both the registration row made in doCreateRegistration and
        /// the runtime data written from InitialRegistrationState, so both writes carry the same
        /// tag.
        /// </summary>
        private const String createRegistrationUpdateBy = "api.CreateRegistration";

        /// <summary>
        /// The checks below run in order and stop at the first missing field, so a body lacking
        /// both RegistrationId and CourseId reports only the RegistrationId error.
        /// </summary>
        public void postRegistrations(ExternalConfiguration cfg, long courseVersion, RegistrationSchema registration)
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

            // The registration id is parsed in Create mode and the course id in Other mode, so the
            // two ids are read under different rules even though they share one configuration.
            ExternalRegistrationId reg = ExternalIdHelper.ParseExternalRegistrationId(registration.RegistrationId, cfg, ExternalIdHelper.Mode.Create);
            ExternalPackageId pkg = ExternalIdHelper.ParseExternalPackageId(registration.CourseId, cfg, ExternalIdHelper.Mode.Other);
            // A second create with the same RegistrationId is rejected here, before any learner
            // data is written for it.
            if (Integration.Implementation.DoesRegistrationExist(reg, cfg))
            {
                throw new InvalidArgumentException("This RegistrationId is already in use.");
            }
            // An empty or missing xAPI id is allowed and is passed on to creation as given; only a
            // non-empty value has to be a UUID.
            if(!String.IsNullOrEmpty(registration.XapiRegistrationId) && !ValidationHelper.IsValidUUID(registration.XapiRegistrationId))
            {
                throw new InvalidArgumentException("xAPIRegistrationId should be a UUID.");
            }
            Learner learner = new Learner();
            learner.Id = registration.Learner.Id;
            learner.FirstName = registration.Learner.FirstName;
            learner.LastName = registration.Learner.LastName;
            // Learner details are stored against the registration id before creation. If creation
            // throws, the catch below removes that learner link under the API integration and then
            // rethrows.
            Integration.Implementation.SetLearnerInformation(learner,reg,cfg);
            try
            {
                doCreateRegistration(cfg, courseVersion, registration.ForCredit, pkg, reg, registration.XapiRegistrationId);
            }
            catch (Exception)
            {
                if (Integration.Implementation.IsApiIntegration())
                {
                    ApiLearnerRepository alr = new ApiLearnerRepository(cfg);
                    // The cast assumes the parsed id is an ApiExternalRegistrationId whenever the
                    // API integration is active. "throw;" below keeps the original exception and
                    // stack trace for the caller.
                    alr.DeleteOrphanedRegToLearner(((ApiExternalRegistrationId)reg).ApiRegistrationId);
                }
                throw;
            }

            // Work after creation is undone as a whole: if writing postback settings or the
            // initial state throws, the new registration is deleted across all scopes and the
            // first exception is still rethrown.
            try
            {
                if (registration.PostBack != null)
                {
                    IRegistrationSettings settings = pkg.GetSettings(cfg);
                    ConfigurationWriter writer = new ConfigurationWriter(new RegistrationConfigurationScope(reg, cfg));

                    List<KeyValuePair<string, string>> reqs = new List<KeyValuePair<string, string>>();
                    // An enum value whose name is UNDEFINED means the caller gave no choice, so
                    // the package's setting is used instead. For example, a postback with only Url
                    // set stores the package's auth type and format next to that Url.
                    string authTypeString = registration.PostBack.AuthType.ToString();
                    if (authTypeString == "UNDEFINED")
                    {
                        authTypeString = settings.ApiRollupRegistrationAuthType;
                    }
                    string formatString = registration.PostBack.ResultsFormat.ToString();
                    if (formatString == "UNDEFINED")
                    {
                        formatString = settings.ApiRollupRegistrationFormat;
                    }

                    // All five postback settings are written in one WriteSettings call at
                    // registration scope, including UserName and Password even when they are null.
                    reqs.Add(new KeyValuePair<string, string>("ApiRollupRegistrationAuthType", authTypeString));
                    reqs.Add(new KeyValuePair<string, string>("ApiRollupRegistrationFormat", formatString));
                    reqs.Add(new KeyValuePair<string, string>("ApiRollupRegistrationPostBackUrl", registration.PostBack.Url));
                    reqs.Add(new KeyValuePair<string, string>("ApiRollupRegistrationAuthUser", registration.PostBack.UserName));
                    reqs.Add(new KeyValuePair<string, string>("ApiRollupRegistrationAuthPassword", registration.PostBack.Password));

                    writer.WriteSettings(reqs, true);
                }
                if (registration.InitialRegistrationState != null)
                {
                    if (Logger.IsDebugEnabled)
                    {
                        // The serialization runs only when debug logging is on, so large initial
                        // states cost nothing when it is off.
                        Logger.Debug("Adding initial registration state for " + reg + " : " + new JsonConverter().SerializeToJSON(registration.InitialRegistrationState));
                    }
                    // The registration is loaded again after creation, the supplied state is
                    // applied to it, and its runtime XML is saved with the same updater tag as the
                    // create.
                    Registration registrationInstance = ScormEngineManager.Implementation.GetRegistration(reg, cfg);
                    registrationInstance.Update(registration.InitialRegistrationState);
                    Persist.Implementation.UpdateRunTimeData(registrationInstance.GetRuntimeXml(), createRegistrationUpdateBy, cfg);
                }
            }
            catch (Exception)
            {
                try
                {
                    Logger.Info("Post processing failed for new registration. Deleting registration: " + reg);
                    // Cleanup errors are logged but not thrown, so the caller sees the
                    // post-processing error rather than the delete error.
                    ScormEngineManager.Implementation.DeleteRegistration(reg, cfg, Scope.ALL);
                }
                catch (Exception e)
                {
                    Logger.Error("Failed to delete registration after post processing failure during registration creation. ExternalRegistrationId: " + reg, e);
                }
                throw;
            }
        }

        /// <summary>
        /// This overload serves form posts. It takes learner data from the integration instead of
        /// the request body, and it never passes an xAPI registration id.
        /// </summary>
        public void postRegistrations(ExternalConfiguration cfg, long courseVersion, bool forCredit, ExternalPackageId pkg, ExternalRegistrationId reg)
        {
            // Under the API integration, learner data comes only from a RegistrationSchema body,
            // so form posts are refused here.
            if (Integration.Implementation is ApiIntegration)
            {
                throw new ArgumentException("The Form POST method of creating a registration is not supported when using the API integration. POST a RegistrationSchema instead.");
            }
            Learner learner = Integration.Implementation.GetLearnerInformation(reg, cfg);
            // A learner record with no Id means the integration could not resolve the learner, and
            // no registration is created.
            if (learner.Id != null)
            {
                doCreateRegistration(cfg, courseVersion, forCredit, pkg, reg, null);
            }
            else
            {
                throw new InvalidArgumentException("Could not determine learner information for this registration. Try specifying learner information on the JSON mode create registration call.");
            }
        }

        /// <summary>
        /// Shared by both create paths. The package id must not carry a version; the version comes
        /// from courseVersion, and the registration always starts at instance 0.
        /// </summary>
        public void doCreateRegistration(ExternalConfiguration cfg, long courseVersion, bool forCredit, ExternalPackageId pkg, ExternalRegistrationId reg, string xApiRegistrationId)
        {
            if (pkg != null && pkg.IsVersionInitialized)
            {
                throw new InvalidArgumentException(Integration.Implementation.GetString("Version found in ExternalPackageId when none is required (ExternalPackageId '{0}')", pkg.PersistToString(false)));
            }

            // Convert.ToInt32 throws OverflowException for a long outside int range. A value of -1
            // asks for the package's newest version; for example, if versions 0 to 3 exist, the
            // registration is made on version 3.
            int versionNum = Convert.ToInt32(courseVersion);
            if (versionNum == -1)
            {
                versionNum = ScormEngineManager.Implementation.GetMaxVersionId(pkg, cfg);
            }

            // The registration instance and the package version are set on the id objects before
            // CreateRegistration reads them.
            ExternalIdHelper.SetInstance(reg, 0);
            ExternalIdHelper.SetVersion(pkg, cfg, versionNum);

            try
            {
                ScormEngineManager.Implementation.CreateRegistration(forCredit, reg, xApiRegistrationId, pkg, cfg, createRegistrationUpdateBy);
            }
            catch (Exception e)
            {
                // Any creation failure is wrapped in an ArgumentException whose message names the
                // registration and whose inner exception is the original.
                throw new ArgumentException("Error: Exception encountered when creating registration " + reg + ".", e);
            }
        }

        public RegistrationSummarySchema getRegistrationProgress(ExternalConfiguration cfg, long instance, ExternalRegistrationId reg)
        {
            // The instance is set on reg before the existence check, so the check and the report
            // apply to that instance.
            ExternalIdHelper.SetInstance(reg, instance);
            if (!Integration.Implementation.DoesRegistrationExist(reg, cfg))
            {
                throw new NotFoundException("Registration Not Found: " + reg.ToString());
            }
            else
            {
                return ApiRegistrationReporterV1.GetRegistrationReport(reg, cfg, ReportFormatValue.COURSE_SUMMARY);
            }
        }

        /// <summary>
        /// Deletes all instances of a registration including the registration
        /// </summary>
        /// <param name="reg"></param>
        public void deleteRegistration(ExternalConfiguration cfg, ExternalRegistrationId reg)
        {
            // The version-two service deletes the registration as a whole, which matches the
            // summary above.
            v2Implementation.DeleteRegistration(cfg, ExternalIdHelper.IdAsStringForV2Api(reg));
        }

        /// <summary>
        /// Gets the registration configuration. If you specify -1 for instance you will get the configuration of the latest instance.
        /// </summary>
        /// <param name="registrationId"></param>
        /// <param name="instance">The instance, use -1 for the latest instance</param>
        /// <returns></returns>
        public ConfigListSchema getRegistrationConfiguration(ExternalConfiguration configuration, long instance, ExternalRegistrationId registrationId)
        {
            // When SetInstance leaves the instance unset, the newest instance id is looked up and
            // written into registrationId before its settings are read.
            ExternalIdHelper.SetInstance(registrationId, instance);
            if (!registrationId.IsInstanceInitialized)
            {
                registrationId.InstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(registrationId, configuration);
            }

            return getConfigurationList(registrationId.GetSettings(configuration));
        }

        /// <summary>
        /// Deletes all registration progress
        /// </summary>
        /// <param name="reg"></param>
        public void deleteRegistrationProgress(ExternalConfiguration cfg, ExternalRegistrationId reg)
        {
            v2Implementation.DeleteRegistrationProgress(cfg, ExternalIdHelper.IdAsStringForV2Api(reg));
        }

        /// <summary>
        /// Deletes the global data of the registration
        /// </summary>
        /// <param name="reg"></param>
        public void deleteRegistrationGlobalData(ExternalConfiguration cfg, ExternalRegistrationId reg)
        {
            v2Implementation.DeleteRegistrationGlobalData(cfg, ExternalIdHelper.IdAsStringForV2Api(reg));
        }

        /// <summary>
        /// Gets the existence summary for an instance of #reg
        /// </summary>
        /// <param name="reg"></param>
        /// <returns></returns>
        public MinimalRegistrationSummarySchema getRegistration(ExternalConfiguration configuration, long instanceId, ExternalRegistrationId reg)
        {
            MinimalRegistrationSummarySchema registrationSchema = new MinimalRegistrationSummarySchema();
            // The long instance id is cast to int for the version-two check, so values beyond int
            // range wrap.
            registrationSchema.Exists= v2Implementation.GetRegistrationExists(
                configuration, reg, (int)instanceId);

            if (!registrationSchema.Exists)
                throw new NotFoundException(string.Format("Instance '{0}' of registration '{1}' not found.", instanceId, reg.CreateInstancelessCopy().PersistToString(false)));

            return registrationSchema;
        }

        public LaunchLinkSchema getRegistrationLaunchLink(ExternalConfiguration configuration, long expiry, bool forceReview, string redirectOnExitUrl, ExternalRegistrationId registrationId, string startSco, bool tracking)
        {
            // The version-one arguments map onto a version-two request. Expiry is cast to int, and
            // forceReview, which has no field of its own, travels as an extra item/value pair.
            api.v2.Models.LaunchLinkRequestSchema requestSchema = new api.v2.Models.LaunchLinkRequestSchema();
            requestSchema.Expiry = (int)expiry;
            requestSchema.RedirectOnExitUrl = redirectOnExitUrl;
            requestSchema.StartSco = startSco;
            requestSchema.Tracking = tracking;
            requestSchema.AdditionalValues = new List<api.v2.Models.ItemValuePairSchema>();
            api.v2.Models.ItemValuePairSchema forceReviewValuePair = new api.v2.Models.ItemValuePairSchema();
            forceReviewValuePair.Item = "forceReview";
            // bool.ToString gives "True" or "False", and that text is what the version-two side
            // receives.
            forceReviewValuePair.Value = forceReview.ToString();
            requestSchema.AdditionalValues.Add(forceReviewValuePair);
            return Conversion.LaunchLinkSchemaConversionHelper.ToV1(v2Implementation.BuildRegistrationLaunchLink(configuration, ExternalIdHelper.IdAsStringForV2Api(registrationId), requestSchema));
        }

        /// <summary>
        /// Get the list of registrations that match the criteria you speficy.
        /// </summary>
        /// <param name="before"></param>
        /// <param name="externalConfig"></param>
        /// <param name="course"></param>
        /// <param name="learnerId"></param>
        /// <param name="more"></param>
        /// <param name="since"></param>
        /// <returns></returns>
        public RegistrationListSchema getRegistrations(string before,
            ExternalConfiguration externalConfig, ExternalPackageId course, string learnerId, string more,
            string since)
        {
            // The since and before strings are parsed into dates, the version-two list is fetched
            // and converted to version-one form, and its More token is then rebuilt into a
            // version-one URL.
            RegistrationListSchema registrationListSchema = Conversion.
RegistrationListSchemaConversionHelper.ToV1(
                externalConfig, course, v2Implementation.GetRegistrations(
                externalConfig, ExternalIdHelper.IdAsStringForV2Api(course), learnerId,
                api.util.SwaggerDateHelper.GetApiDateTime(since), 
                api.util.SwaggerDateHelper.GetApiDateTime(before), more, true, true, true, false));

            // The learner and course filters are added to the paging link so the next page keeps
            // the same filters. The course is written without a version, so a versioned course id
            // yields a link filtered on the course alone.
            IDictionary<String, String> additionalNameValues = new Dictionary<String, String>();
            if (!String.IsNullOrEmpty(learnerId))
                additionalNameValues.Add("learnerId", learnerId);
            if (course != null)
                additionalNameValues.Add("courseId", course.CreateVersionlessCopy().PersistToString(false));
            registrationListSchema.More = BuildMoreUrlV1("/registrations",
                registrationListSchema.More, externalConfig, additionalNameValues);

            return registrationListSchema;
        }

        /// <summary>
        /// Get the list of registration instances for a supplied registration
        /// </summary>
        /// <param name="before"></param>
        /// <param name="configuration"></param>
        /// <param name="more"></param>
        /// <param name="registrationId"></param>
        /// <param name="since"></param>
        /// <returns></returns>
        public RegistrationListSchema getRegistrationInstances(string before,
            ExternalConfiguration configuration, string more,
            ExternalRegistrationId registrationId, string since)
        {
            // A null course is passed to the converter because every entry here belongs to the
            // single registration given.
            RegistrationListSchema registrationListSchema = Conversion.
RegistrationListSchemaConversionHelper.ToV1(
                configuration, null, v2Implementation.GetRegistrationInstances(
                configuration, ExternalIdHelper.IdAsStringForV2Api(registrationId),
                api.util.SwaggerDateHelper.GetApiDateTime(since),
                api.util.SwaggerDateHelper.GetApiDateTime(before),
                more, true, true, true));

            // Paging for instances is built under the registration's own path, so the next-page
            // link points back to this registration's instance list.
            String v2MoreUri = "/registrations/" + registrationId.PersistToString(false) + "/instances";
            registrationListSchema.More = BuildMoreUrlV1(v2MoreUri,
                registrationListSchema.More, configuration);

            return registrationListSchema;
        }
        
        public void deleteRegistrationConfigurationAtThisLevel(ExternalConfiguration configuration, long instance, ExternalRegistrationId registrationId, string settingId)
        {
            // An instance of -1 chooses the registration-level setting. Any other value targets
            // that instance and is cast to int, so for example 2 deletes the setting from instance
            // 2 only.
            if (instance == -1)
            {
                v2Implementation.DeleteRegistrationConfigurationSetting(
                configuration, ExternalIdHelper.IdAsStringForV2Api(registrationId), settingId);
            }
            else
            {
                v2Implementation.DeleteRegistrationInstanceConfigurationSetting(
                configuration, ExternalIdHelper.IdAsStringForV2Api(registrationId), (int)instance, settingId);
            }
        }

        public void postRegistrationConfiguration(ExternalConfiguration configuration, SettingsPostSchema entity, long instance, ExternalRegistrationId registrationId)
        {
            if (entity == null)
            {
                throw new InvalidArgumentException("Body of request is empty.");
            }
            // A body with a null or empty Settings list is rejected before any write, so no
            // request here is accepted without a change.
            if (entity.Settings == null || entity.Settings.Count < 1)
            {
                throw new InvalidArgumentException("The property \"Settings\" must be an array of settings.");
            }

            // As with delete, -1 writes at registration level and any other instance writes at
            // that instance's level. The settings are converted to version-two form either way.
            if (instance == -1)
            {
                v2Implementation.SetRegistrationConfiguration(configuration,
                    ExternalIdHelper.IdAsStringForV2Api(registrationId),
                    Conversion.SettingsPostSchemaConversionHelper.ToV2(entity));
            }
            else
            {
                v2Implementation.SetRegistrationInstanceConfiguration(configuration, 
                    ExternalIdHelper.IdAsStringForV2Api(registrationId), (int)instance, 
                    Conversion.SettingsPostSchemaConversionHelper.ToV2(entity));
            }
        }

        /// <summary>
        /// Adds a new instance after the newest one, on the package's newest version. For example,
        /// if instances 0 to 2 exist, instance 3 is created on the latest course version.
        /// </summary>
        public void postRegistrationInstances(ExternalConfiguration cfg, bool forCredit, ExternalRegistrationId regId)
        {
            ExternalRegistrationId maxRegId = regId.CreateMaxInstanceCopy(cfg);
            // The existence check uses the id without its instance, so it passes when the
            // registration exists at all, and the error message shows the max-instance form.
            if (!Integration.Implementation.DoesRegistrationExist(regId.CreateInstancelessCopy(), cfg))
            {
                throw new NotFoundException("Registration Not Found: " + maxRegId.ToString());
            }

            // The package is found from the newest instance, then its version is moved up to the
            // package's newest version, so the new instance can be on a newer course version than
            // earlier instances.
            ExternalPackageId maxPkgId = Integration.Implementation.GetExternalPackageIdFromExternalRegId(maxRegId, cfg, true);
            maxPkgId.VersionId = ScormEngineManager.Implementation.GetMaxVersionId(maxPkgId, cfg);
            RegistrationConfigurationScope scope = new RegistrationConfigurationScope(maxRegId, cfg);
            TorsaNor.ScormContentPlayer.Logic.SystemDataAccess.Configuration.GetScopedSettings(scope);

            // The increment has to come after the package and settings are looked up from the
            // current max instance, because those lookups use this same id object.
            maxRegId.InstanceId++;
            ScormEngineManager.Implementation.CreateRegistration(forCredit, maxRegId, maxPkgId, cfg);
        }
        
        public void putRegistrationConfiguration(ExternalConfiguration configuration, SettingSchema entity, long instance, ExternalRegistrationId registrationId, string id)
        {
            if (entity == null)
            {
                throw new InvalidArgumentException("Body of request is empty.");
            }
            // An empty Value is rejected, so this call cannot set a setting to the empty string.
            if (String.IsNullOrEmpty(entity.Value))
            {
                throw new InvalidArgumentException("The property \"Value\" was not specified.");
            }

            // The same rule as the read methods applies: an instance left unset after SetInstance
            // is replaced by the newest instance before the write, so the setting goes to that
            // instance's scope.
            ExternalIdHelper.SetInstance(registrationId, instance);
            if (!registrationId.IsInstanceInitialized)
            {
                registrationId.InstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(registrationId, configuration);
            }

            RegistrationConfigurationScope scope = new RegistrationConfigurationScope(registrationId, configuration);
            ConfigurationWriter writer = new ConfigurationWriter(scope);
            writer.WriteSettings(ConfigurationWriter.SettingAsCollection(id, entity.Value));
        }

        public SettingSchema getRegistrationConfiguration(ExternalConfiguration configuration, long instance, ExternalRegistrationId registrationId, string id)
        {
            ExternalIdHelper.SetInstance(registrationId, instance);
            if (!registrationId.IsInstanceInitialized)
            {
                registrationId.InstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(registrationId, configuration);
            }

            // The cast assumes GetSettings returns a ConfigurationSettings. GetSettingById is
            // called with false as its second argument, and GetValueIfNotNull turns a missing
            // setting into the response value.
            ConfigurationSettings settings = (ConfigurationSettings)registrationId.GetSettings(configuration);
            return new SettingSchema() { Value = SettingValueInfo.GetValueIfNotNull(settings.GetSettingById(id, false)) };
        }

        /// <summary>
        /// Gets the registration progress details for an attempt
        /// </summary>
        /// <param name="reg"></param>
        /// <returns></returns>
        public RegistrationSummarySchema getRegistrationProgressDetail(ExternalConfiguration cfg, long instance, ExternalRegistrationId reg)
        {
            // Unlike getRegistrationProgress, there is no existence check here, so a missing
            // registration is left to the reporter to handle.
            ExternalIdHelper.SetInstance(reg, instance);
            return ApiRegistrationReporterV1.GetRegistrationReport(reg, cfg, ReportFormatValue.FULL_DETAIL);
        }

        /// <summary>
        /// Get the last instance for the supplied registration
        /// </summary>
        /// <returns></returns>
        public IntegerResultSchema getRegistrationLastInstance(ExternalConfiguration cfg, ExternalRegistrationId reg)
        {
            IntegerResultSchema returnVal = new IntegerResultSchema();
            // The last element of the returned array is reported as the last instance.
            int[] instanceIds = Integration.Implementation.GetRegistrationInstanceIds(reg, cfg);
            if (instanceIds.Length > 0)
            {
                returnVal.Result = instanceIds[instanceIds.Length - 1];
            }
            else
            {
                //Should never occur because we found the External ID reference in the API code
                throw new InvalidOperationException("getRegistrationLastInstance should not be called when there are no instances, this should have been caught when the API code looked up the external registration ID");
            }
            return returnVal;
        }

        public IntegerResultSchema getRegistrationsCount(ExternalConfiguration configuration, ExternalPackageId courseId)
        {
            // As in doCreateRegistration, a course id with a version is rejected, because the
            // count covers the course across all its versions.
            if (courseId != null && courseId.IsVersionInitialized)
            {
                throw new InvalidArgumentException(Integration.Implementation.GetString("Version found in ExternalPackageId when none is required (ExternalPackageId '{0}')", courseId.PersistToString(false)));
            }
            IntegerResultSchema returnVal = new IntegerResultSchema();

            IDataHelper dataHelper = configuration.CreateDataHelper();
            string prefix = TorsaNor.ScormContentPlayer.Logic.Configuration.ConfigurationManager.GetBaseSettings().SchemaPrefix;

            // When a course is given, paramList is replaced by the course's parameter list, so the
            // tenant parameter has to be added after that step or it would be lost.
            ArrayList paramList = new ArrayList();
            string courseIdClause = "";
            if (courseId != null)
            {
                ArrayList fieldNames = new ArrayList { "VersionId" };
                paramList = courseId.BuildSPParams(fieldNames);
                // Course filters are built with the sp alias so they apply to the joined package
                // table. With no course, the clause stays empty and only the tenant filter
                // applies.
                courseIdClause = string.Format(" AND {0}", courseId.BuildWhereClause("sp", fieldNames));
            }
            
            // Now add engine_tenant_id
            EngineSPParam param = new EngineSPParam("@engine_tenant_id", configuration.EngineTenant.Id);
            paramList.Add(param);

            // Values reach the query only through the parameter list. The text holds just the
            // configured table prefix and the clause that BuildWhereClause produced.
            string lsqlGetRegistrationCount = string.Format(@"
                SELECT count(*)
                FROM
                    {0}ScormRegistration sr
                    INNER JOIN {0}ScormPackage sp ON sp.engine_tenant_id = sr.engine_tenant_id AND sp.scorm_package_id = sr.scorm_package_id
                WHERE
                    sr.engine_tenant_id = @engine_tenant_id
                    {1}
            ", prefix, courseIdClause);

            int registrationCount = dataHelper.ExecuteSQLReturnInt(lsqlGetRegistrationCount, paramList);

            returnVal.Result = registrationCount;

            return returnVal;
        }

        /// <summary>
        /// Gets the xAPI registration id for a registration
        /// </summary>
        /// <param name="cfg"></param>
        /// <param name="instance"></param>
        /// <param name="reg"></param>
        /// <returns></returns>
        public TorsaNor.Engine.api.model.IdSchema getRegistrationXapiRegistrationId(ExternalConfiguration cfg, long instance, ExternalRegistrationId reg)
        {
            // The instance is set before the existence check, so both the check and the xAPI
            // lookup use the same instance.
            ExternalIdHelper.SetInstance(reg, instance);
            if (!Integration.Implementation.DoesRegistrationExist(reg, cfg))
            {
                throw new NotFoundException("Registration Not Found: " + reg.ToString());
            }
            TorsaNor.Engine.api.model.IdSchema returnValue = new TorsaNor.Engine.api.model.IdSchema();
            returnValue.Id = ScormEngineManager.Implementation.GetTinCanRegistrationIdFromExternalRegistrationId(reg, cfg, true);
            // A null id after a registration was found means no xAPI registration is linked to it,
            // which is reported as 404 rather than as an empty result.
            if (returnValue.Id == null)
            {
                throw new NotFoundException("xAPI registration does not exist, xAPI is probably disabled on this system.");
            }
            return returnValue;
        }

        public SettingSchema getRegistrationConfigurationAtThisLevel(ExternalConfiguration configuration, long instance, ExternalRegistrationId registrationId, string settingId)
        {
            // The instance is resolved as in the other configuration reads, but only the value
            // stored at this registration scope is returned.
            ExternalIdHelper.SetInstance(registrationId, instance);
            if (!registrationId.IsInstanceInitialized)
            {
                registrationId.InstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(registrationId, configuration);
            }

            return GetSettingAtScopeLevel(new RegistrationConfigurationScope(
                registrationId, configuration), settingId);
        }

        /// <summary>
        /// Gets the launch history object for the supplied External Registration Id
        /// </summary>
        /// <returns>The launch history object for the supplied External Registration Id</returns>
        public LaunchHistoryListSchema getRegistrationLaunchHistory(ExternalConfiguration configuration, bool includeHistoryLog, long instance, ExternalRegistrationId registrationId)
        {
            // -1 is replaced by the newest instance id before the cast to int.
            if (instance == -1)
            {
                instance = ScormEngineManager.Implementation.GetMaxInstanceId(registrationId, configuration);
            }
            return GetLaunchHistory(registrationId, (int)instance, includeHistoryLog, false, configuration);
        }

        /// <summary>
        /// The instance is set on registrationId before the launch lookup, so the lookup returns
        /// only that instance's launches. Each LaunchInfo is turned into one schema entry, in the
        /// order they are returned.
        /// </summary>
        private LaunchHistoryListSchema GetLaunchHistory(ExternalRegistrationId registrationId, int instance, bool includeHistoryLog, bool v, ExternalConfiguration configuration)
        {
            ExternalIdHelper.SetInstance(registrationId, instance);
            Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(registrationId, configuration);
            LaunchInfo[] launches = ScormEngineManager.Implementation.GetLaunchHistory(registrationId, configuration);
            LaunchHistoryListSchema launchHistoryListSchema = new LaunchHistoryListSchema();
            launchHistoryListSchema.LaunchHistory = new List<LaunchHistorySchema>();
            foreach (LaunchInfo li in launches)
            {
                LaunchHistorySchema lhsApi = buildLaunchHistoryItem(li, registrationId, instance, includeHistoryLog);
                launchHistoryListSchema.LaunchHistory.Add(lhsApi);
            }
            return launchHistoryListSchema;
        }

        /* 
         * helper method to take a LaunchInfo object and a RegistrationId and build the web service representation
         * of the response, which is a LaunchHistorySchema object
         */
        private LaunchHistorySchema buildLaunchHistoryItem(LaunchInfo li, ExternalRegistrationId registrationId, int instance, bool includeHistoryLog)
        {
            // Each entry's Id is the registration id without its instance, and the instance is
            // given in its own InstanceId field.
            ExternalRegistrationId regIdBase = registrationId.CreateInstancelessCopy();

            LaunchHistorySchema lh = new LaunchHistorySchema();
            lh.Id = regIdBase.PersistToString(false);
            lh.InstanceId = instance;
            // The tracked duration is divided by 100 to give seconds; for example, 6000 becomes
            // 60.
            lh.TotalSecondsTracked = li.ExperiencedDurationTracked / 100;

            if (!String.IsNullOrEmpty(li.Completion))
            {
                // "complete" in any letter case is rewritten to "Completed" before being mapped
                // onto the CompletionStatus enum by property name. This changes the LaunchInfo
                // object itself.
                if (li.Completion.ToLower().Equals("complete"))
                {
                    li.Completion = "Completed";
                }
                EnumUtilities.SetEnum(lh, "CompletionStatus", li.Completion);
            }
            if (!String.IsNullOrEmpty(li.Satisfaction))
            {
                EnumUtilities.SetEnum(lh, "SuccessStatus", li.Satisfaction);
            }

            if (includeHistoryLog)
            {
                lh.HistoryLog = li.Log;
            }

            // A score is added only when MeasureStatus is present and true; a normalized measure
            // of 0.85 becomes a scaled score of 85.
            if (li.MeasureStatus != null && li.MeasureStatus.Value)
            {
                lh.Score = new ScoreSchema();
                lh.Score.Scaled = li.NormalizedMeasure * 100;
            }

            // The times are written with ToString, which uses the current culture's format.
            lh.ExitTime = li.ExitTime.ToString();
            lh.ExitTimeUtc = li.ExitTimeUtc.ToString();
            lh.LaunchTime = li.LaunchTime.ToString();
            lh.LaunchTimeUtc = li.LaunchTimeUtc.ToString();
            lh.LastRuntimeUpdate = li.LastUpdated.ToString();
            lh.LastRuntimeUpdateUtc = li.LastUpdatedUtc.ToString();
            return lh;
        }

        /// <summary>
        /// Writes its own HTTP replies: 403 without offline-services permission, 400 for a missing
        /// registration or a bad configuration, 404 for an unknown registration, 500 for other
        /// failures, and UTF-8 JSON on success.
        /// </summary>
        public void getRegistrationProgressForOffline(HttpRequest request, HttpResponse response)
        {
            if (!Integration.Implementation.IsAllowed(request, SecureMethod.OFFLINE_SERVICES))
            {
                HttpUtilities.RespondWithStatus(response, 403, "Access denied to GetRegistrationProgress");
                return;
            }

            String extConfigString = HttpUtil.GetParamValue(request, "configuration");
            String externalRegId = HttpUtil.GetParamValue(request, "registration");
            String instanceString = HttpUtil.GetParamValue(request, "instance");
            long instance = -1;

            if (String.IsNullOrEmpty(externalRegId))
            {
                HttpUtilities.RespondWithStatus(response, 400, "Expected 'registration' parameter but didn't receive one.");
                return;
            }

            ExternalConfiguration cfg = Integration.Implementation.GetExternalConfigurationObject();
            ExternalRegistrationId extRegId = Integration.Implementation.GetExternalRegistrationIdObject();

            // The registration string is parsed before the instance is chosen, so the id's own
            // InstanceId is there to fall back on.
            extRegId.ParseFromString(externalRegId);

            // An explicit instance parameter takes precedence over the instance inside the
            // registration id. A value that is not a number gets a 500 response here, not a 400.
            if (!String.IsNullOrEmpty(instanceString))
            {
                try
                {
                    instance = Convert.ToInt64(instanceString);
                }
                catch (Exception e)
                {
                    Logger.Info("Exception parsing offline instance ID: ", e);
                    HttpUtilities.RespondWithStatus(response, 500, "Supplied instance value was not valid: " + instanceString);
                    return;
                }
            }
            else
            {
                instance = extRegId.InstanceId;
            }

            try
            {
                // The configuration is parsed after the instance. A request with both a bad
                // instance and a bad configuration therefore reports only the instance error.
                cfg.ParseFromString(extConfigString);
            }
            catch (Exception e)
            {
                HttpUtilities.RespondWithStatus(response, 400, "An error has occurred parsing the configuration. Details: " + e.Message);
                return;
            }

            try
            {
                // This goes through getRegistrationProgress, so its existence check and the
                // NotFoundException handled below apply to offline requests as well.
                RegistrationSummarySchema registrationProgressSchema = getRegistrationProgress(cfg, instance, extRegId);
                HttpUtil.RespondWithBytes(response, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(
                    new JsonConverter().SerializeToJSON(registrationProgressSchema)));
            }
            catch (NotFoundException e)
            {
                HttpUtilities.RespondWithStatus(response, 404, e.Message);
            }
            catch (Exception e)
            {
                HttpUtilities.RespondWithStatus(response, 500,  "Error parsing, retrieving or serializing registration with ID: " + externalRegId + ", " + e.Message);
                return;
            }
        }
    }
}
