/*
 * Drives the cmi5 fetch handler directly with an in-memory worker request and checks its refusals.
 * A GET, or a POST without a session, gets 400, and a POST naming a session nobody launched gets
 * 404 with error code 2 in its JSON body.
 */
using System.Collections.Generic;
using System.IO;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Cmi5;
using Xunit;

namespace TorsaNor.Engine.Tests.TinCan
{
    /// <summary>
    /// The cmi5 fetch endpoint an AU calls for its auth token: only a POST naming a known session
    /// gets one.
    /// </summary>
    public class Cmi5FetchTests
    {
        public Cmi5FetchTests()
        {
            EngineDatabase.Use();
        }

        /// <summary>
        /// Runs FetchRequest.Process on a cmi5/fetch request with the given verb and query, no
        /// headers and an empty body, and returns the status, headers and text it wrote.
        /// </summary>
        private static HttpHarness.Exchange Fetch(string verb, string query)
        {
            var exchange = new HttpHarness.Exchange();
            var output = new StringWriter();
            var worker = new HttpHarness.WorkerRequest("cmi5/fetch", query, output, verb, new Dictionary<string, string>(), new byte[0], exchange);
            var context = new HttpContext(worker);
            FetchRequest.Process(context.Request, context.Response);
            context.Response.Flush();
            exchange.Body = output.ToString();
            // Status stays 0 when the handler never sent a status through the worker request, so
            // the response's own status code is taken instead.
            if (exchange.Status == 0)
            {
                exchange.Status = context.Response.StatusCode;
            }
            return exchange;
        }

        [Fact]
        public void FetchRefusesOtherMethodsAndUnknownSessions()
        {
            string config = HttpUtility.UrlEncode(Integration.Implementation.GetExternalConfigurationObject().ToString());
            Assert.Equal(400, Fetch("GET", "extCfg=" + config + "&session=s1").Status);
            Assert.Equal(400, Fetch("POST", "extCfg=" + config).Status);
            var unknown = Fetch("POST", "extCfg=" + config + "&session=" + System.Guid.NewGuid());
            Assert.True(404 == unknown.Status, unknown.Status + ": " + unknown.Body);
            // Spaces are stripped so the match holds however the JSON is spaced.
            Assert.Contains("\"error-code\":\"2\"", unknown.Body.Replace(" ", ""));
        }
    }
}
