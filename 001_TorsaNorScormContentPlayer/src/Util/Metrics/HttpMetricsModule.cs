/*
 * ASP.NET module that times every HTTP request and, for API v1 paths, the API call as well.
 * BeginRequest starts timer contexts and stores them in the request's HttpContext.Items under
 * fixed keys. EndRequest fetches them by the same keys and disposes them, which ends the timing.
 * Errors in either step are logged as warnings and not rethrown, so a metrics failure does not
 * fail the request.
 */
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;

namespace TorsaNor.ScormContentPlayer.Util.Metrics
{
    public class HttpMetricsModule : IHttpModule
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(HttpMetricsModule));

        private const string apiRequestTimerName = "apiRequestTimer";

        private const string allRequestTimerName = "allRequestTimer";

        public void Dispose()
        {
            //No disposable resources
        }

        public void Init(HttpApplication application)
        {
            // The timers live in per-request Items, not in module fields, so a module instance
            // shares no timing state between requests.
            application.BeginRequest += BeginRequest;
            application.EndRequest += EndRequest;
        }

        private void BeginRequest(object source, System.EventArgs e)
        {
            HttpApplication application = (HttpApplication)source;
            HttpContext context = application.Context;
            // The path is lower-cased once so the v1 check and the tenant-name extraction see the
            // same normalized path.
            string url = application.Request.Path.ToLowerInvariant();
            
            try
            {
                // Items.Add throws if the key already exists, and the catch below logs it. If this
                // line throws, the API timer is not started either.
                context.Items.Add(allRequestTimerName, MetricsHelper.StartRequestTimer());

                if (MetricsHelper.ShouldStartApiV1RequestTimer(url))
                {
                    string tenantName = MetricsHelper.TenantNameOfV1Request(url);
                    // The literal 1 is passed as the API version, together with the HTTP method
                    // and the tenant name.
                    var timer = MetricsHelper.StartApiRequestTimer(url, application.Request.HttpMethod, 1, tenantName);
                    context.Items.Add(apiRequestTimerName, timer);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Warning("Encountered error starting HTTP request timers: ", ex);
            }
        }

        private void EndRequest(object source, System.EventArgs e)
        {
            HttpApplication application = (HttpApplication)source;
            HttpContext context = application.Context;

            // Each key is handled separately. A request without an API timer, or one whose
            // BeginRequest failed, simply skips that key, and a failure on one key does not stop
            // the other from being disposed.
            DisposeRequestTimer(context, allRequestTimerName);
            DisposeRequestTimer(context, apiRequestTimerName);
        }

        private void DisposeRequestTimer(HttpContext context, string timerName)
        {
            try
            {
                if (context.Items.Contains(timerName))
                {
                    var timerContext = (global::Metrics.TimerContext)context.Items[timerName];
                    MetricsHelper.DisposeTimerContextIfNecessary(timerContext);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Warning("Encountered error disposing HTTP request timer " + timerName, ex);
            }
        }
    }
}
