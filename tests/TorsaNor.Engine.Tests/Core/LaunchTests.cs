using System;
using System.IO;
using System.Web;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using Xunit;

namespace TorsaNor.Engine.Tests.Core
{
    /// <summary>
    /// A registration's launch link, built by the engine's API, opens the engine's launch page.
    /// </summary>
    [Collection("Engine database")]
    public class LaunchTests
    {
        /// <summary>Opens the registration's launch link (built by the engine's API) on the engine's launch page.</summary>
        internal static LaunchResponse Launch(ApiExternalRegistrationId registration, ExternalConfiguration config, out HttpContext context)
        {
            string link = new RegistrationServiceImplementation().BuildRegistrationLaunchLink(config, registration.IdAsStringForV2Api(),
                new LaunchLinkRequestSchema { Expiry = 120, Tracking = true }).LaunchLink;
            var uri = new Uri(new Uri("http://127.0.0.1/Engine/"), link);
            context = new HttpContext(new HttpRequest("launch.aspx", uri.GetLeftPart(UriPartial.Path), uri.Query.TrimStart('?')), new HttpResponse(new StringWriter()));
            return LaunchRequest.Process(context.Request, context.Response);
        }

        [Fact]
        public void RegistrationLaunchLinkRendersTheLaunchPage()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            ApiExternalRegistrationId registration = RegistrationTests.Register(RegistrationTests.ImportPackage(ImportTests.Scorm12, config), config);

            HttpContext context;
            LaunchResponse launch = Launch(registration, config, out context);

            // A frameset launch sends the browser straight on to the player, for this registration, and still renders the page.
            Assert.Equal(302, context.Response.StatusCode);
            Assert.Contains("/defaultui/player/", context.Response.RedirectLocation);
            Assert.Contains("ApiRegistrationId%7c" + registration.ApiRegistrationId, context.Response.RedirectLocation);

            Assert.Contains("<title>SCORM Launch Page</title>", launch.RenderedLaunchResponse);
        }
    }
}
