/*
 * Drives the launch page directly with HttpContext objects built from launch links, with no web
 * server. One test turns on signed launch links in the base settings store. It checks that a
 * signed link redirects to the player, while a link built earlier for the same registration gets
 * 403. The other test checks the concurrent launch page's continue link and that a launchUrl on
 * another host is rejected.
 */
using System;
using System.IO;
using System.Web;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using Xunit;

namespace TorsaNor.Engine.Tests.Core
{
    /// <summary>
    /// The launch page's checks: signed launch links (ApiUseSignedLaunchLinks) and the concurrent launch warning page.
    /// </summary>
    [Collection("Engine database")]
    public class LaunchSecurityTests
    {
        /// <summary>
        /// Resolves a relative link against the default UI folder and splits it into the path and
        /// query strings that HttpRequest takes. For example, "launch.aspx?x=1" gives a path ending
        /// in defaultui/launch.aspx and the query "x=1".
        /// </summary>
        private static HttpContext Open(string link)
        {
            var uri = new Uri(new Uri("http://127.0.0.1/Engine/defaultui/"), link);
            return new HttpContext(new HttpRequest("launch.aspx", uri.GetLeftPart(UriPartial.Path), uri.Query.TrimStart('?')), new HttpResponse(new StringWriter()));
        }

        [Fact]
        public void WithSignedLaunchLinksOnlyTheSignedLinkLaunches()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            ApiExternalRegistrationId registration = RegistrationTests.Register(RegistrationTests.ImportPackage(ImportTests.Scorm12, config), config);
            // Built before signed links are switched on, so this is the unsigned form that must
            // later be refused.
            string unsigned = new RegistrationServiceImplementation().BuildRegistrationLaunchLink(config, registration.IdAsStringForV2Api(),
                new LaunchLinkRequestSchema { Expiry = 120, Tracking = true }).LaunchLink;
            try
            {
                // The cast requires the base settings store to be a SimpleKeyValueStore. The
                // settings go into that shared store, so the finally block runs EngineDatabase.Use
                // again whether or not the asserts pass.
                var settings = (SimpleKeyValueStore)__BaseConfigurationManager.BaseSettingsStore;
                settings.Put("ApiUseSignedLaunchLinks", "true");
                settings.Put("ApiTokenSecret", "h5-launch-link-secret");
                string signed = new RegistrationServiceImplementation().BuildRegistrationLaunchLink(config, registration.IdAsStringForV2Api(),
                    new LaunchLinkRequestSchema { Expiry = 300, Tracking = true }).LaunchLink;
                // A signed link carries its data in a jwt query parameter instead of a
                // registration parameter.
                Assert.Contains("?jwt=", signed);
                Assert.DoesNotContain("registration=", signed);

                HttpContext launched = Open(signed);
                LaunchRequest.Process(launched.Request, launched.Response);
                Assert.Equal(302, launched.Response.StatusCode);
                Assert.Contains("/defaultui/player/", launched.Response.RedirectLocation);

                HttpContext refused = Open(unsigned);
                LaunchRequest.Process(refused.Request, refused.Response);
                // The same registration's unsigned link now gets 403 instead of a redirect.
                Assert.Equal(403, refused.Response.StatusCode);
            }
            finally
            {
                EngineDatabase.Use();
            }
        }

        [Fact]
        public void ConcurrentLaunchPageLinksBackToThisServerOnly()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            ApiExternalRegistrationId registration = RegistrationTests.Register(RegistrationTests.ImportPackage(ImportTests.Scorm12, config), config);
            // The launchUrl value is left empty here so each request below appends its own encoded
            // target.
            string query = "registration=" + HttpUtility.UrlEncode(registration.PersistToString()) + "&configuration=" + HttpUtility.UrlEncode(config.PersistToString()) +
                "&launchUrl=";

            HttpContext warned = Open("concurrentlaunch.aspx?" + query + HttpUtility.UrlEncode("http://127.0.0.1/Engine/defaultui/launch.aspx?a=1"));
            string page = LaunchRequest.ProcessConcurrentLaunch(warned.Request, warned.Response);
            Assert.Contains("<title>SCORM Concurrent Launch Detected</title>", page);
            // The continue link is the given launchUrl with concurrentLaunchWarningAccepted=true
            // appended. The page HTML-encodes it, hence &amp;.
            Assert.Contains("launch.aspx?a=1&amp;concurrentLaunchWarningAccepted=true", page);

            HttpContext elsewhere = Open("concurrentlaunch.aspx?" + query + HttpUtility.UrlEncode("http://elsewhere.example/launch.aspx"));
            // A launchUrl on another host makes the page throw; any exception type passes.
            Assert.ThrowsAny<Exception>(() => LaunchRequest.ProcessConcurrentLaunch(elsewhere.Request, elsewhere.Response));
        }
    }
}
