/*
 * Checks how Hangfire's dashboard, mounted at /hangfire in an OWIN pipeline, treats a request for
 * itself and a request for another path. The pipeline ends in an app that only sets a flag when it
 * is reached. Two hand-built OWIN environments go through it: the dashboard request must get 401
 * without reaching that app, and the other path must reach it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Hangfire;
using Hangfire.InMemory;
using Microsoft.Owin.Host.SystemWeb;
using Xunit;

namespace BrasaRa.Site.Tests
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public class HangfireDashboardTests
    {
        /// <summary>
        /// Builds a minimal OWIN 1.0 environment for a local GET of the given path; the status
        /// starts at 200, so a 401 afterwards can only have been set by the middleware.
        /// </summary>
        private static IDictionary<string, object> Request(string path)
        {
            return new Dictionary<string, object>
            {
                { "owin.RequestMethod", "GET" },
                { "owin.RequestScheme", "http" },
                { "owin.RequestPathBase", "" },
                { "owin.RequestPath", path },
                { "owin.RequestQueryString", "" },
                { "owin.RequestProtocol", "HTTP/1.1" },
                { "owin.RequestHeaders", new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase) { { "Host", new[] { "127.0.0.1" } } } },
                { "owin.RequestBody", Stream.Null },
                { "owin.ResponseHeaders", new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase) },
                { "owin.ResponseBody", new MemoryStream() },
                { "owin.ResponseStatusCode", 200 },
                { "owin.CallCancelled", CancellationToken.None },
                { "owin.Version", "1.0" },
                { "server.RemoteIpAddress", "127.0.0.1" },
                { "server.LocalIpAddress", "127.0.0.1" },
                { "server.IsLocal", true },
            };
        }

        [Fact]
        public void DashboardAtSlashHangfireRefusesAnyoneButAnAdministratorAndOtherPathsGoOn()
        {
            // UseHangfireDashboard without a storage argument uses JobStorage.Current, so
            // in-memory storage is set first and no database is needed.
            JobStorage.Current = new InMemoryStorage();
            bool passedOn = false;
            var builder = new AppBuilder();
            // builder.DefaultApp is what the last middleware calls next, so passedOn shows whether
            // a request got past the dashboard.
            builder.Properties["builder.DefaultApp"] = new AppFunc(env => { passedOn = true; return Task.FromResult(0); });

            // HangfireAuthorization is the only filter; the environment carries no server.User, so
            // nobody is signed in.
            builder.UseHangfireDashboard("/hangfire", new DashboardOptions { AppPath = "/", Authorization = new[] { new HangfireAuthorization() } });
            var app = (AppFunc)builder.Build(typeof(AppFunc));

            // No signed-in administrator: the dashboard answers 401 and nothing goes on to the site.
            var dashboard = Request("/hangfire");
            app(dashboard).GetAwaiter().GetResult();
            Assert.False(passedOn);
            Assert.Equal(401, Convert.ToInt32(dashboard["owin.ResponseStatusCode"]));

            // This path is outside the /hangfire mapping, and passedOn was still false before it,
            // so the earlier 401 came from the dashboard alone.
            var page = Request("/Default.aspx");
            app(page).GetAwaiter().GetResult();
            Assert.True(passedOn);
        }
    }
}
