/*
 * Declares a connector variant whose import-request builder also takes an extra metadata string
 * next to the content id.
 */
using System;

using TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.ScormContentPlayer.Logic.Plugins
{
    public interface IImportMetadataContentConnector : IEnginePluginImpl
    {

        ImportRequestSchema BuildImportRequest(String connectorIdForContent, string additionalMetadata);

    }
}
