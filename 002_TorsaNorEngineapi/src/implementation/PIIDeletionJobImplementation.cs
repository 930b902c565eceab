/*
 * Serves the v1 PII deletion job calls through the v2 app management service. Each v1 request is
 * converted to its v2 model and passed on with the same configuration, and the v2 result is mapped
 * back to its v1 schema.
 */
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation.Conversion;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;
using Logic = TorsaNor.Engine.api.v2;

namespace TorsaNor.Engine.api.implementation
{
    public class PIIDeletionJobImplementation : IPIIDeletionJob
    {
        public PIIDeletionResultSchema getPiiDeletionJob(ExternalConfiguration configuration, string jobId)
        {
            // The job id is passed through unchanged; only the v2 result needs converting to the
            // v1 schema.
            return PIIDeletionResultSchemaConversionHelper.ToV1(v2Implementation.GetPIIDeletionJob(configuration, jobId));
        }
        public PIIDeletionRequestResultSchema postPiiDeletionJob(ExternalConfiguration configuration, PIIDeletionRequestSchema entity)
        {
            return PIIDeletionRequestResultSchemaConversionHelper.ToV1(v2Implementation.PostPIIDeletionJob(configuration, PIIDeletionRequestSchemaConversionHelper.ToV2(entity)));
        }

        /// <summary>
        /// One v2 service instance is created per object at construction and shared by both
        /// methods.
        /// </summary>
        AppManagementServiceImplementation v2Implementation = new AppManagementServiceImplementation();
    }
}
