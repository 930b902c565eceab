/*
 * Builds Metrics.NET timers and meters only when the base settings enable recording metrics, and
 * otherwise returns shared no-op instances. It also derives the labels used to time API requests
 * from the request URL. For version 1 URLs it strips the prefix, the tenant segment and the query,
 * then replaces identifier segments with "[id]" so that requests to different records share one
 * series. For meters, the label set is joined into a single key string that serves as both the
 * context name and the tag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Metrics;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util.Metrics;

namespace TorsaNor.ScormContentPlayer.Logic.RecordingMetrics
{
    public static class MetricsHelper
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(MetricsHelper));

        /// <summary>
        /// Shared no-op instances returned whenever metrics are disabled or building the real
        /// metric fails, so callers never receive null.
        /// </summary>
        private static Timer nullTimer = new NullTimer();
        private static Meter nullMeter = new NullMeter();
        /// <summary>
        /// Created on the first StartRequestTimer call and reused after that. If metrics were
        /// disabled at that moment, it keeps the no-op timer for the life of the process.
        /// </summary>
        private static Timer allRequestsTimer;

        /// <summary>
        /// Resource names after which a following segment that is not itself in this list counts as
        /// an identifier in MetricLabelFromUrl. Matching ignores case.
        /// </summary>
        private static readonly string[] urlIdentifiers =
        {   "tenants",
            "courses",
            "registrations",
            "dispatches",
            "destinations",
            "xapiCredentials",
            "credentials",
            "xapiPipes",
            "statementPipes",
            "deletionJob",
            "instances",
            "versions",
            "importJobs",
            "configuration",
            "enabled",
            "zip",
            "registrationInstancing",
            "upload"
        };

        /// <summary>
        /// Both reading the settings and constructing the HistogramTimer sit inside the try block,
        /// so any failure is logged and the caller gets the no-op timer instead.
        /// </summary>
        public static Timer BuildTimer(string metricName)
        {
            try
            {
                if(ConfigurationManager.GetBaseSettings().EnableRecordingMetrics)
                {
                    return new HistogramTimer(metricName);
                }
            }
            catch(Exception e)
            {
                Logger.Warning("Exception encountered constructing histogram timer " + metricName, e);
            }

            return nullTimer;
        }

        public static Timer BuildTimer(string metricName, string labelName, string labelValue)
        {
            Dictionary<string, String> labels = new Dictionary<string, String>();
            labels.Add(labelName, labelValue);

            return BuildTimer(metricName, labels);
        }

        public static Timer BuildTimer(string metricName, IDictionary<string, String> labels)
        {
            try
            {
                if(ConfigurationManager.GetBaseSettings().EnableRecordingMetrics)
                {
                    return new HistogramTimer(metricName, labels);
                }
            }
            catch(Exception e)
            {
                Logger.Warning("Exception encountered constructing histogram timer " + metricName, e);
            }

            return nullTimer;
        }

        /// <summary>
        /// When metrics are off, the returned context comes from the no-op timer. The caller still
        /// disposes it to end the timing.
        /// </summary>
        public static TimerContext StartTimer(string metricName, string labelName, string labelValue)
        {
            Timer timer = BuildTimer(metricName, labelName, labelValue);
            return timer.NewContext();
        }

        public static TimerContext StartTimer(string metricName, IDictionary<string, String> labels)
        {
            Timer timer = BuildTimer(metricName, labels);
            return timer.NewContext();
        }

        /// <summary>
        /// A context that reports exactly zero elapsed milliseconds is returned without calling
        /// Dispose. Every other context is disposed.
        /// </summary>
        public static void DisposeTimerContextIfNecessary(TimerContext context)
        {
            if(context.Elapsed.TotalMilliseconds == 0)
            {
                return;
            }

            context.Dispose();
        }

        public static Meter BuildMeter(string metricName)
        {
            IDictionary<string, string> labelTags = new Dictionary<string, string>();
            return BuildMeter(metricName, labelTags);
        }

        public static Meter BuildMeter(string metricName, string labelName, string labelValue)
        {
            IDictionary<string, string> labelTags = new Dictionary<string, string>();
            labelTags[labelName] = labelValue;

            return BuildMeter(metricName, labelTags);
        }

        /// <summary>
        /// Unlike BuildTimer, the settings read happens outside the try block, so an exception from
        /// the configuration reaches the caller. Each distinct label combination gets its own
        /// context, named by its key; for example, {tenant: acme} gives the key "tenant=acme".
        /// </summary>
        public static Meter BuildMeter(string metricName, IDictionary<string, string> labels)
        {
            if(ConfigurationManager.GetBaseSettings().EnableRecordingMetrics)
            {
                string key = CreateMetricKey(labels);

                try
                {
                    MetricsContext context = Metric.Context(key);

                    MetricTags tags = new MetricTags(key);
                    return context.Meter(metricName, Unit.None, TimeUnit.Seconds, tags);
                }
                catch(Exception e)
                {
                    // The doubled braces print literal braces, for example
                    // "api_requests_total{tenant=acme}".
                    Logger.Warning(String.Format("Exception encountered constructing meter {0}{{{1}}}", metricName, key), e);
                }
            }

            return nullMeter;
        }

        /// <summary>
        /// Builds the meter through BuildMeter on every call, then marks it once.
        /// </summary>
        public static void MarkMeter(string metricName, string labelName, string labelValue)
        {
            BuildMeter(metricName, labelName, labelValue).Mark();
        }

        public static void MarkMeter(string metricName, IDictionary<string, string> labels)
        {
            BuildMeter(metricName, labels).Mark();
        }

        /// <summary>
        /// Times every request under a single metric with no labels.
        /// </summary>
        public static TimerContext StartRequestTimer()
        {
            if(allRequestsTimer == null)
            {
                allRequestsTimer = BuildTimer("http_all_requests_duration_seconds");
            }

            return allRequestsTimer.NewContext();
        }

        public static MetricTags CreateTags(string labelName, string labelValue)
        {
            // An empty or null label name yields empty tags. Otherwise the label name is passed
            // through CamelCaseToUnderscores and joined to the value as "name=value".
            return string.IsNullOrEmpty(labelName) ? new MetricTags() : new MetricTags(CommonFunctions.CamelCaseToUnderscores(labelName)+"="+labelValue);
        }

        /// <summary>
        /// Joins pairs as "key=value", separated by commas, in the dictionary's enumeration order.
        /// For example, url "/courses/[id]" and method "GET" give "url=/courses/[id],method=GET".
        /// Values are not escaped, and an empty dictionary gives an empty key.
        /// </summary>
        public static string CreateMetricKey(IDictionary<string, string> labels)
        {
            if(labels.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder key = new StringBuilder();
            foreach(KeyValuePair<string, string> labelAndValue in labels)
            {
                if(key.Length > 0)
                {
                    key.Append("," + labelAndValue.Key + "=" + labelAndValue.Value);
                }
                else
                {
                    key.Append(labelAndValue.Key + "=" + labelAndValue.Value);
                }    
            }

            return key.ToString();
        }

        public static bool ShouldStartApiV1RequestTimer(string requestUrl)
        {
            // Excludes the bare root, so "/api/v1" and "/api/v1/" give false while
            // "/api/v1/acme/courses" gives true.
            return ConfigurationManager.GetBaseSettings().EnableRecordingMetrics && requestUrl.Contains("/api/v1") && !requestUrl.TrimEnd('/').EndsWith("/api/v1");
        }

        /// <summary>
        /// Returns the segment after the first "v1", compared without case; "/api/v1/acme/courses"
        /// gives "acme". The loop stops before the last segment, so a trailing "v1" also ends in
        /// the exception.
        /// </summary>
        public static string TenantNameOfV1Request(string requestPath)
        {
            string[] urlPartArray = requestPath.Split('/');
            for(int index = 0; index < urlPartArray.Length - 1; index++)
            {
                if(urlPartArray[index].ToLowerInvariant().Equals("v1"))
                {
                    return urlPartArray[index + 1];
                }
            }
            throw new InvalidOperationException("Error encountered logging request for the API: " + requestPath + " was determined to be a request for the V1 API, but could not find \"v1\" in the request path.");
        }

        /// <summary>
        /// The URL is lowercased first. Version 1 URLs lose the prefix, tenant and query. Other
        /// versions are split whole, so their label keeps segments such as "api" and "v2", and any
        /// query string stays on the last segment. The caller must dispose the returned context for
        /// the duration to be recorded.
        /// </summary>
        public static TimerContext StartApiRequestTimer(string requestUrl, string httpMethod, int apiVersion, string tenantName)
        {
            requestUrl = requestUrl.ToLowerInvariant();
            string[] urlPartArray;

            if(apiVersion == 1)
            {
                urlPartArray = RelevantV1ApiUrlSegments(requestUrl);
            }
            else
            {
                urlPartArray = requestUrl.Split(new[] {'/'}, StringSplitOptions.RemoveEmptyEntries);
            }

            string versionTag = "v" + apiVersion;

            if(!string.IsNullOrEmpty(tenantName))
            {
                MarkTenantRequest(tenantName);
            }

            IDictionary<string, string> labels = new Dictionary<string, string>();
            labels.Add("url", MetricLabelFromUrl(urlPartArray, apiVersion));
            labels.Add("method", httpMethod);

            return StartTimer("api_" + versionTag + "_requests", labels);
        }

        private static void MarkTenantRequest(string tenantName)
        {
            MarkMeter("api_requests_total", "tenant", tenantName.ToLowerInvariant());
        }

        /// <summary>
        /// Traces "/api/v1/acme/courses/abc?x=1" to "acme/courses/abc", then "/courses/abc", then
        /// ["courses","abc"]. The second variable holds the index of "?", or the string length when
        /// there is none. If no "/" follows the tenant, IndexOf returns -1 and Substring throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string[] RelevantV1ApiUrlSegments(string requestUrl)
        {
            int startIndex = requestUrl.IndexOf("/api/v1/") + "/api/v1/".Length;
            int lastDotIndex = requestUrl.IndexOf("?");

            if(lastDotIndex == -1)
            {
                lastDotIndex = requestUrl.Length;
            }

            string relevantSubstring = requestUrl.Substring(startIndex, lastDotIndex - startIndex);
            string relevantSubstringWithoutTenantName = relevantSubstring.Substring(relevantSubstring.IndexOf("/"));
            return relevantSubstringWithoutTenantName.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Rewrites the array in place, and the ++i skips the segment it just replaced. For
        /// example, ["courses","abc","versions","3"] becomes "/courses/[id]/versions/[id]". A
        /// segment that follows a segment not in the list is left unchanged.
        /// </summary>
        private static string MetricLabelFromUrl(string[] urlSegments, int version)
        {
            int start = 0;

            for(int i = start; i < urlSegments.Length - 1; i++)
            {
                if(Array.Exists(urlIdentifiers, id => id.Equals(urlSegments[i], StringComparison.OrdinalIgnoreCase)) && !Array.Exists(urlIdentifiers, id => id.Equals(urlSegments[i + 1], StringComparison.OrdinalIgnoreCase)))
                {
                    urlSegments[++i] = "[id]";
                }
            }

            return "/" + string.Join("/", urlSegments);
        }
    }
}
