using System.Web;
using Metrics;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;

namespace TorsaNor.ScormContentPlayer.Util.Metrics
{
    /// <summary>
    /// The request side of the Prometheus scrape handler: every metric of the default context as
    /// Prometheus text.
    /// </summary>
    public partial class MetricsReportHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            PrometheusReport report = AppendMetricTextToReport(Metric.CurrentData, new PrometheusReport());
            HttpResponse response = context.Response;
            response.ContentType = "text/plain; version=0.0.4";
            HttpUtil.DisableClientsideCacheability(response);
            response.Write(report.ReportText());
        }
    }
}
