using Metrics;
using Metrics.MetricData;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;
using Histogram = TorsaNor.ScormContentPlayer.Logic.RecordingMetrics.Histogram;

namespace TorsaNor.ScormContentPlayer.Util.Metrics
{
    public class MetricsUtil
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(MetricsUtil));

        public static Timer BuildTimer(string metricName, string labelName, string labelValue)
        {
            return MetricsHelper.BuildTimer(metricName, labelName, labelValue);
        }

        public static Meter BuildMeter(string metricName, string labelName, string labelValue)
        {
            return MetricsHelper.BuildMeter(metricName, labelName, labelValue);
        }

        /// <summary>
        /// Registers nothing when recording metrics are disabled. The gauge queries the queue size
        /// on every scrape.
        /// </summary>
        public static void RegisterQueueSizeGauge(TorsaNor.ScormContentPlayer.Logic.MessageQueueDefinition queueDefinition)
        {
            if (ConfigurationManager.GetBaseSettings().EnableRecordingMetrics)
            {
                //For most recording types, we cannot rely on measurements kept in memory to be accurate as
                // a breakdown by cluster node, because our request may go to any node and be wrong. Instead,
                // we have to measure directly from the database at each metric request, and filter down by 
                // node the best we can.
                var herdName = "type=" + TorsaNor.ScormContentPlayer.Logic.CommonFunctions.CamelCaseToUnderscores(queueDefinition.QueueId);
                var herdTags = MetricsHelper.CreateTags("type", queueDefinition.QueueId);
                Metric.Context(herdName).Gauge("api_postback_queue_size", () => TorsaNor.ScormContentPlayer.Logic.Integration.Implementation.GetMessageQueuesSize(queueDefinition),
                    Unit.Items, herdTags);
            }
        }

        /// <summary>
        /// Exposes a histogram's running sum as a "&lt;name&gt;_sum" gauge. The key is metricName
        /// joined directly to stringifiedLabel, so it must match the key Histogram uses.
        /// </summary>
        public static void RegisterHistogramTimerSumGauge(string metricName, string stringifiedLabel)
        {
            if (ConfigurationManager.GetBaseSettings().EnableRecordingMetrics)
            {
                MetricTags sumTags = new MetricTags(stringifiedLabel);

                string switchedMetricName = metricName + "_sum";

                Metric.Gauge(
                    switchedMetricName,
                    () => Histogram.MetricSumMap[metricName + stringifiedLabel].Value,
                    Unit.Items, 
                    sumTags);
            }
        }
    }
}
