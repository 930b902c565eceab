/*
 * Serves the version-1 destinations API. Most calls convert the v1 schema to a v2 model, call a
 * dispatch service whose Version1NotFoundBehavior is true, and convert the result back to v1. List
 * calls replace the paging token in More with a v1 next-page URL built by BuildMoreUrlV1. Bulk
 * delete and the per-destination dispatch list skip the service and call the DAO singletons
 * directly, with a data helper created from the configuration.
 */
using System;
using System.Collections.Generic;

using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using com.torsanor.scormengine.dispatch.db;
using com.torsanor.scormengine.dispatch.model;


using DestinationListSchema = TorsaNor.Engine.api.model.DestinationListSchema;
using DestinationSchema = TorsaNor.Engine.api.model.DestinationSchema;
using DispatchListSchema = TorsaNor.Engine.api.model.DispatchListSchema;
using IntegerResultSchema = TorsaNor.Engine.api.model.IntegerResultSchema;
namespace TorsaNor.Engine.api.implementation
{
    public class DestinationsImplementation : ApiBaseImplementation, definition.IDestinations
    {
        /// <summary>
        /// Each instance of this class creates its own service object with the v1 not-found
        /// override.
        /// </summary>
        private DispatchServiceImplementation v2Implementation = new V1NotFoundBehaviorDispatchServiceImplementation();

        public DestinationListSchema getDestinations(ExternalConfiguration configuration, ExternalPackageId courseId, string more, string since)
        {
            // The literal "none" counts as no since filter, so SwaggerDateHelper receives null
            // instead of trying to parse that text.
            if (since == "none")
            {
                since = null;
            }
            // With no course id, an empty string is passed as the course filter, so the
            // destination list is not narrowed.
            DestinationListSchema v1Result = Conversion.DestinationListSchemaConversionHelper.ToV1(v2Implementation.GetDestinations(configuration, more, util.SwaggerDateHelper.GetApiDateTime(since), null, ((courseId != null) ? ExternalIdHelper.IdAsStringForV2Api(courseId) : "")));
            // The course id is put into the next-page URL, so following More keeps the same course
            // filter.
            if (courseId != null)
            {
                IDictionary<string, string> additionalArgs = new Dictionary<string, string>();
                additionalArgs.Add("courseId", courseId.PersistToString(false));
                v1Result.More = BuildMoreUrlV1("/destinations", v1Result.More, configuration, additionalArgs);
            }
            else
            {
                v1Result.More = BuildMoreUrlV1("/destinations", v1Result.More, configuration);
            }
            return v1Result;
        }

        public void postDestinations(ExternalConfiguration configuration, DestinationListSchema entity)
        {
            v2Implementation.CreateDestinations(configuration, Conversion.DestinationListSchemaConversionHelper.ToV2(entity), false);
        }

        public void deleteDestinations(ExternalConfiguration configuration, string id)
        {
            IDataHelper dh = configuration.CreateDataHelper();
            if (string.IsNullOrEmpty(id)) // omitted is treated as if null or empty
            {
                // This setting turns an empty id into an error instead of a delete of every
                // destination for the tenant.
                if (configuration.Settings.X_RequireIdForDestinationAndDispatchDelete)
                {
                    throw new ValidationException("The destination ID list must contain at least one element.");
                }
                // DeleteAll is limited to the current tenant's id.
                DestinationDAO.Instance.DeleteAll(dh, configuration.EngineTenant.Id);
            }
            else
            {
                // The id is split on commas with no trimming: "a,b" gives ["a","b"], "a, b" gives
                // ["a"," b"], and "a,,b" includes an empty entry.
                IList<string> idList = new List<string>(id.Split(','));
                DestinationDAO.Instance.DeleteList(dh, configuration.EngineTenant.Id, idList);
            }
        }

        public DestinationSchema getDestination(ExternalConfiguration configuration, string destinationId)
        {
            return Conversion.DestinationSchemaConversionHelper.ToV1(v2Implementation.GetDestination(configuration, destinationId));
        }

        public void putDestination(ExternalConfiguration configuration, string destinationId, DestinationSchema entity)
        {
            v2Implementation.SetDestination(configuration, destinationId, Conversion.DestinationSchemaConversionHelper.ToV2(entity), false);
        }

        public void deleteDestination(ExternalConfiguration configuration, string destinationId)
        {
            v2Implementation.DeleteDestination(configuration, destinationId);
        }

        public DispatchListSchema getDestinationDispatches(ExternalConfiguration configuration, string destinationId, string more, string since)
        {
            IDataHelper dh = configuration.CreateDataHelper();
            // The paging token, the since filter and both result-limit settings go into one
            // ListQueryLimits, which the DAO uses to limit the page.
            ListQueryLimits queryParams = new ListQueryLimits(more, since, null, configuration.Settings.ApiResultLimit, configuration.Settings.ApiResultLimitSinceNotSpecified);
            DispatchListSchema result = DispatchDAO.Instance.GetAllByDestinationId(dh, configuration.EngineTenant, destinationId, queryParams);
            // The destination id is part of the path, so the More link leads back to this same
            // destination's dispatch list.
            string path = String.Format("/destinations/{0}/dispatches", destinationId);
            result.More = BuildMoreUrlV1(path, result.More, configuration);
            return result;
        }

        public void deleteDestinationDispatches(ExternalConfiguration configuration, string destinationId)
        {
            v2Implementation.DeleteDestinationDispatches(configuration, destinationId);
        }

        public void postDestinationDispatchesEnabled(ExternalConfiguration configuration, string destinationId, bool entity)
        {
            // The v1 body is a bare bool, so it is wrapped in the EnabledSchema that the service
            // expects.
            EnabledSchema schema = new EnabledSchema();
            schema.Enabled = entity;
            v2Implementation.SetDestinationDispatchEnabled(configuration, destinationId, schema);
        }

        public void postDestinationDispatchesRegistrationInstancing(ExternalConfiguration configuration, string destinationId, bool entity)
        {
            EnabledSchema schema = new EnabledSchema();
            schema.Enabled = entity;
            v2Implementation.EnableRegistrationInstancing(configuration, destinationId, schema);
        }

        public int getDestinationDispatchesRegistrationCount(ExternalConfiguration configuration, string destinationId)
        {
            // The v2 count is converted to v1, and only its integer Result is returned.
            IntegerResultSchema result = Conversion.IntegerResultSchemaConversionHelper.ToV1(v2Implementation.GetDestinationDispatchRegistrationCount(configuration, destinationId));
            return result.Result;
        }

        public void deleteDestinationDispatchesRegistrationCount(ExternalConfiguration configuration, string destinationId)
        {
            v2Implementation.ResetDestinationDispatchRegistrationCount(configuration, destinationId);
        }
    }

    /// <summary>
    /// Overrides only Version1NotFoundBehavior and keeps every other behavior of the base service.
    /// Each v1 implementation class here uses it.
    /// </summary>
    public class V1NotFoundBehaviorDispatchServiceImplementation : DispatchServiceImplementation
    {
        //V1 of the API has different behavior for some 404 results compared to other versions
        public override bool Version1NotFoundBehavior
        {
            get
            {
                return true;
            }
        }
    }
}
