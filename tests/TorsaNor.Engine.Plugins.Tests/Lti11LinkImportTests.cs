/*
 * Stores an LTI 1.1 connector configuration in the engine database, then imports a course through
 * the course service with that connector id and url and title metadata. It creates a registration
 * for the course through the registration service and resolves that id to its first instance. It
 * then asks LtiLinkStorage for the link's credentials, which must be the key and secret from the
 * stored connector, because the import metadata holds none.
 */
using System;
using Newtonsoft.Json.Linq;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using Xunit;

namespace TorsaNor.Engine.Plugins.Tests
{
    /// <summary>
    /// An LTI 1.1 link imported through a stored LTI 1.1 connector (the engine's connector import) and a registration
    /// for it: the launch and the outcomes service read the link's credentials through LtiLinkStorage, which asks the
    /// connector the link names.
    /// </summary>
    [Collection("Engine database")]
    public class Lti11LinkImportTests
    {
        [Fact]
        public void LinkImportedThroughConnectorHasTheConnectorsCredentials()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            // The connector id keeps only the first 10 hex digits of a GUID after the "lti11-"
            // prefix.
            string connectorId = "lti11-" + Guid.NewGuid().ToString("N").Substring(0, 10);
            new PluginConfigurationRepository(config).CreatePluginConfiguration(new PluginConfiguration(connectorId, "ContentConnector.Lti11",
                "{\"key\":\"consumer-key\",\"sharedSecret\":\"consumer-secret\"}", null, config, true));

            string courseId = "h8-lti11-course-" + Guid.NewGuid().ToString("N");
            ImportResultSchema imported = new CourseServiceImplementation().ImportCourseWithoutUpload(config, courseId, new ImportRequestSchema
            {
                ConnectorReferenceRequest = new ImportConnectorRequestSchema
                {
                    ConnectorId = connectorId,
                    MetadataForConnector = JObject.Parse("{\"url\":\"https://tool.example/launch\",\"title\":\"Tool activity\"}")
                }
            }, false, false);
            // Checks that the imported course has the LTI 1.1 standard, the same standard the
            // credentials lookup below is given.
            Assert.Equal("LTI11", imported.Course.CourseLearningStandard.ToString());

            string registrationId = "h8-lti11-reg-" + Guid.NewGuid().ToString("N");
            new RegistrationServiceImplementation().CreateRegistration(config, new CreateRegistrationSchema
            {
                CourseId = courseId,
                RegistrationId = registrationId,
                Learner = new LearnerSchema { Id = "learner-11", FirstName = "Ada", LastName = "Lovelace" }
            }, null);
            // Mode.Resource with 0 resolves the registration id to the registration's first
            // instance, the form that LtiLinkStorage takes.
            ExternalRegistrationId registration = ExternalIdHelper.ParseExternalRegistrationId(registrationId, config, ExternalIdHelper.Mode.Resource, 0);

            // The learning standard is passed in explicitly as LTI 1.1 rather than read from the
            // course.
            string[] credentials = LtiLinkStorage.RetrieveCredentialsForLtiReg(registration, config, new LearningStandard(LearningStandardValue.LTI_11));

            Assert.Equal(new[] { "consumer-key", "consumer-secret" }, credentials);
        }
    }
}
