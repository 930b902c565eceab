// Stand-in for the package WebApiThrottle (no registry here serves it): the filter that enforces EnableThrottling.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace WebApiThrottle
{
    /// <summary>
    /// Global Web API filter: counts the requests of each client (by IP address) to each throttled action in fixed
    /// windows, and answers 429 with a Retry-After header once a limit of EnableThrottling is passed.
    /// </summary>
    public class ThrottlingFilter : ActionFilterAttribute
    {
        public const string QuotaExceededMessage = "API calls quota exceeded! maximum admitted {0} per {1}.";

        /// <summary>
        /// Counters live in this one static in-process dictionary; the library keeps them in the
        /// repository set on its filter.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Counter> counters = new ConcurrentDictionary<string, Counter>();

        private class Counter
        {
            public DateTime WindowStart;
            public long Count;
        }

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            var limits = actionContext.ActionDescriptor.GetCustomAttributes<EnableThrottlingAttribute>(true).FirstOrDefault()
                ?? actionContext.ControllerContext.ControllerDescriptor.GetCustomAttributes<EnableThrottlingAttribute>(true).FirstOrDefault();
            if (limits == null)
            {
                return;
            }

            string client = ClientIp(actionContext.Request);
            string action = actionContext.ControllerContext.ControllerDescriptor.ControllerName + "/" + actionContext.ActionDescriptor.ActionName;
            var now = DateTime.UtcNow;

            foreach (var period in new[] {
                Tuple.Create(limits.PerSecond, TimeSpan.FromSeconds(1), "second"),
                Tuple.Create(limits.PerMinute, TimeSpan.FromMinutes(1), "minute"),
                Tuple.Create(limits.PerHour, TimeSpan.FromHours(1), "hour"),
                Tuple.Create(limits.PerDay, TimeSpan.FromDays(1), "day") })
            {
                if (period.Item1 <= 0)
                {
                    continue;
                }

                var counter = counters.GetOrAdd(client + "|" + action + "|" + period.Item3, k => new Counter { WindowStart = now });
                long count;
                DateTime windowStart;
                lock (counter)
                {
                    if (now - counter.WindowStart >= period.Item2)
                    {
                        counter.WindowStart = now;
                        counter.Count = 0;
                    }
                    count = ++counter.Count;
                    windowStart = counter.WindowStart;
                }

                if (count > period.Item1)
                {
                    var response = actionContext.Request.CreateResponse((HttpStatusCode)429, string.Format(QuotaExceededMessage, period.Item1, period.Item3));
                    var retryAfter = (int)Math.Ceiling((windowStart + period.Item2 - now).TotalSeconds);
                    response.Headers.Add("Retry-After", Math.Max(retryAfter, 1).ToString());
                    actionContext.Response = response;
                    return;
                }
            }
        }

        /// <summary>
        /// Only the ASP.NET HttpContext is consulted, so under self-hosting or OWIN every client is
        /// "local" and shares one quota, whereas the library also reads the address from those
        /// hosts' request properties.
        /// </summary>
        private static string ClientIp(HttpRequestMessage request)
        {
            object context;
            if (request.Properties.TryGetValue("MS_HttpContext", out context) && context is HttpContextBase)
            {
                return ((HttpContextBase)context).Request.UserHostAddress;
            }
            return "local";
        }
    }
}
