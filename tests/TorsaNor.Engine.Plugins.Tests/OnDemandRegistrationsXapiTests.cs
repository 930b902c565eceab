/*
 * Checks the on-demand registrations xAPI connector end to end against the shared engine database.
 * Configure stores a connector whose filter matches an activity-id regex and clears the helper
 * cache, and NewStatement builds a parsed xAPI statement with fresh ids. One test feeds a
 * statement to the filter step, which creates the registration at once. Another runs the
 * post-store step and reads the passed and completed rollup back. A third group builds the plugin
 * from raw configuration JSON and expects bad filters to be refused while the plugin is being
 * built.
 */
using System;
using System.Collections;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using Xunit;

namespace TorsaNor.Engine.Plugins.Tests
{
    /// <summary>
    /// Tests in this collection share the engine database, so xUnit runs them one after another.
    /// </summary>
    [Collection("Engine database")]
    public class OnDemandRegistrationsXapiTests
    {
        /// <summary>A stored on-demand connector for the activities whose id matches the pattern.</summary>
        private static ExternalConfiguration Configure(string activityPattern)
        {
            // Gives the configuration of the shared test database, which the connector is stored
            // in and then returned for the test's later calls.
            ExternalConfiguration config = EngineDatabase.Use();
            // "ondemand-" plus the first ten hex characters of a new Guid, so each run stores a
            // new connector and never collides with one already in the database.
            string id = "ondemand-" + Guid.NewGuid().ToString("N").Substring(0, 10);
            new PluginConfigurationRepository(config).CreatePluginConfiguration(new PluginConfiguration(id, "ContentConnector.OnDemandRegistrationsXapi",
                "{\"xapiFilters\":[{\"activity\":{\"activityId\":{\"pattern\":\"" + activityPattern + "\"}}}]}", null, config, true));
            // Cleared only after the configuration is stored, so that what the helper caches is
            // rebuilt with the new connector in place.
            XapiPluginHelper.ClearCache();
            return config;
        }

        /// <summary>
        /// The result argument is spliced as raw JSON between object and context, so it must be
        /// empty or a complete member ending in a comma. Each call makes a new statement id and a
        /// new context registration Guid.
        /// </summary>
        private static V10_Statement NewStatement(string activity, string verb, string result)
        {
            return (V10_Statement)TinCanJsonConverter.Instance.DeserializeJSON(
                "{\"id\":\"" + Guid.NewGuid() + "\",\"actor\":{\"mbox\":\"mailto:ada@example.com\",\"name\":\"Ada\"}," +
                "\"verb\":{\"id\":\"http://adlnet.gov/expapi/verbs/" + verb + "\"}," +
                "\"object\":{\"id\":\"" + activity + "\",\"definition\":{\"name\":{\"en-US\":\"Forklift basics\"}}}," + result +
                "\"context\":{\"registration\":\"" + Guid.NewGuid() + "\"}}", typeof(V10_Statement));
        }

        [Fact]
        public void StatementsFromAnUnknownActivityCreateARegistration()
        {
            // Four backslashes in the C# literal become two in the JSON text, and JSON reads those
            // as one, so the regex gets an escaped dot that matches only a literal dot.
            ExternalConfiguration config = Configure("^http://courses\\\\.example/");
            // A new Guid in the activity id means no course or registration exists for it before
            // the filter runs.
            var statement = NewStatement("http://courses.example/" + Guid.NewGuid().ToString("N"), "completed", "");
            TCAPIContext context = Integration.Implementation.TinCanBuildContextForRegistrationStatementStorage(
                Integration.Implementation.TinCanBuildContext(config, true), false);

            // The one statement is grouped by its registration. Assert.Single below requires that
            // exactly one group comes back.
            StatementBatchDisposition batch = XapiPluginHelper.FilterAndSortStatements(context, new ArrayList { statement });

            StatementDispositionsForReg forReg = Assert.Single(batch.Values);
            Assert.True(forReg.RegistrationToBeCreated);
            // The registration already exists right after filtering, so the filter step itself
            // creates it, not a later store.
            Assert.True(Delivery.Implementation.DoesRegistrationExist(forReg.Registration, config));
        }

        [Fact]
        public void PassedStatementRollsUpIntoTheRegistrationItCreates()
        {
            // The whole activity id makes the course and registration ids: each run's activity is a new course.
            ExternalConfiguration config = Configure("^http://passed\\\\.example/.*");
            // The result member sets success and completion to true, and the checks below expect
            // these to become PASSED and COMPLETED.
            var statement = NewStatement("http://passed.example/" + Guid.NewGuid().ToString("N"), "passed",
                "\"result\":{\"success\":true,\"completion\":true},");
            TCAPIContext context = Integration.Implementation.TinCanBuildContext(config, true);

            // What the statement store does once the statement is stored.
            ControllerImplementation.PostStoreStatements(context, new Statement[] { statement });

            // The registration made for the statement's xAPI registration.
            var created = (ApiExternalRegistrationId)Retrieve.Implementation.GetExtRegistrationIdFromTinCanRegId(statement.GetXapiRegistrationId(), config);
            // The external id found through the statement's xAPI registration gives the API
            // registration id that this progress query needs.
            RegistrationSchema registration = new RegistrationServiceImplementation().GetRegistrationProgress(config,
                created.ApiRegistrationId, false, false, false, false);
            Assert.Equal(RegistrationCompletionEnum.COMPLETED, registration.RegistrationCompletion);
            Assert.Equal(RegistrationSuccessEnum.PASSED, registration.RegistrationSuccess);
        }

        /// <summary>
        /// Builds the plugin from its shorthand type name with no stored configuration behind it.
        /// The user configuration JSON is parsed and checked while the IStatementFilter is built,
        /// so a bad configuration throws here.
        /// </summary>
        private static IStatementFilter Create(string userConfig)
        {
            var plugin = (EnginePlugin)Activator.CreateInstance(EnginePluginManager.GetPluginType("ContentConnector.OnDemandRegistrationsXapi"));
            var config = new PluginConfiguration("xapi-test", "ContentConnector.OnDemandRegistrationsXapi", userConfig, null, null, true);
            return plugin.GetConfiguredImplementation<IStatementFilter>(typeof(IStatementFilter), config);
        }

        [Fact]
        public void AcceptsFilterWithActivityPatternAndCallback()
        {
            // A case-insensitive activity pattern together with a learner id template and an
            // absolute callback URL, with hashing turned off.
            Assert.NotNull(Create("{\"xapiFilters\":[{\"activity\":{\"activityId\":{\"pattern\":\"^https://courses\\\\.example/\",\"caseSensitive\":false}}," +
                "\"ids\":{\"learner\":{\"idTemplate\":\"${Actor}\",\"callbackUrl\":\"http://127.0.0.1:18472/xapi/ids\",\"shouldHashId\":false}}}]}"));
        }

        /// <summary>
        /// The cases are an empty filter list, ids without an activity, onlyMatchObject with no
        /// pattern, a regex that cannot compile, a relative callback URL and an unknown member.
        /// </summary>
        [Theory]
        [InlineData("{\"xapiFilters\":[]}")]
        [InlineData("{\"xapiFilters\":[{\"ids\":{}}]}")]
        [InlineData("{\"xapiFilters\":[{\"activity\":{\"onlyMatchObject\":true}}]}")]
        [InlineData("{\"xapiFilters\":[{\"activity\":{\"activityType\":{\"pattern\":\"([\"}}}]}")]
        [InlineData("{\"xapiFilters\":[{\"activity\":{\"activityType\":{\"pattern\":\"x\"}},\"ids\":{\"course\":{\"callbackUrl\":\"relative/ids\"}}}]}")]
        [InlineData("{\"xapiFilters\":[{\"activity\":{\"activityType\":{\"pattern\":\"x\"}},\"Unknown\":1}]}")]
        public void RefusesInvalidConfiguration(string userConfig)
        {
            // ThrowsAny also accepts subclasses of ArgumentException, so any argument error
            // passes.
            Assert.ThrowsAny<ArgumentException>(() => Create(userConfig));
        }
    }
}
