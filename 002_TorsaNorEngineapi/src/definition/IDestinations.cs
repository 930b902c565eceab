/*
 * Declares the destination operations of API v1. Each one takes the tenant's ExternalConfiguration
 * first and exchanges the v1 model's schema types.
 */
using System;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.definition
{
    /// <summary>
    /// API v1 contract of DestinationsImplementation (the v1 model's schemas).
    /// </summary>
    public interface IDestinations
    {
        /// <summary>
        /// Apart from the course id, the more and since values are plain strings, with no parsing
        /// in the signature.
        /// </summary>
        DestinationListSchema getDestinations(ExternalConfiguration configuration, ExternalPackageId courseId, string more, string since);

        /// <summary>
        /// Creation takes a whole DestinationListSchema, so several destinations can go in one
        /// call.
        /// </summary>
        void postDestinations(ExternalConfiguration configuration, DestinationListSchema entity);

        void deleteDestinations(ExternalConfiguration configuration, string id);

        DestinationSchema getDestination(ExternalConfiguration configuration, string destinationId);

        void putDestination(ExternalConfiguration configuration, string destinationId, DestinationSchema entity);

        void deleteDestination(ExternalConfiguration configuration, string destinationId);

        DispatchListSchema getDestinationDispatches(ExternalConfiguration configuration, string destinationId, string more, string since);

        void deleteDestinationDispatches(ExternalConfiguration configuration, string destinationId);

        /// <summary>
        /// The dispatch flags arrive as a bare bool entity, not a schema.
        /// </summary>
        void postDestinationDispatchesEnabled(ExternalConfiguration configuration, string destinationId, bool entity);

        void postDestinationDispatchesRegistrationInstancing(ExternalConfiguration configuration, string destinationId, bool entity);

        /// <summary>
        /// The registration count comes back as a bare int, not a schema.
        /// </summary>
        int getDestinationDispatchesRegistrationCount(ExternalConfiguration configuration, string destinationId);

        void deleteDestinationDispatchesRegistrationCount(ExternalConfiguration configuration, string destinationId);
    }
}
