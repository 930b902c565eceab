/*
 * Declares a content-source plugin. It answers content searches, and for a connector-specific
 * content id it builds an import request, receives the import result and supplies extra launch
 * parameters.
 */
using System;
using System.Collections.Generic;

using TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.ScormContentPlayer.Logic.Plugins
{
    public interface IContentConnector : IEnginePluginImpl
    {

        FindContentResponse FindContent(FindContentRequest request);

        ImportRequestSchema BuildImportRequest(String connectorIdForContent);

        void OnImported(ImportJobResultSchema importResult, String connectorIdForContent);

        ICollection<ItemValuePairSchema> GetAdditionalLaunchParameters(String connectorIdForContent);

        Object GetInternalInstanceInformation();

    }
}
