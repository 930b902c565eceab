using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorsaNor.Engine.api.v2.Modules
{
    /// <summary>
    /// Contract for content connectors that list, refresh and search external content libraries.
    /// </summary>
    public interface ContentConnectorsService
    {
        /// <summary>
        /// Adds a new content connector with the given configuration
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        StringResultSchema CreateConnector(CreateConnectorSchema Connector, ExternalConfiguration configuration );


        /// <summary>
        /// Gets the list of content in a connector integration
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        ConnectorContentListSchema GetConnectorContentList(ExternalConfiguration configuration, string connectorId, System.Nullable<NodaTime.ZonedDateTime> since  = null, string more  = null, System.Nullable<bool> notImported  = null, string search  = null, System.Nullable<bool> includeAllMetadata  = null );


        /// <summary>
        /// Gets the list connector integrations in this tenant
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        ConnectorListSchema GetConnectorsList(ExternalConfiguration configuration, System.Nullable<bool> includeAdditionalInstanceInformation  = null );


        /// <summary>
        /// Gets the list of a specific refresh job.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        RefreshConnectorResultListSchema GetRefreshJobStatus(string refreshJobId, ExternalConfiguration configuration );


        /// <summary>
        /// Refreshes a connector's content library.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        StringResultSchema RefreshConnectorContentListJob(ExternalConfiguration configuration, string connectorId );


        /// <summary>
        /// Gets the list of content in a connector integration based on the search parameters passed in
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        ConnectorContentListSchema SearchRemoteConnectorContent(ConnectorContentSearchSchema SearchInfo, ExternalConfiguration configuration );


        /// <summary>
        /// Update a content connector's name
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void UpdateConnector(string connectorId, UpdateConnectorSchema Connector, ExternalConfiguration configuration );

    }
}
