/*
 * Starts a timer named "json_serializer" that is tagged with the converter mode, the caller path
 * and, when supplied, the pretty-print flag.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    public static class JsonConverterMetrics
    {

        public enum ConverterMode
        {
            serialize, deserialize, validate
        }

        public enum CalledVia
        {
            api, direct
        }

        public static Metrics.TimerContext BuildTimerContext(
            ConverterMode mode, 
            CalledVia caller,
            bool? pretty)
        {
            IDictionary<string, string> tags = new Dictionary<string, string>();
            // The pretty tag is left out when the flag is null. For example, serialize via api
            // with pretty true yields the tags pretty=True, mode=serialize and via=api.
            if (pretty != null)
            {
                tags["pretty"] = ((bool) pretty).ToString();
            }
            tags["mode"] = mode.ToString();
            tags["via"] = caller.ToString();
            return MetricsHelper.StartTimer("json_serializer", tags);
        }
    }
}
