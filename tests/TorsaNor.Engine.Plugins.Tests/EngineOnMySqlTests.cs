/*
 * Writes a SCORM 1.2 package into a fresh temporary folder, parses its manifest, and creates a
 * package with the engine's own import and manager code. It then sets learner information for a
 * new registration id, creates the registration for that package, and reads it back from the
 * database that EngineDatabase.Use selects. Course and registration ids carry a GUID, so repeated
 * runs against the same database do not meet rows from earlier runs.
 */
using System;
using System.IO;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using Xunit;

namespace TorsaNor.Engine.Plugins.Tests
{
    /// <summary>
    /// The engine installed on MariaDB with the engine name "mysql" (EngineDatabase) stores a package and a
    /// registration through its own import and registration code, and reads them back.
    /// </summary>
    [Collection("Engine database")]
    public class EngineOnMySqlTests
    {
        /// <summary>
        /// The manifest declares schema version 1.2 and one item whose resource r1 is an SCO at
        /// index.html. The test also writes index.html, so the one file the resource lists exists
        /// in the folder.
        /// </summary>
        private const string Scorm12 =
            "<?xml version='1.0'?><manifest identifier='course12' version='1' xmlns='http://www.imsproject.org/xsd/imscp_rootv1p1p2' xmlns:adlcp='http://www.adlnet.org/xsd/adlcp_rootv1p2'>" +
            "<metadata><schema>ADL SCORM</schema><schemaversion>1.2</schemaversion></metadata>" +
            "<organizations default='o1'><organization identifier='o1'><title>Course 12</title>" +
            "<item identifier='i1' identifierref='r1'><title>Lesson</title></item></organization></organizations>" +
            "<resources><resource identifier='r1' type='webcontent' adlcp:scormtype='sco' href='index.html'><file href='index.html'/></resource></resources></manifest>";

        [Fact]
        public void StoresAndReadsRegistration()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            // A GUID in "N" format is 32 hex digits with no dashes, so each run gets its own
            // folder name.
            string dir = Path.Combine(Path.GetTempPath(), "h8pkg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "imsmanifest.xml"), Scorm12);
            File.WriteAllText(Path.Combine(dir, "index.html"), "<html><body>SCO</body></html>");

            Manifest manifest = Import.Implementation.ParseManifest(Path.Combine(dir, "imsmanifest.xml"), config);
            var package = new ApiExternalPackageId { ApiCourseId = "h8-course-" + Guid.NewGuid().ToString("N") };
            ImportResult imported = ScormEngineManager.Implementation.CreatePackage(package, manifest, dir, config);
            Assert.True(imported.WasSuccessful, imported.Message);

            var registration = new ApiExternalRegistrationId { ApiRegistrationId = "h8-reg-" + Guid.NewGuid().ToString("N") };
            // The learner is attached to the registration id before CreateRegistration is called
            // for it.
            Integration.Implementation.SetLearnerInformation(new Learner("learner-1", "Ada", "Lovelace"), registration, config);
            ScormEngineManager.Implementation.CreateRegistration(true, registration, package, config);

            Assert.True(Delivery.Implementation.DoesRegistrationExist(registration, config));
            RegistrationSummary summary = ScormEngineManager.Implementation.GetRegistrationSummary(registration, config);
            // The registration has only just been created and has no runtime data, so its
            // completion is expected to be unknown and no score is known.
            Assert.Equal(Completion.UNKNOWN, summary.CompletionStatus);
            Assert.False(summary.ScoreIsKnown);
        }
    }
}
