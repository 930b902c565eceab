/*
 * Data types for content connector plugins. They hold a search request built from a search schema,
 * and a response with the found items and an optional token for fetching more. They also hold a
 * plugin's configuration, whose object store is created on first use.
 */
using System.Collections.Generic;
using NodaTime;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;

namespace TorsaNor.ScormContentPlayer.Logic.Plugins {
    public class FindContentResponse {
        public FindContentResponse(ICollection<ContentConnectorContentItem> items, string moreToken) {
            Items = items;
            MoreToken = moreToken;
        }
        /// <summary>
        /// Builds a response with a null MoreToken.
        /// </summary>
        public FindContentResponse(ICollection<ContentConnectorContentItem> items) : this(items, null) {
        }
        public ICollection<ContentConnectorContentItem> Items { get; private set; }
        public string MoreToken { get; private set; }
    }

    public class FindContentRequest {
        /// <summary>
        /// Copies the paging token, search text and, when a context is present, its language. The
        /// result limit depends on whether Since is given: ApiResultLimit if it is,
        /// ApiResultLimitSinceNotSpecified if it is not.
        /// </summary>
        public FindContentRequest(ConnectorContentSearchSchema search) {
            var settings = ConfigurationManager.GetSystemSettings();
            UpdatedSince = search.Since;
            MoreToken = search.More;
            if (search.Context != null) {
                Language = search.Context.Language;
            }
            Search = search.Search;
            Limit = search.Since != null ? settings.ApiResultLimit : settings.ApiResultLimitSinceNotSpecified;
        }
        /// <summary>
        /// Only UpdatedSince is set; Language, Search and Limit stay null, and MoreToken stays null
        /// until set.
        /// </summary>
        public FindContentRequest(ZonedDateTime? updatedSince) {
            UpdatedSince = updatedSince;
        }
        public ZonedDateTime? UpdatedSince { get; private set; }
        /// <summary>
        /// Public setter so a caller can replace the token when requesting the next page.
        /// </summary>
        public string MoreToken { get; set; }
        public string Language { get; private set; }
        public string Search { get; private set; }
        public int? Limit { get; private set; }
    }

    public class ContentConnectorContentItem {        
        public ConnectorContentItemSchema Item { get; set; }
        public string SearchText { get; set; }
    }

    public class PluginConfiguration {
        private IExpirableObjectStore _store = null;

        public PluginConfiguration(string id, string pluginClass, string userConfigData, string internalConfigData, ExternalConfiguration externalConfig, bool enabled) {
            ConfigurationId = id;
            PluginClass = pluginClass;
            UserPluginConfigurationData = userConfigData;
            InternalPluginConfigurationData = internalConfigData;
            ExternalConfig = externalConfig;
            Enabled = enabled;
        }

        public ExternalConfiguration ExternalConfig { get; private set; }
        public string ConfigurationId { get; private set; }
        public string PluginClass { get; private set; }
        public string UserPluginConfigurationData { get; set; }
        public string InstanceConfigurationData { get; set; }
        public string InternalPluginConfigurationData { get; set; }
        public bool Enabled { get; private set; }

        /// <summary>
        /// Created on first access from a repository keyed by ExternalConfig and ConfigurationId,
        /// then cached for this instance.
        /// </summary>
        public IExpirableObjectStore ObjectStore {
            get {
                if (_store == null) {
                    _store = new PluginConfigurationRepository(ExternalConfig).GetPluginObjectStore(ConfigurationId);
                }
                return _store;
            }
        }
    }
}
