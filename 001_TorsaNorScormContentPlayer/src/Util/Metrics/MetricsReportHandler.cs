/*
 * Part of an HTTP handler that reports metrics in Prometheus form. This part walks a MetricsData
 * tree and adds its values to a PrometheusReport.
 */
using System.Web;
using Metrics;
using Metrics.MetricData;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;
using ILogger = TorsaNor.ScormContentPlayer.Logic.Logging.ILogger;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Util.Metrics
{
    public partial class MetricsReportHandler : IHttpHandler
    {
        private readonly ILogger Logger = LoggingFacade.GetLogger("MetricsReportHandler");

        public bool IsReusable { get { return true; } }

        /// <summary>
        /// Adds this level's counters, gauges and meters, then recurses into each child with the
        /// same report, so nested contexts are flattened into one report. Timers and histograms are
        /// not added here. The report passed in is the one returned.
        /// </summary>
        private PrometheusReport AppendMetricTextToReport(MetricsData currentMetricsData, PrometheusReport report)
        {
            foreach (CounterValueSource counter in currentMetricsData.Counters)
            {
                report.AddCounter(counter.Name, counter.Value, counter.Tags);
            }

            foreach (GaugeValueSource gauge in currentMetricsData.Gauges)
            {
                // Unlike counters and meters, the whole gauge source is passed, not just its
                // value.
                report.AddGauge(gauge.Name, gauge, gauge.Tags);
            }

            foreach (MeterValueSource meter in currentMetricsData.Meters)
            {
                report.AddMeter(meter.Name, meter.Value, meter.Tags);
            }

            foreach (MetricsData childMetrics in currentMetricsData.ChildMetrics)
            {
                AppendMetricTextToReport(childMetrics, report);
            }
            return report;
        }
    }
}
