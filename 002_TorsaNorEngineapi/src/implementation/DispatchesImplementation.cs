/*
 * Serves the version-1 dispatch API and builds launch pages. Most dispatch calls go to a dispatch
 * service with v1 not-found behavior, while listing, bulk delete and PUT call DispatchDAO
 * directly. LaunchPageImplementation looks up a dispatch for a tenant, checks its launch secret
 * and asks the service for a launch page. It turns any failure into an error page.
 * LaunchPageResponse holds either a launch URL, signed as a JWT when a setting asks for it, or an
 * error title, message and status code. DownloadResponse pairs a file name and content type with a
 * stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using com.torsanor.scormengine.dispatch.db;
using com.torsanor.scormengine.dispatch.model;


using DispatchListSchema = TorsaNor.Engine.api.model.DispatchListSchema;
using DispatchSchema = TorsaNor.Engine.api.model.DispatchSchema;
using LaunchPageResponseSchema = TorsaNor.Engine.api.model.LaunchPageResponseSchema;
using RegistrationCountSchema = TorsaNor.Engine.api.model.RegistrationCountSchema;
namespace TorsaNor.Engine.api.implementation
{
    public class DispatchesImplementation : ApiBaseImplementation, definition.IDispatches
    {
        private DispatchServiceImplementation v2Implementation = new V1NotFoundBehaviorDispatchServiceImplementation();

        public DispatchListSchema getDispatches(ExternalConfiguration configuration, ExternalPackageId courseId, string more, string since)
        {
            IDataHelper dh = configuration.CreateDataHelper();
            ListQueryLimits queryParams = new ListQueryLimits(more,
                since, null,
                configuration.Settings.ApiResultLimit,
                configuration.Settings.ApiResultLimitSinceNotSpecified);
            DispatchListSchema result;
            // With a course id, only that course's dispatches are listed, and the id is kept in
            // the More URL so later pages use the same filter.
            if (courseId != null)
            {
                result = DispatchDAO.Instance.GetAllByCourseId(dh, configuration.EngineTenant, courseId, queryParams);
                IDictionary<string, string> additionalArgs = new Dictionary<string, string>();
                additionalArgs.Add("courseId", courseId.PersistToString(false));
                result.More = BuildMoreUrlV1("/dispatches", result.More, configuration, additionalArgs);
            }
            else
            {
                result = DispatchDAO.Instance.GetAll(dh, configuration.EngineTenant, queryParams);
                result.More = BuildMoreUrlV1("/dispatches", result.More, configuration);
            }
            return result;
        }

        public void postDispatches(ExternalConfiguration configuration, DispatchListSchema entity)
        {
            v2Implementation.CreateDispatches(configuration, entity);
        }

        public void deleteDispatches(ExternalConfiguration configuration, string id)
        {
            IDataHelper dh = configuration.CreateDataHelper();
            if (string.IsNullOrEmpty(id)) // omitted is treated as if null or empty
            {
                // Without this setting, an empty or missing id deletes every dispatch for the
                // tenant. With it, the request is rejected.
                if (configuration.Settings.X_RequireIdForDestinationAndDispatchDelete)
                {
                    throw new ValidationException("The dispatch ID list must contain at least one element.");
                }
                DispatchDAO.Instance.DeleteAll(dh, configuration.EngineTenant.Id);
            }
            else
            {
                // The comma split keeps whitespace and empty entries, so "a,,b" sends three ids,
                // one of them empty.
                IList<string> idList = new List<string>(id.Split(','));
                DispatchDAO.Instance.DeleteList(dh, configuration.EngineTenant.Id, idList);
            }
        }

        public DispatchSchema getDispatch(ExternalConfiguration configuration, string dispatchId)
        {
            // The service returns an internal wrapper, and its DispatchSchema is returned as is,
            // with no Conversion step like the other getters use.
            return v2Implementation.getInternalDispatch(configuration, dispatchId).DispatchSchema;
        }

        public void putDispatch(ExternalConfiguration configuration, string dispatchId, DispatchSchema entity)
        {
            // The path id is checked before a data helper is created or a Dispatch is built.
            DispatchValidationHelper.ValidateApiId("Dispatch", dispatchId, true);
            IDataHelper dh = configuration.CreateDataHelper();
            // The Dispatch is built from the request body plus the id from the path, then saved
            // under the tenant's id.
            Dispatch dispatch = new Dispatch(entity, dispatchId, configuration);
            DispatchDAO.Instance.Save(dh, configuration.EngineTenant.Id, dispatch);
        }

        public void deleteDispatch(ExternalConfiguration configuration, string dispatchId)
        {
            v2Implementation.DeleteDispatch(configuration, dispatchId);
        }

        public bool getDispatchEnabled(ExternalConfiguration configuration, string dispatchId)
        {
            EnabledSchema result = v2Implementation.GetDispatchEnabled(configuration, dispatchId);
            // The Enabled value is cast to a plain bool for the v1 response.
            return (bool)result.Enabled;
        }

        public void putDispatchEnabled(ExternalConfiguration configuration, string dispatchId, bool entity)
        {
            EnabledSchema schema = new EnabledSchema();
            schema.Enabled = entity;
            v2Implementation.SetDispatchEnabled(configuration, dispatchId, schema);
        }

        public RegistrationCountSchema getDispatchRegistrationCount(ExternalConfiguration configuration, string dispatchId)
        {
            return Conversion.DispatchRegistrationCountSchemaConversionHelper.ToV1(v2Implementation.GetDispatchRegistrationCount(configuration, dispatchId));
        }

        public void deleteDispatchRegistrationCount(ExternalConfiguration configuration, string dispatchId)
        {
            v2Implementation.ResetDispatchRegistrationCount(configuration, dispatchId);
        }

        public LtiInfoSchema getDispatchLti(ExternalConfiguration configuration, string dispatchId)
        {
            return Conversion.LtiInfoSchemaConversionHelper.ToV1(v2Implementation.GetLTIDispatch(configuration, dispatchId));
        }

        public LaunchPageResponseSchema getDispatchLaunchPage(ExternalConfiguration configuration, string dispatchId, string dispatchtype, string fname, string learnerid, string lname, string pipeurl, string redirecturl, string regid)
        {
            IDataHelper dh = configuration.CreateDataHelper();
            // A new GUID names this launch, so the error log below can be matched to it.
            string launchId = Guid.NewGuid().ToString();
            Learner learner = new Learner(learnerid, fname, lname);
            DispatchType dispatchType = new DispatchType(dispatchtype);
            // The dispatch is looked up and its registration prepared before the launch page is
            // requested. A failure in these two steps happens outside the try and is not logged
            // here.
            Dispatch dispatch = DispatchDAO.Instance.LookupByApiId(dh, configuration.EngineTenant, dispatchId);
            v2Implementation.GetDispatchRegistration(dh, regid, dispatch, learner, dispatchType, launchId);
            LaunchPageResponseSchema result;
            try
            {
                // The raw learnerid is passed as a separate argument, alongside the Learner built
                // from it.
                result = Conversion.LaunchPageResponseSchemaConversionHelper.ToV1(v2Implementation.GetDispatchLaunchPage(
                    configuration, dispatchId, learner, pipeurl, redirecturl, regid, dispatchType, learnerid));
            }
            catch (Exception e)
            {
                // The error is logged with the launch id and then rethrown unchanged, so the
                // caller still sees the exception.
                Logger.Error("Failed to launch dispatch registration on launch thread " + launchId, e);
                throw;
            }
            return result;
        }
    }

    /// <summary>
    /// Holds the pieces of a file download: the name, the content type and the stream.
    /// </summary>
    public class DownloadResponse
    {
        public string FileName { get; private set; }
        public string ContentType { get; private set; }
        public InputStream ContentStream { get; private set; }

        /// <summary>
        /// Without a content type, the generic "application/octet-stream" is used.
        /// </summary>
        public DownloadResponse(string fileName, InputStream contentStream)
            :this(fileName, "application/octet-stream", contentStream)
        {}
        
        public DownloadResponse(string fileName, string contentType, InputStream contentStream)
        {
            FileName = fileName;
            ContentType = contentType;
            ContentStream = contentStream;
        }
    }

    public class LaunchPageImplementation
    {
        private DispatchServiceImplementation v2Implementation = new V1NotFoundBehaviorDispatchServiceImplementation();

        private static readonly TorsaNor.ScormContentPlayer.Logic.Logging.ILogger Logger
            = TorsaNor.ScormContentPlayer.Logic.Logging.LoggingFacade.GetLogger(typeof (LaunchPageImplementation));        

        /// <summary>
        /// Every exception in the try is caught, so callers always get a LaunchPageResponse, which
        /// may be an error page.
        /// </summary>
        public LaunchPageResponse getDispatchLaunchPageWithLaunchSecret(
            string tenant,
            string dispatchId, 
            string dispatchType, 
            string learnerId, 
            string firstName, 
            string lastName, 
            string pipeUrl,
            string redirectUrl, 
            string scormRegId, 
            string launchSecret)
        {
            LaunchPageResponse response;
            try
            {
                string launchId = Guid.NewGuid().ToString();
                // The tenant name is set on the configuration before the data helper and tenant
                // lookups that follow.
                ExternalConfiguration configuration = TorsaNor.ScormContentPlayer.Logic.Integration.Implementation.GetExternalConfigurationObject();
                configuration.EngineTenantName = tenant;
                IDataHelper dh = configuration.CreateDataHelper();
                Dispatch dispatch = DispatchDAO.Instance.LookupByApiId(dh, configuration.EngineTenant, dispatchId);
                // A dispatch with no stored secret accepts any launchSecret. Otherwise the match
                // is exact and case-sensitive, so a stored "abc" rejects "ABC".
                if (!string.IsNullOrEmpty(dispatch.LaunchSecret) && !string.Equals(dispatch.LaunchSecret, launchSecret, StringComparison.Ordinal))
                {
                    throw new ValidationException("Launch secret token for dispatch is invalid.");
                }

                string finalLearnerId = learnerId;
                // With this setting on, learner ids are scoped per destination: destination "d1"
                // and learner "42" give "d1_42".
                if (configuration.Settings.DispatchPrependDestinationIdForLearner)
                {
                    finalLearnerId = dispatch.DestinationId + "_" + learnerId;
                }

                Learner learner = new Learner(finalLearnerId, firstName, lastName);
                DispatchType type = new DispatchType(dispatchType);
                // This path calls the bare launch page method and does not call
                // GetDispatchRegistration first, unlike getDispatchLaunchPage above.
                response = v2Implementation.GetDispatchLaunchPageBare(
                    configuration, dispatchId, learner, pipeUrl,redirectUrl, scormRegId, type, launchId);
            }
            catch (Exception e)
            {
                Logger.Error("Failed to launch dispatch registration", e);
                // The HTTP code for the error page is taken from the exception by
                // GetExceptionResponse.
                response = GetExceptionResponse(e, pipeUrl);
            }
            return response;
        }

        /// <summary>
        /// Builds the error page. The exception message is inserted without HTML encoding, and a
        /// pipeUrl that is missing or not an absolute URI is left out of the response.
        /// </summary>
        public LaunchPageResponse GetExceptionResponse(Exception ex, string pipeUrl)
        {
            // HttpUtilities maps the exception to the status code. The message is fixed text
            // followed by the exception's own message.
            int errorCode = HttpUtilities.GetExceptionHTTPCode(ex);
            System.Text.StringBuilder message = new System.Text.StringBuilder();
            message.Append("We were unable to launch your course. ");
            message.Append("Please contact your system administrator to resolve the issue. ");
            message.Append("<br />");
            message.Append("<span style=\"font-size:0.8em\">Error Details: ");
            message.Append(ex.Message);
            message.Append("</span>");
            return new LaunchPageResponse("Launch Error", "Oops!", message.ToString(), pipeUrl, errorCode);
        }
    }

    public class LaunchPageResponse
    {
        private readonly int statusCode;
        public string LaunchUrl { get; private set; }
        public string Title { get; private set; }
        public string Header { get; private set; }
        public string Message { get; private set; }
        public Uri PipeUrl { get; private set; }
        /// <summary>
        /// Newtonsoft leaves StatusCode out of the JSON, so it never appears in the serialized
        /// response.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int StatusCode
        {
            get { return statusCode; }
        }

        /// <summary>
        /// Builds a successful launch response. Only LaunchUrl is set, and Title, Header, Message
        /// and PipeUrl stay null.
        /// </summary>
        public LaunchPageResponse(ExternalRegistrationId registrationId, ExternalConfiguration externalConfig)
        {
            string url = TorsaNor.ScormContentPlayer.Logic.Integration.Implementation.GetScormEngineUrl("UrlToCentralLaunchPage", "defaultui/launch");
            IDictionary<string, string> queryParams = new Dictionary<string, string>();

            string configurationArg = (externalConfig != null) ? externalConfig.PersistToString(true) : "";
            queryParams.Add("configuration", configurationArg);
            queryParams.Add("registration", registrationId.PersistToString(true));

            // With signed links on, both query values are copied into a token, and the URL then
            // carries only a single jwt parameter.
            if (externalConfig.Settings.ApiUseSignedLaunchLinks)
            {
                TorsaNor.ScormContentPlayer.Logic.Api.ApiToken token = new TorsaNor.ScormContentPlayer.Logic.Api.ApiToken(externalConfig);
                // The expiry is in seconds since the epoch, one hour ahead: 1,000,000 ms gives
                // 1,000 s, plus 3,600 gives 4,600.
                token.Expiry = (DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow) / 1000) + 3600;

                foreach (string queryParm in queryParams.Keys)
                {
                    token.SetValue(queryParm, queryParams[queryParm]);
                }

                // The list is cleared after the copy, so configuration and registration do not
                // also appear unsigned in the URL.
                queryParams.Clear();
                queryParams.Add("jwt", token.BuildToken());
            }

            this.LaunchUrl = url + "?" + UrlUtilities.MakeQueryString(queryParams, UrlUtilities.NullParamterHandling.Empty);
            statusCode = 200;
        }

        /// <summary>
        /// Builds an error or message page. LaunchUrl stays null, and the status code is 200 unless
        /// one is given.
        /// </summary>
        public LaunchPageResponse(string title, string header, string message, string pipeUrl, int statusCode = 200)
        {
            this.Title = title;
            this.Header = header;
            this.Message = message;
            Uri parsedPipeUrl;
            this.PipeUrl = Uri.TryCreate(pipeUrl, UriKind.Absolute, out parsedPipeUrl) ? parsedPipeUrl : null;
            this.statusCode = statusCode;
        }
    }
}
