/*
 * Serves the dispatch and destination API. It creates, lists, updates and deletes dispatch and
 * destination rows, and reads or changes their enabled flags, registration counts and registration
 * instancing through the singleton DispatchDAO and DestinationDAO, always scoped to the caller's
 * engine tenant. The launch path checks a dispatch's enabled and expiry state, resolves or creates
 * a dispatch registration, and stores the pipe URL and exit redirect for that registration. The
 * download path builds zip packages from embedded per-type templates, either one dispatch at a
 * time or nested inside an outer zip per destination. The LTI 1.3 entry points load a
 * destination's stored tool configuration and hand the work to Lti13ToolHelper, Lti13Request or
 * JwkRS256Key. The class has no instance state, and the virtual Version1NotFoundBehavior flag
 * decides whether the existence checks run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using com.torsanor.scormengine.dispatch;
using com.torsanor.scormengine.dispatch.db;
using com.torsanor.scormengine.dispatch.model;
using Newtonsoft.Json.Linq;
using NodaTime;
using TorsaNor.Engine.api.implementation.Conversion;
using TorsaNor.Engine.api.implementation.dispatch;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using static TorsaNor.ScormContentPlayer.Logic.Configuration.GeneratedConfigurationSettings;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using Destination = com.torsanor.scormengine.dispatch.model.Destination;
using DispatchListSchema = TorsaNor.Engine.api.v2.Models.DispatchListSchema;
using DispatchSchema = TorsaNor.Engine.api.v2.Models.DispatchSchema;
using DispatchType = TorsaNor.ScormContentPlayer.Logic.Dispatch.DispatchType;
using EnabledSchema = TorsaNor.Engine.api.v2.Models.EnabledSchema;
using InputStream = TorsaNor.ScormContentPlayer.Util.Streaming.InputStream;
using IntegerResultSchema = TorsaNor.Engine.api.v2.Models.IntegerResultSchema;
using IntegerResultSchemaConversionHelper = TorsaNor.Engine.api.implementation.Conversion.IntegerResultSchemaConversionHelper;
using JsonWebKeySetSchema = TorsaNor.Engine.api.v2.Models.JsonWebKeySetSchema;
using Learner = TorsaNor.ScormContentPlayer.Logic.Learner;
using LtiReporterIdSchema = TorsaNor.Engine.api.v2.Models.LtiReporterIdSchema;
using LtiReporterSchema = TorsaNor.Engine.api.v2.Models.LtiReporterSchema;
using NotFoundException = TorsaNor.ScormContentPlayer.Util.Exceptions.NotFoundException;
using ValidationException = TorsaNor.ScormContentPlayer.Util.Exceptions.ValidationException;

using DestinationListSchema = TorsaNor.Engine.api.v2.Models.DestinationListSchema;
using DestinationSchema = TorsaNor.Engine.api.v2.Models.DestinationSchema;
using LaunchPageResponseSchema = TorsaNor.Engine.api.v2.Models.LaunchPageResponseSchema;
using DestinationIdSchema = TorsaNor.Engine.api.v2.Models.DestinationIdSchema;
using DispatchIdSchema = TorsaNor.Engine.api.v2.Models.DispatchIdSchema;
namespace TorsaNor.Engine.api.implementation
{
    /// <summary>
    /// Each call works on its own: most public methods build a fresh IDataHelper from the passed
    /// configuration and pass the tenant (or its Id) to a DAO. The Validate*Exists helpers work
    /// only by doing a lookup and discarding the result, so an unknown id surfaces as whatever
    /// exception that lookup raises.
    /// </summary>
    public class DispatchServiceImplementation : ApiBaseImplementation, DispatchApiService
    {
        // Recreates the older behavior where GETs for non-existent dispatchIds were not rejected (defaults to false)
        public virtual bool Version1NotFoundBehavior => false;

        /// <summary>
        /// The more, since and until paging inputs are folded into one ListQueryLimits together
        /// with the tenant's result caps, so each page is bounded by ApiResultLimit, or by
        /// ApiResultLimitSinceNotSpecified when no since value is given.
        /// </summary>
        public DispatchListSchema GetDispatches(ExternalConfiguration configuration, String more, ZonedDateTime? since, ZonedDateTime? until, String courseId)
        {
            // Default empty model to return.
            DispatchListSchema returnList = new DispatchListSchema();
            IDataHelper dataHelp = configuration.CreateDataHelper();

            // Both nullable bounds are turned into ISO strings here so ListQueryLimits receives
            // them as strings whether or not a bound was given.
            String isoSince = SwaggerDateHelper.GetIsoDateTime(since);
            String isoUntil = SwaggerDateHelper.GetIsoDateTime(until);

            ListQueryLimits limits = new ListQueryLimits(more, isoSince, isoUntil, configuration.Settings.ApiResultLimit, configuration.Settings.ApiResultLimitSinceNotSpecified);

            // A non-empty courseId narrows the query to one package. The external id is parsed in
            // Resource mode first because the DAO filters on the internal package id, not on the
            // string the caller sent.
            if (!string.IsNullOrEmpty(courseId))
            {
                var packageId = ExternalIdHelper.ParseExternalPackageId(courseId, configuration, ExternalIdHelper.Mode.Resource);
                returnList = DispatchListSchemaConversionHelper.ToV2(DispatchDAO.Instance.GetAllByCourseId(dataHelp, configuration.EngineTenant, packageId, limits));
            }
            else
            {
                // Both branches replace the empty default, so that default is returned only if
                // neither assignment runs.
                returnList = DispatchListSchemaConversionHelper.ToV2(DispatchDAO.Instance.GetAll(dataHelp, configuration.EngineTenant, limits));
            }
            return returnList;
        }

        /// <summary>
        /// Takes the older model schema. Every entry is checked before anything is saved, so one
        /// bad id or missing destination id rejects the whole request and nothing is persisted.
        /// </summary>
        public void CreateDispatches(ExternalConfiguration configuration, model.DispatchListSchema dispatchList)
        {
            IDataHelper dataHelper = configuration.CreateDataHelper();
            IList<Dispatch> internalDispatches = new List<Dispatch>();

            foreach (model.DispatchIdSchema dispatchInfo in dispatchList.Dispatches)
            {
                // The third argument true is also passed on the create and update paths, and false
                // on plain lookups.
                DispatchValidationHelper.ValidateApiId("Dispatch", dispatchInfo.Id, true);
                if (string.IsNullOrEmpty(dispatchInfo.Data.DestinationId))
                {
                    throw new ValidationException("Destination ID missing for dispatch ID: " + dispatchInfo.Id);
                }

                // The Dispatch constructor maps the model entry together with the configuration.
                // Nothing is written until the single SaveList call below.
                internalDispatches.Add(new Dispatch(dispatchInfo, configuration));
            }

            // An empty Dispatches list gets through the loop without error, so this count check is
            // what rejects it.
            if (internalDispatches.Count > 0)
            {
                DispatchDAO.Instance.SaveList(dataHelper, configuration.EngineTenant.Id, internalDispatches);
            }
            else
            {
                throw new ValidationException("The dispatch list must contain at least one element.");
            }
        }

        /// <summary>
        /// Same flow as the model overload, but it takes the v2 create schema and passes an extra
        /// true to SaveList.
        /// </summary>
        public void CreateDispatches(ExternalConfiguration configuration, v2.Models.CreateDispatchListSchema dispatchList)
        {
            IDataHelper dataHelper = configuration.CreateDataHelper();
            IList<Dispatch> internalDispatches = new List<Dispatch>();

            foreach (v2.Models.CreateDispatchIdSchema dispatchInfo in dispatchList.Dispatches)
            {
                DispatchValidationHelper.ValidateApiId("Dispatch", dispatchInfo.Id, true);
                if (string.IsNullOrEmpty(dispatchInfo.Data.DestinationId))
                {
                    throw new ValidationException("Destination ID missing for dispatch ID: " + dispatchInfo.Id);
                }

                internalDispatches.Add(new Dispatch(dispatchInfo, configuration));
            }

            if (internalDispatches.Count > 0)
            {
                DispatchDAO.Instance.SaveList(dataHelper, configuration.EngineTenant.Id, internalDispatches, true);
            }
            else
            {
                throw new ValidationException("The dispatch list must contain at least one element.");
            }
        }

        /// <summary>
        /// When Version1NotFoundBehavior is true (a subclass override), this check does nothing and
        /// later calls work on the id unchecked.
        /// </summary>
        public void ValidateDispatchExists(ExternalConfiguration configuration, string dispatchId)
        {
            if (!Version1NotFoundBehavior)
            {
                // The returned dispatch is discarded; only the lookup's failure matters here.
                getInternalDispatch(configuration, dispatchId);
            }
        }

        /// <summary>
        /// Mirrors ValidateDispatchExists: GetDestination's lookup is the check, and its schema
        /// result is thrown away.
        /// </summary>
        public void ValidateDestinationExists(ExternalConfiguration configuration, string destinationId)
        {
            if (!Version1NotFoundBehavior)
            {
                GetDestination(configuration, destinationId);
            }
        }

        /// <summary>
        /// The stored DispatchSchema is passed through the v2 converter, so the caller gets the API
        /// shape rather than the persisted one.
        /// </summary>
        public DispatchSchema GetDispatch(ExternalConfiguration configuration, string dispatchId)
        {
            var dispatch = getInternalDispatch(configuration, dispatchId);
            return DispatchSchemaConversionHelper.ToV2(dispatch.DispatchSchema);
        }

        /// <summary>
        /// A partial update: only the five nullable fields are candidates. The id is checked and
        /// existence is confirmed before the request body is inspected.
        /// </summary>
        public void UpdateDispatch(ExternalConfiguration configuration, string dispatchId, UpdateDispatchSchema dispatchProperties)
        {
            DispatchValidationHelper.ValidateApiId("Dispatch", dispatchId, true);
            ValidateDispatchExists(configuration, dispatchId);
            // At least one of AllowNewRegistrations, Enabled, ExpirationDate, Instanced or
            // RegistrationCap must be non-null. For example, a body with only RegistrationCap set
            // passes, and an empty body is rejected.
            if (dispatchProperties.AllowNewRegistrations == null && dispatchProperties.Enabled == null && dispatchProperties.ExpirationDate == null && dispatchProperties.Instanced == null && dispatchProperties.RegistrationCap == null)
            {
                throw new ValidationException("Failed to specify a field to update");
            }

            IDataHelper dataHelp = configuration.CreateDataHelper();
            // The Dispatch built here holds only the supplied fields plus the id, and
            // UpdateExistingDispatch writes it over the stored row.
            var dispatch = new Dispatch(dispatchProperties, dispatchId, configuration);
            DispatchDAO.Instance.UpdateExistingDispatch(dataHelp, configuration.EngineTenant.Id, dispatch);
        }

        /// <summary>
        /// Removes a single dispatch by API id after the existence check; any rows keyed to it are
        /// left to the DAO.
        /// </summary>
        public void DeleteDispatch(ExternalConfiguration configuration, string dispatchId)
        {
            DispatchValidationHelper.ValidateApiId("Dispatch", dispatchId);
            ValidateDispatchExists(configuration, dispatchId);
            IDataHelper dataHelper = configuration.CreateDataHelper();
            DispatchDAO.Instance.DeleteByApiId(dataHelper, configuration.EngineTenant.Id, dispatchId);
        }

        /// <summary>
        /// Answers with the stored enabled flag wrapped in EnabledSchema, read straight from the
        /// DAO rather than from a loaded Dispatch.
        /// </summary>
        public EnabledSchema GetDispatchEnabled(ExternalConfiguration configuration, string dispatchId)
        {
            DispatchValidationHelper.ValidateApiId("Dispatch", dispatchId);
            ValidateDispatchExists(configuration, dispatchId);
            IDataHelper dataHelper = configuration.CreateDataHelper();
            return new EnabledSchema()
            {
                Enabled = DispatchDAO.Instance.GetEnabled(dataHelper, configuration.EngineTenant.Id, dispatchId)
            };
        }

        public void SetDispatchEnabled(ExternalConfiguration configuration, string dispatchId, EnabledSchema enabled)
        {
            // The body's Enabled value is resolved before the id is validated, so a request with
            // both a bad body and a bad id reports the body problem first.
            bool bEnabled = NullableHelper.GetValue(enabled.Enabled, "Enabled", NonNullReason.HasDefault);
            DispatchValidationHelper.ValidateApiId("Dispatch", dispatchId);
            ValidateDispatchExists(configuration, dispatchId);
            IDataHelper dataHelp = configuration.CreateDataHelper();
            DispatchDAO.Instance.UpdateEnabled(dataHelp, configuration.EngineTenant.Id, dispatchId, bEnabled);
        }

        /// <summary>
        /// The count schema comes straight from the DAO, with no conversion step.
        /// </summary>
        public DispatchRegistrationCountSchema GetDispatchRegistrationCount(ExternalConfiguration configuration, string dispatchId)
        {
            DispatchValidationHelper.ValidateApiId("Dispatch", dispatchId);
            ValidateDispatchExists(configuration, dispatchId);
            IDataHelper dataHelp = configuration.CreateDataHelper();
            return DispatchDAO.Instance.GetRegistrationCount(dataHelp, configuration.EngineTenant.Id, dispatchId);
        }

        /// <summary>
        /// Resets the counter for this one dispatch; ResetDestinationDispatchRegistrationCount does
        /// the same for every dispatch under a destination.
        /// </summary>
        public void ResetDispatchRegistrationCount(ExternalConfiguration configuration, string dispatchId)
        {
            DispatchValidationHelper.ValidateApiId("Dispatch", dispatchId);
            ValidateDispatchExists(configuration, dispatchId);
            IDataHelper dataHelp = configuration.CreateDataHelper();
            DispatchDAO.Instance.ResetRegistrationCount(dataHelp, configuration.EngineTenant.Id, dispatchId);
        }

        /// <summary>
        /// Builds the LTI 1.1 launch details for the dispatch: endpoint URL, consumer key and
        /// shared secret.
        /// </summary>
        public DispatchLtiInfoSchema GetLTIDispatch(ExternalConfiguration configuration, string dispatchId)
        {
            Dispatch dispatch = getInternalDispatch(configuration, dispatchId);
            DispatchLtiInfoSchema ltiInfoSchema = new DispatchLtiInfoSchema();
            String sBaseUrl = ConfigurationManager.GetSystemSettings().DispatchBaseUrl;
            // The URL is the system-wide DispatchBaseUrl, not a per-tenant value, followed by the
            // BltiRequest page and the platform's page extension.
            ltiInfoSchema.Url = sBaseUrl + "/BltiRequest" + PlatformInfo.getCosmeticPageExtension();
            // The consumer key combines the invariant tenant name with the dispatch's API id, so
            // the same dispatch id under two tenants yields two different keys.
            ltiInfoSchema.ConsumerKey = new LtiConsumerKey(configuration.InvariantEngineTenantName, dispatch.ApiId).ToString();
            // The shared secret is the dispatch's own LaunchSecret. GetManifestIdentifier also
            // hashes this value, so changing it changes both.
            ltiInfoSchema.SharedSecret = dispatch.LaunchSecret;
            return ltiInfoSchema;
        }

        /// <summary>
        /// Uses the same paging rules as GetDispatches, but the destination DAO already returns the
        /// v2 list schema and takes the tenant Id instead of the tenant object.
        /// </summary>
        public DestinationListSchema GetDestinations(ExternalConfiguration configuration, String more, ZonedDateTime? since, ZonedDateTime? until, string courseId)
        {
            IDataHelper dataHelp = configuration.CreateDataHelper();
            
            String isoSince = SwaggerDateHelper.GetIsoDateTime(since);
            String isoUntil = SwaggerDateHelper.GetIsoDateTime(until);

            ListQueryLimits limits = new ListQueryLimits(more, isoSince, isoUntil, configuration.Settings.ApiResultLimit, configuration.Settings.ApiResultLimitSinceNotSpecified);

            DestinationListSchema returnList;
            if (!string.IsNullOrEmpty(courseId))
            {
                var packageId = ExternalIdHelper.ParseExternalPackageId(courseId, configuration, ExternalIdHelper.Mode.Resource);
                returnList = DestinationDAO.Instance.GetAllByCourseId(dataHelp, configuration.EngineTenant.Id, packageId, limits);
            }
            else
            {
                returnList = DestinationDAO.Instance.GetAll(dataHelp, configuration.EngineTenant.Id, limits);
            }
            return returnList;
        }

        /// <summary>
        /// Every destination starts with a fresh initial LTI 1.3 tool configuration. Any
        /// caller-supplied LTI 1.3 URLs are checked before anything is saved.
        /// </summary>
        public void CreateDestinations(ExternalConfiguration configuration, DestinationListSchema destinationsList, bool createOnly)
        {
            IDataHelper dataHelper = configuration.CreateDataHelper();
            IList<com.torsanor.scormengine.dispatch.model.Destination> internalDestinations =
                new List<com.torsanor.scormengine.dispatch.model.Destination>();

            foreach (v2.Models.DestinationIdSchema destinationInfo in destinationsList.Destinations)
            {
                DispatchValidationHelper.ValidateApiId("Destination", destinationInfo.Id, true);
                var lti13PersistedConfiguration = Lti13ToolHelper.InitialToolConfig();
                // Each of the three endpoint URLs is checked only when non-empty, so blank values
                // are accepted and only malformed non-blank ones throw.
                if (destinationInfo.Data.Lti13Data != null)
                {
                    if (!string.IsNullOrEmpty(destinationInfo.Data.Lti13Data.OidcAuthorizationEndpoint) && !AbsoluteUri.IsValid(destinationInfo.Data.Lti13Data.OidcAuthorizationEndpoint))
                        throw new ValidationException("Schema property 'oidcAuthorizationEndpoint' must be a valid absolute url");
                    if (!string.IsNullOrEmpty(destinationInfo.Data.Lti13Data.JsonWebKeySetUrl) && !AbsoluteUri.IsValid(destinationInfo.Data.Lti13Data.JsonWebKeySetUrl))
                        throw new ValidationException("Schema property 'jsonWebKeySetUrl' must be a valid absolute url");
                    if (!string.IsNullOrEmpty(destinationInfo.Data.Lti13Data.AccessTokenUrl) && !AbsoluteUri.IsValid(destinationInfo.Data.Lti13Data.AccessTokenUrl))
                        throw new ValidationException("Schema property 'accessTokenUrl' must be a valid absolute url");
                }
                // The trailing false is the partial-update flag of the Destination constructor;
                // SetDestination passes its own partialPut value in the same position.
                internalDestinations.Add(new com.torsanor.scormengine.dispatch.model.Destination(destinationInfo, lti13PersistedConfiguration, false));

            }

            // An empty Destinations list leaves nothing to save and is rejected. createOnly is
            // passed to SaveList as given.
            if (internalDestinations.Count > 0)
            {
                DestinationDAO.Instance.SaveList(dataHelper, configuration.EngineTenant.Id, internalDestinations, createOnly);
            }
            else
            {
                throw new ValidationException("The destination list must contain at least one element.");
            }
        }

        /// <summary>
        /// The two-argument overload always passes createOnly as true.
        /// </summary>
        public void CreateDestinations(ExternalConfiguration configuration, DestinationListSchema destinationsList)
        {
            CreateDestinations(configuration, destinationsList, true);
        }

        /// <summary>
        /// Returns the stored schema as is. It is also the existence check used by
        /// ValidateDestinationExists, so it must keep its own ValidateApiId call and the lookup.
        /// </summary>
        public DestinationSchema GetDestination(ExternalConfiguration configuration, string destinationId)
        {
            DispatchValidationHelper.ValidateApiId("Destination", destinationId);
            IDataHelper dataHelp = configuration.CreateDataHelper();
            var destination = DestinationDAO.Instance.LookupByApiId(dataHelp, configuration.EngineTenant.Id, destinationId);
            return destination.DestinationSchema;
        }

        /// <summary>
        /// partialPut decides whether the body is treated as a patch, which needs at least one
        /// field and has its URLs checked, or as a full value, which skips those checks. Either way
        /// the stored LTI 1.3 configuration is carried into the saved destination.
        /// </summary>
        public void SetDestination(ExternalConfiguration configuration, string destinationId, DestinationSchema destination, bool partialPut)
        {
            DispatchValidationHelper.ValidateApiId("Destination", destinationId, true);
            ValidateDestinationExists(configuration, destinationId);

            IDataHelper dataHelp = configuration.CreateDataHelper();

            if (partialPut)
            {
                // The LTI data counts as empty when it is absent or when all six strings are null
                // or empty. For example, a body with only Name set gives emptyLtiData true and
                // still passes, because Name is not null.
                var emptyLtiData = destination.Lti13Data == null ||
                                   (string.IsNullOrEmpty(destination.Lti13Data.ClientId)
                                    && string.IsNullOrEmpty(destination.Lti13Data.DeploymentId)
                                    && string.IsNullOrEmpty(destination.Lti13Data.PlatformIssuerIdentifier)
                                    && string.IsNullOrEmpty(destination.Lti13Data.JsonWebKeySetUrl)
                                    && string.IsNullOrEmpty(destination.Lti13Data.OidcAuthorizationEndpoint)
                                    && string.IsNullOrEmpty(destination.Lti13Data.AccessTokenUrl));
                if (emptyLtiData && destination.Name == null)
                {
                    throw new ValidationException("Failed to specify a field to update");
                }

                // As on create, only non-empty URL fields are checked, and only in partial mode.
                if (!emptyLtiData)
                {
                    if (!string.IsNullOrEmpty(destination.Lti13Data.JsonWebKeySetUrl) && !AbsoluteUri.IsValid(destination.Lti13Data.JsonWebKeySetUrl))
                        throw new ValidationException("Schema property 'jsonWebKeySetUrl' must be a valid absolute url");

                    if (!string.IsNullOrEmpty(destination.Lti13Data.OidcAuthorizationEndpoint) && !AbsoluteUri.IsValid(destination.Lti13Data.OidcAuthorizationEndpoint))
                        throw new ValidationException("Schema property 'oidcAuthorizationEndpoint' must be a valid absolute url");

                    if (!string.IsNullOrEmpty(destination.Lti13Data.AccessTokenUrl) && !AbsoluteUri.IsValid(destination.Lti13Data.AccessTokenUrl))
                        throw new ValidationException("Schema property 'accessTokenUrl' must be a valid absolute url");
                }
            }

            // The stored configuration has to be loaded so the LTI 1.3 settings and keys already
            // persisted are carried into the Destination built below.
            Lti13DestinationPersistedConfiguration platformStoredConfig = null;
            try
            {
                // With the default false flag, ValidateDestinationExists has already thrown for an
                // unknown id, so the NotFoundException branch below runs only when a subclass
                // returns true from Version1NotFoundBehavior.
                Destination destinationLookup =
                    DestinationDAO.Instance.LookupByApiId(dataHelp, configuration.EngineTenant.Id, destinationId);
                // lazy load the encrypted data when getting the destination from the db in the api implementation
                var serializedLti13ConfigDb = Lti13ToolHelper.LazyLoadSerializedLti13Config(destinationLookup, destinationId, configuration, false);
                platformStoredConfig = com.torsanor.scormengine.dispatch.model.Destination.GetPlatformStoredConfigFromString(serializedLti13ConfigDb);
            }
            catch (NotFoundException)
            {
                // Doesn't exist. This is a create operation
                platformStoredConfig = Lti13ToolHelper.InitialToolConfig();
            }

            // The stored or initial configuration is combined with the request body, and
            // partialPut tells the constructor how to combine them.
            var internalDestination = new com.torsanor.scormengine.dispatch.model.Destination(destination, destinationId, platformStoredConfig, partialPut);
            DestinationDAO.Instance.Save(dataHelp, configuration.EngineTenant.Id, internalDestination);
        }

        /// <summary>
        /// The three-argument overload always uses partial mode, so callers of it must send at
        /// least one field.
        /// </summary>
        public void SetDestination(ExternalConfiguration configuration, string destinationId, DestinationSchema destination)
        {
            SetDestination(configuration, destinationId, destination, true);
        }

        /// <summary>
        /// Deletes the destination row by API id. DeleteDestinationDispatches is the separate call
        /// that removes the dispatches under it.
        /// </summary>
        public void DeleteDestination(ExternalConfiguration configuration, string destinationId)
        {
            DispatchValidationHelper.ValidateApiId("Destination", destinationId);
            ValidateDestinationExists(configuration, destinationId);
            IDataHelper dataHelper = configuration.CreateDataHelper();
            DestinationDAO.Instance.DeleteByApiId(dataHelper, configuration.EngineTenant.Id, destinationId);
        }

        public DispatchListSchema GetDestinationDispatches(ExternalConfiguration configuration, string destinationId, string more, ZonedDateTime? since, ZonedDateTime? until)
        {
            // The only id validation here comes through ValidateDestinationExists, so when
            // Version1NotFoundBehavior is true the id reaches the DAO unchecked.
            ValidateDestinationExists(configuration, destinationId);
            IDataHelper dataHelp = configuration.CreateDataHelper();

            String isoSince = SwaggerDateHelper.GetIsoDateTime(since);
            String isoUntil = SwaggerDateHelper.GetIsoDateTime(until);

            ListQueryLimits limits = new ListQueryLimits(more, isoSince, isoUntil, configuration.Settings.ApiResultLimit, configuration.Settings.ApiResultLimitSinceNotSpecified);

            var dispatchList
                = DispatchListSchemaConversionHelper.ToV2(DispatchDAO.Instance.GetAllByDestinationId(dataHelp, configuration.EngineTenant, destinationId, limits));
            return dispatchList;
        }

        /// <summary>
        /// Deletes every dispatch attached to the destination in one DAO call, leaving the
        /// destination itself in place.
        /// </summary>
        public void DeleteDestinationDispatches(ExternalConfiguration configuration, string destinationId)
        {
            DispatchValidationHelper.ValidateApiId("Destination", destinationId);
            ValidateDestinationExists(configuration, destinationId);
            IDataHelper dataHelper = configuration.CreateDataHelper();
            DispatchDAO.Instance.DeleteByDestinationId(dataHelper, configuration.EngineTenant.Id, destinationId);
        }

        /// <summary>
        /// Sets the enabled flag on every dispatch under the destination at once, using the same
        /// body handling as SetDispatchEnabled.
        /// </summary>
        public void SetDestinationDispatchEnabled(ExternalConfiguration configuration, string destinationId, EnabledSchema enabled)
        {
            bool bEnabled = NullableHelper.GetValue(enabled.Enabled, "Enabled", NonNullReason.HasDefault);
            DispatchValidationHelper.ValidateApiId("Destination", destinationId);
            ValidateDestinationExists(configuration, destinationId);
            IDataHelper dataHelp = configuration.CreateDataHelper();
            DispatchDAO.Instance.UpdateEnabledByDestinationId(dataHelp, configuration.EngineTenant.Id, destinationId, bEnabled);
        }

        /// <summary>
        /// Turns registration instancing on or off for all dispatches of the destination.
        /// GetDispatchRegistration reads that Instanced flag when choosing how to find a
        /// registration.
        /// </summary>
        public void EnableRegistrationInstancing(ExternalConfiguration configuration, string destinationId, EnabledSchema enabled)
        {
            bool bEnabled = NullableHelper.GetValue(enabled.Enabled, "Enabled", NonNullReason.HasDefault);
            DispatchValidationHelper.ValidateApiId("Destination", destinationId);
            ValidateDestinationExists(configuration, destinationId);
            IDataHelper dataHelp = configuration.CreateDataHelper();
            DispatchDAO.Instance.UpdateRegistrationInstancingEnabledByDestinationId(dataHelp, configuration.EngineTenant.Id, destinationId, bEnabled);
        }

        /// <summary>
        /// The DAO's count for the whole destination is placed in the Result field of an
        /// IntegerResultSchema.
        /// </summary>
        public IntegerResultSchema GetDestinationDispatchRegistrationCount(ExternalConfiguration configuration, string destinationId)
        {
            var toReturn = new IntegerResultSchema();
            DispatchValidationHelper.ValidateApiId("Destination", destinationId);
            ValidateDestinationExists(configuration, destinationId);
            IDataHelper dataHelp = configuration.CreateDataHelper();
            toReturn.Result = DispatchDAO.Instance.GetRegistrationCountByDestinationId(dataHelp, configuration.EngineTenant.Id, destinationId);
            return toReturn;
        }

        /// <summary>
        /// Resets the counts for all of the destination's dispatches in one call.
        /// </summary>
        public void ResetDestinationDispatchRegistrationCount(ExternalConfiguration configuration, string destinationId)
        {
            DispatchValidationHelper.ValidateApiId("Destination", destinationId);
            ValidateDestinationExists(configuration, destinationId);
            IDataHelper dataHelp = configuration.CreateDataHelper();
            DispatchDAO.Instance.ResetRegistrationCountByDestinationId(dataHelp, configuration.EngineTenant.Id, destinationId);
        }

        /// <summary>
        /// String entry point. It checks the dispatch exists, wraps the learner fields and type
        /// string in their domain types, and creates a GUID launch thread id that tags every log
        /// line of this launch.
        /// </summary>
        public LaunchPageResponseSchema GetDispatchLaunchPage(ExternalConfiguration configuration, string dispatchId, string learnerId, string firstName, string lastName, string pipeUrl, string redirectUrl, string regId, string dispatchType)
        {
            ValidateDispatchExists(configuration, dispatchId);
            var launchThreadId = Guid.NewGuid().ToString();
            var learner = new Learner(learnerId, firstName, lastName);
            var type = new DispatchType(dispatchType);
            return GetDispatchLaunchPage(configuration, dispatchId, learner, pipeUrl, redirectUrl, regId, type, launchThreadId);
        }

        /// <summary>
        /// Keeps only the launch URL of the full response; see GetResponseSchema.
        /// </summary>
        public LaunchPageResponseSchema GetDispatchLaunchPage(ExternalConfiguration configuration, string dispatchId, Learner learner, string pipeUrl, string redirectUrl, String regId, DispatchType type, string launchThreadId)
        {
            return GetResponseSchema(GetDispatchLaunchPageBare(configuration, dispatchId, learner, pipeUrl, redirectUrl, regId, type, launchThreadId));
        }
        
        /// <summary>
        /// Returns a message response for a disabled or expired dispatch instead of throwing.
        /// Otherwise it resolves the registration, stores the pipe URL and exit redirect for it,
        /// and returns a response built from the registration id.
        /// </summary>
        public LaunchPageResponse GetDispatchLaunchPageBare(ExternalConfiguration configuration, string dispatchId, Learner learner, string pipeUrl, string redirectUrl, String regId, DispatchType type, string launchThreadId)
        {
            try
            {
                IDataHelper dataHelper = configuration.CreateDataHelper();
                Dispatch dispatch = DispatchDAO.Instance.LookupByApiId(dataHelper, configuration.EngineTenant, dispatchId);
                // The disabled check comes before the expiry check, so a dispatch that is both
                // disabled and expired reports "Course Disabled".
                if (!dispatch.Enabled.Value)
                {
                    return new LaunchPageResponse("Course Disabled", "This course is unavailable...", "Please contact your system administrator to correct the problem.", pipeUrl);
                }
                else if (dispatch.IsExpired())
                {
                    return new LaunchPageResponse("Course Closed", "This course is expired...", "Please contact your system administrator to correct the problem.", pipeUrl);
                }
                else
                {
                    // The registration id must be known before the next steps, because the object
                    // store key and the configuration scope below are both derived from it.
                    var dispatchRegistration = GetDispatchRegistration(dataHelper, regId, dispatch, learner, type, launchThreadId);
                    
                    Logger.InfoFormat("[launch thread ID: {0}] Launching dispatch with External Package ID = {1}.", launchThreadId, dispatchRegistration.RegistrationId.PersistToString());

                    var objectStore = ExpirableObjectStoreFactory.GetScormObjectStore(dispatch.ExternalConfig);
                    string pipeUrlKey = ScormObjectKeyMapper.DispatchPipeUrl(dispatchRegistration.RegistrationId);
                    // The pipe URL is kept in the expirable object store under a key derived from
                    // the registration id, with a lifetime argument of 10 * 60 = 600.
                    objectStore.set(pipeUrlKey, 10 * 60, pipeUrl, "LaunchPageImplementation");
                    
                    // The redirect setting is written against the max-instance copy of the
                    // registration id, not the id returned above.
                    var maxInstanceObjRegId = dispatchRegistration.RegistrationId.CreateMaxInstanceCopy(dispatch.ExternalConfig);
                    var configKeyProvider = new RegistrationConfigurationScope(maxInstanceObjRegId, dispatch.ExternalConfig);
                    var writer = new ConfigurationWriter(configKeyProvider);
                    writer.WriteSettings(ConfigurationWriter.SettingAsCollection("RedirectOnExitUrl", redirectUrl));
                    
                    return new LaunchPageResponse(dispatchRegistration.RegistrationId, dispatch.ExternalConfig);
                }
            }
            catch (DispatchClosedException)
            {
                // Registration lookup can raise DispatchClosedException. It is logged with the
                // pipe URL and rethrown unchanged, and this catch must stay above the general one,
                // which C# would otherwise reject as unreachable.
                Logger.Error("Course Closed. This course is closed to new learner. PipeUrl: " + pipeUrl);
                throw;
            }
            catch (Exception e)
            {
                // Any other failure is logged with the launch thread id and rethrown with throw;,
                // which keeps the original stack trace.
                Logger.Error("Failed to launch dispatch registration on launch thread " + launchThreadId, e);
                throw;
            }
        }

        /// <summary>
        /// Copies only a non-empty LaunchUrl, so for a message response with no launch URL the
        /// schema's LaunchUrl stays unset.
        /// </summary>
        private LaunchPageResponseSchema GetResponseSchema(LaunchPageResponse response)
        {
            LaunchPageResponseSchema apiSchema = new LaunchPageResponseSchema();
            if (!string.IsNullOrEmpty(response.LaunchUrl))
            {
                apiSchema.LaunchUrl = response.LaunchUrl;
            }
            return apiSchema;
        }

        /// <summary>
        /// Chooses how to get the registration from regId and the dispatch's Instanced flag, and
        /// falls back to FindOrCreateRegistration whenever no registration has been chosen by the
        /// end of the instanced branch.
        /// </summary>
        public DispatchRegistration GetDispatchRegistration(IDataHelper dataHelper, String regId, Dispatch dispatch, Learner learner, DispatchType dispatchType, string launchThreadId)
        {
            DispatchRegistration dispatchRegistration = null;

            // Check for lti
            bool isLti = String.Equals(regId, "_lti_");

            // Client-supplied ids are honored only for instanced, non-LTI dispatches; every other
            // case goes to find-or-create.
            if (dispatch.Instanced.Value && !isLti)
            {
                // "_none_" only logs a warning and leaves the registration null, so it ends in
                // find-or-create.
                if (String.Equals(regId, "_none_", StringComparison.OrdinalIgnoreCase))
                {
                    Logger.WarningFormat("[launch thread ID: {0}] The client LMS did not set ab-initio entry and did not provide a registration ID in the suspend data for dispatch with ID = '{1}' and learner ID = '{2}.", launchThreadId, dispatch.ApiId, LogRedactor.Redact(learner.Id));
                }
                else if (String.Equals(regId, "_new_", StringComparison.OrdinalIgnoreCase))
                {
                    Logger.InfoFormat("[launch thread ID: {0}] Creating new registration for dispatch with ID = '{1}' and learner ID = '{2}'.", launchThreadId, dispatch.ApiId, LogRedactor.Redact(learner.Id));
                    dispatchRegistration = DispatchRegistrationDAO.Instance.CreateNewRegistration(dataHelper, dispatch, learner, dispatchType);
                }
                else
                {
                    Logger.InfoFormat("[launch thread ID: {0}] Loading registration with ID from client LMS suspend data = {1}.", launchThreadId, regId);
                    // A regId that matches no registration leaves the result null here, so
                    // find-or-create below covers that case as well.
                    dispatchRegistration = DispatchRegistrationDAO.Instance.GetByScormRegistrationId(dataHelper, dispatch.ExternalConfig.EngineTenant.Id, regId);
                }
            }
            if (dispatchRegistration == null)
            {
                // Try to find (or create) registrations for every other case besides
                // dispatches that are instanced AND have regIds provided by the client
                Logger.InfoFormat("[launch thread ID: {0}] Finding or creating registration for dispatch with ID = '{1}' and learner ID = '{2}'.", launchThreadId, dispatch.ApiId, LogRedactor.Redact(learner.Id));
                dispatchRegistration = DispatchRegistrationDAO.Instance.FindOrCreateRegistration(dataHelper, dispatch, learner, dispatchType);
            }

            return dispatchRegistration;
        }

        /// <summary>
        /// Shared by the existence check, GetDispatch and GetLTIDispatch. Dispatch lookups take the
        /// whole tenant object, unlike destination lookups, which take the tenant Id.
        /// </summary>
        public Dispatch getInternalDispatch(ExternalConfiguration configuration, string dispatchId)
        {
            DispatchValidationHelper.ValidateApiId("Dispatch", dispatchId);
            IDataHelper dataHelper = configuration.CreateDataHelper();
            return DispatchDAO.Instance.LookupByApiId(dataHelper, configuration.EngineTenant, dispatchId);
        }

        /// <summary>
        /// Builds a single-dispatch zip from the dispatch, its destination's name and its course
        /// package, with a file name from GetZipFileName.
        /// </summary>
        public DownloadResponse GetDispatchZip(ExternalConfiguration configuration, string dispatchId, string type)
        {
            DispatchValidationHelper.ValidateApiId("Dispatch", dispatchId);
            ValidateDispatchExists(configuration, dispatchId);

            IDataHelper dataHelper = configuration.CreateDataHelper();
            Dispatch dispatch = DispatchDAO.Instance.LookupByApiId(dataHelper, configuration.EngineTenant, dispatchId);
            Destination destination = DestinationDAO.Instance.LookupByApiId(dataHelper, configuration.EngineTenant.Id, dispatch.DestinationId);
            DispatchType dispatchType = new DispatchType(type);
            Package coursePackage = ScormEngineManager.Implementation.GetPackage(dispatch.CourseId, configuration);
            // The title of the first learning object is used as the course title in the file name,
            // the manifest and the AICC files; a package with no learning objects would fail here.
            string courseTitle = coursePackage.LearningObjects[0].Title;
            string fileName = GetZipFileName(dispatchId, destination.Name, courseTitle);
            InputStream fileContents = GetDispatchZipStream(dispatch, courseTitle, dispatchType, configuration);

            return new DownloadResponse(fileName, "application/zip", fileContents);
        }

        /// <summary>
        /// Puts one zip per dispatch of the destination inside an outer zip. A destination with no
        /// dispatches is rejected with InvalidArgumentException rather than returning an empty
        /// archive.
        /// </summary>
        public DownloadResponse GetDestinationDispatchZip(ExternalConfiguration configuration, string destinationId, string type)
        {
            DispatchValidationHelper.ValidateApiId("Destination", destinationId);
            ValidateDestinationExists(configuration, destinationId);

            IDataHelper dataHelper = configuration.CreateDataHelper();
            Destination destination = DestinationDAO.Instance.LookupByApiId(dataHelper, configuration.EngineTenant.Id, destinationId);
            IList<Dispatch> dispatches = DispatchDAO.Instance.LookupByDestination(dataHelper, configuration.EngineTenant, destination);
            DispatchType dispatchType = new DispatchType(type);

            if (dispatches.Count == 0)
            {
                throw new InvalidArgumentException(string.Format("No dispatches found for destination with ID: {0}.", destinationId));
            }

            InputStream fileContents = GetDispatchesZipStream(dispatches, destination.Name, dispatchType, configuration);
            // The name is the lower-cased destination name plus a hyphen and a 14-digit local
            // timestamp. For example, "North Campus" becomes "dispatches_for_north_campus-"
            // followed by those digits and ".zip" once normalized.
            string fileName = string.Format("dispatches_for_{0}{1}.zip",
                destination.Name.ToLowerInvariant(),
                DateTime.Now.ToString("-yyyyMMddHHmmss"));

            return new DownloadResponse(NormalizeFileName(fileName), "application/zip", fileContents);
        }

        /// <summary>
        /// Lower-cases all three parts before normalizing. For example, dispatch "D1", destination
        /// "My LMS" and course "Intro: Safety" give "intro_safety_my_lms_dispatch_d1.zip".
        /// </summary>
        public static string GetZipFileName(string dispatchId, string destinationName, string courseTitle)
        {
            string normalizedCourseTitle = courseTitle.ToLowerInvariant();
            string normalizedDestinationName = destinationName.ToLowerInvariant();
            string normalizedDispatchId = dispatchId.ToLowerInvariant();

            return NormalizeFileName(normalizedCourseTitle + "_" + normalizedDestinationName + "_dispatch_" + normalizedDispatchId + ".zip");
        }

        /// <summary>
        /// Starts from the base zip template for the lower-cased dispatch type, adds the manifest
        /// files and configuration.js, and returns the archive's stream.
        /// </summary>
        private static MemoryInputStream GetDispatchZipStream(Dispatch dispatch, string courseTitle, DispatchType dispatchType, ExternalConfiguration configuration)
        {
            string dispatchTypeString = dispatchType.ToString().ToLowerInvariant();
            MemoryInputStream toReturn = null;
            using (IMemoryZipArchive archive = new MemoryZipArchive(GetBaseStream(dispatchTypeString), true))
            {
                AddManifestContents(archive, dispatch, dispatchType, courseTitle);
                archive.AddEntry("configuration.js", GetConfigurationContents(dispatch, dispatchTypeString, configuration.EngineTenant.Name));
                // The stream is taken inside the using block, before the archive is disposed.
                toReturn = archive.GetStream();
            }

            return toReturn;
        }

        /// <summary>
        /// Loads the configuration.js template for the type and fills its four placeholders from a
        /// DispatchConfiguration built from the tenant name and the dispatch.
        /// </summary>
        private static string GetConfigurationContents(Dispatch dispatch, string dispatchType, string tenantName)
        {
            string templateId = String.Format("com.torsanor.scormengine.dispatch.templates.{0}.v1.configuration.js", dispatchType);
            string configurationTemplate = ResourceUtil.GetResourceFileText("TorsaNor.Engine.Dispatch", templateId);

            var toReturn = new DispatchConfiguration(tenantName, dispatch);
            // Placeholders are replaced with plain string replacement, so every occurrence of each
            // token is replaced and tokens missing from the template are ignored.
            return configurationTemplate.Replace("{DISPATCH_ROOT}", toReturn.DispatchRoot)
                .Replace("{DISPATCH_VERSION}", toReturn.DispatchVersion)
                .Replace("{CONTENT_URL}", toReturn.ContentUrl)
                .Replace("{PRE_LAUNCH_CONFIG_URL}", toReturn.PreLaunchConfigurationUrl);
        }
        
        /// <summary>
        /// The embedded resource id is built from the lower-cased type name, so every type used
        /// here needs a matching base.zip resource.
        /// </summary>
        private static InputStream GetBaseStream(string dispatchType)
        {
            var id = String.Format("com.torsanor.scormengine.dispatch.templates.{0}.v1.base.zip", dispatchType);
            return ResourceUtil.GetResourceFileStream("TorsaNor.Engine.Dispatch", id);
        }

        /// <summary>
        /// SCORM 1.2 and SCORM 2004 3rd edition get a filled imsmanifest.xml, and AICC gets
        /// dispatch.crs and dispatch.des. Any other type adds no manifest here and keeps only what
        /// the base zip holds.
        /// </summary>
        private static void AddManifestContents(IMemoryZipArchive zip, Dispatch dispatch, DispatchType dispatchType, string courseTitle)
        {
            if (dispatchType.Value == DispatchTypeValue.SCORM12 || dispatchType.Value == DispatchTypeValue.SCORM20043RDEDITION)
            {
                var manifestResourceId = String.Format("com.torsanor.scormengine.dispatch.templates.{0}.v1.imsmanifest.xml", dispatchType.ToString().ToLowerInvariant());
                string manifestTemplate = ResourceUtil.GetResourceFileText("TorsaNor.Engine.Dispatch", manifestResourceId);
                string manifestIdentifier = GetManifestIdentifier(dispatch, dispatchType, courseTitle);
                zip.AddEntry("imsmanifest.xml", manifestTemplate.Replace("{COURSE_TITLE}", courseTitle).Replace("{MANIFEST_IDENTIFIER}", manifestIdentifier));
            }
            else if (dispatchType.Value == DispatchTypeValue.AICC)
            {
                string crsTemplate = ResourceUtil.GetResourceFileText("TorsaNor.Engine.Dispatch", "com.torsanor.scormengine.dispatch.templates.aicc.v1.dispatch.crs");
                string desTemplate = ResourceUtil.GetResourceFileText("TorsaNor.Engine.Dispatch", "com.torsanor.scormengine.dispatch.templates.aicc.v1.dispatch.des");

                // Only the .crs file receives the dispatch id; the .des file is filled with the
                // course title alone.
                zip.AddEntry("dispatch.crs", crsTemplate.Replace("{COURSE_TITLE}", courseTitle).Replace("{DISPATCH_ID}", dispatch.ApiId));
                zip.AddEntry("dispatch.des", desTemplate.Replace("{COURSE_TITLE}", courseTitle));
            }
        }

        /// <summary>
        /// Derives a stable identifier, so downloading the same dispatch again with the same title,
        /// secret and type gives the same manifest identifier.
        /// </summary>
        private static string GetManifestIdentifier(Dispatch dispatch, DispatchType dispatchType, string courseTitle)
        {
            // The four values are joined with colons in this order before hashing; changing any
            // one of them, such as the LaunchSecret, changes the identifier.
            string toHashStr = dispatch.ApiId + ":" + courseTitle + ":" + dispatch.LaunchSecret + ":" + dispatchType.ToString();
            byte[] contextIdHash = EncryptUtils.GetSha1Hash(toHashStr);
            // The 20-byte SHA-1 digest is base64url-encoded so the identifier holds no '+' or '/'
            // characters, and the "RSD_" prefix is then added.
            string contextIdHasEncoded = HttpUtilities.Base64UrlEncode(contextIdHash);
            return "RSD_" + contextIdHasEncoded;
        }

        /// <summary>
        /// Each dispatch's course package is loaded separately, and each inner zip is named with
        /// GetZipFileName using the shared destination name.
        /// </summary>
        private static InputStream GetDispatchesZipStream(IList<Dispatch> dispatches, string destinationName, DispatchType dispatchType, ExternalConfiguration configuration)
        {
            InputStream toReturn = null;
            using (IMemoryZipArchive outerArchive = new MemoryZipArchive())
            {
                foreach (Dispatch dispatch in dispatches)
                {
                    Package coursePackage = ScormEngineManager.Implementation.GetPackage(dispatch.CourseId, configuration);
                    string courseTitle = coursePackage.LearningObjects[0].Title;

                    string fileName = GetZipFileName(dispatch.ApiId, destinationName, courseTitle);
                    MemoryInputStream fileContents = GetDispatchZipStream(dispatch, courseTitle, dispatchType, configuration);
                    // The finished inner zip stream is added as one entry of the outer archive.
                    outerArchive.AddEntry(fileName, fileContents, false);
                }
                toReturn = outerArchive.GetStream();
            }
            return toReturn;
        }

        /// <summary>
        /// Removes every character in the set &lt; &gt; &amp; ; : , " / \ | ? * and only then turns
        /// spaces into underscores. For example, "a / b" becomes "a  b" and then "a__b".
        /// </summary>
        private static string NormalizeFileName(string fileName)
        {
            return System.Text.RegularExpressions.Regex.Replace(fileName, "[<>&;:,\"/\\\\|?*]+", "").Replace(" ", "_");
        }

        /// <summary>
        /// Creates the reporter under the invariant tenant name, saves it, and returns only its new
        /// Id.
        /// </summary>
        public LtiReporterIdSchema PostDispatchLtiReporters(ExternalConfiguration configuration, LtiReporterSchema ltiReporterSchema)
        {
            var ltiReporter = new LtiReporter(configuration.InvariantEngineTenantName, ltiReporterSchema);
            ltiReporter.Save();
            return new LtiReporterIdSchema
            {
                LtiReporterId = ltiReporter.Id
            };
        }

        /// <summary>
        /// The target link URI points at the dispatch's launches endpoint, resolved to a full URL
        /// by Lti13ToolHelper.GetApiEndpoint.
        /// </summary>
        public DispatchLti13InfoSchema GetLti13Dispatch(ExternalConfiguration configuration, string dispatchId)
        {
            DispatchValidationHelper.ValidateApiId("Dispatch", dispatchId);
            ValidateDispatchExists(configuration, dispatchId);
            return new DispatchLti13InfoSchema()
            {
                TargetLinkUri = Lti13ToolHelper.GetApiEndpoint(configuration, "dispatch/dispatches/" + dispatchId + "/launches")
            };
        }

        /// <summary>
        /// Returns what an LTI platform needs to register this tool for a destination: the stored
        /// public key plus the login, redirect and JWKS endpoints under dispatch/destinations/{id}.
        /// </summary>
        public Lti13ToolConfigurationSchema GetLti13ToolConfigurationSchema(ExternalConfiguration configuration, string destinationId)
        {
            DispatchValidationHelper.ValidateApiId("Destination", destinationId);
            IDataHelper dataHelper = configuration.CreateDataHelper();
            var destination = DestinationDAO.Instance.LookupByApiId(dataHelper, configuration.EngineTenant.Id, destinationId);
            var serializedLti13Config = Lti13ToolHelper.LazyLoadSerializedLti13Config(destination, destinationId, configuration, true);
            var stored = Destination.GetPlatformStoredConfigFromString(serializedLti13Config);
            var returnSchema = new Lti13ToolConfigurationSchema();
            returnSchema.PublicKey = stored.PublicKey;
            var basePath = $"dispatch/destinations/{destinationId}";
            returnSchema.OidcLoginInitiationsUrl = Lti13ToolHelper.GetApiEndpoint(configuration, basePath + "/oidcLoginInitiation");
            // Only the redirect URI passes a third argument, the inverse of
            // EnableExternalIdEncryption.
            returnSchema.RedirectUri = Lti13ToolHelper.GetApiEndpoint(configuration, basePath + "/launches", !configuration.Settings.EnableExternalIdEncryption);
            returnSchema.JsonWebKeySetUrl = Lti13ToolHelper.GetApiEndpoint(configuration, basePath + "/jwks");
            return returnSchema;

        }

        /// <summary>
        /// The GET and POST login initiation calls share one routine, so both HTTP methods behave
        /// the same.
        /// </summary>
        public void GetLti13OidcLoginInitiation(string externalConfig, string destinationId, string loginHint, string iss,
            string targetLinkUri, string ltiMessageHint, string ltiDeploymentId, string clientId)
        {
            var configuration = ExternalConfiguration.Create(externalConfig);
            PerformOidcLoginInitiation(externalConfig, destinationId, loginHint, iss, targetLinkUri, ltiMessageHint, ltiDeploymentId, clientId);
        }
        public void PostLti13OidcLoginInitiation(string externalConfig, string destinationId, string loginHint, string iss,
            string targetLinkUri, string ltiMessageHint, string ltiDeploymentId, string clientId)
        {
            PerformOidcLoginInitiation(externalConfig, destinationId, loginHint, iss, targetLinkUri, ltiMessageHint, ltiDeploymentId, clientId);
        }

        /// <summary>
        /// Builds the configuration from the raw externalConfig string, loads the destination's
        /// stored LTI 1.3 configuration, and lets Lti13ToolHelper carry out the login initiation
        /// with the request parameters.
        /// </summary>
        private void PerformOidcLoginInitiation(string externalConfig, string destinationId, string loginHint, string iss,
            string targetLinkUri, string ltiMessageHint, string ltiDeploymentId, string clientId)
        {
            ExternalConfiguration configuration = ExternalConfiguration.Create(externalConfig);
            
            DispatchValidationHelper.ValidateApiId("Destination", destinationId);
            IDataHelper dataHelper = configuration.CreateDataHelper();
            var destination = DestinationDAO.Instance.LookupByApiId(dataHelper, configuration.EngineTenant.Id, destinationId);
            var serializedLti13Config = Lti13ToolHelper.LazyLoadSerializedLti13Config(destination, destinationId, configuration, true);
            var lti13PlatformConfigSchema = Destination.GetPlatformStoredConfigFromString(serializedLti13Config);
            var toolHelper = new Lti13ToolHelper(configuration, lti13PlatformConfigSchema, destinationId);
            toolHelper.PerformOidcLoginInitiation(loginHint, iss, targetLinkUri, ltiMessageHint, ltiDeploymentId, clientId);
        }
        
        /// <summary>
        /// Accepts the platform's id_token and state. The configuration comes from externalConfig
        /// when it is given, or else from the state value.
        /// </summary>
        public void PostLti13AuthorizationResponse(string destinationId, string idToken, string state, string externalConfig)
        {
            ExternalConfiguration configuration;
            if (!string.IsNullOrEmpty(externalConfig))
            {
                configuration = ExternalConfiguration.Create(externalConfig);
            }
            else
            {
                // The part of state before the first '.' is taken as a base64url-encoded UTF-8
                // configuration string. For example, with a state of "abc.def", only "abc" is
                // decoded.
                var base64EncodedExternalConfig = state.Split('.')[0];
                var jsonDecodedExternalConfig = Encoding.UTF8.GetString(HttpUtilities.Base64UrlDecodeToBytes(base64EncodedExternalConfig));

                configuration = ExternalConfiguration.Create(jsonDecodedExternalConfig);
            }
            DispatchValidationHelper.ValidateApiId("Destination", destinationId);
            IDataHelper dataHelper = configuration.CreateDataHelper();
            var destination = DestinationDAO.Instance.LookupByApiId(dataHelper, configuration.EngineTenant.Id, destinationId);
            var serializedLti13Config = Lti13ToolHelper.LazyLoadSerializedLti13Config(destination, destinationId, configuration, true);
            var lti13PlatformConfigSchema = Destination.GetPlatformStoredConfigFromString(serializedLti13Config);
            var toolHelper = new Lti13ToolHelper(configuration, lti13PlatformConfigSchema, destinationId);
            toolHelper.ProcessAuthorizationResponse(idToken, state);
        }

        /// <summary>
        /// The dispatch id and the JWT are handed to Lti13Request, and Respond produces the launch
        /// reply.
        /// </summary>
        public void GetLti13DispatchLaunch(string externalConfig, string dispatchId, string jwt)
        {
            var configuration = ExternalConfiguration.Create(externalConfig);
            var lti13Request = new Lti13Request(configuration, dispatchId, jwt);
            lti13Request.Respond();
        }

        /// <summary>
        /// Publishes the destination's tool keys as a JSON Web Key Set for platforms to verify the
        /// tool's signatures.
        /// </summary>
        public JsonWebKeySetSchema GetToolJsonWebKeySet(string externalConfig, string destinationId)
        {
            var configuration = ExternalConfiguration.Create(externalConfig);
            DispatchValidationHelper.ValidateApiId("Destination", destinationId);
            IDataHelper dataHelper = configuration.CreateDataHelper();
            var destination = DestinationDAO.Instance.LookupByApiId(dataHelper, configuration.EngineTenant.Id, destinationId);
            var serializedLti13Config = Lti13ToolHelper.LazyLoadSerializedLti13Config(destination, destinationId, configuration, true);
            var lti13PlatformConfigSchema = Destination.GetPlatformStoredConfigFromString(serializedLti13Config);
            // Besides the current public key, the previous key and its expiry are passed in, so
            // the set can include the old key up to that expiry.
            var jsonWebKeySet = JwkRS256Key.GetJsonWebKeySet(lti13PlatformConfigSchema.PublicKey, lti13PlatformConfigSchema.OldPublicKey, lti13PlatformConfigSchema.OldKeyExpiry);
            return JwkRS256Key.ToApiSchema(jsonWebKeySet);
        }
        
        /// <summary>
        /// Loads the stored configuration, rotates its keys with the requested expiry, and saves
        /// the destination again with the new configuration.
        /// </summary>
        public void PostRotateToolKeys(ExternalConfiguration configuration, string destinationId, v2.Models.RotateKeysSchema RotateKeys)
        {
            DispatchValidationHelper.ValidateApiId("Destination", destinationId);
            IDataHelper dataHelper = configuration.CreateDataHelper();
            var destination = DestinationDAO.Instance.LookupByApiId(dataHelper, configuration.EngineTenant.Id, destinationId);
            var serializedLti13Config = Lti13ToolHelper.LazyLoadSerializedLti13Config(destination, destinationId, configuration, false);
            var lti13PlatformConfigSchema = Destination.GetPlatformStoredConfigFromString(serializedLti13Config);
            var newPlatformConfigSchema = Lti13ToolHelper.RotateKeys(RotateKeys.Expiry, lti13PlatformConfigSchema);

            // The destination is rebuilt from its current schema so only the LTI 1.3 configuration
            // changes on save.
            var internalDestination = new com.torsanor.scormengine.dispatch.model.Destination(destination.DestinationSchema, destinationId, newPlatformConfigSchema);
            DestinationDAO.Instance.Save(dataHelper, configuration.EngineTenant.Id, internalDestination);
        }
    }
}
