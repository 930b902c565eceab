/*
 * Validates the LTI 1.1 tool key and shared secret from the plugin's JSON configuration, and turns
 * import metadata JSON into an LTI 1.1 link reference import request. The constructor reads the
 * lazily parsed tool config, so a connector only exists when both values are present, and
 * FetchCredentials later hands back that same pair. Both the config and the link metadata go
 * through one static strict JSON converter. Content search returns an empty list, launches add no
 * extra parameters, and OIDC is rejected.
 */
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using System;
using System.Collections.Generic;

namespace TorsaNor.Engine.Plugins.ContentConnector.Lti11
{
    public class Lti11Connector : IContentConnector, IImportMetadataContentConnector, ILtiCredentialsContentConnector {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(Lti11Connector));

        private PluginConfiguration PluginConfig { get; set; }

        /// <summary>
        /// Shared by every instance and built once in the static constructor, so config and
        /// metadata parsing use the same strict options.
        /// </summary>
        private static JsonConverter jsonConverterStrict;
        static Lti11Connector()
        {
            var jsonConverterStrictConfiguration = new JsonConverterConfiguration();
            jsonConverterStrictConfiguration.Options.Strict = true;
            jsonConverterStrictConfiguration.Options.CaseSensitiveOnJava = false;
            jsonConverterStrict = new JsonConverter(jsonConverterStrictConfiguration);
        }

        public bool IsGlobalConfigAllowed { get { return true; } }

        /// <summary>
        /// Reading LtiToolConfig here forces the config to be parsed, so bad or unexpected JSON
        /// throws during construction; empty config data leaves it null and fails the `key` check.
        /// </summary>
        public Lti11Connector(PluginConfiguration pluginConfig)
        {
            PluginConfig = pluginConfig;

            if (LtiToolConfig == null || string.IsNullOrEmpty(LtiToolConfig.key))
                throw new ArgumentException("Required schema property `key` is null or missing.");
            if (string.IsNullOrEmpty(LtiToolConfig.sharedSecret))
                throw new ArgumentException("Required schema property `sharedSecret` is null or missing.");
        }

        public ImportRequestSchema BuildImportRequest(string connectorIdForContent, string additionalMetadata)
        {
            // An LTI link is described entirely by the metadata, so any non-empty content id is
            // treated as a caller error.
            if (!string.IsNullOrEmpty(connectorIdForContent))
                throw new ArgumentException("Parameter `connectorContentId` should not be provided on an LTI 1.1 Connector import request");

            var request = new ImportRequestSchema();
            request.Lti11LinkReferenceRequest = new ImportLti11LinkReferenceRequestSchema();

            // Expects JSON such as {"url": "...", "title": "...", "ltiMetadata": {...}}; a null
            // result throws, while missing fields simply copy through as null.
            LtiLinkImportInfo ltiLinkImportInfo = (LtiLinkImportInfo)jsonConverterStrict.DeserializeJSON(additionalMetadata, typeof(LtiLinkImportInfo));
            if (ltiLinkImportInfo == null)
                throw new ArgumentException("Expected metadata for LTI 1.1 link to include at least `Url` and `Title` values");

            request.Lti11LinkReferenceRequest.Url = ltiLinkImportInfo.url;
            request.Lti11LinkReferenceRequest.Title = ltiLinkImportInfo.title;
            request.Lti11LinkReferenceRequest.LtiLinkMetadata = ltiLinkImportInfo.ltiMetadata;
            return request;
        }


        /// <summary>
        /// There is no catalogue to search, so every request gets an empty result.
        /// </summary>
        public FindContentResponse FindContent(FindContentRequest request)
        {
            List<ContentConnectorContentItem> contentInfo = new List<ContentConnectorContentItem>();
            return new FindContentResponse(contentInfo);
        }


        /// <summary>
        /// Imports without metadata cannot describe a link, so only the two-argument overload is
        /// usable.
        /// </summary>
        public ImportRequestSchema BuildImportRequest(string connectorIdForContent)
        {
            throw new NotSupportedException();
        }
        public ICollection<ItemValuePairSchema> GetAdditionalLaunchParameters(string connectorIdForContent)
        {
            return new List<ItemValuePairSchema>();
        }
        public void OnImported(ImportJobResultSchema importResult, string connectorIdForContent)
        {

        }
        /// <summary>
        /// Returns a two-element array ordered as key then sharedSecret, or null if either is
        /// missing.
        /// </summary>
        public string[] FetchCredentials()
        {
            if (LtiToolConfig != null
                && !string.IsNullOrEmpty(LtiToolConfig.key)
                && !string.IsNullOrEmpty(LtiToolConfig.sharedSecret))
            {
                return new string[] { LtiToolConfig.key, LtiToolConfig.sharedSecret };
            }
            return null;
        }
        public string GetSerializedOidcParameters(ExternalRegistrationId externalRegId, ExternalConfiguration externalConfig)
        {
            throw new NotSupportedException("LTI 1.1 does not support Open Id Connect");
        }

        public object GetInternalInstanceInformation() { return null;  }

        public string GetLtiVersion()
        {
            return "1.1";
        }

        /// <summary>
        /// Cached after the first successful parse; while it stays null, each access re-reads the
        /// configuration data.
        /// </summary>
        private LtiToolConfig _ltiToolConfig;
        private LtiToolConfig LtiToolConfig
        {
            get
            {
                if (_ltiToolConfig != null)
                        return _ltiToolConfig;

                if (!string.IsNullOrEmpty(PluginConfig.UserPluginConfigurationData))
                {
                    System.Collections.IDictionary jsonLoadedMap = jsonConverterStrict.DeserializeJSONToMap(PluginConfig.UserPluginConfigurationData);
                    // Only `key` and `sharedSecret` are allowed, compared ignoring case, so
                    // {"key":"a","secret":"b"} throws on `secret` before any typed deserialization
                    // happens.
                    foreach (string key in jsonLoadedMap.Keys)
                    {
                        if (!key.Equals("key", StringComparison.OrdinalIgnoreCase) && !key.Equals("sharedSecret", StringComparison.OrdinalIgnoreCase))
                            throw new ArgumentException("Unexpected key `" + key + "` in LTI 1.1 Connector config");
                    }

                    _ltiToolConfig = (LtiToolConfig)jsonConverterStrict.DeserializeJSON(PluginConfig.UserPluginConfigurationData, typeof(LtiToolConfig), false);
                }
                return _ltiToolConfig;
            }
        }
    }

    public class LtiToolConfig
    {
        public string key { get; set; }
        public string sharedSecret { get; set; }
    }

    public class LtiLinkImportInfo
    {
        public string url { get; set; }
        public string title { get; set; }
        public LtiLinkMetadataSchema ltiMetadata { get; set; }
    }
}
