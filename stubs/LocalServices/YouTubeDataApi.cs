// Stand-in for the YouTube Data API v3 (search.list and videos.list), answering from videos a test or a file gives it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;

namespace LocalServices
{
    public class YouTubeDataApi
    {
        private const int DefaultMaxResults = 5;
        private const int LargestMaxResults = 50;

        public YouTubeDataApi()
        {
            Videos = new List<Video>();
        }

        /// <summary>The key requests must carry; when null, any key (but not none) is accepted.</summary>
        public string ApiKey { get; set; }

        /// <summary>The videos the service knows, in the order search answers them.</summary>
        public List<Video> Videos { get; private set; }

        /// <summary>How many requests were answered, by resource ("search", "videos").</summary>
        public int RequestCount { get; private set; }

        public class Video
        {
            public string Id { get; set; }
            public string Title { get; set; }
            public string Description { get; set; }
            public DateTime PublishedAt { get; set; }
            public string ChannelId { get; set; }
            public string ChannelTitle { get; set; }
        }

        public StandInResponse Answer(string resource, NameValueCollection query)
        {
            RequestCount++;
            string key = query["key"];
            if (string.IsNullOrEmpty(key))
            {
                return StandInResponse.Error(403, "forbidden", "The request is missing a valid API key.");
            }
            if (ApiKey != null && key != ApiKey)
            {
                return StandInResponse.Error(400, "keyInvalid", "API key not valid. Please pass a valid API key.");
            }
            string part = query["part"];
            if (string.IsNullOrEmpty(part))
            {
                return StandInResponse.Error(400, "required", "Required parameter: part");
            }
            bool withSnippet = part.Split(',').Any(p => p.Trim() == "snippet");

            switch (resource.ToLowerInvariant())
            {
                case "search":
                    return Search(query, withSnippet);
                case "videos":
                    return List(query, withSnippet);
                default:
                    return StandInResponse.Error(404, "notFound", "Unknown resource: " + resource);
            }
        }

        private StandInResponse Search(NameValueCollection query, bool withSnippet)
        {
            string type = query["type"];
            if (!string.IsNullOrEmpty(type) && !type.Split(',').Contains("video"))
            {
                // Only videos are known here, so a search for channels or playlists finds nothing.
                return StandInResponse.Ok(SearchPage(new List<Video>(), 0, DefaultMaxResults, withSnippet));
            }

            int maxResults = DefaultMaxResults;
            if (!string.IsNullOrEmpty(query["maxResults"]))
            {
                if (!int.TryParse(query["maxResults"], out maxResults) || maxResults < 0 || maxResults > LargestMaxResults)
                {
                    return StandInResponse.Error(400, "invalidParameter", "Invalid value for parameter maxResults");
                }
            }

            int offset = 0;
            string pageToken = query["pageToken"];
            if (!string.IsNullOrEmpty(pageToken) && !TryReadPageToken(pageToken, out offset))
            {
                return StandInResponse.Error(400, "invalidPageToken", "The request specifies an invalid page token.");
            }

            // Every word of q must appear in the title or the description, ignoring case.
            string[] terms = (query["q"] ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            var matches = Videos.Where(v => terms.All(t =>
                (v.Title ?? "").IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0 ||
                (v.Description ?? "").IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();

            return StandInResponse.Ok(SearchPage(matches, offset, maxResults, withSnippet));
        }

        private object SearchPage(List<Video> matches, int offset, int maxResults, bool withSnippet)
        {
            var page = matches.Skip(offset).Take(maxResults).ToList();
            var body = new Dictionary<string, object>();
            body["kind"] = "youtube#searchListResponse";
            if (offset + page.Count < matches.Count)
            {
                body["nextPageToken"] = WritePageToken(offset + page.Count);
            }
            if (offset > 0)
            {
                body["prevPageToken"] = WritePageToken(Math.Max(0, offset - maxResults));
            }
            body["regionCode"] = "US";
            body["pageInfo"] = new Dictionary<string, object> { { "totalResults", matches.Count }, { "resultsPerPage", maxResults } };
            body["items"] = page.Select(v =>
            {
                var item = new Dictionary<string, object>();
                item["kind"] = "youtube#searchResult";
                item["id"] = new Dictionary<string, object> { { "kind", "youtube#video" }, { "videoId", v.Id } };
                if (withSnippet)
                {
                    item["snippet"] = Snippet(v);
                }
                return item;
            }).ToList();
            return body;
        }

        private StandInResponse List(NameValueCollection query, bool withSnippet)
        {
            string ids = query["id"];
            if (string.IsNullOrEmpty(ids))
            {
                return StandInResponse.Error(400, "missingRequiredParameter", "No filter selected. Expected one of: id, chart, myRating");
            }
            var found = ids.Split(',').Select(id => id.Trim())
                .Select(id => Videos.FirstOrDefault(v => v.Id == id))
                .Where(v => v != null).ToList();

            var body = new Dictionary<string, object>();
            body["kind"] = "youtube#videoListResponse";
            body["pageInfo"] = new Dictionary<string, object> { { "totalResults", found.Count }, { "resultsPerPage", found.Count } };
            body["items"] = found.Select(v =>
            {
                var item = new Dictionary<string, object>();
                item["kind"] = "youtube#video";
                item["id"] = v.Id;
                if (withSnippet)
                {
                    item["snippet"] = Snippet(v);
                }
                return item;
            }).ToList();
            return StandInResponse.Ok(body);
        }

        private static Dictionary<string, object> Snippet(Video v)
        {
            string published = v.PublishedAt.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
            var thumbnails = new Dictionary<string, object>();
            thumbnails["default"] = Thumbnail(v.Id, "default", 120, 90);
            thumbnails["medium"] = Thumbnail(v.Id, "mqdefault", 320, 180);
            thumbnails["high"] = Thumbnail(v.Id, "hqdefault", 480, 360);
            return new Dictionary<string, object>
            {
                { "publishedAt", published },
                { "channelId", v.ChannelId },
                { "title", v.Title },
                { "description", v.Description },
                { "thumbnails", thumbnails },
                { "channelTitle", v.ChannelTitle },
                { "liveBroadcastContent", "none" },
                { "publishTime", published }
            };
        }

        private static Dictionary<string, object> Thumbnail(string videoId, string name, int width, int height)
        {
            return new Dictionary<string, object>
            {
                { "url", "https://i.ytimg.com/vi/" + videoId + "/" + name + ".jpg" },
                { "width", width },
                { "height", height }
            };
        }

        private static string WritePageToken(int offset)
        {
            return Convert.ToBase64String(Encoding.ASCII.GetBytes("offset:" + offset)).TrimEnd('=');
        }

        private static bool TryReadPageToken(string token, out int offset)
        {
            offset = 0;
            try
            {
                string padded = token + new string('=', (4 - token.Length % 4) % 4);
                string text = Encoding.ASCII.GetString(Convert.FromBase64String(padded));
                return text.StartsWith("offset:") && int.TryParse(text.Substring(7), out offset) && offset >= 0;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
