using System.Collections.Generic;

using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.Engine.Plugins.ContentConnector.YouTube
{
    /// <summary>
    /// A built-in plugin to provide a connector that will allow Engine tenants to import 
    /// YouTube hosted videos as assets.
    /// </summary>
    public class YouTubeConnector : IContentConnector
    {
        static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(YouTubeConnector));

        private YouTubeClient client;
        private PluginConfiguration pluginConfig { get; set; }
        public bool IsGlobalConfigAllowed { get { return true; } } 

        #region Instance Construction
        public YouTubeConnector(PluginConfiguration config)
        {      
            pluginConfig = config;
            // Creating the client reads the API key from this configuration into the shared static
            // key.
            client = new YouTubeClient(pluginConfig);
        }
        #endregion Instance Construction

        /// <summary>
        /// Creates an import request for a YouTube video with videoId as its id with default/empty metadata.
        /// </summary>
        /// <param name="videoId">The YouTube video's id.</param>
        /// <returns>An import request for a YouTube video with videoId as its id with default/empty metadata</returns>
        public ImportRequestSchema BuildImportRequest(string videoId)
        {
            ImportRequestSchema importRequest = new ImportRequestSchema();

            importRequest.MediaFileReferenceRequest = new ImportMediaFileReferenceRequestSchema();
            importRequest.MediaFileReferenceRequest.Url = BuildYouTubeUrl(videoId);
            importRequest.MediaFileReferenceRequest.ContentType = "youtube";
            importRequest.MediaFileReferenceRequest.MediaFileMetadata = new MediaFileMetadataSchema();

            
            // With a key the metadata object built above is replaced by one fetched from the
            // service, so a failed lookup throws instead of falling back to the default title.
            if (client.IsApiKeyConfigured()) 
            {
                importRequest.MediaFileReferenceRequest.MediaFileMetadata = GetVideoMetadata(videoId);
            }
            else
            {
                // Without a key no request is made and the title is built from the id, e.g.
                // "YouTube Content: abc123".
                importRequest.MediaFileReferenceRequest.MediaFileMetadata.Title = "YouTube Content: " + videoId;
            }

            return importRequest;
        }

        /// <summary>
        ///  Attempts to find browseable YouTube videos using the YouTube search API.
        /// </summary>
        /// <param name="request">A request for content.</param>
        /// <returns>A list of browseable YouTube videos.</returns>
        public FindContentResponse FindContent(FindContentRequest request)
        {
            IList<ContentConnectorContentItem> content = new List<ContentConnectorContentItem>();

            IDictionary<string, string> parameters = new Dictionary<string, string>();
            string curMoreToken = null;

            // An empty or null token starts from the first page; otherwise the token from the
            // previous response continues the search.
            if (!string.IsNullOrEmpty(request.MoreToken))
            {
                parameters.Add(YouTubeClient.MoreParameter, request.MoreToken);
            }

            // Without a key the response is always empty with a null more token, instead of the
            // exception GetContentList would raise.
            if (client.IsApiKeyConfigured()) 
            {
                SearchResults results = client.GetContentList(request.Search, parameters);

                // A response with no items leaves the more token null, which ends paging even if
                // the service sent a token.
                if (results != null && results.Items != null)
                {
                    curMoreToken = results.NextPageToken;

                    foreach (SearchResultItem result in results.Items)
                    {
                        ContentConnectorContentItem curContent = new ContentConnectorContentItem();

                        curContent.Item = new ConnectorContentItemSchema();
                        // Id holds the bare video id, which BuildImportRequest later turns into a
                        // watch URL.
                        curContent.Item.Id = result.Id.VideoId;
                        curContent.Item.Title = result.Snippet.Title;
                        // PublishedAt is passed as a UTC time for the API date format.
                        curContent.Item.Updated = SwaggerDateHelper.GetApiDateTimeFromUtc(result.Snippet.PublishedAt);
                        // Only title and description are carried into the item metadata;
                        // thumbnails and channel data are dropped.
                        curContent.Item.Metadata = ParseMetaData(result.Snippet);
                        // What the stored content list's search matches: the title and description.
                        curContent.SearchText = result.Snippet.Title + " " + result.Snippet.Description;

                        content.Add(curContent);
                    }
                }
            }

            return new FindContentResponse(content, curMoreToken);
        }

        public ICollection<ItemValuePairSchema> GetAdditionalLaunchParameters(string connectorIdForContent)
        {
            // YouTube has no additional launch parameters. If any plugins need additional launch parameters to properly launch content it 
            // can be retrieved here. 

            return new List<ItemValuePairSchema>();
        }

        public void OnImported(ImportJobResultSchema importResult, string connectorIdForContent)
        {
            // YouTube plugin keeps nothing about context local, it is all done on the fly from the 
            // content id. So we don't need to do anything in response to import, launch, result, upload, etc.
            // If other plugins needed that data they could do something different here, of course.
        }
    
        /// <summary>
        /// Constructs metadata for YouTube video from a YouTube search result.
        /// </summary>
        /// <param name="result">A YouTube seach result to populate a metadata structure for this YouTube video from.</param>
        /// <returns>Metadata for YouTube video from a YouTube search result.</returns>
        private MetadataSchema ParseMetaData(SearchResultSnippet result)
        {
            MetadataSchema meta = new MetadataSchema();

            meta.Title = result.Title;
            meta.Description = result.Description;

            return meta;
        }

        /// <summary>
        /// Constructs metadata for a YouTube video from a YouTube video resource. 
        /// </summary>
        /// <param name="videoId">The id of a YouTube video.</param>
        /// <returns>Metadata for a YouTube video from a YouTube video resource.</returns>
        private MediaFileMetadataSchema GetVideoMetadata(string videoId)
        {
            MediaFileMetadataSchema meta = new MediaFileMetadataSchema();

            // Each import costs one extra request to the videos endpoint.
            SearchResultSnippet snippet = client.GetVideoById(videoId);

            meta.Title = snippet.Title;
            meta.Description = snippet.Description;

            return meta;
        }

        /// <summary>
        /// Construct the url for the YouTube video, given its id, that the Engine can use to construct an asset.
        /// </summary>
        /// <param name="videoId">The Id of a YouTube video.</param>
        /// <returns>The url for the YouTube video, given its id.</returns>
        private string BuildYouTubeUrl(string videoId)
        {
            // The id is appended unencoded, so it must already be a plain video id.
            return "https://www.youtube.com/watch?v=" + videoId;
        }

        public object GetInternalInstanceInformation()
        {
            // No internal state is exposed for this connector.
            return null;
        }
    }
}
