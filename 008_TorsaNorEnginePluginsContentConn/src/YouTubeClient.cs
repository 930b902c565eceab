/*
 * Wraps two YouTube Data API calls, a video search and a lookup of one video by id. Each call
 * builds a query-string dictionary, sends it through `HttpUtil.MakeWebRequest` and deserializes
 * the JSON body into the model classes that follow. The API key comes from the plugin's user
 * configuration JSON in the constructor and lives in a static field, so every instance shares it.
 * A later construction that has a key replaces it, and one without a key leaves the earlier key in
 * place. Search refuses to run without a key, while the id lookup sends whatever key is held.
 */
using System;
using System.Collections.Generic;

using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.Engine.Plugins.ContentConnector.YouTube
{
   
    public class YouTubeClient
    {
        #region Api Parameters
        public const string SearchParameter = "q";
        public const string MoreParameter = "pageToken";
        public const string VideoIdParameter = "id";
        #endregion Api Parameters

        #region Static Fields
        private static JsonConverter jsonConverter = new JsonConverter();
        /// <summary>
        /// Empty means no key is configured; `IsApiKeyConfigured` treats null and empty alike.
        /// </summary>
        private static string apiKey = "";

        // The API root comes from the engine's base setting "YouTubeApiRoot" when it is set (a
        // stand-in on this machine); otherwise it is Google's YouTube Data API v3. The base
        // settings store reads the appSettings unless the host swaps in another store.
        private static string apiRoot
        {
            get
            {
                SettingValueInfo setting = __BaseConfigurationManager.BaseSettingsStore["YouTubeApiRoot"];
                // The setting is read again on each access, so every request sees the current
                // value. A missing setting or a null value falls back to the default root. The
                // root must end with "/" because endpoint names are appended directly.
                return setting != null && setting.Value != null ? setting.Value : "https://www.googleapis.com/youtube/v3/";
            }
        }
        #endregion Static Fields

        public YouTubeClient(PluginConfiguration config)
        {
            CheckForApiKey(config);
        }

        /// <summary>
        /// Perform a search against the YouTube API.
        /// </summary>
        /// <param name="searchString">The string to search YouTube for.</param>
        /// <param name="searchParameters">A set of the supported search parameters.</param>
        /// <returns></returns>
        public SearchResults GetContentList(string searchString, IDictionary<string, string> searchParameters)
        {
            if (!IsApiKeyConfigured())
                throw new InvalidOperationException("Internal Error. No YouTube API key configured. An API key is required to perform a search operation.");

            IDictionary<string, string> qsParams = new Dictionary<string, string>();

            // AddQSParameters URL-encodes the search string (spaces included).
            qsParams.Add(SearchParameter, searchString);
            // `snippet` makes the response carry title, description and dates, and `type=video`
            // limits results to videos.
            qsParams.Add("part", "snippet");
            qsParams.Add("type", "video");
            qsParams.Add("key", apiKey);

            // Caller entries go into the same dictionary, so a key that duplicates q, part, type
            // or key makes `Add` throw `ArgumentException`. For example, passing a `pageToken`
            // entry is fine, but passing "key" throws.
            foreach (string key in searchParameters.Keys)
            {
                qsParams.Add(key, searchParameters[key]);
            }

            HttpRequestParameters requestParams = new HttpRequestParameters(new Uri(apiRoot + "search"));
            requestParams.AddQSParameters(qsParams);

            HttpRequestResponse response = HttpUtil.MakeWebRequest(requestParams);

            // The response status is not examined here; the body is deserialized as it arrives.
            return (SearchResults)jsonConverter.DeserializeJSON(response.BodyString, typeof(SearchResults));
        }

        /// <summary>
        /// Return information about a specific YouTube video.
        /// </summary>
        /// <param name="videoId">The Id of the YouTube Video.</param>
        /// <returns></returns>
        public SearchResultSnippet GetVideoById(string videoId)
        {
            IDictionary<string, string> qsParams = new Dictionary<string, string>();

            qsParams.Add("part", "snippet");
            qsParams.Add(VideoIdParameter, videoId);
            qsParams.Add("key", apiKey);

            HttpRequestParameters requestParams = new HttpRequestParameters(new Uri(apiRoot + "videos"));
            requestParams.AddQSParameters(qsParams);

            HttpRequestResponse response = HttpUtil.MakeWebRequest(requestParams);

            VideoResults results = (VideoResults)jsonConverter.DeserializeJSON(response.BodyString, typeof(VideoResults));

            // An unknown id yields zero items and a duplicate yields several. Either case raises
            // an error that reports the count, so callers only ever receive a single snippet.
            if (results.Items.Length != 1)
                throw new InvalidOperationException("Internal Error. Unexpected YouTube API behavior. Search for video by id should have returned '1' result. Returned '"+results.Items.Length+"'.");

            return results.Items[0].Snippet;
        }
            
        private void CheckForApiKey(PluginConfiguration pluginConfig)
        {
            // Null or empty configuration data leaves `apiKey` unchanged. Otherwise the data must
            // be a JSON object whose `Key` property holds the key.
            if (!String.IsNullOrEmpty(pluginConfig.UserPluginConfigurationData))
            {
                Configuration config = (Configuration)jsonConverter.DeserializeJSON(pluginConfig.UserPluginConfigurationData, typeof(Configuration));

                // An empty `Key` likewise keeps any key set by an earlier instance.
                if (!String.IsNullOrEmpty(config.Key))
                    apiKey = config.Key;
            }
        }

        public bool IsApiKeyConfigured()
        {
            return !String.IsNullOrEmpty(apiKey);
        }
    }

    #region Configuration Model Object

    /// <summary>
    /// Shape of the user configuration JSON that is read in `CheckForApiKey`.
    /// </summary>
    public class Configuration
    {
        public string Key { get; set; }
    }

    #endregion Configuration Model Object

    #region Result Model Object

    /// <summary>
    /// Mirrors the search response. `NextPageToken` is what a caller sends back under `pageToken`
    /// (`MoreParameter`) to fetch the following page.
    /// </summary>
    public class SearchResults
    {
        public string Kind { get; set; }
        public string NextPageToken { get; set; }
        public string PrevPageToken { get; set; }
        public string RegionCode { get; set; }
        public PageInformation PageInfo { get; set; }
        public SearchResultItem[] Items {get; set;}
    }

    /// <summary>
    /// Mirrors the videos response, which `GetVideoById` expects to hold exactly one item.
    /// </summary>
    public class VideoResults
    {
        public string Kind { get; set; }
        public PageInformation PageInfo { get; set; }
        public VideoResultItem[] Items { get; set; }
    }

    public class PageInformation
    {
        public int TotalResults { get; set; }
        public int ResultsPerPage { get; set; }
    }

    public class VideoResultItem
    {
        public string Kind { get; set; }
        public string Id { get; set; }
        public SearchResultSnippet Snippet { get; set; }
    }

    /// <summary>
    /// In search results `Id` is an object; which of its id fields is filled depends on the result
    /// kind. `VideoResultItem` instead carries a plain string id.
    /// </summary>
    public class SearchResultItem
    {
        public string Kind { get; set; }
        public SearchResultId Id { get; set; }
        public SearchResultSnippet Snippet { get; set; }
    }

    public class SearchResultId
    {
        public string Kind { get; set; }
        public string VideoId { get; set; }
        public string ChannelId { get; set; }
        public string PlaylistId { get; set; }
    }

    public class SearchResultSnippet
    {
        /// <summary>
        /// Deserialized into a `DateTime`; callers convert it as UTC.
        /// </summary>
        public DateTime PublishedAt { get; set; }
        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        public IDictionary<string, ThumbnailProperties> Thumbnails { get; set; }
        public string ChannelTitle { get; set; }
        public string LiveBroadcastContent { get; set; }
    }

    public class ThumbnailProperties
    {
        public string Url { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
    #endregion Result Model Object

}
