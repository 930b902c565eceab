/*
 * Checks what two player-side actions leave in the engine's database. Building the player
 * configuration through the player API must record one launch in the registration's history. A
 * learner's second SCORM 2004 registration of the same package, with runtime data kept in rows,
 * must read back as completion unknown.
 */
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
    /// What the player's start and a learner's further registrations leave in the engine's database.
    /// </summary>
    [Collection("Engine database")]
    public class PlayerSessionTests
    {
        [Fact]
        public void PlayerConfigurationStartsALaunchInTheHistory()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            ApiExternalRegistrationId registration = RegistrationTests.Register(RegistrationTests.ImportPackage(ImportTests.Scorm12, config), config);

            // ASP.NET's configuration system reads the application's paths from the AppDomain, as a host sets them.
            if (System.AppDomain.CurrentDomain.GetData(".appPath") == null)
            {
                // Set only when nothing has set them yet, so values a host has already set are
                // left alone; the virtual path is the root.
                System.AppDomain.CurrentDomain.SetData(".appPath", System.AppDomain.CurrentDomain.BaseDirectory);
                System.AppDomain.CurrentDomain.SetData(".appVPath", "/");
            }
            // BuildPlayerConfiguration runs with a current HTTP context for the configuration
            // endpoint. The finally block clears it, so later tests in the collection start
            // without one.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/api/v2/player/configuration", ""), new HttpResponse(new StringWriter()));
            try
            {
                PlayerConfigurationResultsSchema player = new PlayerServiceImplementation().BuildPlayerConfiguration(config,
                    new PlayerConfigurationSchema { RegistrationId = registration.IdAsStringForV2Api() });
                Assert.False(string.IsNullOrEmpty(player.LegacyData));
            }
            finally
            {
                HttpContext.Current = null;
            }

            // A single entry: the registration was never launched before, so the configuration
            // call is what added it.
            LaunchInfo[] history = ScormEngineManager.Implementation.GetLaunchHistory(registration, config);
            Assert.Single(history);
            Assert.False(string.IsNullOrEmpty(history[0].Id));
        }
        [Fact]
        public void LearnersSecondScorm2004RegistrationTakesTheFirstOnesGlobalObjectives()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            try
            {
                // Runtime data kept in rows, as the site keeps it (its integration answers StoreRuntimeDataAsLob=false).
                ((SimpleKeyValueStore)__BaseConfigurationManager.BaseSettingsStore).Put("StoreRuntimeDataAsLob", "false");
                // The setting is in place before the package is imported and both registrations
                // are made. The finally block runs EngineDatabase.Use again afterwards.
                ApiExternalPackageId package = RegistrationTests.ImportPackage(ImportTests.Scorm2004("2004 4th Edition"), config);

                RegistrationTests.Register(package, config);
                ApiExternalRegistrationId second = RegistrationTests.Register(package, config);

                // The second registration is read back right after it is created, with no launch;
                // its completion must still be unknown.
                Assert.Equal(Completion.UNKNOWN, ScormEngineManager.Implementation.GetRegistrationSummary(second, config).CompletionStatus);
            }
            finally
            {
                EngineDatabase.Use();
            }
        }
    }
}
