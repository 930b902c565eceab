/*
 * Serves two tenant-scoped HTTP routes under the API root plus "v1": one reads a PII deletion job
 * by id and one creates a job from the request body. An authentication filter is registered to run
 * before each route. Each handler turns the tenant segment and an optional "configuration" query
 * value into a configuration, passes it to the implementation and returns the result as JSON with
 * status 200.
 */
using Nancy;
using Nancy.ModelBinding;
using NodaTime;
using Newtonsoft.Json;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;

namespace TorsaNor.Engine.api.module
{
    public class PIIDeletionJobModule : NancyModule
    {
        private IPIIDeletionJob _implementation = new implementation.PIIDeletionJobImplementation();
        public PIIDeletionJobModule() : base(NancyHelper.ApiRoot + "v1")
        {
            this.Before += p => Authentication.AuthFilter(this, p);

            Get["/{tenant}/pii/deletionJob/{jobId}"] = parameters =>
            {
                string jobId = NancyHelper.GetStringValueOrFirstValue(parameters.jobId, "jobId");
                string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                // When the query has no configuration value, the parser receives an empty string
                // together with the tenant.
                var extConfigString = "";
                if (Request.Query.configuration.HasValue)
                {
                    extConfigString = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }
                var configuration = ExternalIdHelper.ParseExternalConfiguration(extConfigString, tenant);
                // The status is fixed at 200 whatever the implementation returns.
                return Response.AsJson(_implementation.getPiiDeletionJob(configuration, jobId),
                    HttpStatusCode.OK);
            };

            Post["/{tenant}/pii/deletionJob"] = parameters =>
            {
                // Nancy model binding fills the schema from the request data, and it is passed on
                // without checks here.
                PIIDeletionRequestSchema newPIIDeletionJob =
                        this.Bind();
                string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                var extConfigString = "";
                if (Request.Query.configuration.HasValue)
                {
                    extConfigString = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }
                var configuration = ExternalIdHelper.ParseExternalConfiguration(extConfigString, tenant);
                return Response.AsJson(_implementation.postPiiDeletionJob(configuration, newPIIDeletionJob),
                    HttpStatusCode.OK);
            };
        }
    }
}
